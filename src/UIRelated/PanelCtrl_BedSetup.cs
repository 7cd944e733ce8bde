using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


using InventoryRelated;
using CustomDecorationRelated;


namespace UIRelated
{
    /// <summary>
    /// Picks the pillow, quilt and flag for the selected bed. Indexes 0, 1 and 2 map to these in
    /// MyInteractModuleStates, in the slot lists and in the click handlers. Slot 0 of each list is
    /// the none option, which is stored as -1.
    /// </summary>
    public class PanelCtrl_BedSetup : MonoBehaviour
    {
        [SerializeField] private Text itemName;

        [SerializeField] private ScrObjBeddingTable scrBeddingTable;


        [SerializeField] private RectTransform rectOptionSection;

        [SerializeField] private RectTransform rectPillowSlotParent;
        [SerializeField] private RectTransform rectQuiltSlotParent;
        [SerializeField] private RectTransform rectFlagSlotParent;


        [SerializeField] private InventorySlot sampleSlot;
        [SerializeField] private Item itemNoneOption;
        
        [SerializeField] private RectTransform rectPreviewRefPos;
        [SerializeField] private MainPanelAnimCtrl myPanelAnimCtrl;


        // @statckoverflow: the cancel button is gone, the player can ONLY see their equipments lack "their beddings" when they come back, because this set up is already in the world-space


        // === member data ===
        List<InventorySlot> curPillowSlotList = new List<InventorySlot>();
        List<InventorySlot> curQuiltSlotList = new List<InventorySlot>();
        List<InventorySlot> curFlagSlotList = new List<InventorySlot>();



        /// <summary>
        /// Lets OnEnable skip the first enable, because Start loads the options itself.
        /// </summary>
        bool isStarted;



        // the movable object whose interact-setting is undergoing modification
        private ObjectMovable previewMovObj;








        #region -- met in MonoBehavior --

        void Start()
        {
            LoadBedSetupOptionsWhenPanelEnabled();


            // mark up this flag as done
            isStarted = true;


            // subscribe to ui-anim events
            myPanelAnimCtrl.onFadeInAnimDoneHandler += OnPanelFadeInAnimDone;
            myPanelAnimCtrl.onFadeOutAnimStartHandler += OnPanelStartToFadeOut;
        }


        void OnEnable()
        {
            if (!isStarted)
            {
                return;  // on the first time this component is enabled, we can't do anything since "btn manager" hasn't added their listener yet
            }


            // renew current options (some items are added or moved since last time this panel is activated)
            LoadBedSetupOptionsWhenPanelEnabled();
        }

        #endregion










        // === called when this panel is being enabled ===
        private void LoadBedSetupOptionsWhenPanelEnabled()
        {
            // soft safety, can only open this panel via "built bed"
            if (MovObjBtnInNonDecoManager.Instance == null) { return; }
            // Without a selected movable nothing is reloaded, and the slots from the previous load
            // remain.
            if (MovObjBtnInNonDecoManager.Instance.CurSelectedMovObj == null) { return; }



            // get a local reference
            ObjectMovable ref_mov_obj = MovObjBtnInNonDecoManager.Instance.CurSelectedMovObj;
            // Name and options come from the real selected object. The preview only mirrors it.
            itemName.text = ref_mov_obj.LinkedItem.ItemNameInGame;



            // find beds we have in-scene & inventory
            List<Item> bed_list_total = GetTheListOfAllOwnedBedItem();


            // filter those options out
            scrBeddingTable.GetBeddingOptionsFromBedList(bed_list_total, 
                out List<Item> out_pillow_list, out List<Item> out_quilt_list, out List<Item> out_flag_list);



            // === group each type of bedding ===

            // pillow
            LoadBedOptionsOfOneSpecificKind(out_pillow_list, curPillowSlotList, rectPillowSlotParent);

            // quilt
            LoadBedOptionsOfOneSpecificKind(out_quilt_list, curQuiltSlotList, rectQuiltSlotParent);

            // flag (usually empty)
            LoadBedOptionsOfOneSpecificKind(out_flag_list, curFlagSlotList, rectFlagSlotParent);




            // == finishing touches ==
            SubscribeToAllSlotsHandler();
            // Runs after all three lists are rebuilt, because the highlight reads each list by
            // type index.
            HighlightCurrentSelections();


            // notify npc manager that a movable object is being modified (so that the npc don't get hurt if he is going to use this thing)
            DlgRelated.NpcGlobalManagerV2.Instance.CheckAndHandleIfTuanziIsUsingThisMovObj(ref_mov_obj);


            // refresh the option layout
            UnityEngine.UI.LayoutRebuilder.ForceRebuildLayoutImmediate(rectOptionSection);  // forced refreshing
        }






        #region -- event subscriber --

        void OnPanelFadeInAnimDone(object sender, EventArgs e)
        {
            // The preview is created only once the fade in has finished.
            UpdatePreviewAppearance();
        }

        void OnPanelStartToFadeOut(object sender, EventArgs e)
        {
            // The preview is destroyed as the fade out starts, so the next fade in builds a fresh
            // one.
            if (previewMovObj != null)
            {
                Destroy(previewMovObj.gameObject);
                previewMovObj = null;
            }


        }


