/*
 * While enabled, waits for the first new touch and reports it once to
 * TitleManager.OnClickAnywhereDetected. It switches itself off first, so later touches are ignored
 * until SetEnableDetectClick(true) is called again.
 */
using UnityEngine;

namespace TitleRelated
{
    public class TitleClickDetector : MonoBehaviour
    {
        private enum WorkPhase
        {
            Inactive,
            DetectClickAnyWhere,
        }
        private WorkPhase myWorkPhase;

        // Update is called once per frame
        void Update()
        {
            if(myWorkPhase == WorkPhase.DetectClickAnyWhere)
            {
                if(Input.touchCount > 0)
                {
                    // Only the Began phase of the first touch counts, so a finger that is already
                    // held down does not trigger it.
                    if(Input.GetTouch(0).phase == TouchPhase.Began)
                    {
                        myWorkPhase = WorkPhase.Inactive;
                        TitleManager.Instance.OnClickAnywhereDetected();
                    }
                }
            }
        }

        public void SetEnableDetectClick(bool is_enable)
        {
            myWorkPhase = is_enable ? WorkPhase.DetectClickAnyWhere : WorkPhase.Inactive;
        }
    }
}
