/*
 * Holds an inspector-assigned list of music clips; no logic here acts on it.
 */
using System.Collections.Generic;
using UnityEngine;

public class MusicConfig : MonoBehaviour
{
    public List<AudioClip> musicList;
}