        #endregion






        #region -- preview obj stuff --

        /// <summary>
        /// Creates the preview copy of the selected bed if none exists, then copies the bed's
        /// bedding states onto it. Clicks change the real object; this call keeps the preview in
        /// step.
        /// </summary>
        void UpdatePreviewAppearance()
        {
            ObjectMovable ref_cur_mov_obj = MovObjBtnInNonDecoManager.Instance.CurSelectedMovObj;

            if (previewMovObj == null)
            {
                // instantiate a new one (find a prefab)
                ObjectMovable ref_prefab = ItemPoolManager.Instance.GetOneMovableObjectByID(ref_cur_mov_obj.LinkedItem.ItemID);
                Transform parent_obj = HomeDecoManager.Instance.GetObjStoreParentForCurSubscene();
                // The prefab is found by the bed's item ID and parented under the current
                // subscene's object store.
                previewMovObj = Instantiate(ref_prefab, parent_obj);
                previewMovObj.Init();     // just a reminder


                // move to the refrence position 
                Vector3 dest_pos = rectPreviewRefPos.position;    // world space
                // rectPreviewRefPos is a UI rect, but its world position is used as the
                // destination.
                previewMovObj.VisuallyMoveTo(dest_pos, false, false, true);
            }



            // apply the soft/visual settings to "curPreviewObj"
            int[] my_bed_settings = ref_cur_mov_obj.MyInteractModuleStates;
            // Copies only the first three states, so MyInteractModuleStates must hold at least
            // three entries.
            for (int i = 0; i < 3; i++)
            {
                previewMovObj.SetInteractModuleState(my_bed_settings[i], i);
            }


            previewMovObj.PlayDuang();


        }




        #endregion








        #region -- btn responder --

        /// <summary>
        /// Writes the table's defaults to the real object, then refreshes the highlights and the
        /// preview to match.
        /// </summary>
        public void OnResetBtnClicked()
        {
            ObjectMovable ref_movable_obj = MovObjBtnInNonDecoManager.Instance.CurSelectedMovObj;   // this is the one we started with


            // set to default setting
            scrBeddingTable.GetDefaultBeddingItemIdsFromBedItem(ref_movable_obj.LinkedItem, 
                out int default_pillow_id, out int default_quilt_id, out int default_flag_id);
            ref_movable_obj.SetInteractModuleState(default_pillow_id, 0);
            ref_movable_obj.SetInteractModuleState(default_quilt_id, 1);
            ref_movable_obj.SetInteractModuleState(default_flag_id, 2);


            HighlightCurrentSelections();

            UpdatePreviewAppearance();
        }



        /// <summary>
        /// bedding_idx selects which state is written. clicked_slot_list is the list the sender
        /// belongs to, and all of its slots are deselected first.
        /// </summary>
        void OnSlotClicked(object sender, List<InventorySlot> clicked_slot_list, int bedding_idx)
        {
            // deselect other slots
            foreach (var each_slot in clicked_slot_list)
            {
                each_slot.DeselectThisSlot();
            }


            // select the slot that the player has clicked
            InventorySlot ref_slot = sender as InventorySlot;   // the slot this item is resides in
            ref_slot.SelectThisSlot();



            // update the current setting (to "the selected setting" or to "-1 - no setting")
            Item ref_item = ref_slot.MyItem;           // incoming item (target)
            int item_id = ref_item.ItemID;
            // The none option is stored as -1. HighlightCurrentSelectionOfOneSpecificKind maps -1
            // back to the none item's ID.
            if(ref_item.ItemID == itemNoneOption.ItemID)
            {
                item_id = -1;
            }
            MovObjBtnInNonDecoManager.Instance.CurSelectedMovObj.SetInteractModuleState(item_id, bedding_idx);



            UpdatePreviewAppearance();
        }

        #endregion








        #region -- sub methods --

        /// <summary>
        /// Inventory beds plus beds placed in the scene. Contains skips a scene bed that is already
        /// listed.
        /// </summary>
        System.Collections.Generic.List<Item> GetTheListOfAllOwnedBedItem()
        {
            List<Item> bed_list = PlayerDataManager.Instance.GetTheListOfAllBedItemInInventoryBag();

            // equipped beds will NOT be contained in the inventory bag, so include equipped beds in limited & specifically
            foreach (Item each_item in HomeDecoManager.Instance.GetTheListOfAllBedItemsAtScene())
            {
                if (!bed_list.Contains(each_item))
                {
                    bed_list.Add(each_item);
                }
            }



            return bed_list;
        }



        void HighlightCurrentSelections()
        {
            int[] cur_mov_settings = MovObjBtnInNonDecoManager.Instance.CurSelectedMovObj.MyInteractModuleStates;

            for (int i = 0; i < 3; i++)
            {
                HighlightCurrentSelectionOfOneSpecificKind(i, cur_mov_settings[i]);
            }
        }



