/*
 * Tracks one card's flip and clear state and drives its Animator through the "Flip" and "Clear"
 * triggers. SetToDefaultBackSide must run before anything else, because it lazily caches the
 * Animator and Button. Flip starts a turn from Back or Front and raises the start-of-flip event at
 * once. OnFlipAnimFinished completes the turn and raises the face-up or face-down event. ClearCard
 * moves a face-up card into Clearing, and OnCardFinishClear moves it to Hidden.
 */
using UnityEngine;
using UnityEngine.UI;

namespace MiniGameRelated
{
    public class FlipCardSingleCtrl : MonoBehaviour
    {
        private enum FlipCardPhase
        {
            Back,
            FlippingToFront,
            Front,
            FlippingToBack,
            Clearing,
            Hidden,
        }
        private FlipCardPhase myCardPhase;

        private Animator myAC;
        private Button myBtn;
        public Image myFrontImg;
        public int myFrontID;

        /// <summary>
        /// Listeners receive this card as the sender.
        /// </summary>
        public System.EventHandler onCardStartingFlippingToFrontHandler;
        public System.EventHandler onCardFlippedToFrontHandler;
        public System.EventHandler onCardFlippedToBackHandler;

        private bool isStarted;
        private bool hasFlipSound;

        private void Init()
        {
            myAC = GetComponent<Animator>();
            myBtn = GetComponent<Button>();
            isStarted = true;
        }

        public void SetToDefaultBackSide()
        {
            if (!isStarted)
            {
                Init();
            }

            myCardPhase = FlipCardPhase.Back;
        }

        public void SetHasFlipSound(bool has_flip_sound)
        {
            hasFlipSound = has_flip_sound;
        }

        /// <summary>
        /// Enabling applies only to a card in the Back phase, while disabling applies in any phase.
        /// </summary>
        public void SetCardInteractable(bool b)
        {
            if(b)
            {
                if (myCardPhase == FlipCardPhase.Back)
                {
                    myBtn.interactable = true;
                }
            }

            else
            {
                myBtn.interactable = false;
            }
        }

        /// <summary>
        /// Calls made mid-flip or in the Clearing or Hidden phase do nothing. The start event is
        /// raised while the phase is already FlippingToFront.
        /// </summary>
        public void Flip()//Flip is triggered by Button.
        {
            if(myCardPhase == FlipCardPhase.Back)
            {
                myCardPhase = FlipCardPhase.FlippingToFront;
                myAC.SetTrigger("Flip");

                if (hasFlipSound)
                {
                    SoundRelated.SoundEfxManager.Instance.PlaySoundEfx(SoundRelated.SoundEfxCode.OpenSecondaryWindow, 1f);
                }

                onCardStartingFlippingToFrontHandler?.Invoke(this, System.EventArgs.Empty);
                myBtn.interactable = false;
            }
            else if(myCardPhase == FlipCardPhase.Front)
            {
                myCardPhase = FlipCardPhase.FlippingToBack;
                myAC.SetTrigger("Flip");
            }
        }

        /// <summary>
        /// Completes the turn begun by Flip and does nothing if no flip is in progress.
        /// </summary>
        private void OnFlipAnimFinished()
        {
            if (myCardPhase == FlipCardPhase.FlippingToFront)
            {
                myCardPhase = FlipCardPhase.Front;
                onCardFlippedToFrontHandler?.Invoke(this, System.EventArgs.Empty);
            }
            else if (myCardPhase == FlipCardPhase.FlippingToBack)
            {
                myCardPhase = FlipCardPhase.Back;
                onCardFlippedToBackHandler?.Invoke(this, System.EventArgs.Empty);
            }
        }

        private void OnCardFinishClear()
        {
            myCardPhase = FlipCardPhase.Hidden;
        }

        public void ClearCard()
        {
            if (myCardPhase == FlipCardPhase.Front)
            {
                myCardPhase = FlipCardPhase.Clearing;
                myAC.SetTrigger("Clear");
            }
        }

        /// <summary>
        /// Clearing counts as cleared, so callers need not wait for the clear animation.
        /// </summary>
        public bool CheckIfCleared()
        {
            return myCardPhase == FlipCardPhase.Clearing || myCardPhase == FlipCardPhase.Hidden;
        }
    }
}
