/*
 * Assigns M.CM.gameplayCamera as the worldCamera of this object's Canvas at Start, and does
 * nothing if there is no Canvas.
 */
using UnityEngine;

public class CanvasCameraSetter : MonoBehaviour
{
    void Start()
    {
        Canvas c = GetComponent<Canvas>();
        if (c == null)
            return;
        c.worldCamera = M.CM.gameplayCamera;
    }
}
