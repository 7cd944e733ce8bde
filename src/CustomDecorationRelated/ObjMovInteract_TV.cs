/*
 * Cycles a TV through off and its animation channels on each click. MyState is -1 for off or the
 * index of the current channel, and the light and animation display are rebuilt from that value at
 * start.
 */
using FastProtoCodes;
using SpineAnimRelated;
using UnityEngine;

namespace CustomDecorationRelated {
    public class ObjMovInteract_TV : ObjMovInteract_Base {
        [SerializeField] GameObject lightAssem;
        [SerializeField] SpineAnimCtrl_List tvAnimCtrl;
        public bool IsTVOn { get; private set; } = false;

        protected override void RecoveryAtStart() {
            UpdateTvDisplay();
        }
        void CycleChannels() {
            // With MaxNodeCount 3, successive clicks run the state through -1, 0, 1 and 2, then
            // back to -1.
            this.MyState++;
            if (this.MyState >= tvAnimCtrl.MaxNodeCount) {
                this.MyState = -1;
            }
            UpdateTvDisplay();
        }
        void UpdateTvDisplay() {
            this.IsTVOn = (MyState != -1);
            this.lightAssem.SetActive(IsTVOn);
            this.tvAnimCtrl.gameObject.SetActive(IsTVOn);
            if (IsTVOn) {
                tvAnimCtrl.UpdateCurAnimId(MyState);
            }
        }

        public override void OnClick() {
            base.OnClick();
            CycleChannels();
        }
    }
}
