/*
 * Drives a sideways-scrolling camera from touch input. Each frame Update reads one tracked touch
 * and turns finger motion into a target x (newPos), and on release into a coasting speed.
 * CameraSlidingProcess then moves the camera according to fingerInteractPhase. Drag and coast
 * targets are soft-clamped by ClampedByBound, so the camera can overshoot xBoundLeft/xBoundRight
 * only by less than boundMargin, and an idle camera left outside the bounds is eased back in.
 * SetCameraBound must give left below right, because flipped bounds stop both input and sliding.
 * SetControllable and ResetFirstHitPosition re-anchor the drag state when control is handed back.
 */
using UnityEngine;

namespace CameraRelated
{
    public class CameraCtrl : MonoBehaviour
    {
        public float speed = 0.1f;

        /// <summary>
        /// Lerp rate per second while a finger is down: each frame the camera covers smooth *
        /// Time.deltaTime of the remaining gap, e.g. 3 * (1/60) = 5%.
        /// </summary>
        public float smooth = 3f;

        /// <summary>
        /// Lerp rate used by ReturnToBoundWithFingerLeft to ease an idle camera back inside the
        /// bounds.
        /// </summary>
        public float boundSmooth = 1f;

        /// <summary>
        /// Horizontal limits in local x, set by SetCameraBound; a position counts as inside only
        /// when strictly between them, and if left exceeds right all input and sliding are skipped.
        /// </summary>
        protected float xBoundLeft;
        protected float xBoundRight;

        /// <summary>
        /// canScroll gates all of Update, canSlide gates only CameraSlidingProcess, and
        /// isCtrlByPlayer gates only touch reading; SetControllable switches all three together.
        /// </summary>
        protected bool canScroll = true;
        protected bool canSlide = true;
        protected bool isCtrlByPlayer = true;

        /// <summary>
        /// Chooses the tracked touch: false follows touch 0, true follows touch 1.
        /// </summary>
        protected bool isHoldingObject;

        /// <summary>
        /// Used as the depth in every ScreenToWorldPoint call here, so a finger's world x is read
        /// on the plane at that distance.
        /// </summary>
        [HideInInspector] public float distanceCamWorld = 10f;//this depends on camera distance to world zero plane
        /// <summary>
        /// Rebuilt with z -10; its x may lie beyond the bounds, because clamping is applied only
        /// when the camera is actually moved.
        /// </summary>
        protected Vector3 newPos;//target position of the camera

        /// <summary>
        /// World and pixel x where the current drag was anchored; drag targets are measured from
        /// the world value and swipe length from the pixel value.
        /// </summary>
        protected float firstHitWorldXpos;
        protected float firstHitPixelPos;

        protected float lastHitWorldXpos;

        /// <summary>
        /// World x speed from the last Moved frame, averaged with the release-frame speed on Ended.
        /// </summary>
        protected float lastWorldXspeed;
        /// <summary>
        /// Set while the finger is held still, so a slow Moved frame right afterwards is ignored.
        /// </summary>
        protected bool isFromStationary;

        /// <summary>
        /// Fraction of Screen.width; a release whose pixel travel from the anchor falls below it is
        /// a small swipe, e.g. 0.13 * 1080 = 140.4 px.
        /// </summary>
        public float smallSwipeBound = 0.13f;

        /// <summary>
        /// The first value is the decay rate of the coasting speed per second, quadrupled while
        /// past a bound; the second turns the release finger speed into coasting speed.
        /// </summary>
        public float residualSpeedDecayFactor = 1f;
        public float residualSpeedScaleFactor = 0.3f;

        /// <summary>
        /// Release speeds below touchTolWorldXspeed (world units per second) give no coast; Moved
        /// frames after a Stationary one are ignored when slower than pixSpeedTolFromStationary
        /// pixels per second.
        /// </summary>
        public float touchTolWorldXspeed = 0.5f;
        public float pixSpeedTolFromStationary = 80f;

