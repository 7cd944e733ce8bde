/*
 * Holds the select state of one card of another card type. SetToDefaultIdle must be called first,
 * because it lazily caches the Animator and Button. SelectCard and UnselectCard switch between
 * Idle and Selected, and OnCardFinishClear sets Hidden.
 */
using UnityEngine;
using UnityEngine.UI;

namespace MiniGameRelated
{
    public class LianlianCardSingleCtrl : MonoBehaviour
    {
        private enum LianCardPhase
        {
            Idle,
            Selected,
            Clearing,
            Hidden,
        }
        private LianCardPhase myCardPhase;

        private Animator myAC;
        private Button myBtn;
        public Image myFrontImg;
        public int myFrontID;

        private bool isStarted;

        private void Init()
        {
            myAC = GetComponent<Animator>();
            myBtn = GetComponent<Button>();
            isStarted = true;
        }

        public void SetToDefaultIdle()
        {
            if (!isStarted)
            {
                Init();
            }

            myCardPhase = LianCardPhase.Idle;
        }

        /// <summary>
        /// Each transition fires its animator trigger only from the matching phase, so a repeated
        /// select or unselect has no effect.
        /// </summary>
        public void SelectCard()
        {
            if(myCardPhase == LianCardPhase.Idle)
            {
                myCardPhase = LianCardPhase.Selected;
                myAC.SetTrigger("Select");
            }
        }

        public void UnselectCard()
        {
            if (myCardPhase == LianCardPhase.Selected)
            {
                myCardPhase = LianCardPhase.Idle;
                myAC.SetTrigger("Unselect");
            }
        }

        private void OnCardFinishClear()
        {
            myCardPhase = LianCardPhase.Hidden;
        }
    }
}
