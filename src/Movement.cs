/*
 * Moves a GameObject toward a target each frame and carries any attached transforms with it. GoTo
 * sets the target, heading and speed (a timeline spd value, storySpeed, or gameplaySpeed plus a
 * bonus) and starts the walk animation. Update then either heads straight for the target or walks
 * along one axis until it is close, turns onto the other axis, and finishes. FinishMovement snaps
 * to a final target, stops, and runs any callback, which may chain the next GoTo.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System;
using System.Globalization;

public class Movement : MonoBehaviour {

    /// <summary>
    /// If the distance left after this step is within this value, the walker finishes instead of
    /// turning onto the other axis.
    /// </summary>
    private const float _displacementTolerance = 0.05f;

    private Node.Dir _dir = Node.Dir.S, _previousDir = Node.Dir.S;

    private bool _isFirstMovement = true;

    private bool direct = false;

    /// <summary>
    /// North and south steps change y and z together, so vertical travel also changes depth.
    /// </summary>
    public static readonly Vector3 UP_FORWARD = new Vector3(0, 1, 1);
    public static readonly Vector3 DOWN_BACK = new Vector3(0, -1, -1);

    private Vector3 _target, _previousTarget;
    private bool _isMoving = false;

    private Actor _actor;
    private bool _flipSkeleton;

    private bool _useStorySpeed = false;

    [SerializeField]
    private float animationToMovementRatio = 1;

    [SerializeField]
    private float gameplaySpeed = 2;

    [SerializeField]
    private float storySpeed = 2;

    private bool _isFinalTarget = true;

    private System.Action _callback;
	
	public List<Transform> attachedTransforms;

	private float _currentSpeed;

    private string _animationName;

    public bool IsMoving
    {
        get { return _isMoving; }
    }

    public Movement masterMovement = null;

    /// <summary>
    /// Scales walk playback with speed; e.g. speed 3 with a ratio of 1.5 plays at 2x.
    /// </summary>
    private float WalkAnimationTimescale
    {
        get
        {
            return _currentSpeed / animationToMovementRatio;
        }
    }

	void Start ()
    {
        Init();
	}

    private void Init()
    {
        _actor = GetComponent<Actor>();
    }

    public void GoTo(Vector3 target, Node.Dir direction, System.Action callback, bool drc = false, bool useStorySpeed = false, bool isFinalTarget = true, string animationName = "walk")
    {
        // Starting a new movement releases this object from any master it was attached to.
        Detach(this);

        // For later legs the last target, not the current position, is the point Update snaps to
        // at a turn; Stop makes the next call use the position again.
        _previousTarget = _isFirstMovement ? transform.position : _target;
        _isFirstMovement = false;

        _target = target;

        _isMoving = true;

        _previousDir = _dir;
        _dir = direction;

        direct = drc;

        _callback = callback;

        _useStorySpeed = useStorySpeed;
        _isFinalTarget = isFinalTarget;

        var splitAnimationStringArray = animationName.Split('@');
        _animationName = animationName;

        if (_useStorySpeed)
        {
            var timelineParams = C.GetTimelineParams(_animationName, "animation");

            if (timelineParams.ContainsKey("spd"))
            {
                _currentSpeed = float.Parse(timelineParams["spd"], CultureInfo.InvariantCulture);
            }
            else
            {
                _currentSpeed = storySpeed;
            }            
        }
        else
        {
            // Adds a per-object bonus looked up by the object's decustomized name.
            _currentSpeed = gameplaySpeed + M.BM.GetValue("gameplaySpeed", C.GetDecustomizedName(gameObject));
        }

        if (_actor != null)
        {
            _actor.PlayAnimation(_actor.DirectionToSkeletonType(_dir, out _flipSkeleton), _animationName, true, _flipSkeleton, WalkAnimationTimescale);
        }
    }

    public void GoTo(Vector3 target, System.Action callback, bool useStorySpeed, string animationName = "walk")
    {
        // The heading comes from the dominant axis of the offset, and the walk is non-direct and
        // final.
        GoTo(target, GetDir(target), callback, false, useStorySpeed, true, animationName);
    }

    public void Stop()
    {
        _isMoving = false;
        _isFirstMovement = true;
    }

    public void Skip()
    {
        FinishMovement();
    }

    /// <summary>
    /// Attach master to slave to master all subsequent movement of the slave, until the slave finished its movement or is detached
    /// </summary>
    public void Attach(Movement master, Transform slave)
    {
        if(master == null || slave == null) return;

        master.attachedTransforms.Add(transform);
        var movement = slave.GetComponent<Movement>();
        if (movement != null)
        {
            movement.masterMovement = master;
        }
    }

    /// <summary>
    /// Detach slave from the master
    /// </summary>
    public void Detach(Movement slave)
    {
        if(slave == null) return;
        if (slave.masterMovement != null)
        {
            slave.masterMovement.attachedTransforms.Remove(slave.transform);
            slave.masterMovement = null;
        }
    }
    
	void Update ()
    {
        if (!_isMoving)
            return;
        
		var previousPosition = transform.position;

        // When the heading switches between horizontal and vertical, the position is snapped onto
        // the corner's axis line (the target's in direct mode, the previous target's otherwise),
        // and the animation is replayed for the new heading.
        if(_dir != _previousDir)
        {
            var newPosition = transform.position;
            if ((_previousDir == Node.Dir.E || _previousDir == Node.Dir.W) && (_dir == Node.Dir.S || _dir == Node.Dir.N))
            {
                if (direct) newPosition.x = _target.x;
                else newPosition.x = _previousTarget.x;

                transform.position = newPosition;
            }
            else if ((_previousDir == Node.Dir.N || _previousDir == Node.Dir.S) && (_dir == Node.Dir.W || _dir == Node.Dir.E))
            {
                if (direct)
                {
                    newPosition.y = _target.y;
                    newPosition.z = _target.z;
                }
                else
                {
                    newPosition.y = _previousTarget.y;
                    newPosition.z = _previousTarget.z;
                }

                transform.position = newPosition;
            }

            if (_actor != null)
            {
                _actor.PlayAnimation(_actor.DirectionToSkeletonType(_dir, out _flipSkeleton), _animationName, true, _flipSkeleton, WalkAnimationTimescale);
            }

            _previousDir = _dir;
			
			foreach(var t in attachedTransforms)
			{
				t.Translate(transform.position - previousPosition);
			}
			
		}

		float distX = Mathf.Abs(_target.x - transform.position.x);
		float distY = Mathf.Abs(_target.y - transform.position.y);

		// Planar distance; z is left out.
		float euclidDistance = Mathf.Sqrt(distX * distX + distY * distY);

		var step = Time.deltaTime * _currentSpeed;

		if (direct)
		{
			// Finishes once less than one frame's step remains; e.g. 0.03 left at speed 2 and
			// deltaTime 0.02, which is a step of 0.04.
			if(euclidDistance < step)
			{
				FinishMovement();
			}
			else {
				var normalizedDirection = (_target - transform.position);		
				transform.position += (step * normalizedDirection / normalizedDirection.magnitude);
				
				foreach(var t in attachedTransforms)
				{
                    t.position += (step * normalizedDirection / normalizedDirection.magnitude);
                }
			}
		}
		else
		{
			// If finishing this step would leave the walker within tolerance of the target, it
			// finishes rather than turning.
			float potentialEuclidDist = Mathf.Abs(euclidDistance - step);

			if (_dir == Node.Dir.N || _dir == Node.Dir.S) {
				if (distY < step) {
					if (potentialEuclidDist > _displacementTolerance && distX > step) {
						// Once y is within a step but x is not, the walker snaps to the target y,
						// turns and goes direct; e.g. at (0,0.03) heading S to (3,0) with a step
						// of 0.04, it snaps to y 0 and heads E.
						_dir = transform.position.x > _target.x ? Node.Dir.W : Node.Dir.E;
                        direct = true;
						transform.position = new Vector3 (transform.position.x, _target.y, transform.position.z);
						
						var delta = transform.position - previousPosition;
						foreach(var t in attachedTransforms)
						{
							t.Translate(delta);
						}
						
						// The move along the new heading starts on the next frame.
						return;
					}
					else
					{
						FinishMovement ();
					}
				} else {
					transform.position += step * (_dir == Node.Dir.N ? UP_FORWARD : DOWN_BACK);
					foreach(var t in attachedTransforms)
					{
						t.position += step * (_dir == Node.Dir.N ? UP_FORWARD : DOWN_BACK);
					}
				}
			} else {
				if (distX < step) {
					if (potentialEuclidDist > _displacementTolerance && distY > step) {
						_dir = transform.position.y > _target.y ? Node.Dir.S : Node.Dir.N;
                        direct = true;
						transform.position = new Vector3 (_target.x, transform.position.y, transform.position.z);
						
						var delta = transform.position - previousPosition;
						foreach(var t in attachedTransforms)
						{
							t.Translate(delta);
						}
						
						return;
					}
					else
					{
						FinishMovement ();
					}
				} else {
					var delta = (_dir == Node.Dir.E ? Vector3.right : Vector3.left);
					transform.position += step * (delta);
					foreach(var t in attachedTransforms)
					{
						t.position += step * (delta);
					}
				}
			}
		}
    }

    private Node.Dir GetDir(Vector3 target)
    {
        var delta = target - transform.position;
        Node.Dir dir;

        // Ties go to the vertical axis; e.g. an offset of (2,-2) gives S.
        if (Mathf.Abs(delta.x) > Mathf.Abs(delta.y))
        {
            dir = delta.x > 0 ? Node.Dir.E : Node.Dir.W;
        }
        else
        {
            dir = delta.y > 0 ? Node.Dir.N : Node.Dir.S;
        }

        return dir;
    }

    private void FinishMovement()
    {
        // Non-final legs keep the moving state and current position, so the callback can chain the
        // next GoTo from where the walker is.
        if(_isFinalTarget)
        {
            Stop();
            var delta = _target - transform.position;
            transform.position = _target;
            foreach(var t in attachedTransforms)
            {
                t.position += delta;
            }
        }

        direct = false;

        if(_callback != null)
        {
            _callback();
        }
    }
}
