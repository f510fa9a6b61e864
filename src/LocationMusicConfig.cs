/*
 * A location-level music config that adds nothing to MusicConfig and exists as its own type.
 */
using UnityEngine;

public class LocationMusicConfig : MusicConfig {
}
