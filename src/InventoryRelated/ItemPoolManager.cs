/*
 * Loads item definitions and related asset collections from Resources once, in Awake. It serves
 * lookups by item id and random picks of purchasable items. Items and movable objects go into
 * dictionaries keyed by id, while surface-paper, goods and bedding assets stay in lists searched
 * in load order for the first match. Each getter logs an error and returns null when nothing
 * matches. With onlyLoadItems set, loading stops after the items and the other collections stay
 * null.
 */
using System.Collections.Generic;
using UnityEngine;
using CustomDecorationRelated;

namespace InventoryRelated
{
    public class ItemPoolManager : MonoBehaviour
    {
        /// <summary>
        /// Keyed by Item.ItemID; when two assets share an id, the one loaded first is kept.
        /// </summary>
        Dictionary<int, Item> ItemSet;
        /// <summary>
        /// Keyed by the id of each movable object's linked item.
        /// </summary>
        Dictionary<int, ObjectMovable> MovObjSet;
        List<SurfPaperElem> SurfElemList;
        List<GoodsForSaleData> GoodsDataList;
        List<BeddingObj> BeddingObjList;
        [SerializeField]
        private Item itemNoneOption;
        [SerializeField]
        private bool onlyLoadItems;

        public static ItemPoolManager Instance { get; private set; }
        public int ItemNoneOptionId { get { return itemNoneOption.ItemID; } }

        private void Awake()
        {
            if (Instance == null)
            {
                Instance = this;
            }
            else if (Instance != this)
            {
                Destroy(gameObject);
            }
            // Loading in Awake makes the pool ready before the Start methods of objects loaded
            // with it.
            LoadAllItems();
        }

        void LoadAllItems()
        {

            Object[] items = Resources.LoadAll("ItemPool", typeof(Item));
            ItemSet = new Dictionary<int, Item>();
            for (int i = 0; i < items.Length; i++)
            {
                Item elem = items[i] as Item;
                try
                {
                    // Dictionary.Add throws on a repeated id. The exception is caught and logged,
                    // so loading goes on and the earlier item stays.
                    ItemSet.Add(elem.ItemID, elem);
                }
                catch (System.Exception ex)
                {
                    Debug.LogError(ex.ToString());
                    Debug.LogError("most probably wrong item-id (" + elem.ItemID + ") in item:" + elem.name);
                }
            }
            if (onlyLoadItems)
            {
                Debug.Log("Loaded: " + ItemSet.Count + " items (scr-obj) from ItemPool. ");
                return;
            }

            items = Resources.LoadAll("MovableObjPool", typeof(ObjectMovable));
            MovObjSet = new Dictionary<int, ObjectMovable>();
            for (int i = 0; i < items.Length; i++)
            {
                ObjectMovable elem = items[i] as ObjectMovable;
                // This Add has no catch, so a repeated linked item id throws out of Awake before
                // the remaining pools load.
                MovObjSet.Add(elem.LinkedItem.ItemID, elem);
            }

            items = Resources.LoadAll("SurfPaperPool", typeof(SurfPaperElem));
            SurfElemList = new List<SurfPaperElem>();
            for (int i = 0; i < items.Length; i++)
            {
                SurfPaperElem elem = items[i] as SurfPaperElem;
                SurfElemList.Add(elem);
            }

            items = Resources.LoadAll("GoodsPool", typeof(GoodsForSaleData));
            GoodsDataList = new List<GoodsForSaleData>();
            for (int i = 0; i < items.Length; i++)
            {
                GoodsForSaleData elem = items[i] as GoodsForSaleData;
                GoodsDataList.Add(elem);
            }

            items = Resources.LoadAll("BeddingObjPool", typeof(BeddingObj));
            BeddingObjList = new List<BeddingObj>();
            for (int i = 0; i < items.Length; i++)
            {
                BeddingObj elem = items[i] as BeddingObj;
                BeddingObjList.Add(elem);
            }

            Debug.Log("Loaded: " + ItemSet.Count + " items (scr-obj) from ItemPool, " + MovObjSet.Count + " movable-obj from movable-obj-pool");

        }
        //-----------------------
        public Item GetOneItemByID(int item_id)
        {
            Item temp;
            // TryGetValue leaves temp null on a miss, so the null check also covers unknown ids.
            ItemSet.TryGetValue(item_id, out temp);
            if (temp == null)
            {
                Debug.LogError("Item-id:" + item_id + " does not exist.");
            }
            return temp;
        }
        public ObjectMovable GetOneMovableObjectByID(int item_id)
        {
            ObjectMovable temp;
            MovObjSet.TryGetValue(item_id, out temp);
            if (temp == null)
            {
                // The item lookup only improves the message. For an unknown id it logs its own
                // error too, and the id itself is printed.
                Item linked_item = GetOneItemByID(item_id);
                Debug.LogError("mov-obj with item:" + (linked_item != null ? linked_item.name : item_id.ToString()) + " can not be found.");
            }
            return temp;
        }
        public SurfPaperElem GetOneSurfPaperElemByItemID(int item_id)
        {
            // An asset may support several ids; the first one in load order that supports the id
            // wins. The goods and bedding getters below search the same way.
            SurfPaperElem elem = SurfElemList.Find(x => x.CheckIfSupportsItemID(item_id));
            if (elem == null)
            {
                Debug.LogError("surf with item-id:" + item_id + " cannot be found.");
            }
            return elem;
        }
        public GoodsForSaleData GetGoodsDataByItemID(int item_id)
        {
            GoodsForSaleData elem= GoodsDataList.Find(x => x.CheckIfSuppportsItemId(item_id));
            if (elem == null)
            {
                Debug.LogError("goods with item-id:" + item_id + " cannot be found.");
            }
            return elem;
        }
        public BeddingObj GetBeddingObjByItemIdAndSide(int item_id, bool is_for_front)
        {
            // Bedding matches on both the item id and the front or back side.
            BeddingObj elem = BeddingObjList.Find(x => x.CheckIfIamMatched(item_id, is_for_front));
            if (elem == null)
            {
                Debug.LogError("bedding obj id:" + item_id + ", front?"+is_for_front+" cannot be found.");
            }
            return elem;
        }

