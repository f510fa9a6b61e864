/*
 * Drives the side-objective panel. Init fills it from a SideObjective, chooses the progress-bar or
 * plain background and opens it. Open, Close and Toggle set the animator's "open" flag, and Update
 * closes the panel after autocloseDelay seconds. SetProgress writes the count text and bar fill,
 * SetCompleted swaps to the success or fail icon, and HideObjective forgets the objective. Init
 * must run before the others, since it fetches the Animator they all use.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Root;
using UnityEngine.EventSystems;
using Text = UnityEngine.UI.Text;
using Image = UnityEngine.UI.Image;
using Button = UnityEngine.UI.Button;

public class ObjectivesUI : MonoBehaviour, IPointerDownHandler
{
	public Text body;

	public Text progressText;
	public GameObject progressTextContainer;
	public Root.Image progressBar;

	public List<Sprite> progressBarCounterFrames;
	public GameObject iconSuccess;
	public GameObject iconFail;
	public GameObject iconObjective;
	public GameObject iconBackgroundProgress;
	public GameObject iconBackgroundNoProgress;
	public GameObject descriptionFrame;

	public Button arrow;

	public float autocloseDelay=5;

	private int _counter;

	private SideObjective _objective;

	[HideInInspector]
	public Animator animator;

	private bool _isOpen;
	public bool IsOpen
	{
		get{ return _isOpen; }
	}

	/// <summary>
	/// Seconds counted since the last Open. Update closes the panel once this reaches
	/// autocloseDelay, but only while _allowAutoclose is set.
	/// </summary>
	private float _autocloseDelayTimer;
	private bool _allowAutoclose;
	private Image _iconBackgroundProgressImage;
	private Image successImage;

	public void Init(SideObjective objective=null, bool showProgress=true, bool showProgressBar=true)
	{
		animator = GetComponent<Animator>();
		if(iconFail != null)
			iconFail.SetActive(false);

		if(iconSuccess != null)
		{
			iconSuccess.SetActive(false);
			successImage = iconSuccess.GetComponent<Image>();
		}

		_objective = objective;		

		// With no objective, the body, icons and progress elements keep their previous state and
		// the panel is deactivated below.
		if(_objective != null)
		{
			body.text = _objective.GetObjectiveDescription();
			Image objectiveImage = iconObjective.GetComponent<Image>();
			objectiveImage.sprite = _objective.icon;
			objectiveImage.SetNativeSize();
			iconObjective.gameObject.SetActive(true);
			progressBar.gameObject.SetActive(showProgressBar);
			iconBackgroundNoProgress.SetActive(!showProgressBar);
			iconBackgroundProgress.SetActive(showProgressBar);
			progressTextContainer.SetActive(false);
			descriptionFrame.gameObject.SetActive(true);

			_iconBackgroundProgressImage = iconBackgroundProgress.GetComponent<Image>();
			_iconBackgroundProgressImage.color = M.UI.SkinableManager.GetColor(ImageSkinType.ObjectiveCounterPlateIn); 
			// The counter frame is chosen by the objective's goal: a goal of 3 selects frame 3
			// when the list has more than three entries.
			if(showProgressBar) HandleProgressFrame(_objective.goal);
		}

		gameObject.SetActive(_objective != null);
		// Only a panel that has an objective opens here, always with autoclose allowed.
		if(gameObject.activeSelf)
			Open(true);

		if(arrow != null)
		{
			// Removing before adding keeps repeated Init calls from stacking Toggle listeners on
			// the arrow.
			arrow.onClick.RemoveListener(Toggle);
			arrow.onClick.AddListener(Toggle);
		}

		// SetProgress does nothing when _objective is null, so a panel without an objective keeps
		// its old text.
		SetProgress();
	}

	public void Open(bool allowAutoclose)
	{
		ShowObjectives();
		// Each Open restarts the autoclose countdown.
		_autocloseDelayTimer = 0;
		_allowAutoclose = allowAutoclose;
		_isOpen = true;
		animator.SetBool("open", _isOpen);
	}

	public void Close()
	{
		_isOpen = false;
		animator.SetBool("open", _isOpen);
	}


	public void ShowObjectives()
	{
		animator.SetTrigger("show");
		gameObject.SetActive(true);
	}

	/// <summary>
	/// Picks the counter plate sprite for a number of segments from the skin's frames, or from
	/// progressBarCounterFrames when the skin returns none.
	/// </summary>
	public void HandleProgressFrame(int segments)
	{
		_iconBackgroundProgressImage = iconBackgroundProgress.GetComponent<Image>();
		_iconBackgroundProgressImage.color = M.UI.SkinableManager.GetColor(ImageSkinType.ObjectiveCounterPlateIn); 
		var frames = M.UI.SkinableManager.GetAnimationFrames(AnimationSkinType.objectivesProgressFrames);
		if (frames == null)
			frames = progressBarCounterFrames;

		Sprite counterSprite = null;
		// The index equals the segment count. A count past the end of the list, or a null entry,
		// falls back to frames[1] and also shows the numeric progress text: with 4 frames,
		// segments 5 uses frames[1] and turns on progressTextContainer.
		if(segments < frames.Count)
			counterSprite = frames[segments];

		if(counterSprite != null)
		{
			_iconBackgroundProgressImage.sprite = counterSprite;
		}
		else
		{
			if (frames[1] == null)
			{
				M.DM.LogWarning("Objectives UI or skin for " + AnimationSkinType.objectivesProgressFrames + " must contain element 1");
			}
			_iconBackgroundProgressImage.sprite = frames[1];
			progressTextContainer.SetActive(true);
		}
	}

	public void SetProgress()
	{
		if(_objective != null && progressText != null && progressBar != null)
		{
			progressText.text = _objective.Count.ToString() + "/" + _objective.goal.ToString();
			// Fill is Count divided by goal as a float, so 3 of 4 gives 0.75.
			progressBar.fillAmount = (float)_objective.Count/_objective.goal;
		}
	}

	/// <summary>
	/// Sets the bar directly and leaves the count text unchanged.
	/// </summary>
	public void SetProgress(float targetProgress)
	{
		if(progressBar != null)
		{
			progressBar.fillAmount = targetProgress;
		}
	}

	public void SetCompleted(bool success)
	{
		// disable everything not needed
		progressTextContainer.gameObject.SetActive(false);
		descriptionFrame.gameObject.SetActive(false);
		iconBackgroundNoProgress.gameObject.SetActive(true);

		iconFail.SetActive(!success);
		iconSuccess.SetActive(success);

		// The diamond sprite for the current difficulty is applied in both outcomes, although the
		// success icon is shown only on success.
		if (successImage != null)
			successImage.sprite = M.UI.GetDifficultyDiamondSprite(M.GM.currentDifficulty, false);

		if(success)
		{
			animator.SetTrigger("SuccessAnimation");
			iconObjective.gameObject.SetActive(false);
		}
		else
		{
			animator.SetTrigger("FailedAnimation");
			iconObjective.gameObject.SetActive(false);
		}
	}

	public void OnPointerDown(PointerEventData eventData)
	{
		Toggle();
	}

	private void Toggle()
	{
		if(IsOpen)
			Close();
		else
		{
			// Tapping cannot reopen a completed objective, while closing is always allowed; the
			// toggle sound plays in every case.
			if(_objective == null || !_objective.IsComplete)
				Open(true);
		}

		M.AM.OnPlayUISoundDelegate(UISoundMarker.sideObjectivePopupToggle, M.AM.gameObject);
	}

	public void HideObjective()
	{
		_objective = null;
		// Only the "hide" trigger is sent here, and only if the object is active; deactivation is
		// left to Hide.
		if(gameObject.activeSelf) animator.SetTrigger("hide");
	}

	public void Hide()
	{
		gameObject.SetActive(false);
	}

	private void Update()
	{
		// The timer advances only while the panel is open with autoclose allowed, so a panel
		// opened with Open(false) stays open until it is toggled or closed.
		if(!_allowAutoclose || !IsOpen)
			return;

		if(_autocloseDelayTimer < autocloseDelay)
		{
			_autocloseDelayTimer += Time.deltaTime;
			return;
		}

		Close();
	}
}
