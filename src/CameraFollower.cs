/*
 * Moves this object by the same amount the gameplay camera moved each frame while a timeline is
 * loaded. The first frame, and any frame where the camera aspect changed, only record the camera
 * position, so those jumps are not copied.
 */
using UnityEngine;

public class CameraFollower : MonoBehaviour
{
    private Vector3 cameraPosition = new Vector3();
    private void Update()
    {
        if (M.LM.currentTimeline == null) return;

        if (M.CM != null && M.CM.gameplayCamera != null)
        {
            Vector3 currentCameraPosition = M.CM.gameplayCamera.transform.position;
            if (_previousAspect != M.CM.CurrentAspect)
            {
                _previousAspect = M.CM.CurrentAspect;
            }
            else if(_initPositionLoaded)
            {
                // A camera move from (0,0,0) to (2,1,0) translates this object by (2,1,0) in its
                // local space.
                transform.Translate(currentCameraPosition - cameraPosition);
            }
            cameraPosition = currentCameraPosition;
            _initPositionLoaded = true;
        }

    }

    private float _previousAspect = 0f;
    private bool _initPositionLoaded = false;
}
