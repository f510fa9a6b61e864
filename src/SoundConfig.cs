/*
 * Builds per-marker lookup tables of audio clips from the inspector arrays and registers itself
 * with the audio manager on Awake. Entries of uiConfig and gameConfig are copied into two
 * dictionaries keyed by UISoundMarker and GameSoundMarker, and the getters then return one clip
 * per marker, chosen at random when several exist. Lookups only work after Awake, because
 * InitFields creates the dictionaries there.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Configuration of level related sounds. For each level (unique sound marker) exist multimple sound clips.
/// </summary>
public class SoundConfig : MonoBehaviour
{
    public UISoundData[] uiConfig;
    public GameSoundData[] gameConfig;

    private Dictionary<UISoundMarker, List<AudioClip>> _uiConfig;
    private Dictionary<GameSoundMarker, List<AudioClip>> _gameConfig;

    private void Awake()
    {
        SetConfigToManager();
        InitFields();
    }

    /// <summary>
    /// Subclasses can override this to skip registration; ObjectSoundConfig does so.
    /// </summary>
    protected virtual void SetConfigToManager()
    {
        if (M.AM == null)
        {
            M.DM.Log("AudioManager is not enabled yet, if its while started from Editor it's acceptable");
            return;
        }
        M.AM.SetSoundConfig(this);
    }

    protected virtual void InitFields()
    {
        _uiConfig = new Dictionary<UISoundMarker, List<AudioClip>>();
        _gameConfig = new Dictionary<GameSoundMarker, List<AudioClip>>();

        TranslateConfig();
    }

    [Serializable]
    public class UISoundData : AudioData<UISoundMarker>
    {
        
    }
    [Serializable]
    public class GameSoundData : AudioData<GameSoundMarker>
    {
        
    }

    public void TranslateConfig()
    {
        if (uiConfig == null)
            return;

        // When a marker appears more than once, only its first entry is kept and later ones are
        // ignored.
        foreach (var element in uiConfig)
            if (!_uiConfig.ContainsKey(element.marker))
                _uiConfig.Add(element.marker, new List<AudioClip>(element.clip));

        if (gameConfig == null)
            return;

        foreach (var element in gameConfig)
            if (!_gameConfig.ContainsKey(element.marker))
                _gameConfig.Add(element.marker, new List<AudioClip>(element.clip));
    }

    /// <summary>
    /// Dispatches on the boxed marker's runtime type to the matching lookup; any other value type
    /// yields null.
    /// </summary>
    public AudioClip GetAudio(ValueType marker)
    {
        var type = marker.GetType();

        if (type.Equals(typeof(UISoundMarker)))
            return GetUISound((UISoundMarker)marker);

        if (type.Equals(typeof(GameSoundMarker)))
            return GetAudio((GameSoundMarker)marker);
        
        return null;
    }


    public AudioClip GetUISound(UISoundMarker marker)
    {
        if (!_uiConfig.ContainsKey(marker)) 
            return null;

        var list = _uiConfig[marker];
        if (list.Count == 0) 
            return null;
            
        if (list.Count == 1) 
            return list[0];

        // Random.Range with integers excludes the upper bound, so three clips give an index from 0
        // to 2.
        return list[UnityEngine.Random.Range(0, list.Count)];
    }

    public AudioClip GetAudio(GameSoundMarker marker)
    {
        if (!_gameConfig.ContainsKey(marker)) 
            return null;

        var list = _gameConfig[marker];
        if (list.Count == 0) 
            return null;
            
        if (list.Count == 1) 
            return list[0];

        return list[UnityEngine.Random.Range(0, list.Count)];
    }
}
