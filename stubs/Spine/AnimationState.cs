// Stand-in for the Spine runtime (Spine): an animation state whose tracks advance with the frame time and
// raise Complete at the end of each play (each loop, for a looping animation), and a skeleton with a skin.
using System.Collections.Generic;

namespace Spine
{
    public class TrackEntry
    {
        public string AnimationName { get; internal set; }
        public bool Loop { get; internal set; }
        public float TrackTime { get; set; }
        public float AnimationEnd { get; internal set; }
    }

    public delegate void TrackEntryDelegate(TrackEntry trackEntry);

    public class AnimationState
    {
        internal readonly Dictionary<int, TrackEntry> tracks = new Dictionary<int, TrackEntry>();
        internal System.Func<string, float> durationOf = _ => 1f;
        public float TimeScale { get; set; } = 1f;
        public event TrackEntryDelegate Complete;

        public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop)
        {
            var entry = new TrackEntry { AnimationName = animationName, Loop = loop, AnimationEnd = durationOf(animationName) };
            tracks[trackIndex] = entry;
            return entry;
        }
        public TrackEntry GetCurrent(int trackIndex) => tracks.TryGetValue(trackIndex, out var e) ? e : null;

        internal void Update(float delta)
        {
            foreach (TrackEntry e in new List<TrackEntry>(tracks.Values))
            {
                float before = e.TrackTime;
                e.TrackTime += delta * TimeScale;
                if (e.AnimationEnd <= 0 || TimeScale == 0) continue;
                bool ended = e.Loop ? (int)(e.TrackTime / e.AnimationEnd) > (int)(before / e.AnimationEnd) : before < e.AnimationEnd && e.TrackTime >= e.AnimationEnd;
                if (ended) Complete?.Invoke(e);
            }
        }
    }

    public class Skeleton
    {
        public string Skin { get; private set; }
        public void SetSkin(string skinName) => Skin = skinName;
    }
}
