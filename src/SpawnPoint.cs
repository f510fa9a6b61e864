/*
 * Holds a spawn node and follower spawn nodes and draws them in the editor: a yellow sphere at
 * this position and a thin black triangle from here to each node. _debugMode is copied from
 * C.IF_DEBUG_MODE at Start.
 */
using UnityEngine;

public class SpawnPoint : MonoBehaviour
{
    public Node spawn;
    public Node[] followerSpawns;

    private bool _debugMode = false;

    void OnDrawGizmos()
    {
        DebugDraw();
        Gizmos.color = Color.yellow;
        Gizmos.DrawSphere(transform.position, 0.15f);
    }

    void Start()
    {
        _debugMode = C.IF_DEBUG_MODE;

    }

    private void DebugDraw()
    {   
        // With no spawn node, nothing is drawn, not even the follower triangles.
        if (spawn ==  null)
        {
            return;
        }

        Material mat = MaterialManager.BLACK;
        // All triangles are drawn in one GL pass using the first pass of MaterialManager.BLACK.
        GL.Begin(GL.TRIANGLES);
        
        mat.SetPass(0);

        DebugDrawTriangle(transform.position, spawn.transform.position);

        if (followerSpawns != null)
        {
            foreach (Node fs in followerSpawns)
            {
                DebugDrawTriangle(transform.position, fs.transform.position);
            }
        }

        GL.End();        
    }

    private void DebugDrawTriangle(Vector3 p, Vector3 t)
    {
        // Since vertical is false, the two base corners sit size above and below p on y, and the
        // tip is t. For example, p = (0, 0, 0) gives corners (0, -0.1, 0) and (0, 0.1, 0).
        float size = 0.1f;
        bool vertical = false;

        GL.Vertex(new Vector3(vertical ? p.x - size : p.x, vertical ? p.y : p.y - size, p.z));
        GL.Vertex(t);
        GL.Vertex(new Vector3(vertical ? p.x + size : p.x, vertical ? p.y : p.y + size, p.z));
    }
    
}
