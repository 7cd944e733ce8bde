/*
 * Asset table mapping a global animation id to the items to remove when that animation is
 * activated. A lookup scans the nodes in order and stops at the first node with a matching id.
 */
using System.Collections.Generic;
using UnityEngine;

namespace InventoryRelated
{
    [CreateAssetMenu(fileName = "NpcAnimToItemTable", menuName = "Dialogue/New NPC Anim-Item Table")]
    public class NpcAnimToRemovItemTable : ScriptableObject
    {
        [System.Serializable]
        public class AnimToItemNode
        {
            public int globalAnimId;
            public Item[] itemsToRemove;

            public List<Item> GetItemsToRemoveForThisAnim()
            {
                List<Item> item_list = new List<Item>();

                // A null array yields an empty list. The list is new on each call, so changing it
                // leaves the asset's array untouched.
                if (itemsToRemove != null)
                {
                    foreach (Item item_to_add in itemsToRemove)
                    {
                        item_list.Add(item_to_add);
                    }
                }

                return item_list;
            }
        }

        [SerializeField]
        AnimToItemNode[] myNodes;

        public List<Item> FindItemsToRemoveWhenGivenAnimIsActivated(int global_anim_id)
        {
            List<Item> items_to_remove = new List<Item>();

            foreach (AnimToItemNode item_node in myNodes)
            {
                if (item_node.globalAnimId == global_anim_id)
                {
                    items_to_remove = item_node.GetItemsToRemoveForThisAnim();
                    break;
                }
            }

            // An id with no matching node returns an empty list, never null.
            return items_to_remove;
        }
    }

}
