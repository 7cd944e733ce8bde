/*
 * Inventory panel that owns the PlayerInventoryUI found on its panel parent. It initializes that
 * UI before the base hooks the fade event, refreshes the grid whenever it is enabled, and raises
 * an extra closed event after the fade-out ends.
 */
using UnityEngine;
using UnityEngine.UI;

using InventoryRelated;

namespace UIRelated
{
    public class MainPanelCtrl_Inventory : MainPanelCtrlBase
    {
        
        private PlayerInventoryUI myInventoryUI;

        public System.EventHandler onInventoryPanelClosedHandler;


        public override void Init()
        {
            myInventoryUI = MyPanelParent.GetComponent<PlayerInventoryUI>();
            myInventoryUI.Init();
            
            base.Init();
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            onInventoryPanelClosedHandler = null;
        }

        public override void SetEnableMyPanel(bool is_enable)
        {
            base.SetEnableMyPanel(is_enable);

            // Runs even when the panel was already on, because the base returns early but this
            // line does not, so every enable call refreshes the grid.
            if (is_enable) 
                myInventoryUI.UpdateInventoryPanel();
        }

        protected override void OnPanelFadeOutAnimDone()
        {
            base.OnPanelFadeOutAnimDone();
            onInventoryPanelClosedHandler?.Invoke(this, System.EventArgs.Empty);
        }

        public RectTransform GetRectOfFirstSlot()
        {
            return myInventoryUI.GetRectOfFirstSlot();
        }

        public void SetEnableScrollable(bool tobe_scrollable)
        {
            myInventoryUI.SetEnableScrollable_OutterCtrl(tobe_scrollable);
        }


    } //end of cs class
} //end of namespace
