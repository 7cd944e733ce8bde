/*
 * Puts an item for sale into the scene as a clickable sprite with a matching trigger outline, and
 * reports clicks to the main UI manager. Floor furniture, carpets and wall furniture take their
 * outline, sprite and vertical offset from a temporary copy of the pooled movable object. Surface
 * papers, food and other goods use a GoodsForSaleData prefab instead. The listener class forwards
 * pointer-exit events from a UI element to its subscribers.
 */
using TouchRelated;
using UIRelated;
using UnityEngine;
using UnityEngine.Rendering;

namespace InventoryRelated
{
    public class Listener_PanelOnLeave : MonoBehaviour, UnityEngine.EventSystems.IPointerExitHandler
    {
        public System.EventHandler onPointerExitHandler;

        private void OnDestroy()
        {
            onPointerExitHandler = null;
        }

        public void OnPointerExit(UnityEngine.EventSystems.PointerEventData eventData)
        {
            onPointerExitHandler?.Invoke(this, System.EventArgs.Empty);
        }

       
    }





    public class GoodsForSaleAtScene : MonoBehaviour, ClickableInterface, InteractableObjBase
    {
        public Item LinkedItem { get; private set; }

        [SerializeField]
        private SortingGroup mySortingGroup;

        [SerializeField]
        private PolygonCollider2D myCollider;

        /// <summary>
        /// Returns false, leaving collider, sprite and position untouched, when the item's category
        /// or id has no source; LinkedItem is still set in that case.
        /// </summary>
        public bool Initialize(Item selected_item, Vector2 xy_pos, int sorting_order = 120)
        {
            this.LinkedItem = selected_item;

            Vector2[] colPoints;
            Transform spriteTrans;

            float yBias = 0f;

            if (LinkedItem.IsFloorFurniture || LinkedItem.IsCarpet || LinkedItem.IsWallFurniture)
            {

                //find obj movable with id...
                CustomDecorationRelated.ObjectMovable references = ItemPoolManager.Instance.GetOneMovableObjectByID(LinkedItem.ItemID);
                if (references == null)
                {
                    Debug.LogError("item " + selected_item + " is not supportable for good-for-sale");
                    return false;
                }

            
                // The temporary copy is instantiated under this transform and initialized only so
                // its default end control can be read. Unity defers Destroy to the end of the
                // frame, so spriteTrans still refers to a live object when it is cloned below.
                CustomDecorationRelated.ObjectMovable tmpMovObj = Instantiate(references, transform);
                tmpMovObj.Init();
                tmpMovObj.GetDefaultEndCtrlDataForGoodsAtScene(out colPoints, out spriteTrans, out yBias);
                Destroy(tmpMovObj.gameObject);


            }
            else if (LinkedItem.IsSurfacePaper || LinkedItem.IsFood || LinkedItem.IsOthers)
            {
                //find goods..
                GoodsForSaleData references = ItemPoolManager.Instance.GetGoodsDataByItemID(LinkedItem.ItemID);
                if (references == null)
                {
                    Debug.LogError("item " + selected_item.name + " is not supportable for good-for-sale");
                    return false;
                }

                //Get edge points
                colPoints = references.GetMyColliderPoints();

                //Get sprite
                spriteTrans = references.GetMyUpdatedSpriteTrans(LinkedItem.ItemID);
            }
            else
            {
                Debug.LogError("item " + selected_item + " is not supportable for good-for-sale");
                return false;
            }

            // The same offset moves the outline here and the sprite below, keeping the clickable
            // area on the picture; yBias 0.5 lifts every collider point and the sprite by 0.5.
            // Goods from GoodsForSaleData keep yBias at 0.
            if (yBias != 0f)
            {
                for (int i = 0; i < colPoints.Length; i++)
                {
                    colPoints[i].y += yBias;
                }
            }

            myCollider.points = colPoints;


           Transform tmpGoodsSpr= Instantiate(spriteTrans, transform);


            // The clone's local position is set explicitly so the offset is added to the source's
            // local position.
            Vector3 newSpriteLpos = spriteTrans.localPosition + Vector3.up * yBias;

            tmpGoodsSpr.localPosition = newSpriteLpos;
            tmpGoodsSpr.localScale = spriteTrans.localScale;

            // Assigning a Vector2 sets this object's world z to 0.
            transform.position = xy_pos;
            mySortingGroup.sortingOrder = sorting_order;

            return true;
        }

        public void OnClick()
        {

            Debug.Log(this.name + ": I am clicked. item:" + LinkedItem?.ToString());

            MainUIManager.Instance.OnItemObjClicked(LinkedItem);
        }

       



    }
}
