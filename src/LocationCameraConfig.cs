/*
 * A per-location camera config. Each time it is enabled, it copies the global presets from M.CFG
 * for every view whose override flag is off, then registers itself with M.CM as the location
 * config.
 */
using UnityEngine;

public class LocationCameraConfig : CameraConfig {

    public bool overrideGlobalMenuAspect = false;
    public bool overrideGlobalCutsceneAspect = false;
    public bool overrideGlobalGameplayAspect = false;

    private void OnEnable() {
        Init();
    }

    public override void Init() {
        CameraConfig globalSetup = null;

        // The null checks on M.CFG and M.CM let this run before those managers exist. In that case
        // the copy or the registration is skipped.
        if(M.CFG !=  null) {
            globalSetup = M.CFG.cameraConfig;
        }

        if (globalSetup != null) {
            if (!overrideGlobalGameplayAspect) {
                maxGameplayAspect = globalSetup.maxGameplayAspect;
                // Arrays are reference types, so after this assignment the location and global
                // configs share one key-aspect array.
                keyGameplayAspects = globalSetup.keyGameplayAspects;
                minGameplayAspect = globalSetup.minGameplayAspect;
            }

            if (!overrideGlobalCutsceneAspect) {
                // Only the cutscene min and max are copied, so keyCutsceneAspects keeps this
                // object's own values even when the override is off.
                maxCutsceneAspect = globalSetup.maxCutsceneAspect;
                minCutsceneAspect = globalSetup.minCutsceneAspect;
            }

            if (!overrideGlobalMenuAspect) {
                maxMenuAspect = globalSetup.maxMenuAspect;
                minMenuAspect = globalSetup.minMenuAspect;
            }
        }

        if(M.CM != null) {
            M.CM.SetLocationCameraConfig(this);
        }
    }
}
