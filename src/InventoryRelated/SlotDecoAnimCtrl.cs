/*
 * Plays fade-in and fade-out animations for a slot's confirm step. It raises
 * onConfirmAnimDoneHandler when an animation event calls OnConfirmingAnimDone_UsedByAnimEvent.
 */
using System;
using UnityEngine;


namespace InventoryRelated
{
    public class SlotDecoAnimCtrl : MonoBehaviour
    {
        [SerializeField] Animator myAnimCtrl;
        public EventHandler onConfirmAnimDoneHandler;


        private void OnDestroy()
        {
            // Dropping subscribers on destroy releases the references the event holds.
            onConfirmAnimDoneHandler = null;

        }


        public void StartConfirmingAnim()
        {
            // Resetting the opposite trigger first stops a pending fade-out from firing after the
            // fade-in.
            myAnimCtrl.ResetTrigger("FadeOut");
            myAnimCtrl.SetTrigger("FadeIn");
        }


        public void OnConfirmingAnimDone_UsedByAnimEvent()
        {
            onConfirmAnimDoneHandler?.Invoke(this, EventArgs.Empty);
        }


        public void StartCancelConfirmingAnim()
        {
            myAnimCtrl.ResetTrigger("FadeIn");
            myAnimCtrl.SetTrigger("FadeOut");
        }
    }
}
