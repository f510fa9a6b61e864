/*
 * Names a set of music clips; ToString returns the object's name so themes print readably.
 */
using System.Collections.Generic;
using UnityEngine;

public class Theme : MonoBehaviour
{
    public List<AudioClip> musicList;

    public override string ToString() => name;
}
