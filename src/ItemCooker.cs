/*
 * Runs a timed cooking cycle for one recipe at a time. The Idle branch of OnActionEnd picks a
 * recipe, takes its input from the operative or a stocker and starts the Cook coroutine. Cook
 * moves currentSate through Cooking, Done and Burned, turns the dial arrow 120 degrees per phase
 * and shows the matching item sprite. In the Done state, OnActionEnd hands the cooked output to
 * that item's own ItemMaker and resets the cooker to Idle. Update copies currentSate into the
 * Animator every frame.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ItemCooker : ItemMaker
{
	/// <summary>
	/// A cooking recipe: raw is shown at first, stages during the raw phase, output in the done
	/// phase and burned after the done window.
	/// </summary>
	[System.Serializable]
	public class CookerRecipe : Recipe
	{
		public Item raw;
		public Item[] stages;
		public Item burned;
	}

	public List<CookerRecipe> cookerRecipes = new List<CookerRecipe> ();

	/// <summary>
	/// Phase lengths in seconds; each phase turns the dial arrow by 120 degrees, so a full cycle
	/// turns it 360 degrees.
	/// </summary>
	public float rawTime = 3;
	public float doneTime = 6;
	public float burnedTime = 3;

	public bool useTimerDisplay = true;
	public bool showRawItem = true;
	/// <summary>
	/// When set, the Done phase never ends, so the item can't burn.
	/// </summary>
	public bool unburnable;
	public bool hideTriggerOnCook;

	/// <summary>
	/// Only items in this list can be shown; ShowItem turns on the one passed in and turns off all
	/// the others.
	/// </summary>
	public List<Item> items = new List<Item> ();

	[HideInInspector]
	public bool stopped;
	/// <summary>
	/// Set by another maker's StartCooker. It takes priority in GetCurrentCookerRecipe and is
	/// cleared once OperativeHasInputItem matches it.
	/// </summary>
	public Item receivedItem;

	public enum State
	{
		Idle,
		Cooking,
		Done,
		Burned
	}

	private float _timer;

	private CookerRecipe _currentCookerRecipe;
	public CookerRecipe CurrentCookerRecipe
	{
		get
		{
			return _currentCookerRecipe;
		}
	}

	private GameObject _timerDisplay;
	private GameObject _timerDisplayArrow;

	private SpriteRenderer _triggerSR;
	private float _triggerAlfa;

	private float _doneSoundTimer;

	private Coroutine _coroutine;

	private Animator _animator;

	private Stocker _stocker;
	private OperativeTarget _operativeTarget;

	public bool holdOperativeForCooking;

	public State currentSate = State.Idle;

	/// <summary>
	/// Idle succeeds when there is an operative and some recipe fits; Done succeeds when the
	/// inventory has a free slot; Cooking and Burned give false.
	/// </summary>
	public override bool PredictSuccess ()
	{
		switch (currentSate) 
		{
		case State.Idle:
			return (_operative != null && GetCurrentCookerRecipe (cookerRecipes, _operative) != null);
		case State.Done:
			return _operative.InventoryCount < _operative.InventorySize;
		}

		return false;
	}

	/// <summary>
	/// Does not call the base Init, so OnActionEnd fetches stocker, thisIsStocker and bubbleCanvas
	/// itself.
	/// </summary>
	void Start ()
	{
		_animator = GetComponent<Animator> ();
		_stocker = GetComponent<Stocker> ();
		_operativeTarget = GetComponent<OperativeTarget> ();

		if (useTimerDisplay)
		{
			// Expects the dial as child 0 of this object, with its arrow as child 0 of the dial.
			_timerDisplay = transform.GetChild (0).gameObject;
			_timerDisplayArrow = _timerDisplay.transform.GetChild (0).gameObject;
			ShowDisplay (false);
		}

		ShowItem (null);


			// ItemMaker components are removed from the raw, burned and stage items, and a warning
			// is logged for each one removed.
			foreach (CookerRecipe recipe in cookerRecipes)
			{
				ItemMaker itemMaker = null;
				if (recipe.raw != null)
				{
					itemMaker = recipe.raw.GetComponent<ItemMaker> ();
					if (itemMaker != null)
					{
						M.DM.LogWarning ("Remove component ItemMaker from item " + recipe.raw.name);
						Destroy (itemMaker);
					}
				}

				if (recipe.burned != null)
				{
					itemMaker = recipe.burned.GetComponent<ItemMaker> ();
					if (itemMaker != null)
					{
						M.DM.LogWarning ("Remove component ItemMaker from item " + recipe.burned.name);
						Destroy (itemMaker);
					}
				}

				Destroy (itemMaker);

				foreach (Item item in recipe.stages)
				{
					itemMaker = item.GetComponent<ItemMaker> ();
					if (itemMaker != null) 
					{
						M.DM.LogWarning ("Remove component ItemMaker from item " + item.name);
						Destroy (itemMaker);
					}
				}
			}


	}

	public override void OnActionEnd (Operative operative)
	{
		OnActionEnd (operative, null);
	}

	public override void OnActionStart (Operative operative)
	{
		_operative = operative;
	}

	/// <summary>
	/// The trigger is the SpriteRenderer of the maker that started this cook; it fades out while
	/// cooking if hideTriggerOnCook is set.
	/// </summary>
	public void OnActionEnd (Operative operative, SpriteRenderer trigger)
	{
		// These base fields are set here because this class's Start does not run Init.
		stocker = GetComponent<Stocker> ();
		thisIsStocker = stocker != null;
		bubbleCanvas = M.UI.bubbleCanvas;
		operative.SetVirtualItem (null);

		switch (currentSate) 
		{
		case State.Idle:
			{
					stopped = false;
					_currentCookerRecipe = GetCurrentCookerRecipe (cookerRecipes, operative);
					if (_currentCookerRecipe != null)
					{
						// OperativeHasInputItem also uses up receivedItem. The stocker, if there
						// is one, is decremented before the input leaves the inventory.
						if (OperativeHasInputItem (operative, _currentCookerRecipe.input) && (_stocker == null || stocker.Count > 0))
						{
							if (stocker != null)
							stocker.Decrement ();
							operative.RemoveInventoryItem (_currentCookerRecipe.input);
							_triggerSR = trigger;
							_coroutine = StartCoroutine (Cook (_currentCookerRecipe));
						}
					}
					else
					{
						M.DM.Log ("There is no cooker recipe that can be made from possessed ingredients");
					}

			}
			break;
		case State.Cooking:
			break;
		case State.Done:
			{
				// Pickup is done by the output item's own ItemMaker. It looks for the recipe that
				// produces this output, or failing that one that takes it as input, and runs its
				// action for the operative.
				var cookerOutputMaker = _currentCookerRecipe.output.GetComponent<ItemMaker> ();

				var recipeCooker = cookerOutputMaker != null ? cookerOutputMaker.recipes.Find (r => r.output == _currentCookerRecipe.output) : null;
				if (recipeCooker == null && cookerOutputMaker != null) 
				recipeCooker = cookerOutputMaker.recipes.Find (r => r.input == _currentCookerRecipe.output);

				if (_currentCookerRecipe.output.type == Item.Type.Virtual) 
				{
					operative.SetVirtualItem (_currentCookerRecipe.output);
				}

				if (cookerOutputMaker != null)
				{
					cookerOutputMaker.SetActions (operative, null, recipeCooker.output);
					cookerOutputMaker.OnActionEnd (operative);
				}

				// The coroutine may still be running in Done, so it is stopped before the state
				// goes back to Idle.
				StopCoroutine (_coroutine);
				currentSate = State.Idle;
				if (useTimerDisplay)
					ShowDisplay (false);
				FadeInTrigger ();
				ShowItem (null);

				_currentCookerRecipe = null;
			}
			break;
		case State.Burned:
			break;
		}
	}

	/// <summary>
	/// Runs once per frame until the state is Idle or stopped is set.
	/// </summary>
	IEnumerator Cook (CookerRecipe recipe)
	{
		FadeOutTrigger ();

		if (useTimerDisplay)
			ShowDisplay (true);

		// _operative is only set by OnActionStart, so a cook started from another maker's
		// StartCooker may need the operative by role or else the main operative.
		if (_operative == null) 
		{
			_operative = M.LM.GetOperativeByRole (_operativeTarget.operativeRole);
		}

		if (_operative == null)
		_operative = M.LM.GetMainOperative ();

		currentSate = State.Cooking;
		M.EM.OnCookerChangeState (this, State.Cooking, recipe);

		float rotation = 0;
		_timer = 0;

		// Splits the raw phase's 120 degrees into stages+1 equal steps. For example, with two
		// stages the threshold is -40.
		float stageRotationTreshold = -(120f / (recipe.stages.Length + 1));

		while (currentSate != State.Idle && !stopped)
		{
			// Delta is read before the yield, so each pass adds the previous frame's time after
			// the body has run.
			float delta = Time.deltaTime;
			yield return null;

			if (holdOperativeForCooking)
			_operative.targetLock = true;
			else
			_operative.targetLock = false;

			if (_timer <= rawTime)
			{
				rotation = -((_timer / rawTime) * 120);

				if (rotation < stageRotationTreshold)
				{
					// With a threshold of -40, a rotation of -60 gives index floor(1.5)-1 = 0 and
					// a rotation of -100 gives index 1.
					var index = Mathf.FloorToInt (rotation / stageRotationTreshold) - 1;
					ShowItem (_currentCookerRecipe.stages [index]);
				}
				else
				{
					ShowItem (showRawItem ? _currentCookerRecipe.raw : null);
				}
			}
			else if (unburnable || _timer <= rawTime + doneTime)
			{
				// The hold only covers the raw phase: the operative is released and set idle once
				// cooking is done.
				if (holdOperativeForCooking)
				{
					_operative.targetLock = false;
					_operative.Idle ();
				}
				
				if (currentSate != State.Done)
				{
					M.EM.OnCookerChangeState (this, State.Done, recipe);
					// Resetting the timer to 0 makes the done loop sound play on the first Done
					// frame. After that, the length returned by PlaySound sets when it plays
					// again.
					_doneSoundTimer = 0;
				}

				currentSate = State.Done;
				// For example, rawTime 3, doneTime 6 and timer 6 give -180. The clamp keeps an
				// unburnable cooker's arrow at -240 after the window ends.
				rotation = Mathf.Clamp (-(120 + (_timer - rawTime) / doneTime * 120), -240, 0);

				//auto serve item
				if (_currentCookerRecipe.output.type == Item.Type.AutoServe)
				{
					if (_operative == null) {
						_operative = M.LM.GetOperativeByRole (_operativeTarget.operativeRole);
					}

					// An auto-serve output is queued as a target for the operative, and the loop
					// stops while the state stays Done.
					if (!_operative.HasTargetInSchedule (_operativeTarget))
					{
						_operative.AddTarget (_operativeTarget, true, true);
						stopped = true;
					}
				}
				else 
				{
					ShowItem (_currentCookerRecipe.output);
				}

				_doneSoundTimer -= Time.deltaTime;
				if (_doneSoundTimer <= 0)
					_doneSoundTimer = M.AM.PlaySound (GameSoundMarker.cookerDoneLoop, gameObject);
					
			}
			else if (_timer <= (rawTime + doneTime + burnedTime))
			{
				if (currentSate != State.Burned)
				{
					M.EM.OnCookerChangeState (this, State.Burned, recipe);
				}

				currentSate = State.Burned;
				// For example, with the default times, timer 10.5 gives -(240+60) = -300.
				rotation = -(240 + (_timer - doneTime - rawTime) / burnedTime * 120);
				ShowItem (_currentCookerRecipe.burned);
			}
			else
			{
				// After the burned window the cooker resets itself and the burned item is thrown
				// away.
				if (currentSate != State.Idle)
				{
					M.EM.OnCookerChangeState (this, State.Idle, recipe);
				}

				currentSate = State.Idle;
				FadeInTrigger ();
				if (useTimerDisplay)
					ShowDisplay (false);
				ShowItem (null);
				_currentCookerRecipe = null;
			}

			if (useTimerDisplay)
			_timerDisplayArrow.transform.localRotation = Quaternion.Euler (0, 0, rotation);

			_timer += delta;
		}
	}

	void ShowDisplay (bool show)
	{
		var timerDisplaySR = _timerDisplay.GetComponent<SpriteRenderer> ();
		var timerDisplayArrowSR = _timerDisplayArrow.GetComponent<SpriteRenderer> ();

		timerDisplaySR.enabled = show;
		timerDisplayArrowSR.enabled = show;
	}

	void ShowItem (Item item)
	{
		//all off
		foreach (var i in items)
		{
			if (i != null) 
			{
				var itemSR = i.gameObject.GetComponent<SpriteRenderer> ();

				itemSR.enabled = (i == item);
			}
		}
	}

	/// <summary>
	/// Searches in priority order: the received item, then the operative's virtual item, then the
	/// held input in the lowest inventory slot, then the first recipe with no input. For example,
	/// if B is in slot 0 and A in slot 2, B's recipe wins.
	/// </summary>
	public CookerRecipe GetCurrentCookerRecipe (List<CookerRecipe> recipeList, Operative operative)
	{
		//retrieve from received items
		if (receivedItem != null) 
		{
			foreach (CookerRecipe cookerRecipe in recipeList)
			{
				if (cookerRecipe.input != null && cookerRecipe.input == receivedItem)
				{
					return cookerRecipe;
				}
			}
		}

		//retrieve from virtual items
		foreach (CookerRecipe cookerRecipe in recipeList)
		{
			if (cookerRecipe.input != null && cookerRecipe.input.type == Item.Type.Virtual && operative.virtualItem == cookerRecipe.input)
			{
				return cookerRecipe;
			}
		}

		CookerRecipe outputRecipe = null;

		//find the first item having place in inventory
		int minInventoyIndex = operative.InventorySize;

		foreach (CookerRecipe cookerRecipe in recipeList)
		{
			if (cookerRecipe.input != null && operative.HasInventoryItem (cookerRecipe.input))
			{
				var inventoryIndex = operative.GetItemIndexInInventory (cookerRecipe.input);

				if (inventoryIndex >= 0 && inventoryIndex < minInventoyIndex)
				{
					minInventoyIndex = inventoryIndex;
					outputRecipe = cookerRecipe;
				}
			}
		}

		if (outputRecipe != null)
			return outputRecipe;    
		
		//cookerRecipe without an input item
		foreach (CookerRecipe cookerRecipe in recipeList)
		{
			if (cookerRecipe.input == null)
			{
				return cookerRecipe;
			}
		}
		return null;
	}

	/// <summary>
	/// Returns the first recipe that has no input or whose input TryUseGhostItem accepts. If none
	/// matches, it returns the active recipe while the cooker is not Idle.
	/// </summary>
	public override ItemMaker.Recipe GetScheduledRecipe(Operative operative)
	{
		//for cooked items
		foreach (var recipe in cookerRecipes) 
		{
			if (recipe.input == null) 
			{
				return recipe;
			} 
			else if (operative.TryUseGhostItem(recipe.input)) {
				return recipe;
			}
		}

		if (currentSate != State.Idle)
			return _currentCookerRecipe;

		return null;
	}

	public override bool OperativeHasInputItem (Operative operative, Item item)
	{
		// A matching receivedItem counts as the input and is then cleared, so it is used only
		// once.
		if (receivedItem == item) 
		{
			receivedItem = null;
			return true;
		}

		return base.OperativeHasInputItem (operative, item);
	}

	public Item GetCookedItem ()
	{
		if (currentSate != State.Done || _currentCookerRecipe == null)
			return null;
		else
			return _currentCookerRecipe.output;
	}

	void FadeOutTrigger ()
	{
		// The trigger's current alpha is stored so FadeInTrigger can return to it; the default is
		// 1 when no trigger fades.
		_triggerAlfa = 1;
		if (_triggerSR != null && hideTriggerOnCook)
		{
			_triggerAlfa = _triggerSR.color.a;
			iTween.FadeTo (_triggerSR.gameObject, iTween.Hash (
				"alpha", 0,
				"time", .1f));
		}
	}

	void FadeInTrigger ()
	{
		if (_triggerSR != null && hideTriggerOnCook)
		{
			iTween.FadeTo (_triggerSR.gameObject, iTween.Hash (
				"alpha", _triggerAlfa,
				"time", .1f));
		}
	}

	/// <summary>
	/// All four bools are cleared and then the one named after currentSate is set. This relies on
	/// the Animator parameters having the same names as the enum values.
	/// </summary>
	void Update ()
	{
		if (_animator == null)
		return;

		_animator.SetBool ("Idle", false);
		_animator.SetBool ("Cooking", false);
		_animator.SetBool ("Done", false);
		_animator.SetBool ("Burned", false);

		_animator.SetBool (currentSate.ToString (), true);
	}
}
