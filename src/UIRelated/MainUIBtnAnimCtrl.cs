using UnityEngine;

namespace UIRelated
{
    /// <summary>
    /// Shows or hides a button group. Fade requests are queued in SetVisible and their triggers are
    /// set on the next Update.
    /// </summary>
    public class MainUIBtnAnimCtrl : MonoBehaviour
    {
        public enum AnimState { Hidden, InTransition, Shown }

        [SerializeField]
        private Animator myAnimCtrl;

        [SerializeField]
        private CanvasGroup myCanvasGroup;

        /// <summary>
        /// Starts as Shown, so a first request to show is dropped and a first request to hide
        /// queues a fade out.
        /// </summary>
        private AnimState myAnimState = AnimState.Shown;

        [SerializeField]
        private bool EnableDebugLog;

        private bool hasUpdateAction;

        private bool queuedToBeVisible = true;


        private void OnAnimDone(AnimState new_state)
        {
            myAnimState = new_state;
            if (myAnimState == AnimState.Hidden) {
                SetActiveBtn(false);
            }
            else if (myAnimState == AnimState.Shown) {
                SetActiveBtn(true);
            }

            if (EnableDebugLog) Debug.Log("btn anim state is set to "+myAnimState);
        }

        public void SetVisible(bool to_be_visible, bool is_instant = false)
        {
            if (EnableDebugLog) Debug.Log("setting ui-btn as "+ to_be_visible + ", cur-state:"+myAnimState + ", is-instant?"+is_instant + ", has-update-action?"+hasUpdateAction+", queue-to-be-visible?"+queuedToBeVisible);
            
            // The instant path drops any queued fade and sets the state directly, without waiting
            // for an animation.
            if (is_instant) { //ignore all decision-making process and prev setup
                string target_trigger = to_be_visible ? "InstantlyShown" : "InstantlyHidden";
                myAnimCtrl.SetTrigger(target_trigger);

                myAnimState = to_be_visible ? AnimState.Shown : AnimState.Hidden;

                hasUpdateAction = false;
                SetActiveBtn(to_be_visible);

                return;
            }

            //check mutex with uncompleted action
            if (hasUpdateAction) {
                // Repeating the request that is already queued changes nothing.
                if (to_be_visible == queuedToBeVisible)  {
                    //same action pending
                    return;
                }
                else {
                    //mutex action; judge if state-coflict
                    if (to_be_visible && myAnimState == AnimState.Shown) {
                        // A reversal that matches the settled state cancels the queued fade
                        // instead of queuing a new one.
                        hasUpdateAction = false;
                    }
                    else if (!to_be_visible && myAnimState == AnimState.Hidden) {
                        hasUpdateAction = false;
                        SetActiveBtn(false);
                    }
                    else {
                        // Otherwise the queued direction flips, and Update fires the new trigger.
                        // Showing enables input at once.
                        if (to_be_visible) SetActiveBtn(true);
                        queuedToBeVisible = to_be_visible;
                    }
                }
            }
            else {  //no pending action; judge if state-coflict
                // With nothing queued, a request that matches the settled state is dropped.
                // InTransition matches neither state, so both directions pass.
                if (to_be_visible && myAnimState == AnimState.Shown) return;
                else if (!to_be_visible && myAnimState == AnimState.Hidden) return;

                //setup to-update
                if (to_be_visible) SetActiveBtn(true); //this is here to make the 1st frame in animation work;
                            //canvas group's alpha would be 1 by default; but we set it 0 at initialization; we start from FadeOut state by setting trigger;

                hasUpdateAction = true;
                queuedToBeVisible = to_be_visible; 
            }


            if (EnableDebugLog) Debug.Log("has update action? "+hasUpdateAction+", queued to be visible? "+queuedToBeVisible);
            
        } //end of SetVisible
        
        private void SetActiveBtn(bool is_active)
        {
            // Interactable and raycast blocking always change together, so a hidden group neither
            // reacts to clicks nor swallows them.
            myCanvasGroup.interactable = is_active;
            myCanvasGroup.blocksRaycasts = is_active;
        }

        private void Update()
        {
            if (hasUpdateAction) { //do not set hasUpdateAction here; set it before animation triggered; if put here, the animation trigger might be skipped;
                hasUpdateAction = false;

                //setup parameters
                string new_trigger_param = queuedToBeVisible ? "FadeIn" : "FadeOut";
                // Resetting the opposite trigger first keeps a stale request from firing a second
                // fade.
                string old_trigger_param = queuedToBeVisible ? "FadeOut" : "FadeIn";

                //reset triggers of animCtrl
                myAnimCtrl.ResetTrigger(old_trigger_param);
                myAnimCtrl.SetTrigger(new_trigger_param);

                // After this, SetVisible treats the group as neither shown nor hidden until
                // another call sets the state.
                myAnimState = AnimState.InTransition;

                if (EnableDebugLog) Debug.Log("setting trigger:" + new_trigger_param + ", of "+name);
            }
        }


    } //end of cs class
} //end of namespace
