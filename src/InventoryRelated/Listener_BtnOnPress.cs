/*
 * Raises OnBtnPressedHandler as soon as the pointer goes down on this UI element, not on release.
 * All subscribers are dropped when the object is destroyed.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace InventoryRelated
{
    public class Listener_BtnOnPress : MonoBehaviour, IPointerDownHandler
    {
        public System.EventHandler OnBtnPressedHandler;

        private void OnDestroy()
        {
            OnBtnPressedHandler = null;
        }

        public void OnPointerDown(PointerEventData pointerEventData)
        {
            OnBtnPressedHandler?.Invoke(this, System.EventArgs.Empty);
        }
    }
}
