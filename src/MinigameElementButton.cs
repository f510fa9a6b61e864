/*
 * Forwards press, hold and release from its ClickCallback to the owning minigame's button hooks,
 * passing itself along.
 */
using UnityEngine;

public class MinigameElementButton : MinigameElement
{
	public override void Init()
	{
		// Must run first, because it assigns clickCallback and minigame.
		base.Init();

		clickCallback.AddAction(InputManager.ActionButtonEventType.ButtonDown, OnButtonDown);
		clickCallback.AddAction(InputManager.ActionButtonEventType.ButtonHold, OnButtonHold);
		clickCallback.AddAction(InputManager.ActionButtonEventType.ButtonUp, OnButtonUp);
	}

	public void OnButtonDown()
	{
		minigame.OnButtonDown(this);
	}

	public void OnButtonUp()
	{
		minigame.OnButtonUp(this);
	}

	public void OnButtonHold()
	{
		minigame.OnButtonHold(this);
	}
}
