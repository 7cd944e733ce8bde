/*
 * Drives a full-screen Image's alpha from clear to opaque and back, raising events at the start,
 * at full cover and when clear again. StartMasking_ClearMaskedClear sets the phase, and each
 * Update moves alpha with MoveTowards, switching phase when an end is reached. Every write to
 * MaskAlpha also updates the Image colour and toggles its GameObject.
 */
using System;
using UnityEngine;
using UnityEngine.UI;


namespace UIRelated
{
    public class ScreenMaskCtrl : MonoBehaviour
    {
        [SerializeField] private Image myMask;
        /// <summary>
        /// Alpha change per second; with 5, each half takes 0.2 s and a full cycle about 0.4 s.
        /// </summary>
        float maskingSpeedFactor = 5f;

        float maskAlpha;

        public float MaskAlpha
        {
            get
            {   
                return maskAlpha;
            }

            private set
            {
                maskAlpha = value;
                SetMaskAlpha(maskAlpha);
            }
        }

        private WorkPhase myWorkPhase;
        private enum WorkPhase
        {
            Inactive = 0,
            ClearMaskedClear_ZeroToOne = 1,
            ClearMaskedClear_OneToZero = 2,
            ClearMasked_ZeroToOne = 3,
            MaskedClear_OneToZero = 4,
        }


        public EventHandler onMaskingStartHandler;
        public EventHandler onFullyMaskedHandler;
        public EventHandler onMaskingDoneHandler;




        void Start()
        {
            MaskAlpha = 0;
        }

        void Update()
        {
            ProcessAlphaTransition();
        }


        void OnDestroy()
        {
            onFullyMaskedHandler = null;    // @ccw: since we might create this manager every time while switching
            onMaskingDoneHandler = null;
        }








        #region -- the "transition & event" between alpha=0 & alpha=1 --

        private void ProcessAlphaTransition()
        {
            // can be try to be called in a manager

            if (myWorkPhase == WorkPhase.ClearMaskedClear_ZeroToOne)
            {
                MaskAlpha = Mathf.MoveTowards(MaskAlpha, 1f, Time.deltaTime * maskingSpeedFactor);

                // Exact comparison works because MoveTowards returns the target itself once the
                // remaining distance is within one step.
                if (MaskAlpha == 1)
                {
                    // The phase changes before the event is raised, so the fade back to clear
                    // begins on the next Update.
                    myWorkPhase = WorkPhase.ClearMaskedClear_OneToZero;
                    onFullyMaskedHandler?.Invoke(this, EventArgs.Empty);
                }
                    
            }
            else if (myWorkPhase == WorkPhase.ClearMaskedClear_OneToZero)
            {
                MaskAlpha = Mathf.MoveTowards(MaskAlpha, 0f, Time.deltaTime * maskingSpeedFactor);

                if (MaskAlpha == 0)
                {
                    myWorkPhase = WorkPhase.Inactive;
                    onMaskingDoneHandler?.Invoke(this, EventArgs.Empty);
                }
            }
        }


        public void StartMasking_ClearMaskedClear(float masking_speed_factor = 5f)
        {
            // Alpha is reset to 0 even mid-transition, so calling again restarts the cycle from
            // clear.
            MaskAlpha = 0;
            maskingSpeedFactor = masking_speed_factor;

            myWorkPhase = WorkPhase.ClearMaskedClear_ZeroToOne;
            onMaskingStartHandler?.Invoke(this, EventArgs.Empty);

        }


        public float MaskingProgress
        {
            get
            {
                if(myWorkPhase == WorkPhase.ClearMaskedClear_ZeroToOne)
                {
                    // Maps the whole cycle onto 0..1: alpha 0.5 while darkening gives 0.25, alpha
                    // 0.5 while clearing gives 0.75; outside a cycle it is 0.
                    return MaskAlpha / 2f;  // from 0% to 50%
                }
                else if (myWorkPhase == WorkPhase.ClearMaskedClear_OneToZero)
                {
                    return (1f - MaskAlpha / 2f);  // from 100% to 50%
                }

                return 0f;
            }
        }




        public void SetMaskAlpha(float attempt_a)
        {
            Color c = myMask.color;
            c.a = attempt_a;
            myMask.color = c;


            // deactivate this gameObject when a == 0
            bool is_zero = attempt_a == 0;
            // SetActive is called only when the state must change: zero alpha hides the mask
            // object, any other alpha shows it.
            if (myMask.gameObject.activeSelf == is_zero)
            {
                myMask.gameObject.SetActive(!is_zero);
            }
        }


        #endregion












    }// end of class
}
