/*
 * Turns a click on a placed object outside decoration mode into a button pop-up, but only when the
 * touch that follows is a short, still tap. OnClick arms the watch and resets the timer. Update
 * follows the first touch until it moves or ends. OnValidBtnClick then asks
 * MovObjBtnInNonDecoManager to fade in the buttons for this object.
 */
using FastProtoCodes;
using InventoryRelated;
using UnityEngine;
using UnityEngine.EventSystems;

namespace CustomDecorationRelated {
    public class ObjMovInteract_NonDecoBtn : ObjMovInteract_Base {
        enum WorkPhase {
            Inactive = 0,
            JustClicked = 1,
        }
        float timeThresholdForClick = 0.3f;
        WorkPhase myWorkPhase = WorkPhase.Inactive;
        float timeAccWhileStationary = 0;
        protected override void Update() {
            if (myWorkPhase == WorkPhase.Inactive) {
                return;
            }
            if (Input.touchCount == 0) {
                return;
            }
            Touch temp_touch = Input.GetTouch(0);
            if (temp_touch.phase == TouchPhase.Moved) {
                myWorkPhase = WorkPhase.Inactive;
            } else if (temp_touch.phase == TouchPhase.Stationary) {
                // Only frames in the Stationary phase count. With the 0.3 s threshold, a still
                // hold of 0.2 s before release is a click and 0.4 s is not; any movement cancels
                // the click.
                timeAccWhileStationary += Time.deltaTime;
            } else if (temp_touch.phase == TouchPhase.Ended) {
                if (timeAccWhileStationary <= timeThresholdForClick) {
                    OnValidBtnClick();
                }
                myWorkPhase = WorkPhase.Inactive;
            }
        }

        protected virtual void OnValidBtnClick() {
            Debug.Log("obj clicked: " + MyMovObj.name);
            MovObjBtnInNonDecoManager.Instance.FadeInButton(MyMovObj);
        }

        public override void OnClick() {
            base.OnClick();
            myWorkPhase = WorkPhase.JustClicked;
            timeAccWhileStationary = 0;
        }
    }
} //name space
