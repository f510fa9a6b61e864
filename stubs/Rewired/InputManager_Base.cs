// Stand-in for Rewired's InputManager_Base, the base of the InputManager component that Rewired
// ships as source (src/Rewired/InputManager.cs): the platform fields it sets and the
// hooks it overrides. On Awake the manager detects the platform and takes its external tools,
// as Rewired does when it starts.
using Rewired.Platforms;
using Rewired.Utils.Interfaces;
using UnityEngine;

namespace Rewired
{
    public abstract class InputManager_Base : MonoBehaviour
    {
        protected bool isEditor;
        protected EditorPlatform editorPlatform;
        protected Platform platform;
        protected WebplayerPlatform webplayerPlatform;

        private IExternalTools _externalTools;

        protected abstract void DetectPlatform();

        protected abstract void CheckRecompile();

        protected abstract IExternalTools GetExternalTools();

        private void Awake()
        {
            DetectPlatform();
            _externalTools = GetExternalTools();
        }
    }
}
