// Stand-in for the Spine runtime (SkeletonAnimation, Spine.AnimationState, Spine.TrackEntry): a
// renderer, not rebuilt. It holds timeScale, AnimationName and the tracks set; a non-looping
// track's Complete fires on a later Update.
using System.Collections.Generic;
using UnityEngine;

namespace Spine
{
    public class TrackEntry
    {
        public delegate void CompleteDelegate(AnimationState state, int trackIndex, int loopCount);
        public event CompleteDelegate Complete;
        public string Animation { get; internal set; }
        public bool Loop { get; internal set; }
        internal int trackIndex, setFrame;
        internal void Finish(AnimationState state) => Complete?.Invoke(state, trackIndex, 1);
    }

    public class AnimationState
    {
        readonly Dictionary<int, TrackEntry> tracks = new Dictionary<int, TrackEntry>();

        public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop)
        {
            var entry = new TrackEntry { Animation = animationName, Loop = loop, trackIndex = trackIndex, setFrame = Engine.FrameCount };
            tracks[trackIndex] = entry;
            return entry;
        }

        public TrackEntry GetCurrent(int trackIndex) => tracks.TryGetValue(trackIndex, out var e) ? e : null;

        /// <summary>
        /// A non-looping track completes on the first Update after the frame it was set, whatever
        /// the animation's length; the Spine runtime fires Complete once the animation has played
        /// through.
        /// </summary>
        internal void Update()
        {
            foreach (var pair in new List<KeyValuePair<int, TrackEntry>>(tracks))
                if (!pair.Value.Loop && pair.Value.setFrame < Engine.FrameCount)
                {
                    tracks.Remove(pair.Key);
                    pair.Value.Finish(this);
                }
        }
    }
}

public class SkeletonAnimation : MonoBehaviour
{
    public float timeScale = 1;
    public string AnimationName;
    [System.NonSerialized] Spine.AnimationState _state;

    public Spine.AnimationState state => _state ??= new Spine.AnimationState();

    void Update() => state.Update();
}