        //-------------------------------------
        //Item generation related:
        //--------------------

        public Item GenerateOneRandomRetailerProduct(ItemTypeTag[] or_requirement, bool check_inventory=true)
        {
            // Skips items not for sale and, when check_inventory is set, IsOthers items the player
            // already owns. A null or_requirement means no tag filter; otherwise one matching tag
            // is enough. An empty array lets nothing through, so the method returns null.
            List<Item> candidate_list = new List<Item>();
            foreach (var elem in ItemSet)
            {
                Item item = elem.Value;
                if (item.IsNotForSale) { continue; }
                if (item.IsOthers && check_inventory && PlayerDataManager.Instance.GetTheCountsOfCertainItem(item.ItemID)>0) { continue; }
                if (or_requirement != null)
                {
                    bool substisfied = false;
                    foreach(var one_tag in or_requirement)
                    {
                        if (item.CheckIfMyTagsContain(one_tag))
                        {
                            substisfied = true;
                            break;
                        }
                    }
                    if (!substisfied) { continue; }
                }
                candidate_list.Add(item);
            }
            int count= candidate_list.Count;
            if (count == 0) { return null; }
            // The integer overload of Random.Range excludes its upper bound, so each index from 0
            // to count-1 is equally likely.
            int index_to_access = Random.Range(0, count);
            return candidate_list[index_to_access];
        }

        /// <summary>
        /// Picks up to three distinct for-sale items, always applying the ownership filter. Slots
        /// with no candidate left stay null: two candidates give [x, y, null] and none give three
        /// nulls.
        /// </summary>
        private Item[] GenerateRetailerProducts()
        {
            Item[] three_products = new Item[3];
            List<Item> candidate_list = new List<Item>();
            foreach (var elem in ItemSet)
            {
                Item item = elem.Value;
                if (item.IsNotForSale) { continue; }
                if (item.IsOthers && PlayerDataManager.Instance.GetTheCountsOfCertainItem(item.ItemID)>0) { continue; }
                candidate_list.Add(item);
            }
           
            int count= candidate_list.Count;
            int[] three_indeces = AssignRandomIndeces(count);
            for(int i=0;i<3;i++)
            {
                int temp_index = three_indeces[i];
                three_products[i] = temp_index < 0 ? null : candidate_list[temp_index];
            }
            return three_products;
        }

        /// <summary>
        /// Draws distinct indices, redrawing on a collision. The bound i &lt; count guarantees an
        /// unused index exists, so the inner loop ends. Unfilled slots keep -1.
        /// </summary>
        private int[] AssignRandomIndeces(int count)
        {
            int[] three_temp_index = new int[] { -1, -1, -1 };
            for (int i = 0; i < 3 && i < count; i++)
            {
                bool need_to_search_again = true;
                int new_index = 0;
                while (need_to_search_again)
                {
                    new_index = Random.Range(0, count);
                    need_to_search_again = false;
                    for (int k = 0; k < i; k++)
                    {
                        if (new_index == three_temp_index[k])
                        {
                            need_to_search_again = true;
                            break;
                        }
                    }
                }
                three_temp_index[i] = new_index;
            }
            return three_temp_index;
        }
    }
}
