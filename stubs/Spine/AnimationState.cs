// Stand-in for Spine's AnimationState and TrackEntry: the animations playing on a skeleton's
// tracks. Setting an entry raises Start at once; the state advances with its component's Update
// and raises Complete when an entry reaches the end of its animation (a looping one at each
// loop). An entry added with AddAnimation follows when the one before it has ended. There is no
// mixing between animations: MixDuration is only held. An animation name that the skeleton data
// does not hold plays an empty animation of that name (duration 0), where Spine would throw, so
// a blank skeleton lets the game go on.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Spine
{
    public class TrackEntry
    {
        internal TrackEntry next;

        /// <summary>
        /// When to follow the entry before it, in that entry's track time.
        /// </summary>
        internal float delay;
        internal float trackTime;
        internal float trackLast = -1f;

        internal TrackEntry(Animation animation, bool loop)
        {
            Animation = animation;
            Loop = loop;
        }

        public Animation Animation { get; private set; }

        public bool Loop { get; set; }

        public float MixDuration { get; set; }

        public float TimeScale { get; set; } = 1f;
    }

    public class AnimationState
    {
        public delegate void TrackEntryDelegate(TrackEntry trackEntry);

        public event TrackEntryDelegate Start;
        public event TrackEntryDelegate Complete;

        private readonly SkeletonData _data;
        private readonly List<TrackEntry> _tracks = new List<TrackEntry>();

        internal AnimationState(SkeletonData data)
        {
            _data = data;
        }

        public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop)
        {
            Animation animation = _data.Animations.Find(a => a.Name == animationName);
            if (animation == null)
            {
                Debug.LogWarning("Spine: animation not found: " + animationName + "; an empty one plays");
                animation = new Animation(animationName, 0f);
            }
            return SetAnimation(trackIndex, animation, loop);
        }

        public TrackEntry SetAnimation(int trackIndex, Animation animation, bool loop)
        {
            if (animation == null)
            {
                throw new ArgumentNullException("animation", "animation cannot be null.");
            }
            TrackEntry entry = new TrackEntry(animation, loop);
            SetCurrent(trackIndex, entry);
            return entry;
        }

        /// <summary>
        /// A delay of 0 or less counts from the end of the entry before (Spine's rule, without
        /// mixing); on an empty track the entry plays at once.
        /// </summary>
        public TrackEntry AddAnimation(int trackIndex, Animation animation, bool loop, float delay)
        {
            if (animation == null)
            {
                throw new ArgumentNullException("animation", "animation cannot be null.");
            }
            TrackEntry entry = new TrackEntry(animation, loop);
            TrackEntry last = GetCurrent(trackIndex);
            if (last == null)
            {
                SetCurrent(trackIndex, entry);
                return entry;
            }
            while (last.next != null)
            {
                last = last.next;
            }
            last.next = entry;
            if (delay <= 0f)
            {
                float duration = last.Animation.Duration;
                if (duration != 0f)
                {
                    delay += last.Loop ? duration * (1 + (int)(last.trackTime / duration)) : Math.Max(duration, last.trackTime);
                }
                else
                {
                    delay = last.trackTime;
                }
            }
            entry.delay = delay;
            return entry;
        }

        public TrackEntry GetCurrent(int trackIndex)
        {
            return trackIndex < _tracks.Count ? _tracks[trackIndex] : null;
        }

        internal void ClearTracks()
        {
            _tracks.Clear();
        }

        /// <summary>
        /// Moves each track on by delta seconds times its entry's TimeScale.
        /// </summary>
        internal void Update(float delta)
        {
            for (int i = 0; i < _tracks.Count; i++)
            {
                TrackEntry current = _tracks[i];
                if (current == null)
                {
                    continue;
                }
                TrackEntry next = current.next;
                if (next != null && current.trackLast >= next.delay)
                {
                    next.trackTime = current.trackLast - next.delay;
                    SetCurrent(i, next);
                    current = next;
                }
                current.trackTime += delta * current.TimeScale;
                if (IsComplete(current))
                {
                    Complete?.Invoke(current);
                }
                current.trackLast = current.trackTime;
            }
        }

        private static bool IsComplete(TrackEntry entry)
        {
            float duration = entry.Animation.Duration;
            if (entry.Loop)
            {
                return duration == 0f || entry.trackLast % duration > entry.trackTime % duration;
            }
            return entry.trackTime >= duration && entry.trackLast < duration;
        }

        private void SetCurrent(int trackIndex, TrackEntry entry)
        {
            while (_tracks.Count <= trackIndex)
            {
                _tracks.Add(null);
            }
            _tracks[trackIndex] = entry;
            Start?.Invoke(entry);
        }
    }
}
