/*
 * Makes an actor clickable and walks it through a list of path targets, pausing at each stop.
 * TryReachTarget sends the actor to the current target. OnReachTarget plays the stop's animations;
 * at the final target it marks the sequence done, and otherwise it claims any SelectableStation
 * there, shows a bubble and walks on after a delay. A click sends the actor back to its home
 * target and resets the index, unless the last target was already reached or clicks are being
 * ignored while walking. Init must run first, and SetTargets must supply a non-empty list before
 * any walk.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ClickableActor : MonoBehaviour {
    private PathWalker _pathWalker;
    private PathTarget _homeTarget;
    private BubbleSpeaker _bubbleSpeaker;
    private Bubble _bubble;
	private Actor _actor;
    private List<Actor> _associatedActors;
    private List<PathTarget> _targets;
	private Coroutine _targetReachedCoroutine;
    private string _walkAnimationName;

    private int currentTargetIndex = 0;
    private bool _targetReached = false;
    private bool _ignoreClicksBetweenStops = false;
    private bool walks = false;

    private SelectableStation currentlyOccupiedSelectableStation;

    public void Init(PathTarget target, bool ignoreClicksBetweenStops) {
        _ignoreClicksBetweenStops = ignoreClicksBetweenStops;
        _associatedActors = new List<Actor>();
        // The collider takes its size from the mesh bounds and is shifted up by half the height. A
        // mesh 2 units tall gets an offset of 1, so the box's bottom edge sits at the object's
        // local origin.
        BoxCollider2D boxCollider = gameObject.AddComponent<BoxCollider2D>();
        Bounds mBounds = GetComponent<MeshFilter>().mesh.bounds;
        boxCollider.size = mBounds.size;
        boxCollider.offset = new Vector2(0, mBounds.size.y / 2);
        _actor = GetComponent<Actor>();
        _bubbleSpeaker = GetComponent<BubbleSpeaker>();
        _homeTarget = target;
        _targets = new List<PathTarget>();
        _pathWalker = GetComponent<PathWalker>();
    }

    public void OnClick() {
        // Once the last target is reached, clicks are ignored for good. With
        // ignoreClicksBetweenStops set, they are also ignored while walking toward a target.
        if(_targetReached || (_ignoreClicksBetweenStops && walks)) {
            return;
        }

        if(currentlyOccupiedSelectableStation != null) {
            currentlyOccupiedSelectableStation.ResetOverrideGameObject();
        }

        // Stops any pending pause at a stop, so that coroutine cannot call TryReachTarget after
        // the actor has been sent home.
        if(_targetReachedCoroutine != null) {
            StopCoroutine(_targetReachedCoroutine);
            _targetReachedCoroutine = null;
        }

        // The home walk leaves walks false and does not store its coroutine, so a later click is
        // not blocked by it and cannot cancel it.
        _pathWalker.WalkTo(_homeTarget, () => StartCoroutine(OnReachTarget(_homeTarget)), null, false, "");
        if(_bubble != null) {
            _bubble.HideBubble();
        }
        // Resetting to zero makes the next TryReachTarget start again from the first target.
        currentTargetIndex = 0;
    }

    public void TryReachTarget() {
        if(_bubble != null) {
            _bubble.HideBubble();
        }

        if(currentlyOccupiedSelectableStation != null) {
            currentlyOccupiedSelectableStation.ResetOverrideGameObject();
        }
        // Throws if _targets is empty. The index only moves forward inside OnReachTarget.
        var target = _targets[currentTargetIndex];
        walks = true;
        // Unlike the home walk, this walk stores its arrival coroutine, so OnClick can cancel the
        // pause that follows.
        _pathWalker.WalkTo(target, () => _targetReachedCoroutine = StartCoroutine(OnReachTarget(target)), null, true, _walkAnimationName);   
    } 

    public void SetAssociatedActors(List<Actor> actors) {
        _associatedActors = actors;
    }

    IEnumerator OnReachTarget(PathTarget target) {
        walks = false;

		if(_actor != null) {
            OrderTarget orderTarget = target.GetComponent<OrderTarget>();

            // These defaults apply when the target has no OrderTarget component.
            string animationName = "ambient";
            string associatedActorsAnimationName = "ambient";

            if (orderTarget != null) {
                animationName = orderTarget.consumeAnimation;
                associatedActorsAnimationName = orderTarget.storyCustomerNotServedAnimation;
            }

            bool tryToPlayFlip = false;
			_actor.PlayAnimation(_actor.DirectionToSkeletonType(target.workDirection, out tryToPlayFlip), animationName, true, tryToPlayFlip);

            for (int i = 0, c = _associatedActors.Count; i < c; i++) {
                Actor aActor = _associatedActors[i];
                if (aActor != null) {
                    aActor.PlayAnimation(associatedActorsAnimationName, true);
                }
            }

		}
		
		// The target is compared by reference with the last list entry. Reaching it ends the
		// sequence and notifies M.EM.
		if (target == _targets[_targets.Count - 1]) {
			_targetReached = true;
			M.EM.OnClickableActorReachedTarget(this, target);
		} else {
            currentlyOccupiedSelectableStation = target.gameObject.GetComponent<SelectableStation>();
            if (currentlyOccupiedSelectableStation != null) {
                currentlyOccupiedSelectableStation.SetOverrideGameObject(this.gameObject);
            }

            // The index advances only at a non-home stop on an actor that has a BubbleSpeaker.
            // Without a BubbleSpeaker, the actor walks to the same target again after each delay.
            if (target != _homeTarget && _bubbleSpeaker != null) {
                currentTargetIndex += 1;
                _bubble = M.UI.bubbleCanvas.ShowBubble(_bubbleSpeaker, M.UI.SkinableManager.exclamationMark, Bubble.BubbleType.Simple, Bubble.TipType.Simple);
            }

            // After the renew delay, the walk continues only while the current timeline still has
            // unfinished events.
            yield return new WaitForSeconds(M.BM.SimpleServiceRenewDelay);
            if (!M.LM.currentTimeline.AllEventsFinished) {
                TryReachTarget();
            }
		}		
	}

    public void SetTargets(List<PathTarget> targets) {
        _targets = targets;
    }

    public void SetWalkAnimationName(string animationName) {
        _walkAnimationName = animationName;
    }
}
