/*
 * Builds a name-keyed lookup of audio clips on Init and finds clips by animation name, optionally
 * prefixed with an actor name. AudioData pairs a marker of any type with an array of clips.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class AudioData<T> {
    public T marker;
    public AudioClip[] clip;
}

public class ClipSet : MonoBehaviour {

    public AudioClip[] clips;

	private Dictionary<string,AudioClip> _clipsDictionary;
    private string _actorName = "";

    public void Init() {
		_clipsDictionary = new Dictionary<string, AudioClip>();
		foreach(var clip in clips) {
            if (clip == null) { continue; }
            // Null entries are skipped, and when two clips share a name the later one replaces the
            // earlier.
            _clipsDictionary[clip.name] = clip;
        }
    }

    public AudioClip GetAudio(string animationName, string actorName = "") {
        string audioName = "";
        if(actorName != "") {
            // With actor "cook" and animation "walk", the key becomes "cook_walk". A missing key
            // returns null, and Init must have run first or the dictionary is null.
            audioName = actorName + "_" + animationName;
        } else {
            audioName = animationName;
        }

        AudioClip clip = null;
        if (_clipsDictionary.ContainsKey(audioName)) {
            clip = _clipsDictionary[audioName];
        }
        return clip;
    }
}
