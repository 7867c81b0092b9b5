// Stand-in for the spine-unity runtime (Spine, Spine.Unity). Nothing is drawn: the animation
// state records what each track plays, and the host raises an animation event by name where the
// skeleton data would; an exception in a handler is logged and the host goes on. The components
// hold the fields the scripts set on them.
using System.Collections.Generic;

namespace Spine
{
    public class EventData
    {
        public string Name { get; private set; }

        internal EventData(string name)
        {
            Name = name;
        }
    }

    public class Event
    {
        public EventData Data { get; private set; }

        internal Event(EventData data)
        {
            Data = data;
        }
    }

    public class TrackEntry
    {
        public string AnimationName { get; internal set; }
    }

    public class AnimationStateData
    {
        public void SetMix(string fromName, string toName, float duration)
        {
        }
    }

    public class AnimationState
    {
        public delegate void TrackEntryEventDelegate(TrackEntry trackEntry, Spine.Event e);

        readonly Dictionary<int, TrackEntry> tracks = new Dictionary<int, TrackEntry>();

        public AnimationStateData Data { get; } = new AnimationStateData();
        public float TimeScale { set { } }
        public event TrackEntryEventDelegate Event;

        public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop)
        {
            TrackEntry entry = new TrackEntry { AnimationName = animationName };
            tracks[trackIndex] = entry;
            return entry;
        }

        public void ClearTrack(int trackIndex)
        {
            tracks.Remove(trackIndex);
        }

        public TrackEntry GetCurrent(int trackIndex)
        {
            tracks.TryGetValue(trackIndex, out TrackEntry entry);
            return entry;
        }

        /// <summary>The host's part: an event key of the skeleton data is reached on track 0.</summary>
        public void RaiseEvent(string eventName)
        {
            TrackEntry entry = GetCurrent(0);
            Spine.Event e = new Spine.Event(new EventData(eventName));
            foreach (TrackEntryEventDelegate handler in Event?.GetInvocationList() ?? new System.Delegate[0])
            {
                try
                {
                    handler(entry, e);
                }
                catch (System.Exception exception)
                {
                    UnityEngine.Debug.LogException(exception);
                }
            }
        }
    }

    public class Skeleton
    {
        public bool FlipX { set { } }
    }
}

namespace Spine.Unity
{
    using UnityEngine;

    public class SkeletonRenderer : MonoBehaviour
    {
        public Skeleton Skeleton { get; } = new Skeleton();
    }

    public class SkeletonAnimation : SkeletonRenderer
    {
        [System.NonSerialized]
        public Spine.AnimationState state = new Spine.AnimationState();

        public string AnimationName
        {
            get
            {
                TrackEntry entry = state.GetCurrent(0);
                return entry == null ? null : entry.AnimationName;
            }
        }
    }

    public class SkeletonAnimator : SkeletonRenderer
    {
        public string initialSkinName;
    }

    public class BoneFollower : MonoBehaviour
    {
        public SkeletonRenderer skeletonRenderer;
        public string boneName;
        public bool followBoneRotation = true;
        public bool followZPosition = true;
        public bool followLocalScale;
        public bool followSkeletonFlip = true;
    }
}
