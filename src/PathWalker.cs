/*
 * Moves an object node by node toward a PathTarget. WalkTo stores the target and callbacks. On
 * each Update, while the walker stands on a node, it asks the target's guide tree for a direction
 * and hands that step to Movement. Movement's completion callback lands the walker on the next
 * node and continues at once. A walk ends with the success callback on arrival, or with the
 * failure callback when no step can be taken.
 */
using UnityEngine;

[RequireComponent(typeof(Movement))]
public class PathWalker : MonoBehaviour
{

   private Node _previous = null, _next = null;
   protected PathTarget _target;
   private System.Action _onSuccess, _onFailure;
   protected Actor _actor;
   private Movement _movement;
   private bool _useStorySpeed;
   private string _animationName;

   /// <summary>
   /// The walker stands on a node only while _previous and _next are the same node. During a step
   /// this returns null.
   /// </summary>
   public Node Current { get { return _previous == _next ? _next : null; } }
   private void Start() { Init(); }
   private void Init()
   {
      _movement = GetComponent<Movement>();
   }
   public void SetNodes(Node previous, Node next)
   {
      _previous = previous; _next = next; _target = null;
   }
   public void WalkTo(PathTarget target, System.Action onSuccess = null, System.Action onFailure = null, bool useStorySpeed = false,
      string animationName = "")
   {
      // The target's node must share a parent with the walker's next node, which means the same
      // graph. SetNodes must have run first so that _next is set.
      if(target == null || target.node == null || _next == null || target.node.transform.parent != _next.transform.parent)
      {
         if(onFailure != null) onFailure();
         Debug.LogError("WalkTo failure");
         return;
      }
      _target = target;
      _onSuccess = onSuccess;
      _onFailure = onFailure;
      _useStorySpeed = useStorySpeed;
      // When animationName yields an empty animation entry, it is appended to the target's default
      // animation. Otherwise it is used as given.
      if(C.GetTimelineParams(animationName, "animation")["animation"] == "")
      {
         _animationName = target.defaultAnimation + animationName;
      } else
      {
         _animationName = animationName;
      }
   }

   // Update is called once per frame
   protected virtual void Update()
   {
      ManageMovement();
   }

   protected void ManageMovement()
   {
      if(_target == null) return;
      Node current = Current;
      if(current == null) return;
      if(ReachedTarget())
      {
         M.EM.OnPathWalkerReachedTarget(this, _target);

         // The target is cleared before the success callback runs, so the callback can start a new
         // walk.
         _target = null;
         if(_onSuccess != null)
            _onSuccess();
         return;
      }
      // If there is no neighbour in the guided direction, or Guide throws, _next goes back to
      // _previous. The walker stays on its node and the walk fails.
      try
      {
         Node.Dir locDir = _target.Guide(current);
         _next = current[locDir];
         if(_next != null)
         {
            // isCorridor is true only when both ends of the step are flexible nodes.
            bool isCorridor = _previous.type == Node.Type.Flexible && _next.type == Node.Type.Flexible;
            _movement.GoTo(_next.transform.position, locDir, () =>
            {
               _previous = _next;
               // Calling Update here takes the next step right away instead of waiting for the
               // next frame.
               Update();
            }, isCorridor, _useStorySpeed, _target.node == _next, _animationName);
            return;
         }
         else
         { _next = _previous; }
      }
      catch(System.Exception e)
      {
         _next = _previous;
      }
      if(_onFailure != null) { _onFailure(); }
      _target = null;
   }

   public virtual void Idle()
   {
      if(_actor == null) _actor = GetComponent<Actor>();
      if(_actor != null) _actor.Idle();
   }

   public bool ReachedTarget()
   {
      return _target == null || Current == _target.node;
   }

   public void MoveToCurrentTarget()
   {
      if(Current != null)
      this.transform.position = Current.transform.position;
   }

   public virtual void Halt()
   {
      if(_movement != null) _movement.Stop();
      _target = null;
   }
}
