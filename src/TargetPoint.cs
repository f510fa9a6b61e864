using UnityEngine;

/// <summary>
/// Points, along which the customer will walk through the building.
/// </summary>
public class TargetPoint : MonoBehaviour
{
    /// <summary>
    /// interactive object assigned to this target point
    /// </summary>
    public OperativeTarget target;

    /// <summary>
    /// used only for checkout target - list of targets where operative should be placed in line
    /// </summary>
    public OperativeTarget[] followerTargets;

    /// <summary>
    /// checked in start function
    /// </summary>
    private bool _debugMode;

    /// <summary>
    /// Initialization function
    /// </summary>
    private void Start()
    {
        // The debug flag is read once, at Start.
        _debugMode = C.IF_DEBUG_MODE;
    }

    /// <summary>
    /// Draws debug shapes between this point and its targets.
    /// </summary>
    private void DebugDraw()
    {
        // Make sure we have something to draw.
        if (target == null)
        {
            return;
        }

        Material lineMaterial = MaterialManager.BLACK;

        // Apply the line material
        GL.Begin(GL.TRIANGLES);
        lineMaterial.SetPass(0);

        // Each link is drawn as a thin triangle. Its base spans 0.2 units on y at this point, and
        // its tip sits on the target.
        DebugDrawTriangle(transform.position, target.transform.position);

        // Only checkout points have followerTargets, so this may be null elsewhere.
        if (followerTargets != null)
        {
            foreach (OperativeTarget followerTarget in followerTargets)
            {
                DebugDrawTriangle(transform.position, followerTarget.transform.position);
            }
        }

        GL.End();
    }

    /// <summary>
    /// Draws triangle between point and target.
    /// </summary>
    /// <param name="p">position of target point</param>
    /// <param name="t">position of interactive object</param>
    private void DebugDrawTriangle(Vector3 p, Vector3 t)
    {
        float size = 0.1f;
        // Because vertical is false, the base always spans y; true would make it span x.
        bool vertical = false;

        GL.Vertex(new Vector3(vertical ? p.x - size : p.x, vertical ? p.y : p.y - size, p.z));
        GL.Vertex(t);
        GL.Vertex(new Vector3(vertical ? p.x + size : p.x, vertical ? p.y : p.y + size, p.z));
    }
}