        /// <summary>
        /// boundMargin is the soft-clamp width beyond each bound in ClampedByBound;
        /// boundSmallSwipeSpeed caps the coasting speed for small swipes.
        /// </summary>
        public float boundMargin = 6f;
        public float boundSmallSwipeSpeed = 60f;

        /// <summary>
        /// maxLeavingWorldSpeed caps coasting for longer swipes; minDeltaTime is the floor on touch
        /// deltaTime before dividing by it.
        /// </summary>
        public float maxLeavingWorldSpeed = 120f;
        public float minDeltaTime = 0.001f;

        /// <summary>
        /// FingerOnScreen follows newPos, FingerLeavingScreen lasts one frame before
        /// FingerLeftThenSlide coasts on the residual speed, and Idle only corrects an out-of-bound
        /// position.
        /// </summary>
        protected enum FingerInteractPhase
        {
            Idle,
            FingerOnScreen,
            FingerLeavingScreen,
            FingerLeftThenSlide,
            SlidingToTargetAnchor
        }

        protected FingerInteractPhase fingerInteractPhase;
        /// <summary>
        /// Signed world units per second added to newPos.x while coasting; its sign is opposite to
        /// the finger's motion.
        /// </summary>
        protected float residualSpeedAfterFingerLeavingScreen;

        /// <summary>
        /// Tracked finger's pixel position at the previous reading, used for per-frame pixel
        /// deltas.
        /// </summary>
        protected Vector2 lastPixelPos;

        /// <summary>
        /// Local x the camera had in the scene before Start moved it.
        /// </summary>
        private float camStartPosXinEditor;

        /// <summary>
        /// SceneInitManager returns this as the start x in DebugMode, so the camera keeps its
        /// scene-placed position.
        /// </summary>
        public float CamStartPosXinEditor { get { return camStartPosXinEditor; } }


        // Use this for initialization
        protected void Start()
        {
            // Start runs after every Awake, so CamStartPosXinEditor is already captured when
            // MainManager reports the start x; newPos is synced so the first frame does not pull
            // the camera elsewhere.
            float start_pos_x = MainManager.Instance.CameraStartPosX;
            Vector3 tempPos = Vector3.back * 10f;

            tempPos.x = start_pos_x;
            MoveToPosition(tempPos);
            newPos = tempPos;
            fingerInteractPhase = FingerInteractPhase.Idle;
        }

        /// <summary>
        /// Runs before Start moves the camera, so this records the position set in the scene.
        /// </summary>
        private void Awake()
        {
            camStartPosXinEditor = GetPosition().x;
        }

