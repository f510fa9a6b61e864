/*
 * Works out the main camera's orthographic size and position from the screen aspect ratio, in one
 * of four modes (base, menu, ingame, cutscene), and glides the camera there with a coroutine. The
 * active mode is stored in _calculationAction. Init must run first: it captures Camera.main and
 * its depth, snaps the base view onto the main camera and gameplayCamera, and only then lets
 * Update act. Each frame, Update keeps windowed players inside the gameplay aspect limits,
 * recomputes the view when the aspect changes, and copies gameplayCamera's position and size onto
 * the overlay, popup and tools cameras. Scene offset and scale from MoveSceneCamera are applied on
 * top of the aspect result, and limits come from a location config when one is active, otherwise
 * from the global one.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


[Serializable]
public class CameraManager : MonoBehaviour
{
    #region PublicMember(s)

    public Camera UICamera;
    public Camera gameplayCamera;
    public Camera onTopCamera;
    public Camera ingamePopupsCamera;
    public Camera storyPopupCamera500x500;
    public Camera storyPopupCamera1000x750;
    public Camera storyPopupCamera1500x1000;
    public Camera toolsCamera;
    public Camera staticCamera;

    #endregion


    #region PrivateMember(s)

    private   List<Camera>     _cameraList;
    /// <summary>
    /// Depth of the main camera captured in Init; every raw position write reuses it, so only x and
    /// y ever change.
    /// </summary>
    private   float            _camera_position_z;
    private   Camera           _camera;
    /// <summary>
    /// Screen width/height used by the last calculation; Update compares the live aspect against it
    /// to detect a resize.
    /// </summary>
    private   float            _currentAspect;
    /// <summary>
    /// The active calculation writes _aspectPosition, _aspectSize and _aspectScale; MoveCamera
    /// combines them with the scene values.
    /// </summary>
    private   Vector2          _aspectPosition;
    private   float            _aspectSize;
    private   float            _aspectScale;
    /// <summary>
    /// Offset and scale layered over the aspect result; ResetSceneValues sets them back to zero and
    /// 1.
    /// </summary>
    private   Vector2          _scenePosition;
    private   float            _sceneScale;
    /// <summary>
    /// The Calculate*View method run on init and on every aspect change; the Init*Calculation
    /// methods swap it.
    /// </summary>
    private   Action           _calculationAction;
    private   CameraConfig     _globalCameraConfig;
    /// <summary>
    /// Configs stacked by SetLocationCameraConfig; the CameraConfig property picks from them before
    /// the global one.
    /// </summary>
    private List<CameraConfig> _locationCameraConfigs = new List<CameraConfig>();
    private   bool             _initialized = false;

    #endregion


    #region Properties

    public Camera  MainCamera    => _camera;
    public Vector2 ScenePosition => _scenePosition;
    public float   SceneScale    => _sceneScale;
    public float   CurrentAspect => _currentAspect;

    /// <summary>
    /// Returns what C.FindActiveListElement finds in the location list (called with true), or the
    /// global config when that is null. Every config read in this class goes through this property,
    /// so changing which location config is active changes the limits with no other call.
    /// </summary>
    private CameraConfig CameraConfig
    {
        get
        {
            var locationSpecificConfig = C.FindActiveListElement(_locationCameraConfigs, true);
            return locationSpecificConfig != null ? locationSpecificConfig : _globalCameraConfig;
        }
    }

    #endregion


    #region API

    /// <summary>
    /// Camera.main must exist here, because its z is read directly.
    /// </summary>
    public void Init()
    {
        _cameraList = new List<Camera>();
        _cameraList.Add(ingamePopupsCamera);
        _cameraList.Add(gameplayCamera);

        _camera            = Camera.main;
        _camera_position_z = _camera.transform.position.z;

        // The calculation must run before gameplayCamera is set, so that _aspectSize and
        // _aspectPosition hold values. The instant move starts a glide with time 0, and it snaps
        // the main camera before returning.
        _calculationAction = CalculateBaseView;

        InitCalculation(instant: true);

        // gameplayCamera is written directly: scene values and the config upper limit do not apply
        // to it.
        RawCameraSize(_aspectSize, gameplayCamera);
        RawCameraPosition(_aspectPosition, gameplayCamera);

        toolsCamera.targetDisplay = 0;

        // Update returns early until this flag is set.
        _initialized = true;
    }

    public void SetGlobalCameraConfig(CameraConfig cameraConfig)
    {
        _globalCameraConfig = cameraConfig;
    }

    /// <summary>
    /// Appends without checking, so the same config can be added more than once.
    /// </summary>
    public void SetLocationCameraConfig(CameraConfig cameraConfig)
    {
        _locationCameraConfigs.Add(cameraConfig);
    }

    public void ResetSceneValues()
    {
        _scenePosition = Vector2.zero;
        _sceneScale    = 1;
    }

    /// <summary>
    /// The new offset and scale replace the previous ones rather than adding to them; callback runs
    /// once the glide ends.
    /// </summary>
    public void MoveSceneCamera(Vector2 newPosition, float newScale, float time, Action callback)
    {
        _scenePosition = newPosition;
        _sceneScale    = newScale;
        MoveCamera(time, callback);
    }


    #region calculation

    /// <summary>
    /// Negative times become 0. Example: aspectPosition (0,1), aspectScale 1, scenePosition (2,0),
    /// aspectSize 5 and sceneScale 2 give a target of (2,1) with size 10.
    /// </summary>
    private void MoveCamera(float time, Action callback)
    {
        if (time < 0)
        {
            time = 0;
        }
        RawMoveCamera(_aspectPosition * _aspectScale + _scenePosition, _aspectSize * (_sceneScale * _aspectScale), time, callback);
    }

    /// <summary>
    /// Each Init*Calculation switches the mode and recomputes at once: instant snaps, otherwise the
    /// camera glides for one second.
    /// </summary>
    public void InitBaseCalculation(bool instant = true, Action callback = null)
    {
        _calculationAction = CalculateBaseView;
        InitCalculation(instant, callback);
    }

    public void InitMenuCalculation(bool instant = true, Action callback = null)
    {
        _calculationAction = CalculateMenuView;
        InitCalculation(instant, callback);
    }

    public void InitIngameCalculation(bool instant = true, Action callback = null)
    {
        _calculationAction = CalculateIngameView;
        InitCalculation(instant, callback);
    }

    /// <summary>
    /// Passing reset false keeps the current scene offset and scale through the mode switch.
    /// </summary>
    public void InitCutsceneCalculation(bool instant = true, Action callback = null, bool reset = true)
    {
        _calculationAction = CalculateCutsceneView;
        InitCalculation(instant, callback, reset);
    }

    /// <summary>
    /// With reset true, scene values are cleared before the view is computed, so the move that
    /// follows uses the plain aspect result.
    /// </summary>
    private void InitCalculation(bool instant, Action callback = null, bool reset = true)
    {
        if (reset)
            ResetSceneValues();
        _currentAspect = (float) Screen.width / Screen.height;
        _calculationAction();

        if (instant)
        {
            MoveCamera(0, callback);
        }
        else
        {
            MoveCamera(1, callback);
        }
    }

    #endregion


    private void Update()
    {
        if (!_initialized) return;

        var newAspect = (float) Screen.width / Screen.height;
        // Only in built players running windowed, the window is resized back into the gameplay
        // aspect range. Example: a 3000x1000 window with a 2:1 maximum is set to 2000x1000. The
        // gameplay limits are used whatever mode is active.
        if (!Application.isEditor && !Screen.fullScreen)
        {
            var maxAspect = CameraConfig.maxGameplayAspect.aspectX / CameraConfig.maxGameplayAspect.aspectY;
            var minAspect = CameraConfig.minGameplayAspect.aspectX / CameraConfig.minGameplayAspect.aspectY;

            if (newAspect > maxAspect)
            {
                newAspect = maxAspect;
                Screen.SetResolution((int) (newAspect * Screen.height), Screen.height, Screen.fullScreen);
            }

            if (newAspect < minAspect)
            {
                newAspect = minAspect;
                Screen.SetResolution(Screen.width, (int) (Screen.width / newAspect), Screen.fullScreen);
            }
        }

        // On a change, the view is recomputed, gameplayCamera snaps, and the main camera restarts
        // its glide with whatever time the current glide has left. That time is 0 when no glide is
        // running.
        if (newAspect != _currentAspect)
        {
            _currentAspect = newAspect;
            _calculationAction();

            RawCameraSize(_aspectSize, gameplayCamera);
            RawCameraPosition(_aspectPosition, gameplayCamera);
            MoveCamera(_cameraTargetTime, null);
        }

        // gameplayCamera's position and size are copied onto the other cameras, and each property
        // is written only when it differs.
        if (onTopCamera.transform.position != gameplayCamera.transform.position)
        {
            onTopCamera.transform.position = gameplayCamera.transform.position;
        }
        
        if(onTopCamera.orthographicSize != gameplayCamera.orthographicSize)
            onTopCamera.orthographicSize = gameplayCamera.orthographicSize;

        if (ingamePopupsCamera.transform.position != gameplayCamera.transform.position)
        {
            ingamePopupsCamera.transform.position = gameplayCamera.transform.position;
        }
        
        if(ingamePopupsCamera.orthographicSize != gameplayCamera.orthographicSize)
            ingamePopupsCamera.orthographicSize = gameplayCamera.orthographicSize;

        if (toolsCamera.orthographicSize != gameplayCamera.orthographicSize)
            toolsCamera.orthographicSize = gameplayCamera.orthographicSize;

        if (toolsCamera.transform.position != gameplayCamera.transform.position)
        {
            toolsCamera.transform.position = gameplayCamera.transform.position;
        }
    }

    /// <summary>
    /// Half extents of the visible area in world units: x is size*aspect - padding and y is size -
    /// padding. Example: size 5, aspect 2 and padding 1 give (9,4). A camera with a target texture
    /// uses that texture's aspect.
    /// </summary>
    public Vector2 GetCameraBoundaries(Camera cam, float padding = 0)
    {
        var aspectRatio = (cam.targetTexture != null) ? (float)cam.targetTexture.width / cam.targetTexture.height : CurrentAspect;
        var heightHalf  = (cam.orthographicSize - padding);
        return new Vector2(cam.orthographicSize * aspectRatio - padding, heightHalf);
    }

    /// <summary>
    /// Ограничивает позицию трансформа, чтобы он не выходил за границы экрана. Трансформ может иметь спрайт рендерер для определения границ спрайта.
    /// Плохо работает с ротацией трансформа
    /// </summary>
    /// <param name="tr"></param>
    public void ClampToBoundaries(Transform tr, Camera camera, float padding = 0)
    {
        var boundSize = GetCameraBoundaries(camera, padding);

        // With a SpriteRenderer, the bounds shrink by half the sprite's projected extent, so the
        // whole sprite stays inside. Without one, only the pivot is clamped.
        var sr        = tr.GetComponent<SpriteRenderer>();
        var xOffset   = 0f;
        var yOffset   = 0f;
        if (sr != null)
        {
            var spriteXSize = sr.bounds.size.x;
            var spriteYSize = sr.bounds.size.y;
            xOffset = GetProjectionLength(spriteXSize, spriteYSize, tr.rotation.z);
            yOffset = GetProjectionLength(spriteYSize, spriteXSize, tr.rotation.z);
        }
        // The bounds are centred on the camera. Example: camera at (1,0), half extents (9,4) and
        // sprite width 2 allow x from -7 to 9.
        var minBoundX = -boundSize.x + (xOffset / 2) + camera.transform.position.x;
        var maxBoundX = +boundSize.x - (xOffset / 2) + camera.transform.position.x;
        var minBoundY = -boundSize.y + (yOffset / 2) + camera.transform.position.y;
        var maxBoundY = +boundSize.y - (yOffset / 2) + camera.transform.position.y;
        var clampedX  = Mathf.Clamp(tr.position.x, minBoundX, maxBoundX);
        var clampedY  = Mathf.Clamp(tr.position.y, minBoundY, maxBoundY);

        tr.position = new Vector3(clampedX, clampedY, tr.position.z);
    }

    /// <summary>
    /// Projects a box side onto an axis: parallelSize*cos + orthogonalSize*sin. At angle 0 it
    /// returns parallelSize unchanged.
    /// </summary>
    private float GetProjectionLength(float parallelSize, float orthogonalSize, float angleDeg)
    {
        var angleRad = angleDeg * Mathf.Deg2Rad;
        return parallelSize * Mathf.Cos(angleRad) + orthogonalSize * Mathf.Sin(angleRad);
    }

    #endregion


    /// <summary>
    /// Three bands by aspect, each logged through M.DM.Log. Below 2 the size is 5.12. Up to
    /// 2.1557894 it is 2048/aspect/100/2, which is 5.12 at aspect 2 and about 4.75 at the top of
    /// the band, so the size changes continuously. Above that it is 4.75.
    /// </summary>
    private void CalculateBaseView()
    {
        _aspectPosition = Vector2.zero;
        _aspectScale    = 1;

        if (_currentAspect < 2)
        {
            _aspectSize         = 5.12f;
            M.DM.Log("GROUP 3 _" + 1024.ToString());
        }
        else if (_currentAspect < 2.1557894f)
        {
            _aspectSize = 2048f / _currentAspect / 100 / 2;
            M.DM.Log("GROUP 2 _" + (2048f / _currentAspect).ToString());
        }
        else
        {
            _aspectSize         = 4.75f;
            M.DM.Log("GROUP 1 _" + 950.ToString());
        }
    }

    /// <summary>
    /// Interpolates size and position linearly by where currentAspect sits between the two limits.
    /// Equal limit values are copied straight through. Example: lower aspect 1.5 with size 6, upper
    /// aspect 2 with size 5, current 1.75 gives 5.5.
    /// </summary>
    private AspectSetup CalculateSetupFromLimits(float currentAspect, AspectSetup upperLimit, AspectSetup lowerLimit)
    {
        var deltaAspect = upperLimit.aspect - lowerLimit.aspect;
        var deltaCurAsp = currentAspect - lowerLimit.aspect;

        float      cameraSize;
        Vector2    cameraPosition;
        if (upperLimit.cameraSize == lowerLimit.cameraSize)
        {
            cameraSize = upperLimit.cameraSize;
        }
        else
        {
            var deltaCamSize = upperLimit.cameraSize - lowerLimit.cameraSize;
            cameraSize = lowerLimit.cameraSize + (deltaCurAsp / deltaAspect) * deltaCamSize;
        }

        if (upperLimit.cameraPosition == lowerLimit.cameraPosition)
        {
            cameraPosition = upperLimit.cameraPosition;
        }
        else
        {
            var deltaCamPos = upperLimit.cameraPosition - lowerLimit.cameraPosition;
            cameraPosition = lowerLimit.cameraPosition + (deltaCurAsp / deltaAspect) * deltaCamPos;
        }

        return new AspectSetup(currentAspect, cameraSize, cameraPosition);
    }

    /// <summary>
    /// One key point on the aspect curve, with the camera size and position wanted at
    /// aspectX/aspectY.
    /// </summary>
    [Serializable]
    public class AspectRatioSettings
    {
        public float   aspectX;
        public float   aspectY;
        public float   cameraSize;
        public Vector2 cameraPosition;

        public float Value => aspectX / aspectY;
    }

    private void CalculateMenuView()
    {
        CalculateViewFromKeyAaspects(CameraConfig.maxMenuAspect, CameraConfig.minMenuAspect, null);
    }

    /// <summary>
    /// After the view is computed, the HUD goes to the bottom when the aspect is at or below
    /// HudOrientationBorderAspect, and to the left otherwise.
    /// </summary>
    private void CalculateIngameView()
    {
        CalculateViewFromKeyAaspects(CameraConfig.maxGameplayAspect, CameraConfig.minGameplayAspect, CameraConfig.keyGameplayAspects);

        if (_currentAspect <= CameraConfig.HudOrientationBorderAspect)
        {
            M.UI.gamePlayMenu.ShowHudHorrizontalBottom(0);
        }
        else
        {
            M.UI.gamePlayMenu.ShowHudVerticalLeft();
        }
    }

    private void CalculateCutsceneView()
    {
        CalculateViewFromKeyAaspects(CameraConfig.maxCutsceneAspect, CameraConfig.minCutsceneAspect, CameraConfig.keyCutsceneAspects);
    }

    /// <summary>
    /// Sets _aspectSize and _aspectPosition by interpolating between two limit points that bracket
    /// _currentAspect. There are three regions: above the max aspect, between max and min, and
    /// below min.
    /// </summary>
    private void CalculateViewFromKeyAaspects(AspectRatioSettings maxAspect, AspectRatioSettings minAspect, AspectRatioSettings[] keyAspects)
    {
        _aspectScale = 1;
        var lowerLimit = minAspect;
        var upperLimit = maxAspect;

        Vector2 positionShift = Vector2.zero;
        int additionalVerticaHudlSize = 0;
        int additionalHorizontalHudlSize = 0;
        // At or above the max, both limits are the max, so the max's size and position are used as
        // they are. Strictly wider screens also get an x shift, and an extra vertical HUD size is
        // reported.
        if (_currentAspect >= maxAspect.Value)
        {
            lowerLimit = maxAspect;
            if (_currentAspect > maxAspect.Value)
            {
                positionShift.x = GetAspectSizeCompensationShift(M.UI.ReferenceHeight, false, maxAspect.Value, out additionalVerticaHudlSize);
            }
        }
        else if (_currentAspect >= minAspect.Value)
        {
            // The list runs max, then the key aspects, then min, and the walk expects descending
            // aspects. Example: max 2.2, key 1.8, min 1.33 and current 1.9 stop with upper at the
            // max and lower at the key.
            var aspectRatios = new List<AspectRatioSettings>();
            aspectRatios.Add(maxAspect);
            if (keyAspects != null)
            {
                foreach (var keyAspectRatioSetup in keyAspects)
                {
                    aspectRatios.Add(keyAspectRatioSetup);
                }
            }

            aspectRatios.Add(minAspect);

            for (int i = 0; i < aspectRatios.Count; i++)
            {
                var aspectRatio = aspectRatios[i].aspectX / aspectRatios[i].aspectY;
                if (_currentAspect > aspectRatio)
                {
                    break;
                }
                else
                {
                    upperLimit = aspectRatios[i];
                    if (aspectRatios.Count > (i + 1))
                    {
                        lowerLimit = aspectRatios[i + 1];
                    }
                }
            }
        }
        else
        {
            // Narrower than the min, the lower limit is a point made at the screen's own aspect,
            // with size scaled by min/screen aspect. Example: min 1.5 with size 6 on a 1.2 screen
            // gives size 7.5. The y shift and extra horizontal HUD size are also set.
            var scaleCompensation = minAspect.Value / (((float) Screen.width) / Screen.height);
            lowerLimit = new AspectRatioSettings
            {
                aspectX = Screen.width, aspectY = Screen.height, cameraSize = minAspect.cameraSize * scaleCompensation, cameraPosition = minAspect.cameraPosition,
            };
            upperLimit = minAspect;
            positionShift.y = GetAspectSizeCompensationShift(M.UI.ReferenceWidth, true, minAspect.Value, out additionalHorizontalHudlSize);
        }

        var higherAspect = lowerLimit.aspectX / lowerLimit.aspectY;
        var lowerAspect  = upperLimit.aspectX / upperLimit.aspectY;

        float sizeInActualRange     = 0;
        float positionInActualRange = 0;

        // The factor stays 0 when both aspects match, which also avoids dividing by zero. Example
        // from above: (1.9-1.8)/(2.2-1.8) = 0.25 of the way from the lower limit toward the upper
        // one.
        if (higherAspect != lowerAspect)
        {
            sizeInActualRange     = (_currentAspect - higherAspect) / (lowerAspect - higherAspect);
            positionInActualRange = (_currentAspect - higherAspect) / (lowerAspect - higherAspect);
        }

        _aspectSize     = lowerLimit.cameraSize + (upperLimit.cameraSize - lowerLimit.cameraSize) * sizeInActualRange;
        _aspectPosition = lowerLimit.cameraPosition + (upperLimit.cameraPosition - lowerLimit.cameraPosition) * positionInActualRange + positionShift;

        // The extra HUD sizes are zero unless one of the out-of-range branches set them.
        M.UI.gamePlayMenu.ResizeHUDs(additionalVerticaHudlSize, additionalHorizontalHudlSize);
    }

    /// <summary>
    /// Example: camera at (0,0) with size 5 and CurrentAspect 2 gives [-10, 10, -5, 5].
    /// CurrentAspect is used even for cameras with a target texture.
    /// </summary>
    public float[] GetCameraConstraints(Camera camera)
    {
        // 0 - left, 1 - right, 2 - bottom, 3 - top
        return new float[]
        {
            camera.transform.position.x - camera.orthographicSize * CurrentAspect, camera.transform.position.x + camera.orthographicSize * CurrentAspect,
            camera.transform.position.y - camera.orthographicSize, camera.transform.position.y + camera.orthographicSize
        };
    }

    #region Utils

    private class AspectSetup
    {
        public float   aspect;
        public float   cameraSize;
        public Vector2 cameraPosition;
        public HUD     hud;

        public AspectSetup(float newAspect, float newCameraSize, Vector2 newPosition, HUD newHUD = null)
        {
            aspect         = newAspect;
            cameraSize     = newCameraSize;
            cameraPosition = newPosition;
            hud            = newHUD;
        }
    }

    /// <summary>
    /// Measures how far the screen overshoots the reference aspect along one dimension, rounded up.
    /// It reports that overshoot as the extra HUD size and returns minus half of it divided by 100.
    /// Example: reference height 1000, reference aspect 2 and current aspect 2.25 give expected
    /// 2000, actual 2250, extra 250 and shift -1.25.
    /// </summary>
    private float GetAspectSizeCompensationShift(float referenceDimension, bool dimensionIsWidth, float referenceAspect, out int additionalHudSize)
    {
        var referenceDimensionToOtherRatio = dimensionIsWidth ? 1f / referenceAspect : referenceAspect;

        var aspect = dimensionIsWidth ? 1f / _currentAspect :  _currentAspect;
        
        var expectedDimension = referenceDimensionToOtherRatio * referenceDimension;
        
        var actualDimension = aspect * referenceDimension;
        
        var additionalSideSizeMul = Mathf.CeilToInt(actualDimension - expectedDimension);
        
        additionalHudSize = additionalSideSizeMul;

        return (- additionalSideSizeMul) / 100f / 2;
    }

    /// <summary>
    /// The one-argument overloads pass null, which falls back to the main camera captured in Init.
    /// </summary>
    private void RawCameraPosition(Vector2 position)
    {
        RawCameraPosition(position, null);
    }

    private void RawCameraPosition(Vector2 position, Camera cam)
    {
        if (cam == null)
        {
            cam = _camera;
        }
        cam.transform.position = new Vector3(position.x, position.y, _camera_position_z);
    }

    private void RawCameraSize(float size)
    {
        RawCameraSize(size, null);
    }

    private void RawCameraSize(float size, Camera cam)
    {
        if (cam == null)
        {
            cam = _camera;
        }
        cam.orthographicSize = size;
    }

    /// <summary>
    /// Glide state shared by RawMoveCamera, the coroutine and Update. _cameraTargetTime holds the
    /// seconds the running glide has left.
    /// </summary>
    private event Action        _callback;
    private        Vector2      _cameraTargetPosition;
    private        float        _cameraTargetSize;
    private        float        _cameraTargetTime;
    private        Coroutine    _cameraMoveCoroutine;

    /// <summary>
    /// Callbacks accumulate, so ones from an interrupted glide still fire when the newest glide
    /// finishes. If the target's top edge (y + size) passes the config upper limit, y is lowered so
    /// the top meets it. Example: y 3, size 5 and limit 7 give y 2. Any running glide is stopped
    /// before the new one starts.
    /// </summary>
    private void RawMoveCamera(Vector2 newPosition, float newSize, float time, Action callback = null)
    {
        if (callback != null)
        {
            _callback += callback;
        }

        _cameraTargetPosition = newPosition;
        _cameraTargetSize = newSize;
        _cameraTargetTime = time;

        if (CameraConfig.useUpperLimit && (_cameraTargetPosition.y + _cameraTargetSize) > CameraConfig.upperLimit)
        {
            _cameraTargetPosition = new Vector2(_cameraTargetPosition.x, CameraConfig.upperLimit - _cameraTargetSize);
        }

        if (_cameraMoveCoroutine != null)
        {
            StopCoroutine(_cameraMoveCoroutine);
        }

        _cameraMoveCoroutine = StartCoroutine(RawMoveCameraCoroutine());
    }

    /// <summary>
    /// Each frame moves deltaTime/remaining of the way from the current state, which keeps the
    /// motion linear in time. Example: 1s left and a 0.25s frame move a quarter of the way, leaving
    /// 0.75s. With time 0 the loop is skipped, and the camera snaps before StartCoroutine returns.
    /// </summary>
    private IEnumerator RawMoveCameraCoroutine()
    {
        float deltaTime = Time.deltaTime;
        while (_cameraTargetTime > deltaTime)
        {
            var position = Vector2.Lerp(_camera.transform.position, _cameraTargetPosition, deltaTime / _cameraTargetTime);
            var size     = Mathf.Lerp(_camera.orthographicSize, _cameraTargetSize, deltaTime / _cameraTargetTime);

            RawCameraPosition(position);
            RawCameraSize(size);
            _cameraTargetTime -= deltaTime;
            yield return null;
            deltaTime = Time.deltaTime;
            // Bubbles are realigned after each glide frame, but not after the final snap.
            M.UI.bubbleCanvas.AlignBubbles(false);
        }

        _cameraTargetTime = 0;
        RawCameraPosition(_cameraTargetPosition);
        RawCameraSize(_cameraTargetSize);

        var callback = _callback;
        // Callbacks fire once and are cleared before they run, including callbacks added by glides
        // that were interrupted.
        _callback = null;

        if (callback != null)
        {
            callback();
        }
    }

    #endregion
}
