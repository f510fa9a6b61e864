/*
 * Drag minigame on a slider: pressing records the pointer's coordinate along the slider's axis and
 * the slider's value, and holding moves the value by the drag distance divided by targetDistance.
 * Reaching 1 finishes the game after half a second. While the slider is pressed, the handle's
 * circle collider radius is raised to targetDistance and restored on release. Update lowers the
 * value on frames with no hold event since the previous Update.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using Root;
using Slider = UnityEngine.UI.Slider;

public class MinigameSTRUGGLE : Minigame
{
	public float dropPerSecond = 0.005f;
	public float dropTimeInterval = 0.25f;

	public float targetDistance = 3500;
	public float dragRange = 200;

	private MinigameElementSlider _activeSlider;

	private bool drop = false;
	private bool complete = false;
	private float _valueAtDragStart = 0;

	private float _dragStartCoord;
	private float _originalColliderRadius;

	public override void OnMinigameStart()
	{
		base.OnMinigameStart();
	}

	public override void OnSliderDown(MinigameElementSlider slider)
	{
		_activeSlider = slider;
		var collider = _activeSlider.handle.GetComponent<CircleCollider2D>();
		_originalColliderRadius = collider.radius;
		collider.radius = targetDistance;

		switch (_activeSlider.slider.direction)
		{
			case Slider.Direction.LeftToRight:
			case Slider.Direction.RightToLeft:
				_dragStartCoord = slider.clickCallback.eventPosition.x;
				break;
			case Slider.Direction.BottomToTop:
			case Slider.Direction.TopToBottom:
				_dragStartCoord = slider.clickCallback.eventPosition.y;
				break;
		}

		_valueAtDragStart = _activeSlider.slider.value;
	}

	public override void OnSliderUp(MinigameElementSlider slider)
	{
		var collider = _activeSlider.handle.GetComponent<CircleCollider2D>();
		collider.radius = _originalColliderRadius;
	}

	public override void OnSliderHold(MinigameElementSlider slider)
	{
		drop = false;

		int dragDirection = 1;

		var dragCoord = _dragStartCoord;

		switch (_activeSlider.slider.direction)
		{
			case Slider.Direction.LeftToRight:
				dragDirection = 1;
				dragCoord = slider.clickCallback.eventPosition.x;
				break;
			case Slider.Direction.RightToLeft:
				dragDirection = -1;
				dragCoord = slider.clickCallback.eventPosition.x;
				break;
			case Slider.Direction.BottomToTop:
				dragDirection = 1;
				dragCoord = slider.clickCallback.eventPosition.y;
				break;
			case Slider.Direction.TopToBottom:
				dragDirection = -1;
				dragCoord = slider.clickCallback.eventPosition.y;
				break;
		}

		// Only the positive side of the axis is capped by dragRange, whatever the slider's
		// direction.
		float dragDistance = dragCoord - _dragStartCoord;

		if (dragDistance > dragRange)
		{
			OnSliderUp(slider);
			return;
		}

		// E.g. a 700-unit drag with targetDistance 3500 adds 0.2 to the value held at press time;
		// movement against the slider's direction is zeroed, so dragging never lowers the value
		// below that start.
		float normalizedDistance = dragDistance / targetDistance;

		if(normalizedDistance * dragDirection < 0)
		{
			normalizedDistance = 0;
		}

		slider.slider.value = _valueAtDragStart + normalizedDistance * dragDirection;

		if(slider.slider.value >= 1)
		{
			StartCoroutine(FinishMinigame());
		}
	}

	void Update()
	{
		if(drop && !complete && _activeSlider != null && _activeSlider.slider.value >= dropPerSecond)
		{
			// Subtracts dropPerSecond * dropTimeInterval per frame, not per second; with the
			// defaults that is 0.00125 each frame, and no drop happens once the value is below
			// dropPerSecond.
			_activeSlider.slider.value -= (dropPerSecond * dropTimeInterval);
		}
		// OnSliderHold clears this, so the next Update skips the drop while the slider is being
		// held.
		drop = true;
	}

	public override void OnMinigameFinish()
	{
		base.OnMinigameFinish();
	}

	IEnumerator FinishMinigame()
    {
		complete = true;
		yield return new WaitForSeconds(0.5f);
		OnMinigameFinish();
	}
}