        public virtual void Update()
        {
            // With left above right, Update neither reads touches nor slides the camera.
            bool are_bounds_flipped = false;

            if (xBoundLeft > xBoundRight)
            {
                are_bounds_flipped = true;
            }

            if (canScroll && (!are_bounds_flipped) )
            {

                #region touch-input-detection
                if (isCtrlByPlayer)
                {
                    // Convert.ToInt32 maps false to 0 and true to 1; each touchCount check below
                    // needs that index to exist.
                    int temp_idx = System.Convert.ToInt32(isHoldingObject);

                    // if it's the first finger and its phase is 'beginning to hit the screen'
                    if (Input.touchCount > (temp_idx))
                    {
                        // Began: anchor the drag at this finger and clear the previous speed.
                        if (Input.GetTouch(temp_idx).phase == TouchPhase.Began)
                        {
                            Vector2 tempPixelPos = Input.GetTouch(temp_idx).position;
                            lastPixelPos = tempPixelPos;

                            firstHitPixelPos = tempPixelPos.x;

                            Vector3 temp_vec = Camera.main.ScreenToWorldPoint(new Vector3(tempPixelPos.x, tempPixelPos.y, distanceCamWorld));

                            // Saving hit 2D point in firstPoint
                            firstHitWorldXpos = temp_vec.x;
                            lastHitWorldXpos = temp_vec.x;

                            lastWorldXspeed = 0f;

                            // If the camera is already past a bound, drop any stale target so the
                            // drag starts from where the camera is.
                            if (CheckIfIsOutsideBound())
                            {
                                newPos = transform.localPosition;
                            }

                            isFromStationary = false;
                            fingerInteractPhase = FingerInteractPhase.FingerOnScreen;
                        }

                    }

                    // if it's the first finger and this finger is currently moving on the screen
                    if (Input.touchCount > (temp_idx))
                    {
                        // Moved: estimate the world speed and retarget the camera.
                        if (Input.GetTouch(temp_idx).phase == TouchPhase.Moved)
                        {
                            
                            Vector2 tempPixelPos = Input.GetTouch(temp_idx).position;

                            Vector3 temp_vec = Camera.main.ScreenToWorldPoint(new Vector3(tempPixelPos.x, tempPixelPos.y, distanceCamWorld));

                            lastHitWorldXpos = temp_vec.x;

                            float temp_del_time = Input.GetTouch(temp_idx).deltaTime;
                            // Floor the frame time so a zero deltaTime cannot divide by zero; with
                            // the defaults, 0 becomes 0.001 s.
                            if (temp_del_time < minDeltaTime) { temp_del_time = minDeltaTime; }

                            Vector2 temp_pix_del = tempPixelPos - lastPixelPos;
                            lastPixelPos = tempPixelPos;

                            // Maps the previous pixel position through the camera as it is now, so
                            // the speed reflects finger motion and not camera motion since the
                            // last frame.
                            float prev_world_x = Camera.main.ScreenToWorldPoint(
                                     new Vector3(tempPixelPos.x - temp_pix_del.x, tempPixelPos.y - temp_pix_del.y, distanceCamWorld)
                                     ).x;

                            lastWorldXspeed = (lastHitWorldXpos - prev_world_x) / temp_del_time;

                            float temp_pix_speed = temp_pix_del.x / temp_del_time;


                            // After a Stationary frame, motion slower than
                            // pixSpeedTolFromStationary counts as jitter and leaves newPos alone;
                            // e.g. 1 px in 0.016 s is 62.5 px/s, under the default 80.
                            if ( !( isFromStationary && (Mathf.Abs(temp_pix_speed) < pixSpeedTolFromStationary))  )
                            {
                                // The target moves opposite to the finger: current x minus the
                                // world distance the finger has travelled from the anchor.
                                float del_x = lastHitWorldXpos - firstHitWorldXpos;

                                newPos = Vector3.back * 10f;
                                newPos.x = base.transform.localPosition.x - del_x;
                            }

                            isFromStationary = false;
                            fingerInteractPhase = FingerInteractPhase.FingerOnScreen;
                        }

                    }

 
                    if (Input.touchCount > (temp_idx))
                    {
                        // Stationary: refresh the finger readings and recompute the target from
                        // the anchor, with no speed estimate.
                        if (Input.GetTouch(temp_idx).phase == TouchPhase.Stationary)
                        {
                            isFromStationary = true;
                            fingerInteractPhase = FingerInteractPhase.FingerOnScreen;


                            Vector2 temp_pixel_pos = Input.GetTouch(temp_idx).position;
                            lastPixelPos = temp_pixel_pos;

                            Vector3 temp_vec = Camera.main.ScreenToWorldPoint(new Vector3(
                                                            temp_pixel_pos.x,
                                                            temp_pixel_pos.y,
                                                            distanceCamWorld));

                            lastHitWorldXpos = temp_vec.x;

                            float del_x = lastHitWorldXpos - firstHitWorldXpos;

                            newPos = Vector3.back * 10f;
                            newPos.x = base.transform.localPosition.x - del_x;

                        }

                    }
  

                    if (Input.touchCount > (temp_idx))
                    {
                        // Ended: derive a release speed and turn it into a coasting speed.
                        if (Input.GetTouch(temp_idx).phase == TouchPhase.Ended)
                        {

                            
                            Vector2 temp_pos = Input.GetTouch(temp_idx).position;
                            Vector2 temp_pix_del = temp_pos - lastPixelPos;
                            lastPixelPos = temp_pos;

                            // Calculating speed: it's either 0 or (last_one + finger_leaving) /2

                            float temp_del_time = Input.GetTouch(temp_idx).deltaTime;
                            if (temp_del_time < minDeltaTime) { temp_del_time = minDeltaTime; }

                            Vector3 temp_vec = Camera.main.ScreenToWorldPoint(new Vector3(temp_pos.x, temp_pos.y, distanceCamWorld));

                            lastHitWorldXpos = temp_vec.x;

                            float prev_world_x = Camera.main.ScreenToWorldPoint(
                                     new Vector3(temp_pos.x - temp_pix_del.x, temp_pos.y - temp_pix_del.y, distanceCamWorld)
                                     ).x;

                            float adhoc_wspeed = ( lastHitWorldXpos - prev_world_x) / temp_del_time;

                            // Example: 4 world units/s on the release frame and 2 on the last
                            // Moved frame give 3.
                            float temp_wspeed = (0.5f * (adhoc_wspeed + lastWorldXspeed)) ;


                            float temp_travel_pix = 0f;

                            if (Input.touchCount > (1+temp_idx)) // if its the second finger and it's not the first finger leaving, then this 'leaving' is not a true intentional-leaving
                            {
                                // Another finger remains: measure travel for the lifted finger,
                                // then re-anchor the drag on the next touch so following continues
                                // without a jump; the phase is left as it was.
                                temp_travel_pix = Mathf.Abs(temp_pos.x - firstHitPixelPos);

                                Vector2 temp_start_pos = Input.GetTouch(1 + temp_idx).position;
                                Vector3 temp_vec_start_pos = Camera.main.ScreenToWorldPoint(new Vector3(temp_start_pos.x, temp_start_pos.y, distanceCamWorld));

                                firstHitPixelPos = temp_start_pos.x;
                                firstHitWorldXpos = temp_vec_start_pos.x;

                                lastHitWorldXpos = temp_vec_start_pos.x;
                                lastPixelPos = temp_start_pos;


                            }
                            else
                            {
                                // Lone finger lifted: a release that is too slow ends the drag
                                // with no coast.
                                if (Mathf.Abs(temp_wspeed) < touchTolWorldXspeed)
                                {
                                    temp_wspeed = 0f;
                                    fingerInteractPhase = FingerInteractPhase.Idle;
                                }
                                else
                                {
                                    fingerInteractPhase = FingerInteractPhase.FingerLeavingScreen;
                                }

                                // No coast starts from beyond a bound; Idle eases the camera back
                                // instead.
                                if (CheckIfIsOutsideBound())
                                {
                                    temp_wspeed = 0f;
                                    fingerInteractPhase = FingerInteractPhase.Idle;
                                }

                                temp_travel_pix = Mathf.Abs(temp_pos.x - firstHitPixelPos);
                            }

                            // Negated because the camera moves opposite to the finger, then
                            // scaled; e.g. a speed of 500 times 0.3 gives -150.
                            float temp_adjusted_speed = -1f * temp_wspeed*residualSpeedScaleFactor;

                            // Short swipes get the tighter cap, so -150 becomes -60 here; a long
                            // swipe is capped at -120 instead.
                            if (temp_travel_pix < smallSwipeBound*Screen.width) // small-swipe that has very little movement
                            {
                                 residualSpeedAfterFingerLeavingScreen = 
                                    Mathf.Clamp(temp_adjusted_speed, -1f * boundSmallSwipeSpeed, boundSmallSwipeSpeed);
                            }

                            else
                            {
                                residualSpeedAfterFingerLeavingScreen = 
                                    Mathf.Clamp(temp_adjusted_speed, -1f * maxLeavingWorldSpeed, maxLeavingWorldSpeed);

                            }
                        }

                    }

                }

                #endregion

                #region slide-checking-and-proceed

                CameraSlidingProcess();

                #endregion

            }
        }

