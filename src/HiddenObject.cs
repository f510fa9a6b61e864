/*
 * At Start, registers a button-down action with its ClickCallback; a click deactivates the object
 * and reports it through M.EM.OnHiddenObjectFound.
 */
using UnityEngine;

public class HiddenObject : MonoBehaviour
{
	private ClickCallback clickCallback;

	private void Start()
	{
		clickCallback = GetComponent<ClickCallback>();
		clickCallback.AddAction(InputManager.ActionButtonEventType.ButtonDown, OnFindObject);
	}

	public void OnFindObject()
	{
		this.gameObject.SetActive(false);
		M.EM.OnHiddenObjectFound(this);
	}
}
