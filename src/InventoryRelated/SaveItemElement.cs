/*
 * Serializable inventory record that copies an item element's id, count, last acquired date and
 * LastAcquiredXday. The parameterless constructor leaves every field at its default of 0 or
 * DateTime.MinValue.
 */
using System;
using UnityEngine;

namespace InventoryRelated
{
    [System.Serializable]
    public class SaveItemElement
    {
        public int itemId;
        public int itemCount;
        public DateTime lastAcquiredDate;
        public int LastAcquiredXday;

        public SaveItemElement(ItemElement item_elem)
        {
            this.itemId = item_elem.MyItem.ItemID;
            this.itemCount = item_elem.ItemCount;
            this.lastAcquiredDate = item_elem.LastAcquiredDate;
            this.LastAcquiredXday = item_elem.LastAcquiredXday;
        }

        public SaveItemElement()
        {

        }
    }
}
