/*
 * Shows the in-scene action buttons for a selected placed object and records which one was
 * pressed. SetEnableBtn either moves the button group to the object's button position, lays out
 * the buttons for its item kind and fades them in, or fades them out. Button callbacks only store
 * a value in BtnAttempt, which other code reads and clears with ResetButtonAttempt; enabling or
 * disabling also clears it.
 */
using FastProtoCodes;
using InventoryRelated;
using UIRelated;
using UnityEngine;
using UnityEngine.EventSystems;

namespace CustomDecorationRelated {
    public class ObjMoveAtSceneUICtrl : MonoBehaviour {
        [SerializeField] GameObject btnParent;
        [SerializeField] GameObject btnRotate; //object that has rotation function
        [SerializeField] GameObject btnRetrieve;
        [SerializeField] GameObject btnDetail;
        [SerializeField] BtnAtSceneAnimCtrl myBtnAnimCtrl;
        public AtSceneButtonAttempt BtnAttempt { get; private set; } = AtSceneButtonAttempt.Inactive;
        /// <summary>
        /// Starts true so that the SetEnableBtn(false) call in Awake is not skipped and actually
        /// runs the fade-out.
        /// </summary>
        public bool IsBtnEnabled { get; private set; } = true;
        public enum AtSceneButtonAttempt {
            Inactive = 0,
            Rotate = 1,
            Retrieve = 2,
            DetialInfo = 3,
        }
        void Awake() {
            SetEnableBtn(false);
            btnParent.SetActive(true); //for animation to work
        }
        /// <summary>
        /// selected_obj must be given when enabling, and a repeated call with the same flag does
        /// nothing.
        /// </summary>
        public void SetEnableBtn(bool is_enable, ObjectMovable selected_obj = null) {
            if (this.IsBtnEnabled == is_enable) {
                return;
            }
            this.IsBtnEnabled = is_enable;
            ResetButtonAttempt();
            if (is_enable) {
                this.btnParent.transform.position = selected_obj.GetPosForAtSceneUIButton();
                ChangeDisplayMode(selected_obj.LinkedItem);
                myBtnAnimCtrl.StartFadeInAnim();
            } else {
                myBtnAnimCtrl.StartFadeOutAnim();
            }
        }
        public void ResetButtonAttempt() {
            this.BtnAttempt = AtSceneButtonAttempt.Inactive;
        }
        public void OnClickRotateButton() {
            Debug.Log("rotate button pressed");
            this.BtnAttempt = AtSceneButtonAttempt.Rotate;
        }
        public void OnClickRetrieveButton() {
            Debug.Log("retrieve button pressed");
            this.BtnAttempt = AtSceneButtonAttempt.Retrieve;
        }
        public void OnClickDetailInfoButton() {
            Debug.Log("info button pressed");
            this.BtnAttempt = AtSceneButtonAttempt.DetialInfo;
        }
        void ChangeDisplayMode(Item linked_item) {
            // Detail is always shown; the other two buttons depend on the item kind.
            btnDetail.SetActive(true);
            if (linked_item.IsLaptop) { //special case, only has rotate function
                btnRetrieve.SetActive(false);
                btnRotate.SetActive(true);
                btnRotate.transform.localPosition = Vector3.left * 0.8f;
                btnDetail.transform.localPosition = Vector3.right * 0.8f;
                return;
            }
            // Two buttons sit 0.8 units either side of the group centre, and three sit at -1.2, 0
            // and +1.2.
            if (linked_item.IsFloorFurniture) {
                btnRotate.SetActive(true);
                btnRetrieve.SetActive(true);
                btnRetrieve.transform.localPosition = Vector3.left * 1.2f;
                btnDetail.transform.localPosition = Vector3.zero;
                btnRotate.transform.localPosition = Vector3.right * 1.2f;
            } else if (linked_item.IsWallFurniture) {
                btnRotate.SetActive(false);
                btnRetrieve.SetActive(true);
                btnRetrieve.transform.localPosition = Vector3.left * 0.8f;
                btnDetail.transform.localPosition = Vector3.right * 0.8f;
            }
        }
    }
}
