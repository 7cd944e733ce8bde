/*
 * Ties a scene object to one inventory item and one side (front or back), and answers whether a
 * given item id and side both match it.
 */
using TouchRelated;
using UIRelated;
using UnityEngine;

namespace CustomDecorationRelated
{
    public class BeddingObj : MonoBehaviour
    {
        [SerializeField]
        private InventoryRelated.Item linkedItem;

        [SerializeField]
        private bool isForFrontside;

        public int LinkedItemId
        {
            get
            {
                return this.linkedItem.ItemID;
            }
        }

        public bool IsForFrontside
        {
            get
            {
                return this.isForFrontside;
            }
        }

        /// <summary>
        /// Returns true only when both the item id and the side flag match; the right item on the
        /// wrong side gives false.
        /// </summary>
        public bool CheckIfIamMatched(int item_id, bool is_for_front)
        {
            if (item_id != LinkedItemId)
            {
                return false;
            }

            if (is_for_front != IsForFrontside)
            {
                return false;
            }

            return true;
        }
    }

}
