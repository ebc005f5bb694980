// Stand-in for the Spine runtime (namespace Spine): AnimationState, TrackEntry, Animation,
// SkeletonData, AnimationStateData and Skeleton. Spine is a renderer; this stand-in has no
// skeleton data: SkeletonData.FindAnimation answers an Animation of a fixed length
// (DefaultDuration) for any name, and Apply poses nothing. AnimationState keeps the current entry
// per track, advances its time on Update, and raises the entry's Complete when its time crosses the
// end of the animation (once for a non-looping entry; each time round for a looping one).
using System;
using System.Collections.Generic;

namespace Spine
{
    public class Animation
    {
        public Animation(string name, float duration)
        {
            Name = name;
            Duration = duration;
        }

        public string Name { get; private set; }
        public float Duration { get; private set; }
    }

    public class SkeletonData
    {
        // Length of every animation of the stand-in, in seconds.
        public const float DefaultDuration = 1f;

        readonly Dictionary<string, Animation> animations = new Dictionary<string, Animation>();

        public Animation FindAnimation(string animationName)
        {
            if (animationName == null) throw new ArgumentNullException("animationName");
            Animation animation;
            if (!animations.TryGetValue(animationName, out animation))
            {
                animation = new Animation(animationName, DefaultDuration);
                animations.Add(animationName, animation);
            }
            return animation;
        }
    }

    public class AnimationStateData
    {
        public AnimationStateData(SkeletonData skeletonData)
        {
            SkeletonData = skeletonData;
        }

        public SkeletonData SkeletonData { get; private set; }
    }

    public class Skeleton
    {
        readonly SkeletonData data;

        public Skeleton(SkeletonData data)
        {
            this.data = data;
        }
    }

    public class TrackEntry
    {
        public TrackEntry(Animation animation, bool loop)
        {
            Animation = animation;
            Loop = loop;
        }

        public Animation Animation { get; private set; }
        public bool Loop { get; private set; }
        public float mixDuration;

        public event AnimationState.TrackEntryDelegate Complete;

        internal float trackTime;

        internal void OnComplete()
        {
            if (Complete != null) Complete(this);
        }
    }

    public class AnimationState
    {
        public delegate void TrackEntryDelegate(TrackEntry trackEntry);

        readonly List<TrackEntry> tracks = new List<TrackEntry>();

        public AnimationState(AnimationStateData data)
        {
            Data = data;
        }

        public AnimationStateData Data { get; private set; }

        public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop)
        {
            Animation animation = Data.SkeletonData.FindAnimation(animationName);
            if (animation == null) throw new ArgumentException("Animation not found: " + animationName, "animationName");
            TrackEntry entry = new TrackEntry(animation, loop);
            while (tracks.Count <= trackIndex) tracks.Add(null);
            tracks[trackIndex] = entry;
            return entry;
        }

        public TrackEntry GetCurrent(int trackIndex)
        {
            return trackIndex >= 0 && trackIndex < tracks.Count ? tracks[trackIndex] : null;
        }

        public void ClearTrack(int trackIndex)
        {
            if (trackIndex < tracks.Count) tracks[trackIndex] = null;
        }

        public void Update(float delta)
        {
            foreach (TrackEntry entry in tracks.ToArray())
            {
                if (entry == null) continue;
                float before = entry.trackTime;
                entry.trackTime += delta;
                float duration = entry.Animation.Duration;
                bool complete;
                if (duration <= 0f)
                    complete = delta > 0f && (entry.Loop || before <= 0f);
                else if (entry.Loop)
                    complete = Math.Floor(entry.trackTime / duration) > Math.Floor(before / duration);
                else
                    complete = before < duration && entry.trackTime >= duration;
                if (complete) entry.OnComplete();
            }
        }

        // The stand-in has no bones to pose.
        public void Apply(Skeleton skeleton)
        {
            if (skeleton == null) throw new ArgumentNullException("skeleton");
        }
    }
}
