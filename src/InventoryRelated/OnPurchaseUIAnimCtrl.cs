/*
 * Shows a bought item's sprite on an image and fires the animator's OnPurchase trigger, so the
 * purchase animation plays with that item's picture.
 */
using UnityEngine;
using UnityEngine.UI;

namespace InventoryRelated
{
    public class OnPurchaseUIAnimCtrl : MonoBehaviour
    {
        [SerializeField]
        private Animator myAnimCtrl;

        [SerializeField]
        private Image itemImage;

        public void OnPurachseUIAnimDone_UsedByAnimEvent()
        {
        }

        public void StartPurchaseUIAnim(Item item)
        {
            itemImage.sprite = item.ItemSprite;
            myAnimCtrl.SetTrigger("OnPurchase");
        }
    }
}
