/*
 * Slider element that forwards handle presses and value limits to its minigame.
 */
using UnityEngine;

public class MinigameElementSlider : MinigameElement
{
	public GameObject handle;

	[HideInInspector]
	public UnityEngine.UI.Slider slider;

	public override void Init()
	{
		// Does not call base.Init. The minigame is looked up two levels up, and the ClickCallback
		// is taken from the handle, not from this object.
		minigame = transform.parent.parent.GetComponent<Minigame>();
		clickCallback = handle.GetComponent<ClickCallback>();
		slider = GetComponent<UnityEngine.UI.Slider>();

		clickCallback.AddAction(InputManager.ActionButtonEventType.ButtonDown, OnSliderDown);
		clickCallback.AddAction(InputManager.ActionButtonEventType.ButtonHold, OnSliderHold);
		clickCallback.AddAction(InputManager.ActionButtonEventType.ButtonUp, OnSliderUp);
	}

	/// <summary>
	/// Exact comparison: with min 0 and max 1, a value of 1 calls OnSliderMaxValue, 0 calls
	/// OnSliderMinValue and 0.5 calls OnSliderValueChanged. If min equals max, the max hook wins.
	/// </summary>
	public void OnValueChanged()
	{
		if(slider.value == slider.maxValue) minigame.OnSliderMaxValue(this);
		else if(slider.value == slider.minValue) minigame.OnSliderMinValue(this);
		else minigame.OnSliderValueChanged(this);
	}

	public void OnSliderDown()
	{
		minigame.OnSliderDown(this);
	}

	public void OnSliderUp()
	{
		minigame.OnSliderUp(this);
	}

	public void OnSliderHold()
	{
		minigame.OnSliderHold(this);
	}
}
