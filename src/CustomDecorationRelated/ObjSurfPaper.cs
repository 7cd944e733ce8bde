/*
 * Keeps the surface-paper element currently shown on one surface and swaps it when a different
 * item is applied. Init must run first, since it sets the current element and item id from the
 * inspector defaults. A swap looks up the item, exchanges it with the old one in the inventory,
 * and then links the item to an element. The current element is reused if it supports the new id,
 * or else it is destroyed and replaced by an instance of the pooled element for that id.
 */
using InventoryRelated;
using UnityEngine;

namespace CustomDecorationRelated
{
    public class ObjSurfPaper : MonoBehaviour
    {
        [SerializeField] private SurfPaperElem initSurfPaperElem;
        private SurfPaperElem curSurfPaperElem;

        [SerializeField] private Item initSurfItem;

        [SerializeField] private ObjMovableHighlightCtrl myHighlightCtrl;
        [SerializeField] private ItemTypeTag myMatchedType;
        [SerializeField] private Transform myDisplayHolder;
        [SerializeField] private bool isFirstFloor;

        public int CurItemId { get; private set; } = -1;

        public void Init()
        {
            myHighlightCtrl.gameObject.SetActive(true);

            curSurfPaperElem = initSurfPaperElem;
            CurItemId = initSurfItem.ItemID;
            curSurfPaperElem.SetLinkedItem(initSurfItem, isFirstFloor);
        }

        public void SetEnableHighlighter(bool tobe_enable)
        {
            myHighlightCtrl.SetEnableHighlighter(tobe_enable);
        }


        public bool CheckIfTypeIsMatched(SurfSampleAtScene surf_sample)
        {
            return surf_sample.LinkedItem.CheckIfMyTagsContain(myMatchedType);
        }

        /// <summary>
        /// When used_for_recovery is true the inventory is left untouched and only the display and
        /// CurItemId change.
        /// </summary>
        public void ReplaceMyCurSurfPaperWith(int item_id, bool used_for_recovery = false)
        {
            var tempItem = ItemPoolManager.Instance.GetOneItemByID(item_id);

            if (tempItem == null)
                return;

            // Applying the item already shown does nothing, so no inventory exchange happens.
            if (curSurfPaperElem.LinkedItemId == tempItem.ItemID)
                return;

            CurItemId = tempItem.ItemID;

            if (!used_for_recovery)
            {
                PlayerDataManager.Instance.AddOneItemToInventory(curSurfPaperElem.LinkedItemId);
                PlayerDataManager.Instance.RemoveOneItemFromInventory(tempItem.ItemID);
            }

            if (!curSurfPaperElem.CheckIfSupportsItemID(tempItem.ItemID))
            {
                Destroy(curSurfPaperElem.gameObject);
                SurfPaperElem newSurfPaperElem= ItemPoolManager.Instance.GetOneSurfPaperElemByItemID(tempItem.ItemID);
                curSurfPaperElem = Instantiate(newSurfPaperElem, myDisplayHolder);
            }

            curSurfPaperElem.SetLinkedItem(tempItem, isFirstFloor);
        }

        public void ReplaceMyCurSurfPaperWith(SurfSampleAtScene surf_sample)
        {
            ReplaceMyCurSurfPaperWith(surf_sample.LinkedItem.ItemID);
        }


    }
}
