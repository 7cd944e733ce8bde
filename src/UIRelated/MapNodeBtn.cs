/*
 * A map button that reports its target subscene ID to MainUIManager and then raises its own
 * clicked event.
 */
using UnityEngine;

namespace UIRelated
{
	public class MapNodeBtn : MonoBehaviour
	{
		public int targetSubsceneID;

        public System.EventHandler onMapNodeClickedHandler;

        public void OnMyAssociatedButtonIsClicked()
        {
            MainUIManager.Instance.OnMapNodeButtonIsClicked(targetSubsceneID);
            onMapNodeClickedHandler?.Invoke(this, System.EventArgs.Empty);
        }


    } //end of cs class
} //end of namespace
