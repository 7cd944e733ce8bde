/*
 * Plays one Spine animation once on track 0 from its start at normal speed, then destroys its own
 * game object when that animation completes. The Complete handler is attached in Start before the
 * animation is set, so the first completion is caught.
 */
using UnityEngine;
using Spine;
using Spine.Unity;

namespace SpineAnimRelated
{
    public class SpineAnimCtrl_Fog : MonoBehaviour
    {
        [SpineAnimation]
        public string animName;

        Spine.Unity.SkeletonAnimation skeletonAnim;
        TrackEntry animEntry;

        void Awake()
        {
            skeletonAnim = GetComponent<Spine.Unity.SkeletonAnimation>();
            if (skeletonAnim == null)
            {
                Debug.LogError("skeletonAnim not found in " + name);
            }
        }

        // Start is called before the first frame update
        void Start()
        {
            skeletonAnim.state.Complete += delegate
            {
                OnSpineAnimDone();
            };

            InitAnim();
            // intro starts umedeotiatly
        }

        void InitAnim()
        {
            // Non-looping is what makes Complete mark the end of the object; a looping entry would
            // raise Complete at every cycle.
            animEntry = skeletonAnim.state.SetAnimation(0, animName, false);
            skeletonAnim.state.TimeScale = 1.0f;
            animEntry.TrackTime = 0;
        }

        void OnSpineAnimDone()
        {
            // destory myself
            Destroy(gameObject);
        }
    }
}
