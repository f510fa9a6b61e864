/*
 * Keeps the nodes of a four-way grid graph. Each node holds up to four neighbours indexed by
 * compass direction, and the direction indexer also writes the back link on the other node, so
 * links stay two-sided. Linked corridor nodes are pulled into line on a shared axis, and
 * ValidateNeighbour cuts any link whose neighbour lies on the wrong side. A debug routine draws
 * each link as thin GL triangles, coloured by the node types at both ends.
 */
using UnityEngine;

public class Node : MonoBehaviour
{

   public static readonly int DIR_COUNT = 4;
   public enum Dir { N = 0, E = 1, S = 2, W = 3 }
   public static readonly Dir[] DIRS = new Dir[] { Dir.N, Dir.E, Dir.S, Dir.W };
   /// <summary>
   /// Adding half the direction count gives the opposite direction. For example, E (1) gives (1 +
   /// 2) % 4 = 3, which is W.
   /// </summary>
   public static Dir Opposite(Dir d) { return (Dir)(((int)d + DIR_COUNT / 2) % DIR_COUNT); }
   public Node this[Dir d]  {
    get { return this[(int)d]; }
    set { this[(int)d] = value; }
   }
   /// <summary>
   /// Setting a neighbour also points value's opposite link back at this node. If the old
   /// neighbour's back link pointed here, it is cleared first. Assigning the current value returns
   /// at once, and a null assignment clears only this node's side.
   /// </summary>
   private Node this[int d] {
      get { return _neighbours[d]; }
      set { if(_neighbours[d] == value) return;
            if(value == null)
              { _neighbours[d] = null; return; }                
            int opdir = ((d + 2) % 4);
          Node neighboursNeighbour = _neighbours[d];
            if(neighboursNeighbour != null && neighboursNeighbour._neighbours[opdir] == this)
            {
            neighboursNeighbour._neighbours[opdir] = null;
            }
            _neighbours[d] = value;
            value._neighbours[opdir] = this;
            // When both nodes are corridors, the neighbour moves onto this node's line along the
            // larger offset. For example, this node at (0,0) and value at (5,1) give xDif 5 > yDif
            // 1, so value moves to (5,0) and takes this node's y and z.
            if(type == Type.Corridor && value.type == Type.Corridor)
            {
               Transform locTransform = this.transform;
               Transform locNeighbourTransform = value.transform;
               float xDif = locTransform.position.x - locNeighbourTransform.position.x;
               if(xDif < 0) xDif = -xDif;
               float yDif = locTransform.position.y - locNeighbourTransform.position.y;
               if(yDif < 0) yDif = -yDif;
               if(xDif > yDif)
               {
                  locNeighbourTransform.position = new Vector3(locNeighbourTransform.position.x, locTransform.position.y, locTransform.position.z);
               }
               else
               {
                  locNeighbourTransform.position = new Vector3(locTransform.position.x, locNeighbourTransform.position.y, locNeighbourTransform.position.z);
               }
            }
        }
   }
   private void Start() { _debugMode = C.IF_DEBUG_MODE; }
   [SerializeField]
   private Node[] _neighbours = new Node[DIR_COUNT];
   private bool _debugMode = false;
   public enum Type { Normal, Corridor, Flexible, Special }
   public Type type = Type.Normal;
   /// <summary>
   /// The side test uses positions read before the corridor snap. This is sound because the snap
   /// only moves the axis that the test does not check.
   /// </summary>
   public void ValidateNeighbour(Dir d)
   {
      Node neighbour = this[d];
      if(neighbour == null) return;
      Vector3 locCenter = transform.position;
      Vector3 neighbourCenter = neighbour.transform.position;
      if(type == Type.Corridor)
      {
         if(d == Dir.N || d == Dir.S)
         {
            neighbour.transform.position = new Vector3(locCenter.x, neighbourCenter.y, neighbourCenter.z);
         }
         else
         {
            neighbour.transform.position = new Vector3(neighbourCenter.x, locCenter.y, locCenter.z);
         }
      }
      // N means a larger y and E a larger x. A neighbour on the wrong side loses this link, then
      // checks its own opposite link. If that link still points here, the positions mirror this
      // case, so it is cut too, and the recursion stops at the empty link.
      if(d == Dir.N && neighbourCenter.y < locCenter.y ||
          d == Dir.E && neighbourCenter.x < locCenter.x ||
          d == Dir.S && neighbourCenter.y > locCenter.y ||
          d == Dir.W && neighbourCenter.x > locCenter.x)
      {
         this[d] = null;
         neighbour.ValidateNeighbour(Opposite(d));
      }
   }
   #region Draw
      Color GetTypeColor(Type t) { if(t == Type.Corridor) return Color.green;
         if(t == Type.Flexible) return Color.blue;
         if(t == Type.Special) return Color.magenta;
         return Color.red; }
      void DebugDraw()
   {
      Material black = MaterialManager.BLACK;
      Material red = MaterialManager.RED;
      Material green = MaterialManager.GREEN;
      Material blue = MaterialManager.BLUE;
      Vector3 center = this.transform.position;
      for(int d = (int)Dir.N; d <= (int)Dir.W; ++d)
      {
         Node neighbour = _neighbours[d];
         if(neighbour == null) continue;
            GL.Begin(GL.TRIANGLES);
            // Blue marks a link between two flexible nodes, green any link that touches a
            // corridor, and red all the rest.
            if(type == Type.Flexible && neighbour.type == Type.Flexible)
            {
               blue.SetPass(0);
            }
            else if(type == Type.Corridor || neighbour.type == Type.Corridor)
            {
               green.SetPass(0);
            }
            else
            {
               red.SetPass(0);
            }
            Vector3 neighbourCenter = neighbour.transform.position;
            bool vert = (d % 2) == 0;
            // Offset links are drawn as an L, except between two flexible nodes. The first leg
            // runs along the link's own axis to partnerCenter, and the second runs across to the
            // neighbour. A pair of flexible nodes gets one straight line.
            if(type != Type.Flexible || neighbour.type != Type.Flexible)
            {
               if(center.x != neighbourCenter.x || center.y != neighbourCenter.y)
               {
                  Vector3 partnerCenter = vert ? new Vector3(center.x, neighbourCenter.y, neighbourCenter.z) : 
                     new Vector3(neighbourCenter.x, center.y, center.z);
                  DrawTriangle(center, partnerCenter, vert, 0.05f);
                  DrawTriangle(partnerCenter, neighbourCenter, !vert, 0.05f);
               }
               else
               {
                  DrawTriangle(center, neighbourCenter, vert, 0.05f);
               }
            }
            else
            {
            DrawTriangle(center, neighbourCenter, vert, 0.05f);
            }
              GL.End();
         
      }
   }
   /// <summary>
   /// Draws a thin triangle with its apex at e and a base 2*dt wide at s, laid across the line:
   /// along x for vertical lines, along y otherwise.
   /// </summary>
   void DrawTriangle(Vector3 s, Vector3 e, bool vert, float dt = 0.05f)
   {
      GL.Vertex(new Vector3(vert ? s.x - dt : s.x, vert ? s.y : s.y - dt, s.z));
      GL.Vertex(e);
      GL.Vertex(new Vector3(vert ? s.x + dt : s.x, vert ? s.y : s.y + dt, s.z));
   }
   #endregion
}
