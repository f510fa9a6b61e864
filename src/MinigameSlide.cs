/*
 * Counts slider sweeps: reaching the end opposite the last recorded one decrements requiredSlides,
 * finishes the game at zero and updates the optional counter text. The state starts at the
 * minimum, so the first counted sweep must reach the maximum.
 */
using UnityEngine;
using UnityEngine.UI;

public class MinigameSlide : Minigame
{
	public int requiredSlides = 1;

	private bool _previousExtremumIsMax = false;

	public Text _counterDisplay;

	public override void OnMinigameStart()
	{
		base.OnMinigameStart();
	}

	public override void OnSliderMaxValue(MinigameElementSlider slider)
	{
		if (!_previousExtremumIsMax)
		{
			requiredSlides--;
			_previousExtremumIsMax = true;
			CheckCounter();
			UpdateDisplay();
		}
	}

	public override void OnSliderMinValue(MinigameElementSlider slider)
	{
		if (_previousExtremumIsMax)
		{
			requiredSlides--;
			_previousExtremumIsMax = false;
			CheckCounter();
			UpdateDisplay();
		}
	}	

	void CheckCounter()
	{
		if (requiredSlides <= 0) OnMinigameFinish();
	}

	void UpdateDisplay()
	{
		if (_counterDisplay != null) _counterDisplay.text = "x " + requiredSlides;
	}
}
