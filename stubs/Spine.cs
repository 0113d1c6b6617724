// Stand-in for Spine's runtime (Spine, Spine.Unity): skeleton animations are looked up by name
// and set on a track; nothing is animated. The host raises animation events with RaiseEvent.
using System.Collections.Generic;

namespace Spine {
    public sealed class Animation {
        public Animation(string name) { Name = name; }
        public string Name { get; }
    }

    public sealed class EventData {
        public string String { get; set; }
    }

    public sealed class Event {
        public Event(EventData data) { Data = data; }
        public EventData Data { get; }
    }

    public sealed class TrackEntry {
        public TrackEntry(Animation animation) { Animation = animation; }
        public Animation Animation { get; }
    }

    public sealed class SkeletonData {
        public Animation FindAnimation(string name) { return new Animation(name); }
    }

    public sealed class AnimationState {
        public delegate void TrackEntryEventDelegate(TrackEntry trackEntry, Event e);

        readonly Dictionary<int, TrackEntry> m_tracks = new Dictionary<int, TrackEntry>();

        public event TrackEntryEventDelegate Event;

        public TrackEntry SetAnimation(int trackIndex, Animation animation, bool loop) {
            TrackEntry entry = new TrackEntry(animation);
            m_tracks[trackIndex] = entry;
            return entry;
        }

        /// <summary>Raises an animation event, with its string, on the current entry of track 0, as an animation would.</summary>
        public void RaiseEvent(string stringValue) {
            Event?.Invoke(m_tracks.TryGetValue(0, out TrackEntry entry) ? entry : null, new Event(new EventData { String = stringValue }));
        }
    }
}

namespace Spine.Unity {
    public sealed class SkeletonDataAsset : UnityEngine.Object {
        readonly SkeletonData m_data = new SkeletonData();
        public SkeletonData GetSkeletonData(bool quiet) { return m_data; }
    }

    public sealed class SkeletonAnimation : UnityEngine.MonoBehaviour {
        public SkeletonDataAsset skeletonDataAsset = new SkeletonDataAsset();
        AnimationState m_state;
        public AnimationState state { get { return m_state ?? (m_state = new AnimationState()); } }
    }
}