        /// <summary>
        /// Moves the camera once per frame according to fingerInteractPhase; with canSlide false
        /// the camera stays where it is.
        /// </summary>
        private void CameraSlidingProcess()
        {
            if (canSlide)
            {
                if (fingerInteractPhase == FingerInteractPhase.FingerOnScreen)
                {
                    Vector3 tempPos = Vector3.back * 10f;


                    tempPos.x = ClampedByBound(newPos.x);

                    // Lerp toward the soft-clamped target until within 0.001, then snap and go
                    // Idle, so the per-frame lerp does not crawl on indefinitely.
                    if (Mathf.Abs(transform.localPosition.x - tempPos.x) > 0.001)
                    {

                        MoveToPosition(Vector3.Lerp(transform.localPosition, tempPos, smooth * Time.deltaTime));
                    }
                    else
                    {
                        MoveToPosition(tempPos);
                        fingerInteractPhase = FingerInteractPhase.Idle;
                    }
                }

                else if (fingerInteractPhase == FingerInteractPhase.FingerLeavingScreen)
                {
                    // One more follow step, then coasting begins from the camera's actual
                    // position, because newPos may hold an unclamped value beyond the bounds.
                    Vector3 tempPos = Vector3.back * 10f;
                    tempPos.x = ClampedByBound(newPos.x);

                    MoveToPosition(Vector3.Lerp(transform.localPosition, tempPos, smooth * Time.deltaTime));

                    fingerInteractPhase = FingerInteractPhase.FingerLeftThenSlide;

                    newPos = transform.localPosition;
                }

                else if (fingerInteractPhase == FingerInteractPhase.FingerLeftThenSlide)
                {
                    // The coast is added to newPos.x unclamped while the camera shows the
                    // soft-clamped value, so coasting past a bound pushes ever closer to bound
                    // plus boundMargin.
                    float temp_motion = residualSpeedAfterFingerLeavingScreen * Time.deltaTime;

                    newPos.x += temp_motion;

                    Vector3 tempPos = Vector3.back * 10f;
                    tempPos.x = ClampedByBound(newPos.x);

                    // Decay runs four times faster once the camera is past a bound.
                    float temp_decay_factor = residualSpeedDecayFactor;
                    if(CheckIfIsOutsideBound())
                    {
                        temp_decay_factor *= 4f;
                    }

                    // With speed 60, decay factor 1 and 1/60 s frames, the next speed is 59.
                    residualSpeedAfterFingerLeavingScreen = Mathf.Lerp(residualSpeedAfterFingerLeavingScreen, 0f, temp_decay_factor * Time.deltaTime);

                    MoveToPosition(tempPos);

                    // Coasting stops below 1 world unit per second.
                    if (Mathf.Abs(residualSpeedAfterFingerLeavingScreen) < 1f)
                    {
                        fingerInteractPhase = FingerInteractPhase.Idle;
                    }
                }

                else if (fingerInteractPhase == FingerInteractPhase.Idle)
                {
                    // An idle camera left past a bound is eased back each frame.
                    if (CheckIfIsOutsideBound())
                    {
                        ReturnToBoundWithFingerLeft();
                    }
                }
            }
        }

