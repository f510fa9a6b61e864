// Stand-in for Spine's Unity runtime (Spine.Unity): SkeletonDataAsset, and the components that
// hold a skeleton and its AnimationState: SkeletonRenderer, SkeletonAnimation and SkeletonGraphic.
// Nothing is drawn. A component builds its skeleton on Awake (or when first asked) from its
// SkeletonDataAsset, and from blank skeleton data when it has none, so its Skeleton and
// AnimationState are there for the game's code. Its Update advances the AnimationState.
using Spine;
using UnityEngine;

namespace Spine.Unity
{
    /// <summary>
    /// Spine's is a ScriptableObject; the engine stand-in has none, so this is a plain asset. It
    /// holds blank skeleton data: no skeleton file is read.
    /// </summary>
    public class SkeletonDataAsset : Object
    {
        private SkeletonData _skeletonData;

        public SkeletonData GetSkeletonData(bool quiet)
        {
            if (_skeletonData == null)
            {
                _skeletonData = new SkeletonData();
            }
            return _skeletonData;
        }

        internal static SkeletonData DataOf(SkeletonDataAsset asset)
        {
            return asset != null ? asset.GetSkeletonData(false) : new SkeletonData();
        }
    }

    public class SkeletonRenderer : MonoBehaviour
    {
        public SkeletonDataAsset skeletonDataAsset;

        public Skeleton skeleton;

        /// <summary>
        /// The instance id of the component that built the skeleton: a clone made by Instantiate
        /// copies the original's skeleton and builds its own when first initialized.
        /// </summary>
        private int _builtFor;

        internal bool valid
        {
            get { return skeleton != null && _builtFor == GetInstanceID(); }
        }

        public SkeletonDataAsset SkeletonDataAsset
        {
            get { return skeletonDataAsset; }
        }

        public Skeleton Skeleton
        {
            get
            {
                Initialize(false);
                return skeleton;
            }
        }

        private void Awake()
        {
            Initialize(false);
        }

        public virtual void ClearState()
        {
            if (skeleton != null)
            {
                skeleton.SetToSetupPose();
            }
        }

        /// <summary>
        /// Builds the skeleton anew from skeletonDataAsset; without overwrite, only where it is
        /// not built yet.
        /// </summary>
        public virtual void Initialize(bool overwrite)
        {
            if (valid && !overwrite)
            {
                return;
            }
            skeleton = new Skeleton(SkeletonDataAsset.DataOf(skeletonDataAsset));
            _builtFor = GetInstanceID();
        }
    }

    public class SkeletonAnimation : SkeletonRenderer
    {
        private AnimationState _state;

        public AnimationState AnimationState
        {
            get
            {
                Initialize(false);
                return _state;
            }
        }

        /// <summary>
        /// The name of the animation on track 0, or null when none plays.
        /// </summary>
        public string AnimationName
        {
            get
            {
                if (!valid)
                {
                    return null;
                }
                TrackEntry entry = _state.GetCurrent(0);
                return entry == null ? null : entry.Animation.Name;
            }
        }

        public override void ClearState()
        {
            base.ClearState();
            if (_state != null)
            {
                _state.ClearTracks();
            }
        }

        /// <summary>
        /// A new skeleton comes with a new AnimationState: what played and who listened is gone.
        /// </summary>
        public override void Initialize(bool overwrite)
        {
            if (valid && !overwrite)
            {
                return;
            }
            base.Initialize(overwrite);
            _state = new AnimationState(skeleton.Data);
        }

        public virtual void Update()
        {
            Update(Time.deltaTime);
        }

        public virtual void Update(float deltaTime)
        {
            if (valid)
            {
                _state.Update(deltaTime);
            }
        }
    }

    /// <summary>
    /// Spine's draws on a canvas as a MaskableGraphic; nothing is drawn here, so it is a plain
    /// component.
    /// </summary>
    public class SkeletonGraphic : MonoBehaviour
    {
        public SkeletonDataAsset skeletonDataAsset;

        public bool unscaledTime;

        private Skeleton _skeleton;
        private AnimationState _state;
        private int _builtFor;

        private bool valid
        {
            get { return _skeleton != null && _builtFor == GetInstanceID(); }
        }

        public SkeletonData SkeletonData
        {
            get { return _skeleton == null ? null : _skeleton.Data; }
        }

        public AnimationState AnimationState
        {
            get
            {
                Initialize(false);
                return _state;
            }
        }

        private void Awake()
        {
            Initialize(false);
        }

        public void Clear()
        {
            _skeleton = null;
        }

        public void Initialize(bool overwrite)
        {
            if (valid && !overwrite)
            {
                return;
            }
            _skeleton = new Skeleton(SkeletonDataAsset.DataOf(skeletonDataAsset));
            _state = new AnimationState(_skeleton.Data);
            _builtFor = GetInstanceID();
        }

        public virtual void Update()
        {
            Update(unscaledTime ? Time.unscaledDeltaTime : Time.deltaTime);
        }

        public virtual void Update(float deltaTime)
        {
            if (valid)
            {
                _state.Update(deltaTime);
            }
        }
    }
}