        void HighlightCurrentSelectionOfOneSpecificKind(int type_idx, int selected_item_id)
        {
            List<InventorySlot> ref_slot_list = GetSlotListOfOneSpecificType(type_idx);


            int maybe_item_none_id = selected_item_id;
            // -1 means no bedding and maps to the none option's slot.
            if (selected_item_id == -1)
            {
                maybe_item_none_id = itemNoneOption.ItemID;
            }


            // apply the highlight setting
            bool found = false;
            foreach (InventorySlot each_slot in ref_slot_list)
            {
                // Every slot whose ID matches is selected, so duplicates can all light up.
                if (each_slot.MyItem.ItemID == maybe_item_none_id)
                {
                    each_slot.SelectThisSlot();    // highlight this slot

                    found = true;
                }
                else
                {
                    each_slot.DeselectThisSlot();
                }
            }


            // A missing ID only logs an error. Every slot in that list stays deselected.
            if (!found)
            {
                Debug.LogError("cannot find selection-id:" + selected_item_id + " in optinos type:" + type_idx);
            }
        }





        /// <summary>
        /// Resizes the list to the option count plus one, reusing existing slots. For example, 3
        /// slots and 1 option gives 2 slots: none plus that option.
        /// </summary>
        void LoadBedOptionsOfOneSpecificKind(List<Item> option_list, List<InventorySlot> cur_slot_list, RectTransform rect_slot_parent)
        {
            // each slot, will contain 1 item

            int option_count = option_list.Count + 1; // with 0 being "item: none"         // new option count
            int existing_slot_count = cur_slot_list.Count;                                  // current slot count

            if (existing_slot_count < option_count)
            {
                // more slots, add more new slots on demand
                for (int i = existing_slot_count; i < option_count; i++)
                {
                    InventorySlot new_slot = Instantiate(sampleSlot, rect_slot_parent.transform);
                    cur_slot_list.Add(new_slot);
                }
            }
            else if (existing_slot_count > option_count)
            {
                // extra slots, remove extra slot on demand
                for (int i = existing_slot_count - 1; i > option_count - 1; i--)
                {
                    InventorySlot ref_old_slot = cur_slot_list[i];
                    cur_slot_list.RemoveAt(i);
                    Destroy(ref_old_slot.gameObject);
                }
            }




            // clear all slot's content by the way
            foreach (InventorySlot each_slot in cur_slot_list)
            {
                // Reused slots still hold items from the last load, so they are cleared before
                // refilling.
                each_slot.ClearSlot();
            }


            // override each slot's item, with soft-copy only
            for (int i = 0; i < option_count; i++)
            {
                // Slot 0 is always the none option, which is why slot i takes option_list[i - 1].
                if (i == 0)
                {
                    ItemElement none_option_elem = new ItemElement(itemNoneOption, 1);
                    cur_slot_list[0].AddItemElem(none_option_elem);
                    continue;
                }

                ItemElement option_elem = new ItemElement(option_list[i - 1], 1);
                cur_slot_list[i].AddItemElem(option_elem);
            }
        }






        void OnSlotClicked_Pillow(object sender, EventArgs e)
        {
            OnSlotClicked(sender, curPillowSlotList, 0);
        }

        void OnSlotClicked_Quilt(object sender, EventArgs e)
        {
            OnSlotClicked(sender, curQuiltSlotList, 1);
        }

        void OnSlotClicked_Flag(object sender, EventArgs e)
        {
            OnSlotClicked(sender, curFlagSlotList, 2);
        }




        List<InventorySlot> GetSlotListOfOneSpecificType(int type_idx)
        {
            List<InventorySlot> ref_slot_list = null;
            switch (type_idx)
            {
                case 0:
                    ref_slot_list = curPillowSlotList;
                    break;

                case 1:
                    ref_slot_list = curQuiltSlotList;
                    break;

                case 2:
                    ref_slot_list = curFlagSlotList;
                    break;

                default:
                    // Any unknown index falls back to the pillow list.
                    ref_slot_list = curPillowSlotList;
                    break;
            }

            return ref_slot_list;
        }






        /// <summary>
        /// Each handler is removed before being added, so reused slots keep exactly one
        /// subscription across reloads.
        /// </summary>
        void SubscribeToAllSlotsHandler()
        {
            foreach (InventorySlot each_slot in curPillowSlotList)
            {
                each_slot.onSlotImageClickedHandler_NonDecoMode -= OnSlotClicked_Pillow;
                each_slot.onSlotImageClickedHandler_NonDecoMode += OnSlotClicked_Pillow;
            }

            foreach (InventorySlot each_slot in curQuiltSlotList)
            {
                each_slot.onSlotImageClickedHandler_NonDecoMode -= OnSlotClicked_Quilt;
                each_slot.onSlotImageClickedHandler_NonDecoMode += OnSlotClicked_Quilt;
            }

            foreach (InventorySlot each_slot in curFlagSlotList)
            {
                each_slot.onSlotImageClickedHandler_NonDecoMode -= OnSlotClicked_Flag;
                each_slot.onSlotImageClickedHandler_NonDecoMode += OnSlotClicked_Flag;
            }
        }







        #endregion

    }// end of class
}
