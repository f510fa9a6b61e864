/*
 * Holds camera size and position presets for the gameplay, cutscene and menu views, each tied to a
 * screen aspect ratio, and registers itself with M.CM as the global camera config on Init. Each
 * view has a widest preset at 2960x1440 and a narrowest one at 4:3 (5:4 for menus). Gameplay and
 * cutscenes also list intermediate key aspects.
 */
using UnityEngine;

public class CameraConfig : MonoBehaviour {

    public float upperLimit = 8.5f;

    [Header("Gameplay Aspect")]
    public CameraManager.AspectRatioSettings maxGameplayAspect = new CameraManager.AspectRatioSettings { aspectX = 2960, aspectY = 1440, cameraSize = 5.10f, cameraPosition = new Vector2(-0.77f, 0.41f) };
    public CameraManager.AspectRatioSettings[] keyGameplayAspects = new CameraManager.AspectRatioSettings[]{
        new CameraManager.AspectRatioSettings { aspectX = 16, aspectY = 10.1f, cameraSize = 6.60f, cameraPosition = new Vector2(-0.78f, 1.75f) },
        new CameraManager.AspectRatioSettings { aspectX = 16, aspectY = 10.1f, cameraSize = 6.10f, cameraPosition = new Vector2(0f, 0.19f) }
    };
    public CameraManager.AspectRatioSettings minGameplayAspect = new CameraManager.AspectRatioSettings { aspectX = 4, aspectY = 3, cameraSize = 7.10f, cameraPosition = new Vector2(0f, 0.5f) };

    /// <summary>
    /// HudOrientationBorderAspect divides X by Y, giving 16 / 10.1 ≈ 1.584 with the defaults. A Y
    /// of zero yields infinity, since this is float division.
    /// </summary>
    public float hudOrientationBorderX = 16f;
    public float hudOrientationBorderY = 10.1f;
    public float HudOrientationBorderAspect { get { return hudOrientationBorderX / hudOrientationBorderY; } }

    [Header("Cutscene Aspect")]
    public CameraManager.AspectRatioSettings maxCutsceneAspect = new CameraManager.AspectRatioSettings { aspectX = 2960, aspectY = 1440, cameraSize = 3.80f, cameraPosition = new Vector2(0f, 0f) };
    public CameraManager.AspectRatioSettings[] keyCutsceneAspects = new CameraManager.AspectRatioSettings[]{
        new CameraManager.AspectRatioSettings { aspectX = 16, aspectY = 9, cameraSize = 4.608f, cameraPosition = new Vector2(0f, 0f) },
        new CameraManager.AspectRatioSettings { aspectX = 16, aspectY = 10, cameraSize = 4.71024f, cameraPosition = new Vector2(0f, 0.6142f) }
    };
    public CameraManager.AspectRatioSettings minCutsceneAspect = new CameraManager.AspectRatioSettings { aspectX = 4, aspectY = 3, cameraSize = 5.655f, cameraPosition = new Vector2(0f, 1.559f) };

    [Header("Menu Aspect")]
    public CameraManager.AspectRatioSettings maxMenuAspect = new CameraManager.AspectRatioSettings { aspectX = 2960, aspectY = 1440, cameraSize = 4.95f, cameraPosition = new Vector2(0f, 0f) };
    public CameraManager.AspectRatioSettings minMenuAspect = new CameraManager.AspectRatioSettings { aspectX = 5, aspectY = 4, cameraSize = 7.68f, cameraPosition = new Vector2(0f, 2.56f) };

    /// <summary>
    /// This class only stores upperLimit and this flag and does not read either of them itself.
    /// </summary>
    public bool useUpperLimit = false;

    /// <summary>
    /// LocationCameraConfig overrides this to copy the global presets first and then register
    /// through SetLocationCameraConfig instead.
    /// </summary>
    public virtual void Init() {
        M.CM.SetGlobalCameraConfig(this);
    }
}
