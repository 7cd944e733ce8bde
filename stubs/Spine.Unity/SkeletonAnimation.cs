// Stand-in for Spine's Unity runtime (Spine.Unity): SkeletonAnimation advances its animation state each
// frame; the animation lengths come from the host (animationLengths), one second where none is given.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Spine.Unity
{
    public class SkeletonRenderer : MonoBehaviour
    {
        public Skeleton Skeleton { get; } = new Skeleton();
    }

    public class SkeletonAnimation : SkeletonRenderer
    {
        public Dictionary<string, float> animationLengths = new Dictionary<string, float>();
        AnimationState animationState;
        public AnimationState state
        {
            get
            {
                if (animationState == null)
                    animationState = new AnimationState { durationOf = n => animationLengths.TryGetValue(n, out float l) ? l : 1f };
                return animationState;
            }
        }
        public string AnimationName => state.GetCurrent(0)?.AnimationName;
        void Update() => state.Update(Time.deltaTime);
    }

    public abstract class SpineAttributeBase : PropertyAttribute
    {
        public string dataField = "";
        public string startsWith = "";
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SpineAnimation : SpineAttributeBase
    {
        public SpineAnimation(string startsWith = "", string dataField = "", bool includeNone = true, bool fallbackToTextField = false)
        {
            this.startsWith = startsWith;
            this.dataField = dataField;
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SpineSkin : SpineAttributeBase
    {
        public SpineSkin(string startsWith = "", string dataField = "", bool includeNone = true, bool fallbackToTextField = false, bool defaultAsEmptyString = false)
        {
            this.startsWith = startsWith;
            this.dataField = dataField;
        }
    }
}
