/*
 * Ordering minigame: element buttons are paired by index with slots, and tapping an unplaced
 * button tweens it onto its slot with iTween, locking input until CheckButtons runs on arrival.
 * Buttons must be placed in array order. Placing one while an earlier one is still unplaced sends
 * every button back to its origin. When all are placed, the game finishes after one second.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MinigameSORTITEMS : MinigamePopup 
{
	public MinigameElementButton[] elementButtons;

	public GameObject[] slots;

	private List<Element> elements = new List<Element>();

	private bool inputLocked;

	public void LockInput(bool locked)
	{
		inputLocked = locked;
	}

	public override void OnInit (string[] actors, string animaName, string txt)
	{
		closeOnClick = false;
		base.OnInit (actors, animaName, txt);

		for(int i = 0; i < elementButtons.Length; i++)
		{
			Element newElement = new Element();
			newElement.button = elementButtons[i];
			newElement.originPosition = elementButtons[i].transform.position;
			// Requires at least as many slots as element buttons; the target is the slot's
			// position with z lowered by 0.01.
			newElement.targetPosition = new Vector3(slots[i].transform.position.x, slots[i].transform.position.y, slots[i].transform.position.z - 0.01f);
			newElement.placed = false;

			elements.Add(newElement);
		}

		LockInput(false);
	}

	public override void OnButtonUp(MinigameElementButton button)
	{
		if (button != null && !inputLocked)
		{
			foreach(var elem in elements)
			{
				if(elem.button == button)
				{
					if(!elem.placed)
					{
						elem.placed = true;

						LockInput(true);

						iTween.MoveTo(button.gameObject, iTween.Hash("position",elem.targetPosition,
															 "delay",0,
														     "time",0.4f,
														     "islocal",false,
															 "oncompletetarget",this.gameObject,
															 "oncomplete", "CheckButtons"));

						break;
					}
					break;
				}
				
			}
		}
	}

	public void ResetGame()
	{
		foreach(var elem in elements)
		{
			LockInput(true);

			iTween.Stop(elem.button.gameObject);

			// Each tween calls OnItemReset on completion, so input unlocks as soon as any one of
			// them finishes.
			iTween.MoveTo(elem.button.gameObject, iTween.Hash("position",elem.originPosition,
															 "delay",0,
														     "time",0.4f,
														     "islocal",false,
															 "oncompletetarget",this.gameObject,
															 "oncomplete", "OnItemReset"));
			
			elem.placed = false;
		}
	}

	public void OnItemReset()
	{
		LockInput(false);
	}

	public void CheckButtons()
	{
		bool isReset = false;
		int placedElements = 0;
		
		foreach(var elem in elements)
		{
			// isReset records a gap, and any placed element after it means the order was broken;
			// e.g. with three elements, placing the third first resets all of them.
			if (!elem.placed) isReset = true;
			else if(elem.placed)
			{
				placedElements += 1;
				if(isReset)
				{
					ResetGame();
					return;
				}
			}
		}

		if (placedElements == elements.Count)
		{
			StartCoroutine(FinishMinigame());
		}
		else
		{
			LockInput(false);
		}
	}

	IEnumerator FinishMinigame()
    {
		yield return new WaitForSeconds(1);

		OnMinigameFinish();
	}

	private class Element
	{
		public MinigameElementButton button;

		public Vector3 originPosition;

		public Vector3 targetPosition;

		public bool placed;
	}
}
