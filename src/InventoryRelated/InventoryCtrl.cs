/*
 * Keeps the player's inventory as a list of item elements, one per distinct ItemID, each with a
 * count. Adding and removing look up the element by ItemID, change its count or the list, log the
 * result and then raise onItemChangedHandler so listeners can refresh. Queries scan the same list.
 * The save pair turns the list into a SaveItemElement array and rebuilds it from one, replacing
 * whatever was held.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace InventoryRelated
{
    public class InventoryCtrl
    {
        /// <summary>
        /// Order follows first acquisition, and export keeps that order.
        /// </summary>
        public List<ItemElement> MyItemElemList { get; private set; }

        public EventHandler onItemChangedHandler;

        public InventoryCtrl()
        {
            MyItemElemList = new List<ItemElement>();
        }

        public void AddOneItem(Item item, int add_amount = 1)
        {
            // This is a linear search by ItemID. There is at most one element per ID because a new
            // element is added only when this search finds none.
            var existing_elem = MyItemElemList.Find(x => x.MyItem.ItemID == item.ItemID);

            int final_amount = add_amount;

            if(existing_elem == null)
            {
                ItemElement _elem = new ItemElement(item);
                _elem.ItemCount = add_amount;

                MyItemElemList.Add(_elem);
            }
            else
            {
                // An existing element grows one step at a time through AddOneCount, and
                // final_amount holds what the last call returned; adding 3 calls it three times.
                for (int i = 0; i < add_amount; i++)
                    final_amount = existing_elem.AddOneCount();
            }

            Debug.Log("an item (" + item.ItemNameInGame + ") is added by " + add_amount + ". Current amount = " + final_amount);
            
            // The event is raised after the list is updated, so handlers see the new state.
            onItemChangedHandler?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// return true if this method finds and removes the item. return false if item cannot be found
        /// </summary>
        /// <param name="item_id"></param>
        /// <returns></returns>
        public bool RemoveOneItem(int item_id)
        {
            var existing_elem = MyItemElemList.Find(x => x.MyItem.ItemID == item_id);

            if (existing_elem == null)
            {
                Debug.LogError("attempting to remove an item (" + item_id + ") but doesnot exist.");
                return false;
            }

            int final_amount = 0;

            // At a count of 1 the whole element is removed and the log reports 0; a count of 4
            // becomes 3 and the element stays listed.
            if (existing_elem.ItemCount == 1)
            {
                MyItemElemList.Remove(existing_elem);
            }
            else
            {
                existing_elem.ItemCount--;
                final_amount = existing_elem.ItemCount;
            }

            Debug.Log("an item (" + item_id + ") is removed by one. Current amount = " + final_amount + ", elem-list#:" + MyItemElemList.Count);

            onItemChangedHandler?.Invoke(this, EventArgs.Empty);

            return true;
        }


        /// <summary>
        /// Counts elements, not units. One furniture element holding 3 units plus one non-furniture
        /// element gives 2, or 1 when consider_furniture_only is true.
        /// </summary>
        public int GetItemElemCount(bool consider_furniture_only = false)
        {
            int res = 0;
            foreach(var e in MyItemElemList)
            {
                if(e.MyItem.IsFurniture == false && consider_furniture_only) { continue; }
                res++;
            }

            return res;
        }

        /// <summary>
        /// Returns 0 rather than failing when the item was never acquired or has been fully
        /// removed.
        /// </summary>
        public int GetTheCountsOfCertainItem(int item_id)
        {
            var existing_elem = MyItemElemList.Find(x => x.MyItem.ItemID == item_id);
            if(existing_elem == null)
            {
                return 0;
            }

            return existing_elem.ItemCount;
        }

        public List<Item> GetTheListOfAllBedItem()
        {
            List<Item> list_to_be_return = new List<Item> ();
            foreach( var _elem in  MyItemElemList)
            {
                if(_elem.MyItem.IsBed == false) { continue; }
                list_to_be_return.Add( _elem.MyItem );
            }

            return list_to_be_return;
        }

        /// <summary>
        /// -1 marks an item that is not in the inventory.
        /// </summary>
        public int GetLastAcquiredXdayOfCertainItem(int item_id)
        {
            var existing_elem = MyItemElemList.Find(x => x.MyItem.ItemID == item_id);
            if(existing_elem == null)
            {
                return -1;
            }

            return existing_elem.LastAcquiredXday;
        }

        #region Save-Load

        public SaveItemElement[] ExportSaveItemElementList()
        {
            int elem_count = MyItemElemList.Count;
            // An empty inventory exports null rather than an empty array. LoadSaveItemElementList
            // treats null as empty, so the round trip still ends with no elements.
            if (elem_count == 0)
            {
                return null;
            }

            SaveItemElement[] save_list = new SaveItemElement[elem_count];
            for(int i = 0; i < elem_count; ++i)
            {
                save_list[i] = new SaveItemElement(MyItemElemList[i]);
            }

            return save_list;
        }

        /// <summary>
        /// return the number of loaded elements in total
        /// </summary>
        /// <param name="saved_elems"></param>
        /// <returns></returns>
        public int LoadSaveItemElementList(SaveItemElement[] saved_elems)
        {
            //the number of loaded elements
            int count_to_be_return = 0;

            // The list is cleared before the null check, so loading null or an empty array leaves
            // an empty inventory instead of keeping the old one.
            MyItemElemList.Clear();

            if (saved_elems == null)
            {
                return count_to_be_return;
            }

            int arr_count = saved_elems.Length;
            for (int i = 0; i < arr_count; ++i)
            {
                // Loading raises no onItemChangedHandler event.
                var re_constructed_item_elem = new ItemElement(saved_elems[i]);
                MyItemElemList.Add(re_constructed_item_elem);

                count_to_be_return++;
            }

            return count_to_be_return;
        }

        #endregion

        public void DebugPrintItemCount()
        {
            Debug.Log("inventory item count: " + MyItemElemList.Count);
        }
    }
}
