/*
 * When no main manager exists yet, records which level to play, built from this object's name and
 * the debug level, then loads build scene 0. The flag decides between loading that scene and
 * logging an error.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Root
{
    public class Root : MonoBehaviour
    {
        public int debugPlayLevel;
        
        private static bool _triedToLoadMainManager;

        private void Awake()
        {
            if (M.MM == null)
            {
                int location;
                MainManager.SplitLocationName(gameObject.name, out location);
                // A zero or negative debugPlayLevel falls back to level 1.
                MainManager.SceneName = MainManager.MergeLevelID(location, debugPlayLevel <= 0 ? 1 : debugPlayLevel);
                if (_triedToLoadMainManager)
                {
                    Debug.LogError("CRITICAL ERROR: Loading of scene containing Manager.Main failed");
                }
                else
                {
                    SceneManager.LoadScene(0);
                }
            }
        }
    }
}
