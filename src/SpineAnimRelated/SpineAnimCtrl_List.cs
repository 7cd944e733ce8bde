/*
 * Loops one of several configured Spine animation-and-skin pairs on track 0, chosen by index. Init
 * runs from Awake, or lazily from LaunchAnim; it finds the SkeletonAnimation and resets the index
 * to 0. Start launches entry 0, and UpdateCurAnimId switches to another entry and restarts it from
 * the beginning.
 */
using UnityEngine;
using Spine;
using Spine.Unity;

namespace SpineAnimRelated
{
    public class SpineAnimCtrl_List : MonoBehaviour
    {
        [System.Serializable]
        public class LocalSpineAnimNode
        {
            [SpineAnimation]
            public string animName;
            [SpineSkin]
            public string skinName;
        }
        [SerializeField]
        LocalSpineAnimNode[] localAnimNodes;
        public int MaxNodeCount
        {
            get
            {
                return localAnimNodes.Length;
            }
        }

        public int CurAnimId { get; private set; }

        Spine.Unity.SkeletonAnimation skeletonAnim;
        TrackEntry animEntry;

        bool isStarted;

        void Awake()
        {
            if (!isStarted)
            {
                Init();
            }
        }

        // Start is called before the first frame update
        void Start()
        {
            LaunchAnim();
        }


        void Init()
        {
            skeletonAnim = GetComponent<Spine.Unity.SkeletonAnimation>();
            if (skeletonAnim == null)
            {
                Debug.LogError("skeletonAnim not found in " + name);
            }

            CurAnimId = 0;

            isStarted = true;
        }

        void LaunchAnim()
        {
            // Lets UpdateCurAnimId work on a component whose Awake has not run yet.
            if (!isStarted)
            {
                Init();
            }

            string animName = localAnimNodes[CurAnimId].animName;
            string skinName = localAnimNodes[CurAnimId].skinName;

            animEntry = skeletonAnim.state.SetAnimation(0, animName, true);
            // The skin is set on every launch, so changing the index swaps the skin together with
            // the animation.
            skeletonAnim.Skeleton.SetSkin(skinName);

            skeletonAnim.state.TimeScale = 1.0f;
            animEntry.TrackTime = 0;
        }

        public void UpdateCurAnimId(int local_anim_id)
        {
            // An index equal to or above the node count is ignored and the current animation keeps
            // playing; with 3 nodes, 3 is dropped while 2 is played.
            if (local_anim_id >= localAnimNodes.Length)
            {
                return;
            }

            CurAnimId = local_anim_id;
            LaunchAnim();
        }
    }
}
