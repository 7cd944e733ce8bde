/*
 * Sets the sprites of one surface paper element from an inventory item, using a serialized table
 * that pairs supported items with short and long sprites. SetLinkedItem records the item id and
 * picks the sprites. Floor and stair papers fill one renderer, while other papers switch between a
 * short and a long display.
 */
using UnityEngine;


namespace CustomDecorationRelated
{
    public class SurfPaperElem : MonoBehaviour
    {
        /// ======================================= ///
        /// Unity inspecter variables
        /// ======================================= ///
        [SerializeField] private ElemPair[] supportedItems;


        /// ======================================= ///
        /// public functions
        /// ======================================= ///
        public int LinkedItemId { get; private set; }
        

        /// <summary>
        /// Linear search of the table by item id; it returns false when no pair matches, including
        /// when the table is empty.
        /// </summary>
        public bool CheckIfSupportsItemID(int item_id)
        {
            foreach (ElemPair one_pair in supportedItems) {
                if (one_pair.linkedItem.ItemID == item_id) {
                    return true;
                }
            }
            return false;
        }

        public void SetLinkedItem(InventoryRelated.Item target_item, bool is_first_floor = false)
        {
            LinkedItemId = target_item.ItemID;
            // assign sprite based on item
            SetSprite(target_item, is_first_floor);
        }

        /// ========================================= ///
        /// private functions
        /// ========================================= ///
        [SerializeField] private ElemType myElemType;
        [SerializeField] private GameObject myDisplayShort;
        [SerializeField] private GameObject myDisplayLong;

        /// <summary>
        /// NotAssigned logs and stops, and CustomMade keeps its hand-set sprites; FullImage and
        /// Stripped both take the tag-based path below.
        /// </summary>
        private void SetSprite(InventoryRelated.Item target_item, bool is_first_floor = false)
        {
            if (myElemType == ElemType.NotAssigned) {
                UnityEngine.Debug.LogError("elem-type is not defined in " + this.name);
                return;
            }
            else if (myElemType == ElemType.CustomMade) {
                // do nothing
                return;
            }

            // Floor and stair papers use the first SpriteRenderer found under this object,
            // inactive ones included, and give it the short sprite.
            if (target_item.CheckIfMyTagsContain(InventoryRelated.ItemTypeTag.FloorPaper) || target_item.CheckIfMyTagsContain(InventoryRelated.ItemTypeTag.StairsPaper)) {
                this.GetComponentInChildren<SpriteRenderer>(includeInactive:true).sprite = FindSpriteLinkedToItem(target_item);
                return;
            }

            // Other papers show the long display on the first floor and the short one elsewhere,
            // then every renderer under the shown display gets the matching sprite; the hidden
            // display keeps its old sprites.
            myDisplayLong.SetActive(is_first_floor);
            myDisplayShort.SetActive(!is_first_floor);
            GameObject main_display = (is_first_floor == true) ? myDisplayLong : myDisplayShort;
            Sprite target_sprite = FindSpriteLinkedToItem(target_item, is_first_floor);

            foreach (SpriteRenderer sr in main_display.GetComponentsInChildren<SpriteRenderer>(includeInactive:true))
            {
                sr.sprite = target_sprite;
            }
        }


        /// <summary>
        /// Returns null with an error when the item has no pair, which leaves the renderers with no
        /// sprite.
        /// </summary>
        private Sprite FindSpriteLinkedToItem(InventoryRelated.Item target_item, bool is_long_strip = false)
        {
            foreach (ElemPair one_pair in supportedItems) {
                if (one_pair.linkedItem.ItemID == target_item.ItemID) {
                    return (is_long_strip == false) ? one_pair.linkedSprite : one_pair.linkedSpriteLong;
                }
            }

            UnityEngine.Debug.LogError("cannot find the sprite of " + target_item.name + " in " + this.name);
            return null;
        }

        [System.Serializable]
        public class ElemPair
        {
            public InventoryRelated.Item linkedItem;
            public Sprite linkedSprite;
            public Sprite linkedSpriteLong;
        }
        enum ElemType
        {
            NotAssigned = 0,
            FullImage = 1,
            Stripped = 2,
            CustomMade = 3
        }
    }
}
