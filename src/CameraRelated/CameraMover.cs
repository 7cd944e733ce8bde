/*
 * Moves the camera horizontally over time from where it is now to a target position along a sine
 * curve, then reports that the motion is done. PrepareForCameraMoving records the start and
 * target, resets progress and hides the main UI. Each Update then advances progress toward 1 and
 * sets the camera's x. At 1 the mover goes idle, resets the camera's first hit position and raises
 * onCameraMotionDoneHandler. cameraCtrl is assigned in Start, so PrepareForCameraMoving needs
 * Start to have run first.
 */
using System;
using UnityEngine;

namespace CameraRelated {
    public class CameraMover : MonoBehaviour
    {
        private enum WorkPhase
        {
            Idle,
            Moving
        }

        private Vector3 cameraStartPos;
        private Vector3 cameraTargetPos;
        private float moveProgress;
        /// <summary>
        /// Progress per second: 1 finishes a move in one second, and 0.5 takes two seconds.
        /// </summary>
        public float moveSpeedFactor = 1;
        private CameraCtrl cameraCtrl;
        private WorkPhase myWorkPhase;

        public EventHandler onCameraMotionDoneHandler;


        void Start()
        {
            this.myWorkPhase = WorkPhase.Idle;
            this.cameraCtrl = MainManager.Instance.MyCamera;
        }

        void Update()
        {
            UpdateCameraMovement();
        }

        void UpdateCameraMovement()
        {
            if (this.myWorkPhase == WorkPhase.Moving)
            {
                // MoveTowards stops exactly at 1.0, so the equality test below is reached and the
                // move ends.
                this.moveProgress = Mathf.MoveTowards(this.moveProgress, 1.0f, Time.deltaTime * this.moveSpeedFactor);

                var newSinePos = ExtensionMethods.SinCurve(Vector3.zero, this.cameraStartPos, this.cameraTargetPos, this.moveProgress);
                // Only the x of the curve point is applied to the camera.
                this.cameraCtrl.MoveToPosition(newSinePos.x);

                if (this.moveProgress == 1)
                {
                    this.myWorkPhase = WorkPhase.Idle;
                    this.cameraCtrl.ResetFirstHitPosition();
                    this.onCameraMotionDoneHandler?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        public void PrepareForCameraMoving(Transform trans_target=null)
        {
            this.myWorkPhase = WorkPhase.Moving;
            this.cameraStartPos = this.cameraCtrl.GetPosition();
            this.moveProgress = 0;
            // With no target given, the mover's own transform position is the destination.
            this.cameraTargetPos = (trans_target==null)? this.transform.position :trans_target.position;
            MainManager.Instance.SetVisiableMainUI(false, false);
        }
    }
}
