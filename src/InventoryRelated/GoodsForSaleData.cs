/*
 * Prefab data for goods shown for sale: one collider outline and one sprite renderer shared by
 * several items, each mapped to its own sprite. GoodsForSaleAtScene reads the outline, then asks
 * for the sprite transform after this object has swapped in the sprite for the requested item id.
 */
using System;
using UnityEngine;

namespace InventoryRelated
{
    public class GoodsForSaleData : MonoBehaviour
    {
        [Serializable]
        public class ItemNode
        {
            public Item linkedItem;

            public Sprite linkedSprite;
        }

        [SerializeField]
        private ItemNode[] supportedItems;

        [SerializeField]
        private PolygonCollider2D myCollider;

        [SerializeField]
        private SpriteRenderer myRenderer;

        public bool CheckIfSuppportsItemId(int item_id)
        {
            foreach (var itemNode in supportedItems)
            {
                if (itemNode.linkedItem.ItemID == item_id)
                {
                    return true;
                }
            }

            return false;
        }

        public Vector2[] GetMyColliderPoints()
        {
            // Falls back to this object's own collider on first use when none was assigned.
            if (myCollider == null)
            {
                myCollider = GetComponent<PolygonCollider2D>();


            }

            return myCollider.points;
        }

        private Sprite FindSpriteWithItemId(int item_id)
        {
            foreach (var itemNode in supportedItems)
            {
                if (itemNode.linkedItem.ItemID == item_id)
                {
                    return itemNode.linkedSprite;
                }
            }

            Debug.LogError("cannot find item-id " + item_id + " in the nodes of " + this.name);
            return null;
        }

        /// <summary>
        /// Changes the shared renderer's sprite in place before returning the first child. An
        /// unknown id logs an error and leaves the previous sprite showing.
        /// </summary>
        public Transform GetMyUpdatedSpriteTrans(int item_id)
        {
            if (myRenderer != null)
            {
                Sprite tmpSpr = FindSpriteWithItemId(item_id);
                if (tmpSpr != null)
                {
                    myRenderer.sprite = tmpSpr;
                }
            }


            return transform.GetChild(0);
        }

       





    }
}
