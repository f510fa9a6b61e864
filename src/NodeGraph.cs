/*
 * Builds shortest-route tables over the Node objects under this object. Every link becomes an edge
 * stored under the node it leads to. For each target node, a guide tree is grown backwards from
 * it, telling every reachable node which direction to step and how far the target is. Trees are
 * built on first request and cached until CollectEdges clears them. Init gives each one to the
 * PathTarget objects whose node is a direct child of this graph.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class NodeGraph : MonoBehaviour
{
   /// <summary>
   /// Length is Manhattan distance in x and y, and z is ignored. For example, (0,0) to (3,4) gives
   /// 7.
   /// </summary>
   private float Distance(Node n1, Node n2) { Vector3 a = n1.transform.position; Vector3 b = n2.transform.position;
      return Mathf.Abs(a.x - b.x) + Mathf.Abs(a.y - b.y); }
   public class Guide { public Node.Dir dir; public float distance; }
   private Dictionary<Node, List<Edge>> _incomingEdges = new Dictionary<Node, List<Edge>>();
   private Dictionary<Node, Dictionary<Node, Guide>> _guideTrees = new Dictionary<Node, Dictionary<Node, Guide>>();
   public void Awake() { Init(); }
   public void Init()
   {
      CollectEdges();
      PathTarget[] pts = FindObjectsOfType<PathTarget>();
      foreach(PathTarget pt in pts)
      {
         if(pt.node != null && pt.node.transform.parent == this.transform)
         {
            pt.SetGuides(this[pt.node]);
         }
      }
   }
   public void SetGuides(PathTarget pt)
   {
      if(pt.node != null && pt.node.transform.parent == this.transform)
      {
         pt.SetGuides(this[pt.node]);
      }
   }
   private void CollectEdges()
   {
      _incomingEdges.Clear();
      _guideTrees.Clear();
      Node[] nodes = GetComponentsInChildren<Node>();
      foreach(Node n in nodes)
      {
         _incomingEdges[n] = new List<Edge>();
      }
      foreach(Node n in nodes)
      {
         foreach(Node.Dir d in Node.DIRS)
         {
            Node neighbour = n[d];
            // A link to a node outside this graph is logged and skipped.
            if(neighbour != null && !_incomingEdges.ContainsKey(neighbour))
            {
               M.DM.Log("Node " + neighbour + " is not in the same graph as " + n);
               continue;
            }
            if(neighbour == null)
            {
               continue;
            }
            // Edges are filed under their destination, so a search from a target can follow them
            // backwards.
            _incomingEdges[neighbour].Add(new Edge{ from = n, to = neighbour, dir = d, length = Distance(n, neighbour) });
         }
      }
   }
   public struct Edge { public Node from; public Node to; public Node.Dir dir; public float length; }
   /// <summary>
   /// Because the comparer never reports equality, the sorted list keeps several edges under one
   /// length instead of rejecting a duplicate key.
   /// </summary>
   private class DuplicateKeyComparer : IComparer<float>
   {
      public int Compare(float a, float b)
      {
         int c = a.CompareTo(b);
         return c == 0 ? 1 : c;
      }
   }
   private Dictionary<Node, Guide> this[Node n] {
      get { Dictionary<Node, Guide> guides = null;
         if(!_guideTrees.TryGetValue(n, out guides))
         {
            // Each tree is built once per target node and reused on later lookups.
            guides = SpreadGuideTree(n);
            _guideTrees[n] = guides;
         }
         return guides;
      }
   }

   /// <summary>
   /// Runs Dijkstra's algorithm backwards from n. The sorted list is the queue, keyed by total
   /// length to n, and n maps to a null guide. Every queued edge leads to a node already in guides,
   /// so guides[e.to] is always present. For example, if A has T as its W neighbour 2 away, popping
   /// that edge stores A as W, 2. A's incoming edges are then queued at 2 plus their length, so a
   /// node B 3 away from A ends at 5.
   /// </summary>
   private Dictionary<Node, Guide> SpreadGuideTree(Node n)
   {
      Dictionary<Node, Guide> guides = new Dictionary<Node, Guide>();
      guides[n] = null;
      SortedList<float, Edge> workingList = new SortedList<float, Edge>(new DuplicateKeyComparer());
      foreach(Edge e in _incomingEdges[n])
      {
         // The sorted list is keyed by path length and admits equal keys, so edges of equal
         // length are all queued.
         if(!workingList.ContainsKey(e.length))
         {
            workingList.Add(e.length, e);
         }
         else
         {
            UnityEngine.Debug.LogWarning("Equal path lengths: \n" + workingList[e.length].from.name + " -> " + workingList[e.length].to.name +
               " | " + e.from.name + " -> " + e.to.name);
         }
      }
      while(workingList.Count > 0)
      {
         float pathLength = workingList.Keys[0];
         Edge e = workingList.Values[0];
         workingList.RemoveAt(0);
         Guide measuringFrom = null;
         // A node that is already reached only takes a shorter route. The target, which holds
         // null, is left alone.
         if(guides.TryGetValue(e.from, out measuringFrom))
         {
            if(measuringFrom != null)
            {
               Guide measuringTo = guides[e.to];
               float newLength = measuringTo == null ? e.length : e.length + measuringTo.distance;
               if(newLength < measuringFrom.distance)
               {
                  guides[e.from] = new Guide{ dir = e.dir, distance = newLength };
               }
            }
         }
         else
         {
            Guide measuringTo = guides[e.to];
            float newLength = measuringTo == null ? e.length : e.length + measuringTo.distance;
            guides[e.from] = new Guide { dir = e.dir, distance = newLength };
            foreach(Edge ine in _incomingEdges[e.from])
            {
               // Edges with an equal total length are queued side by side here as well.
               try {
               workingList.Add(pathLength + ine.length, ine);
               } catch(Exception) {
               }
            }
         }
      }
   return guides;
   }
}
