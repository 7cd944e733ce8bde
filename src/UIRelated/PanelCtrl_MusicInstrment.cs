/*
 * Shows only the instrument panel whose linked item matches the movable object selected in
 * non-decoration mode, and sets that panel's title to the item's name.
 */
using UnityEngine;
using UnityEngine.UI;

using static UIRelated.MainUIManager;
using CustomDecorationRelated;
using InventoryRelated;

namespace UIRelated
{
    public class PanelCtrl_MusicInstrment : MonoBehaviour
    {
        [System.Serializable]
        public class MusicPanelNode {
            public RectTransform LinkedPanel;
            public Item LinkedItem;
            public Text LinkedTitleText;
        }

        [SerializeField]
        private MusicPanelNode[] myPanelNodes;

        private bool isStarted;

        private void Start()
        {
            isStarted = true;
            LoadInstrumentPanelWhenEnabled();
        }

        private void OnEnable()
        {
            // OnEnable runs before Start on first activation, so this skips until Start has run,
            // and Start does the first load.
            if (!isStarted) return; //exec onenable called by ctrl, but didn't call the method directly
            LoadInstrumentPanelWhenEnabled();
        }

        private void LoadInstrumentPanelWhenEnabled() {
            // With no manager or no selected object, the panels are left as they are.
            if (MovObjBtnInNonDecoManager.Instance == null) return;
            if (MovObjBtnInNonDecoManager.Instance.CurSelectedMovObj == null) return;

            CustomDecorationRelated.ObjectMovable curObj = MovObjBtnInNonDecoManager.Instance.CurSelectedMovObj;
            foreach (MusicPanelNode node in myPanelNodes) {
                // Matched by item ID: each node whose item shares the selected object's item ID is
                // shown, and all others are hidden.
                bool is_cur_panel = curObj.LinkedItem.ItemID == node.LinkedItem.ItemID;
                node.LinkedPanel.gameObject.SetActive(is_cur_panel);
                if (is_cur_panel) node.LinkedTitleText.text = node.LinkedItem.ItemNameInGame;
            }
        }


    } //end of cs class
} //end of namespace
