/*
 * Defines an item asset created from the editor menu, holding an ID, a set of type tags and a
 * sprite. The boolean flags each scan the tag array for one tag, so an item can carry several at
 * once, such as furniture and bed. Names, descriptions and prices are not stored on the asset.
 * They are fetched from ItemXMLDataManager by ItemID on every read, through virtual methods a
 * subclass can override.
 */
using UnityEngine;

namespace InventoryRelated
{
    [CreateAssetMenu(fileName = "New Item", menuName = "Inventory/New Item")]
    public class Item : ScriptableObject
    {
        #region Public Properties

        /// <summary>
        /// The inventory lookups and the price and text lookups all use this as the key.
        /// </summary>
        public int ItemID;

        public ItemTypeTag[] MyItemTypeTags;

        public Sprite ItemSprite;

        #endregion

        public bool IsFood { get { return CheckIfMyTagsContain(ItemTypeTag.Food); } }
        public bool IsFurniture { get { return CheckIfMyTagsContain(ItemTypeTag.Furniture); } }
        public bool IsOthers { get { return CheckIfMyTagsContain(ItemTypeTag.Others); } }
        public bool IsCarpet { get { return CheckIfMyTagsContain(ItemTypeTag.Carpet); } }
        public bool IsFloorFurniture { get { return CheckIfMyTagsContain(ItemTypeTag.FloorFurniture); } }
        public bool IsWallFurniture { get { return CheckIfMyTagsContain(ItemTypeTag.WallFurniture); } }

        /// <summary>
        /// True when any one of the floor, wall or stairs paper tags is present.
        /// </summary>
        public bool IsSurfacePaper {  get
            {
                if(CheckIfMyTagsContain(ItemTypeTag.FloorPaper))
                {
                    return true;
                }

                if (CheckIfMyTagsContain(ItemTypeTag.WallPaper))
                {
                    return true;
                }

                if (CheckIfMyTagsContain(ItemTypeTag.StairsPaper))
                {
                    return true;
                }

                return false;

            } }
        public bool IsNotForSale { get { return CheckIfMyTagsContain(ItemTypeTag.NotForSale); } }
        public bool IsLaptop { get { return CheckIfMyTagsContain(ItemTypeTag.Laptop); } }
        public bool IsChair { get { return CheckIfMyTagsContain(ItemTypeTag.Chair); } }
        public bool IsBed { get { return CheckIfMyTagsContain(ItemTypeTag.Bed); } }
        public bool IsBedding { get { return CheckIfMyTagsContain(ItemTypeTag.Bedding); } }
        public bool IsMusicInstrument { get { return CheckIfMyTagsContain(ItemTypeTag.MusicInstrument); } }

        /// <summary>
        /// A linear scan with early return, so duplicate tags in the array make no difference to
        /// the result.
        /// </summary>
        public bool CheckIfMyTagsContain(ItemTypeTag target_tag)
        {
            foreach (var _tag in MyItemTypeTags)
            {
                if (_tag == target_tag)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// The name is queried again on each access, so the text follows whatever the data manager
        /// returns for this ID at that moment.
        /// </summary>
        public string ItemNameInGame { get
            {
                return GetItemNameInGame();
            } }

        public string ItemDescriptionInGame { get
            {
                return GetItemDescriptionInGame();
            } }

        //since item being a scriptableObj and cannot connect to any gameobj, it cannot use
        //a subscription approach. instead, all of its related ctrls need to use on-demand query methods
        //to dynamically retrieve a proper item name as well as its description.
            
        protected virtual string GetItemNameInGame()
        {
            return ItemXMLDataManager.Instance.GetItemNameById(ItemID);
        }

        protected virtual string GetItemDescriptionInGame()
        {
            return ItemXMLDataManager.Instance.GetItemDescriptionById(ItemID);
        }

        public string CommentInEditor;

        /// <summary>
        /// BuyPrice and SellPrice both go through GetItemPriceById unless a subclass overrides one
        /// of them.
        /// </summary>
        public int BuyPrice { get
            {
                return GetBuyPrice();
            } }

        protected virtual int GetBuyPrice()
        {
            return ItemXMLDataManager.Instance.GetItemPriceById(ItemID);
        }

        public int SellPrice
        {
            get
            {
                return GetSellPrice();
            }
        }

        protected virtual int GetSellPrice()
        {
            return ItemXMLDataManager.Instance.GetItemPriceById(ItemID);
        }

    }
}
