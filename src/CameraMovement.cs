/*
 * Declares a component whose Update has an empty body.
 */
using UnityEngine;

public class CameraMovement : MonoBehaviour
{

    private void Update()
    {
    }
}
