/*
 * Toggles a bicycle light on click, with MyState -1 for off and 0 for on, and picks which light
 * shape to show from the object's facing direction.
 */
using FastProtoCodes;
using UnityEngine;

namespace CustomDecorationRelated {
    public class ObjMovInteract_eBycicleLight : ObjMovInteract_Base {
        [SerializeField] GameObject lightAssem;
        [SerializeField] GameObject shapeLightFront;
        [SerializeField] GameObject shapeLightBack;
        public bool IsLightOn { get; private set; } = false;

        protected override void RecoveryAtStart() {
            this.IsLightOn = (MyState != -1);
            this.lightAssem.SetActive(IsLightOn);
            CheckAndActivateLightShape();
        }

        public override void OnClick() {
            base.OnClick();
            this.IsLightOn = !this.IsLightOn;
            this.MyState = this.IsLightOn ? 0 : -1;
            this.lightAssem.SetActive(IsLightOn);
            CheckAndActivateLightShape();
        }

        /// <summary>
        /// Runs only at start and on click. It shows the back shape when facing right and the front
        /// shape otherwise, whether or not the light is on.
        /// </summary>
        void CheckAndActivateLightShape() {
            bool is_facing_right = TileUtilities.IsFacingRight(MyMovObj.FacingDirec);
            shapeLightFront.SetActive(!is_facing_right);
            shapeLightBack.SetActive(is_facing_right);
        }
    }
}
