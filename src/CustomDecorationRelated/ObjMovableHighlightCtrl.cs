/*
 * Fades a highlight in or out through Animator triggers, carrying out each change request a short
 * delay later in Update; IsHighlighterOn flips only when a request is carried out.
 */
using FastProtoCodes;
using UnityEngine;

namespace CustomDecorationRelated {
    public class ObjMovableHighlightCtrl : MonoBehaviour {
        Animator myAnimCtrl;
        public bool IsHighlighterOn {get; private set; } = false;
        bool hasRequestedStatusChanged = false;
        int frameCountToProcessRequest;
        void Awake() {
            myAnimCtrl = GetComponent<Animator>();
        }
        void OnEnable() {
            if (IsHighlighterOn) {
                myAnimCtrl.SetTrigger("InstantShow");
            }
        }
        void Update() {
            if (!hasRequestedStatusChanged) {
                return;
            }
            this.frameCountToProcessRequest++;
            // The counter reaches 2 on the second Update after the request, so the change lands
            // one frame late. Both triggers are reset first so that a pending opposite fade cannot
            // also fire.
            if (frameCountToProcessRequest > 1) {
                this.IsHighlighterOn = !IsHighlighterOn;
                string trigger_name = IsHighlighterOn ? "FadeIn" : "FadeOut";
                myAnimCtrl.ResetTrigger("FadeOut");
                myAnimCtrl.ResetTrigger("FadeIn");
                myAnimCtrl.SetTrigger(trigger_name);
                this.hasRequestedStatusChanged = false;
            }
        }

        public void SetEnableHighlighter(bool is_enable) {
            // Asking for the current state cancels a pending change, and asking again for the
            // other state restarts the delay.
            if (IsHighlighterOn == is_enable) {
                if (hasRequestedStatusChanged) {
                    this.hasRequestedStatusChanged = false;
                }
                return;
            }
            this.hasRequestedStatusChanged = true;
            this.frameCountToProcessRequest = 0;
        }
    }
}
