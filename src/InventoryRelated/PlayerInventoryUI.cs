/*
 * Builds the inventory grid: slots are cloned from a sample into a four-column layout, filled from
 * the player's inventory, and rebuilt whenever the inventory reports a change. Init runs once,
 * subscribing to the inventory and to the panel's pointer-exit listener, and it must come before
 * any call that reads mySlotList. In decoration mode only furniture is listed, and a grayed-out
 * slot hands its item to a move manager while scrolling is frozen. Scrolling is on only when both
 * the local request and the outside flag allow it.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace InventoryRelated
{
    public class PlayerInventoryUI : MonoBehaviour
    {
        private InventoryCtrl MyInventory;

        [SerializeField]
        private RectTransform rectSlotParent;

        [SerializeField]
        private InventorySlot sampleSlot;

        [SerializeField]
        private ScrollRect panelScrollCtrl;


        private List<InventorySlot> mySlotList;

        private bool isStarted;

        public void Init()
        {
            // Guards against repeat calls, which would add the inventory handler twice.
            if (isStarted) return;

            mySlotList = new List<InventorySlot>();
            mySlotList.Clear();

            MyInventory = PlayerDataManager.Instance.MyInventory;
            if (MyInventory != null) {
                MyInventory.onItemChangedHandler += UpdateUI;
                MyInventory.DebugPrintItemCount();
            }

            //setup closing all deco panels when finish creating obj/sample
            GetComponent<Listener_PanelOnLeave>().onPointerExitHandler += OnCreatedObjLeftPanelInDecoMode;

            UpdateInventoryPanel();

            isStarted = true;
        }

        private void OnDestroy()
        {
            if (MyInventory != null) MyInventory.onItemChangedHandler -= UpdateUI;
        }

        private void UpdateUI(System.Object sender, System.EventArgs e)
        {
            Debug.Log("item changed. updating inventory ui");
            UpdateInventoryPanel();
        }
    



        public void UpdateInventoryPanel() //public for gomap & quitting game scene
        {
            bool is_deco_mode = UIRelated.MainUIManager.Instance.IsDecoModeOn;

            UpdateInventoryPanelWithCertainMode(is_deco_mode);
        }


        private void UpdateInventoryPanelWithCertainMode(bool show_furniture_only = false)
        {
            // Rows are the item count divided by four, rounded up, with a floor of three: 9 items
            // give 3 rows and 12 slots, 14 items give 4 rows and 16 slots, and an empty inventory
            // still gives 12 slots.
            int num_of_row = Mathf.CeilToInt( MyInventory.GetItemElemCount(show_furniture_only) / 4.0f );
            
            if (num_of_row < 3) {
                num_of_row = 3;
            }

            int num_of_slots = num_of_row * 4;
            int slot_count = mySlotList.Count;

            //adjust slot_count
            if (slot_count < num_of_slots) {
                for (int i = slot_count; i < num_of_slots; i++) {
                    InventorySlot new_slot = Instantiate(sampleSlot, rectSlotParent.transform);
                    mySlotList.Add(new_slot);
                }
            }
            else if (slot_count > num_of_slots) {
                // Removes surplus slots from the end backwards so that each RemoveAt index stays
                // valid.
                for (int i = slot_count-1; i > num_of_slots-1; i--) {
                    InventorySlot to_destroy = mySlotList[i];
                    mySlotList.RemoveAt(i);
                    Destroy(to_destroy.gameObject);
                }
            }

            //clear slot
            foreach (InventorySlot slot in mySlotList) {
                // Every slot is emptied before refilling, so slots left past the last item stay
                // blank.
                slot.ClearSlot();
            }

            //add item onto slot elements
            int idx_on_slots = 0;
            for (int i = 0; i < MyInventory.MyItemElemList.Count; i++) {
                ItemElement cur_elem = MyInventory.MyItemElemList[i];

                // In furniture-only mode, non-furniture entries are skipped without using a slot,
                // so the filled slots stay contiguous from index 0.
                if (show_furniture_only & !cur_elem.MyItem.IsFurniture) {
                    continue;
                }

                if (idx_on_slots >= mySlotList.Count) {
                    Debug.LogError("slot-idx > slot-list count");
                }

                //add item to slot && setup listener for clicked slot
                mySlotList[idx_on_slots].AddItemElem(cur_elem);
                mySlotList[idx_on_slots].onSlotImageClickedHandler_NonDecoMode += OnSlotClicked_NonDecoMode;
                mySlotList[idx_on_slots].onItemGrayOutChangedHandler_DecoMode += OnItemGrayOutChanged_DecoMode;
                idx_on_slots++;
            }

            LayoutRebuilder.ForceRebuildLayoutImmediate(rectSlotParent);

            SetEnableScrollable(true);
        }


        //for moving custom object only
        private void OnItemGrayOutChanged_DecoMode(System.Object sender, System.EventArgs e)
        {
            InventorySlot sender_slot = sender as InventorySlot;
            // A grayed-out slot passes its item to the surface move manager if it is a surface
            // paper, or to the object move manager otherwise, and scrolling stays frozen until the
            // slot is no longer grayed out.
            if (sender_slot.IsGrayedOut) {

                if (sender_slot.MyItem.IsSurfacePaper) {
                    CustomDecorationRelated.ObjSurfMoveManager.Instance.OnSurfSampleInInventoryPanelIsSelected(sender_slot.MyItem);
                }
                else {
                    //for normal moving obj created on panel
                    CustomDecorationRelated.ObjectMoveManager.Instance.OnOneObjectInInventoryPanelIsSelected(sender_slot.MyItem);
                }

                SetEnableScrollable(false);
            }
            else {
                SetEnableScrollable(true);
            }
        }


        /// <summary>
        /// Set from outside through MainPanelCtrl_Inventory; it overrides local requests to scroll.
        /// </summary>
        private bool isScrollableOutterCtrl = true;


        public void SetEnableScrollable_OutterCtrl(bool tobe_scrollable_outter_ctrl)
        {
            isScrollableOutterCtrl = tobe_scrollable_outter_ctrl;
        }

        private void SetEnableScrollable(bool tobe_scrollable)
        {
            // Example: a local true with the outside flag false still disables the ScrollRect.
            bool tobe_panel_on = tobe_scrollable && isScrollableOutterCtrl;

            panelScrollCtrl.enabled = tobe_panel_on;
            
            // StopMovement also halts any inertia left from a scroll in progress.
            if (!tobe_panel_on) panelScrollCtrl.StopMovement();
        }


        private void OnCreatedObjLeftPanelInDecoMode(System.Object sender, System.EventArgs e)
        {
            // Leaving the panel while an object or a surface sample is held above it closes the
            // inventory and hides the main UI in decoration mode.
            if (CustomDecorationRelated.ObjectMoveManager.Instance.IsHoldingObjAbovePanel) {
                Debug.Log("on move-obj leave panel");
                UIRelated.MainUIManager.Instance.TurnOffInventoryPanelAndHideMainUIInDecoMode();
            }
            else if (CustomDecorationRelated.ObjSurfMoveManager.Instance.IsHoldingObjAbovePanel) {
                Debug.Log("on surf-sample leave panel");
                UIRelated.MainUIManager.Instance.TurnOffInventoryPanelAndHideMainUIInDecoMode();
            }
        }


        /// <summary>
        /// The clicked slot toggles the detail panel and is marked selected only if the panel is on
        /// afterwards, so closing the panel leaves nothing selected.
        /// </summary>
        private void OnSlotClicked_NonDecoMode(System.Object sender, System.EventArgs e)
        {
            //deselect all first
            foreach (InventorySlot slot in mySlotList) {
                slot.DeselectThisSlot();
            }

            //select clicked slot if the detail panel is on
            InventorySlot clicked_slot = sender as InventorySlot;
            clicked_slot.PopupOrCloseDetailPanel();
            if (UIRelated.MainUIManager.Instance.myItemDetailPanel.IsPanelOn) {
                clicked_slot.SelectThisSlot();
            }
        }




        public RectTransform GetRectOfFirstSlot()
        {
            // After UpdateInventoryPanel there are at least 12 slots, so index 0 exists once Init
            // has run.
            return mySlotList[0].GetComponent<RectTransform>();
        }


    } //end of cs class
} //end of namespace
