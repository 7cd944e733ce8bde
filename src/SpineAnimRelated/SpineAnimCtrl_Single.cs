/*
 * Plays one Spine animation either as a continuous loop or as single plays separated by random
 * pauses, each launch at a random speed. A zero intervalPauseBounds selects looping; otherwise
 * each completion schedules the next launch after a random wait. InitAnim sets the animation
 * frozen at time zero, and playOnStart decides whether Start begins the cycle. MyWorkPhase reports
 * whether the animation is playing or pausing.
 */
using UnityEngine;
using Spine;
using Spine.Unity;

namespace SpineAnimRelated
{
    public class SpineAnimCtrl_Single : MonoBehaviour
    {
        [SerializeField]
        public Vector2 speedBounds = Vector2.one;

        [SerializeField]
        public bool playOnStart = true;

        [SpineAnimation]
        public string animName;

        Spine.Unity.SkeletonAnimation skeletonAnim;
        TrackEntry animEntry;

        [SerializeField]
        public Vector2 intervalPauseBounds;

        public enum WorkPhase
        {
            Inactive,
            AnimPlaying,
            Pausing
        }

        public WorkPhase MyWorkPhase { get; private set; }

        bool isLoop = false;

        void Awake()
        {
            skeletonAnim = GetComponent<Spine.Unity.SkeletonAnimation>();
            if (skeletonAnim == null)
            {
                Debug.LogError("skeletonAnim not found in " + name);
            }

            MyWorkPhase = WorkPhase.Inactive;
        }

        // Start is called before the first frame update
        void Start()
        {
            SetupIntervalsPause();

            InitAnim();

            if (playOnStart)
            {
                // In a non-looping setup, this means the first play waits a random pause, while a
                // looping setup launches at once.
                OnSpineAnimDone();  // or invoke only without calling
            }
        }

        void SetupIntervalsPause()
        {
            if (intervalPauseBounds == Vector2.zero)
            {
                isLoop = true;
                return;
            }

            skeletonAnim.state.Complete += delegate
            {
                    OnSpineAnimDone();
            };
        }

        void InitAnim()
        {
            animEntry = skeletonAnim.state.SetAnimation(0, animName, isLoop);
            skeletonAnim.state.TimeScale = 0.0f;
            animEntry.TrackTime = 0;
        }

        void LaunchAnim()
        {
            float speedRatio = 0.0f;
            // A speed is drawn only when the bounds are ordered and the minimum is positive; for
            // example, (0.8,1.2) gives a speed in that range. Otherwise TimeScale stays 0 and the
            // animation is frozen.
            if (speedBounds.y >= speedBounds.x && speedBounds.x > 0.0f)
            {
                speedRatio = Random.Range(speedBounds.x, speedBounds.y);
            }

            animEntry = skeletonAnim.state.SetAnimation(0, animName, isLoop);
            skeletonAnim.state.TimeScale = speedRatio;
            animEntry.TrackTime = 0;

            MyWorkPhase = WorkPhase.AnimPlaying;
        }

        void OnSpineAnimDone()
        {
            if (isLoop)
            {
                LaunchAnim();
            }
            else
            {
                // pause on invisible state
                MyWorkPhase = WorkPhase.Pausing;

                float waitTime = Random.Range(intervalPauseBounds.x, intervalPauseBounds.y);
                // Invoke finds LaunchAnim by its name, so renaming that method breaks the cycle.
                Invoke("LaunchAnim", waitTime);
            }
        }


    }
}
