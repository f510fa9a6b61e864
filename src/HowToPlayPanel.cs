/*
 * Builds the how-to-play list from the configured hints and then hides the panel; each call to
 * Init adds another full set of hints.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class HowToPlayPanel : MonoBehaviour
{
    [Serializable]
    public class HowToPlayHint
    {
        public string Text => _text;
        public Sprite Sprite => _sprite;
        
        [SerializeField]
        private string _text;
        [SerializeField]
        private Sprite _sprite;
    }

    [SerializeField]
    private GameObject _hintPrefab;
    [SerializeField]
    private Transform _hintsParent;

    public void Init()
    {
        SpawnHints();
        gameObject.SetActive(false);
    }

    private void SpawnHints()
    {
        for (int i = 0; i < M.CFG.mainConfig.howToPlayHints.Length; i++)
        {
            var config = M.CFG.mainConfig.howToPlayHints[i];
            var go = Instantiate(_hintPrefab, _hintsParent);
            // The prefab needs a Text somewhere below its root and an Image on the root itself.
            // Empty text or a missing sprite disables that part of the hint.
            var text = go.GetComponentInChildren<Text>();
            var image = go.GetComponent<Image>();

            text.text = config.Text;
            text.enabled = !string.IsNullOrEmpty(config.Text);
            image.sprite = config.Sprite;
            image.enabled = config.Sprite != null;
            image.preserveAspect = true;
        }
    }
}