        /// <summary>
        /// Targets a point 0.05 inside whichever bound is exceeded and lerps there at boundSmooth;
        /// the inset lets the camera end strictly inside, since a position equal to a bound counts
        /// as outside.
        /// </summary>
        protected void ReturnToBoundWithFingerLeft()
        {
            float cur_x = transform.localPosition.x;

            if(cur_x > xBoundRight)
            {
                newPos.x = xBoundRight - 0.05f;
            }
            else if (cur_x < xBoundLeft)
            {
                newPos.x = xBoundLeft + 0.05f;
            }

            MoveToPosition(Vector3.Lerp(transform.localPosition, newPos, boundSmooth * Time.deltaTime));

        }

        /// <summary>
        /// True unless x lies strictly between the bounds, so x equal to either bound counts as
        /// outside.
        /// </summary>
        protected bool CheckIfIsOutsideBound()
        {
            float cur_x = transform.localPosition.x;
            if ((cur_x < xBoundRight) && (cur_x > xBoundLeft))
            {
                return false;
            }
            else
            {
                return true;
            }
        }

        /// <summary>
        /// Same test applied to a given x instead of the camera's position.
        /// </summary>
        protected bool CheckIfIsOutsideBound(float temp_x)
        {
            if ((temp_x < xBoundRight) && (temp_x > xBoundLeft))
            {
                return false;
            }
            else
            {
                return true;
            }
        }

