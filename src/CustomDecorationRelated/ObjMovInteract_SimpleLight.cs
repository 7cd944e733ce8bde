/*
 * Toggles a light object on click and stores the result in MyState, where -1 means off and 0 means
 * on, so a restored state relights it at start.
 */
using FastProtoCodes;
using UnityEngine;

namespace CustomDecorationRelated {
    public class ObjMovInteract_SimpleLight : ObjMovInteract_Base {
        [SerializeField] GameObject lightAssem;
        public bool IsLightOn { get; private set; } = false;
        protected override void RecoveryAtStart() {
            this.IsLightOn = (MyState != -1);
            this.lightAssem.SetActive(IsLightOn);
        }

        public override void OnClick() {
            base.OnClick();
            this.IsLightOn = !this.IsLightOn;
            this.MyState = this.IsLightOn ? 0 : -1;
            this.lightAssem.SetActive(IsLightOn);
        }
    }
}
