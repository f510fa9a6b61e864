/*
 * Turns the inspector list of skin types and resource paths into a lookup dictionary when Init
 * runs.
 */
using System.Collections.Generic;
using UnityEngine;

public class AnimatorConfig : MonoBehaviour {

    [System.Serializable]
    public struct AnimatorSettings {
        public Root.AnimatorSkinType animatorSkinType;
        public string resourcePath;
    }

    public AnimatorSettings[] animatorSettings;

    public Dictionary<Root.AnimatorSkinType, string> animatorSkins = new Dictionary<Root.AnimatorSkinType, string>();

    public void Init() {
        foreach (var animatorSetting in animatorSettings) {
            // When a skin type appears twice, the first entry wins and later ones are skipped, so
            // Add never throws on a duplicate key.
            if (!animatorSkins.ContainsKey(animatorSetting.animatorSkinType)) {
                animatorSkins.Add(animatorSetting.animatorSkinType, animatorSetting.resourcePath);
            }
        }
    }
}
