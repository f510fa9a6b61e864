/*
 * Marks a spot that a walker heads for. node is the graph node the spot is reached from, and the
 * guide tree passed in through SetGuides maps each node to the direction of its next step.
 * Interact by default just idles the walker, and subclasses override it.
 */
using System.Collections.Generic;
using UnityEngine;

public class PathTarget : MonoBehaviour
{
    public Node.Dir workDirection = Node.Dir.S;
    public string defaultAnimation = "walk";
    public Node node;
    public Chair seat;
    private Dictionary<Node, NodeGraph.Guide> guides;
    /// <summary>
    /// The target's own node maps to a null guide, so only other nodes may be asked about.
    /// PathWalker checks for arrival before calling this.
    /// </summary>
    public Node.Dir Guide(Node from)
    {
        if (guides == null) M.DM.Log("Guides for path target: " + this + " are null");
        if(!guides.ContainsKey(from)) M.DM.Log("Node: " + from + "not found in the guides : " + guides);
        return guides[from].dir;
    }
    public void SetGuides(Dictionary<Node, NodeGraph.Guide> gds)
    {
        guides = gds;
    }
    virtual protected void Start() { _debugMode = C.IF_DEBUG_MODE; }
    private bool _debugMode = false;
    virtual protected Material DebugMaterial { get { return MaterialManager.BLACK; } }
    private void DebugDraw()
    {
        if(node == null) return;
        Material mat = DebugMaterial;
            GL.Begin(GL.TRIANGLES);
                mat.SetPass(0);
        DrawTriangle(node.transform.position);
            GL.End();
        
    }

    /// <summary>
    /// Draws a triangle with a 0.2-wide horizontal base at this object and its apex on node.
    /// </summary>
    private void DrawTriangle(Vector3 e)
    {
        float dt = 0.1f;
        bool vert = true;
        Vector3 vc = transform.position;
        GL.Vertex(new Vector3(vert ? vc.x - dt : vc.x, vert ? vc.y : vc.y - dt, vc.z));
        GL.Vertex(node.transform.position);
        GL.Vertex(new Vector3(vert ? vc.x + dt : vc.x, vert ? vc.y : vc.y + dt, vc.z));
    }

    virtual public void Interact(PathWalker walker, System.Action onFinish)
    {
        walker.Idle();
    }
}