        /// <summary>
        /// Soft clamp: a value d past a bound maps to bound + boundMargin * (1 -
        /// e^(-d/boundMargin)), which grows with d but stays under boundMargin; with boundMargin 6
        /// and x 6 past the right bound the result is right + 3.79, and values between the bounds
        /// pass through unchanged.
        /// </summary>
        protected float ClampedByBound(float inputXpos)
        {
            float output_x_pos = inputXpos;

            if (xBoundLeft > xBoundRight) //These two bounds are flipped. does not work at all
            {
                return output_x_pos;
            }


            if (inputXpos > xBoundRight)
            {
                float temp_d = inputXpos - xBoundRight;

                float temp_v = boundMargin - boundMargin * Mathf.Exp((-1f * temp_d) / boundMargin);

                output_x_pos = xBoundRight + temp_v;
            }

            else if (inputXpos < xBoundLeft)
            {
                float temp_d = inputXpos - xBoundLeft;

                float temp_v = -1f * boundMargin + boundMargin * Mathf.Exp((temp_d) / boundMargin);

                output_x_pos = xBoundLeft + temp_v;
            }


            return output_x_pos;
        }


        #region set-reset
        /// <summary>
        /// Re-anchors the drag on the tracked finger's current world x if that finger is down, and
        /// always sets newPos to the camera's position so no pending target remains.
        /// </summary>
        public void ResetFirstHitPosition()
        {
            int temp_idx = System.Convert.ToInt32(isHoldingObject);

            if (Input.touchCount > temp_idx)
                {
                    Vector2 tempPixelPos = Input.GetTouch(temp_idx).position;

                    lastPixelPos = tempPixelPos;

                    Vector3 temp_vec = Camera.main.ScreenToWorldPoint(new Vector3(tempPixelPos.x, tempPixelPos.y, distanceCamWorld));

                    // Saving hit 2D point in firstPoint
                    firstHitWorldXpos = temp_vec.x;

                }

                newPos = GetPosition();
        }

        /// <summary>
        /// Switches the tracked touch between index 0 and 1.
        /// </summary>
        public void SetIsHoldingObject(bool b)
        {
            Debug.Log("OBSOLETE function used.");
            isHoldingObject = b;
        }


        /// <summary>
        /// Acts only when the value changes. Enabling clears the target, the anchor and the
        /// residual speed before turning input and sliding back on; disabling makes Update skip
        /// everything.
        /// </summary>
        public void SetControllable(bool is_controllable)
        {
            if (canScroll != is_controllable)
            {
                canScroll = is_controllable;
                if (is_controllable)
                {
                    newPos = transform.localPosition;

                    ResetFirstHitPosition();
                    residualSpeedAfterFingerLeavingScreen = 0f;

                    canSlide = true;

                    isCtrlByPlayer = true;
                }
                else
                {
                    isCtrlByPlayer = false;

                    canSlide = false;
                }
            }


        }

        /// <summary>
        /// Reports canScroll, which SetControllable keeps in step with isCtrlByPlayer.
        /// </summary>
        public bool CheckIfCameraIsCtrlByPlayer()
        {
            return canScroll;
        }
        #endregion

        #region camera-bound-control-anchoring
        /// <summary>
        /// No order check: pass left below right, or the camera stops responding.
        /// </summary>
        public void SetCameraBound(float left, float right)
        {
            xBoundLeft = left;
            xBoundRight = right;
        }
        #endregion

        #region level-one-and-a-half-api
        private void MoveToPosition(Vector3 new_pos)
        {
            transform.localPosition = new_pos;
        }

        /// <summary>
        /// Changes only x, keeps y and z, and bypasses the bound clamp.
        /// </summary>
        public void MoveToPosition(float xpos)
        {
            Vector3 temp_v = transform.localPosition;
            temp_v.x = xpos;

            MoveToPosition(temp_v);
        }

        public Vector3 GetPosition()
        {
            return transform.localPosition;
        }

        #endregion
    }
}
