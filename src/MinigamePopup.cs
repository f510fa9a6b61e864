/*
 * Shows a minigame inside one of three shared StoryPopups, chosen by popupType. Close buttons call
 * OnCloseMiniGameByX while the minigame runs. With closeOnClick, any left mouse release finishes
 * the minigame. Every finish path removes the listener before closing the popup.
 */
using UnityEngine;

public class MinigamePopup : Minigame 
{

	public bool closeOnClick = true;

	[SerializeField] private StoryPopup.PopupType popupType;

	[SerializeField] private bool closable;

	public bool showFrame;

	public UnityEngine.UI.Text textLabel;

	private void Update() {
		// Runs only while the object is active. The release is marked as served by the UI before
		// the minigame finishes.
		if(closeOnClick && Input.GetMouseButtonUp(0)) {
			M.IN.InputServedUI(gameObject);
			OnMinigameFinish();
		}
	}

	/// <summary>
	/// The close buttons belong to a shared popup selected by popupType, so every listener added
	/// for this minigame is kept on that shared popup only while it runs.
	/// </summary>
	public override void OnInit (string[] actors, string animaName, string txt)
	{
		base.OnInit (actors, animaName, txt);

		StoryPopup popup = GetStoryPopup();
		if(popup != null) {

			foreach (var cb in popup.closeButton) {
				cb.onClick.RemoveListener(OnCloseMiniGameByX);
			}
		}

		ShowCloseButton(closable);
	}

	public virtual void OnCloseMiniGameByX()
	{
		OnMinigameFinish();
	}

	public override void OnMinigameStart()
	{
		if(textLabel != null) {
			textLabel.text = text;
		}

		base.OnMinigameStart();

		StoryPopup popup = GetStoryPopup();

		if(popup != null) {
			// The listener is removed before it is added, so it appears only once even after
			// repeated starts.
			foreach (var cb in popup.closeButton) {
				cb.onClick.RemoveListener(OnCloseMiniGameByX);
				cb.onClick.AddListener(OnCloseMiniGameByX);
			}
		}

		ShowCloseButton(closable);

		ShowFrame(showFrame);
		
		if(popup != null)
		{
			// The popup callback calls OnButtonUp(null). This class leaves it empty for subclasses
			// to override.
			popup.Open(() => {
				OnButtonUp(null);
			});
		}
		else {
			// Without a matching popup the minigame finishes at once.
			M.DM.LogError("Could not find chosen popup for minigame: " + name);
			OnMinigameFinish();
		}
	}

	public override void OnButtonUp(MinigameElementButton button)
	{
	}

	/// <summary>
	/// Popup types other than these three give null.
	/// </summary>
	protected StoryPopup GetStoryPopup()
	{
		StoryPopup popup = null;

		switch (popupType)
		{
			case StoryPopup.PopupType.Popup500x500: 
				popup = M.UI.storyPopup500x500; 
				break;
			case StoryPopup.PopupType.Popup1000x750:
				popup = M.UI.storyPopup1000x750;
				break;
			case StoryPopup.PopupType.Popup1500x1000: 
				popup = M.UI.storyPopup1500x1000; 
				break;
			default:
				break;
		}
		return popup;
	}

	public override void OnMinigameFinish()
	{ 
		StoryPopup popup = GetStoryPopup();
		if(popup != null) {
			foreach (var cb in popup.closeButton) {
				cb.onClick.RemoveListener(OnCloseMiniGameByX);
			}
			// The popup closes before the base finish fires onSuccess, hides this object and
			// finishes the timeline event.
			popup.CloseWithoutCallback();
		}
	
		base.OnMinigameFinish();
	}

	protected void ShowCloseButton(bool show) 
	{
		StoryPopup popup = GetStoryPopup();

		if(popup != null) {
			foreach (var cb in popup.closeButton) {
				cb.gameObject.SetActive(show);
			}
		}	
	}

	private void ShowFrame(bool show) 
	{
		StoryPopup popup = GetStoryPopup();

		// The frame is left alone when the popup has no frame objects.
		if(popup != null && popup.frameObjects != null) {
			foreach (var f in popup.frameObjects)
				f.SetActive(show);
		}
	}
}
