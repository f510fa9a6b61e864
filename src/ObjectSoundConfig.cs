using UnityEngine;

/// <summary>
/// Keeps the per-marker lookup of SoundConfig but does not register itself with the audio manager.
/// </summary>
public class ObjectSoundConfig : SoundConfig 
{
    /// <summary>
    /// Left empty on purpose so Awake skips registration and only builds the dictionaries.
    /// </summary>
    protected override void SetConfigToManager()
    {
        // override of base functionality
        // config is send to audio manager in prefab
    }
}
