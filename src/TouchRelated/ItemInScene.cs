/*
 * Clickable item placed in a scene. A click passes MyItem to MainUIManager only while
 * isInteractable is true. MyItem is a public field and has to be assigned before a click for the
 * UI to get a real item.
 */
using UnityEngine;
using InventoryRelated;
using UIRelated;

// 2020-09-04 this will represent a spawned item-inScene object,
// that could be removed by events or players' initiatives

namespace TouchRelated
{
    public class ItemInScene : MonoBehaviour, ClickableInterface, InteractableObjBase
    {
        public bool isInteractable;
        public Item MyItem;       
        
        [SerializeField]
        private SpriteRenderer MySpriteRenderder;
        [SerializeField]
        private UnityEngine.Rendering.SortingGroup MySortingGourp;


        public void SetData(Item item, int sorting_order =10)
        {
        }

        public void OnClick()
        {
            // A click while isInteractable is false is ignored and nothing is logged.
            if (!this.isInteractable)
            {
                return;
            }

            MainUIManager.Instance.OnItemObjClicked(this.MyItem);
        }

        private void SetupLightCtrl(Item item)
        {
        }
    }
}
