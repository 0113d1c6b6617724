// Stand-in for Spine's runtime (Spine, Spine.Unity): the calls that look up a skeleton's
// animations, set them on a track and listen for animation events. Nothing is animated and no
// event is raised, so listeners are not kept.
namespace Spine {
    public sealed class Animation { }

    public sealed class EventData {
        public string String { get; }
    }

    public sealed class Event {
        public EventData Data { get; }
    }

    public sealed class TrackEntry { }

    public sealed class SkeletonData {
        public Animation FindAnimation(string name) { return new Animation(); }
    }

    public sealed class AnimationState {
        public delegate void TrackEntryEventDelegate(TrackEntry trackEntry, Event e);

        public event TrackEntryEventDelegate Event { add { } remove { } }

        public TrackEntry SetAnimation(int trackIndex, Animation animation, bool loop) { return new TrackEntry(); }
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
