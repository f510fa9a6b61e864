/*
 * Base class for all minigames. Init, called with a timeline event, initialises the child elements
 * and then calls OnInit. OnMinigameStart shows the minigame and hides the skip button.
 * OnMinigameFinish fires onSuccess, hides the minigame and finishes the timeline event. Input from
 * the elements reaches the virtual hooks at the bottom, which subclasses override.
 */
using UnityEngine;
using UnityEngine.Events;

public class Minigame : MonoBehaviour
{
	[HideInInspector]
	public string text;

	public bool visibleBeforeStart;

	public UnityEvent onSuccess;

	public UnityEvent onSkip;

	protected TimelineEvent timelineEvent;

	public void Init(TimelineEvent te, string [] actors, string animaName, string txt)
	{	
		// Stored before OnInit so that subclasses can already use it there.
		timelineEvent = te;

		// Elements are initialised before OnInit so subclasses can rely on their click callbacks;
		// hidden ones too, as MinigameManager hides a minigame until it starts.
		foreach(MinigameElement element in GetComponentsInChildren<MinigameElement>(true)) {
			element.Init();
		}

		OnInit(actors, animaName, txt);
	}

	public virtual void OnInit(string [] actors, string animaName, string txt)
	{
		text = txt;
	}

	public virtual void OnMinigameStart()
	{
		gameObject.SetActive(true);
		M.UI.gamePlayMenu.skipButton.gameObject.SetActive(false); 
	}

	public virtual void OnMinigameFinish()
	{ 
		// onSuccess fires before the object is hidden. The skip button comes back only when a
		// timeline event exists.
		if(onSuccess != null) 
			onSuccess.Invoke();

		gameObject.SetActive(false);
		if(timelineEvent != null)
		{
			timelineEvent.Finish();
			M.UI.gamePlayMenu.skipButton.gameObject.SetActive(true); 

		}
	}

	public virtual void OnMinigameSkip()
	{ 
		// A skip fires onSkip and then runs the normal finish, so onSuccess fires as well.
		if(onSkip != null)
			onSkip.Invoke();

		OnMinigameFinish();
		M.UI.gamePlayMenu.skipButton.gameObject.SetActive(true);
	}

	/// <summary>
	/// These hooks do nothing by default. Each minigame overrides only the ones it needs.
	/// </summary>
	public virtual void OnButtonDown(MinigameElementButton button) {}
	public virtual void OnButtonUp(MinigameElementButton button) {}
	public virtual void OnButtonHold(MinigameElementButton button) {}

	public virtual void OnSliderDown(MinigameElementSlider slider) {}
	public virtual void OnSliderUp(MinigameElementSlider slider) {}
	public virtual void OnSliderHold(MinigameElementSlider slider) {}
	public virtual void OnSliderMaxValue(MinigameElementSlider slider) {}
	public virtual void OnSliderMinValue(MinigameElementSlider slider) {}

	public virtual void OnSliderValueChanged(MinigameElementSlider slider) {}
}
