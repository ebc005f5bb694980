// Stand-in for the Spine runtime's Unity component SkeletonAnimation (namespace Spine.Unity):
// holds a Skeleton and an AnimationState (made on first use; the stand-in has no skeleton data, see
// AnimationState.cs), plays AnimationName on track 0 with `loop`, and advances the state each frame
// in Update while the component is enabled.
using UnityEngine;

namespace Spine.Unity
{
    public class SkeletonAnimation : MonoBehaviour
    {
        [SerializeField]
        private string _animationName;

        public bool loop;

        [System.NonSerialized]
        private Spine.AnimationState _state;
        [System.NonSerialized]
        private Skeleton _skeleton;
        [System.NonSerialized]
        private int initializedFor;

        public Spine.AnimationState state
        {
            get { Initialize(); return _state; }
        }

        public Skeleton skeleton
        {
            get { Initialize(); return _skeleton; }
        }

        // The name of the animation on track 0. Setting the same name with the same loop leaves the
        // playing entry alone; another name starts it; null or "" clears the track.
        public string AnimationName
        {
            get
            {
                TrackEntry entry = state.GetCurrent(0);
                return entry == null ? null : entry.Animation.Name;
            }
            set
            {
                TrackEntry entry = state.GetCurrent(0);
                if (entry != null && entry.Animation.Name == value && entry.Loop == loop) return;
                _animationName = value;
                if (string.IsNullOrEmpty(value)) state.ClearTrack(0);
                else state.SetAnimation(0, value, loop);
            }
        }

        public void Update()
        {
            state.Update(Time.deltaTime);
            state.Apply(skeleton);
        }

        // Made once per component (a copy made by Instantiate gets its own), starting the serialized
        // animation name if there is one.
        void Initialize()
        {
            if (_state != null && initializedFor == GetInstanceID()) return;
            initializedFor = GetInstanceID();
            SkeletonData data = new SkeletonData();
            _skeleton = new Skeleton(data);
            _state = new Spine.AnimationState(new AnimationStateData(data));
            if (!string.IsNullOrEmpty(_animationName)) _state.SetAnimation(0, _animationName, loop);
        }
    }
}
