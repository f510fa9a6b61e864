/*
 * Registers this sound config with M.AM as the location config; when M.AM is absent it logs a
 * message and skips the registration.
 */
using UnityEngine;

public class LocationSoundConfig : SoundConfig {
    protected override void SetConfigToManager() {
        if(M.AM == null) {
            M.DM.Log("AudioManager is not enabled yet, if its while started from Editor it's acceptable");
            return;
        }

        M.AM.SetLocationSoundConfig(this);
    }
}
