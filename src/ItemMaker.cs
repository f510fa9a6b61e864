/*
 * Turns an interaction into item actions. OnActionStart stores the operative and calls SetActions,
 * which builds one Action per recipe the operative can make now. OnActionEnd runs and clears them
 * through PerformMakerActions. GetActionForItems chooses the action from the item types: it can
 * start a cooker, restock a stocker, build a compound in the operative's bubble, fly an item to a
 * waiting customer or add it to the inventory. PredictSuccess depends on that list, so it is only
 * meaningful after SetActions.
 */
#pragma warning disable 0414
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ItemMaker : Mechanics
{
	[Serializable]
	public class Recipe
	{
		public Item input;
		public Item output;
	}

	public List<Recipe> recipes = new List<Recipe>();

	Recipe[] _currentRecipes;

	[HideInInspector]
	public OperativeTarget operativeTarget;
	[HideInInspector]
	public Stocker stocker;

	/// <summary>
	/// True when this object has a Stocker; each action then needs and uses one unit of stock.
	/// </summary>
	protected bool thisIsStocker;

	protected BubbleCanvas bubbleCanvas;
	FlyingCanvas _flyingCanvas;
	SpriteRenderer _spriteRenderer;

	protected Operative _operative;
	List<Action> _makerActions;

	Item _item;

	void Start()
	{
		Init ();
	}

	public void Init ()
	{
		stocker = GetComponent<Stocker> ();
		_spriteRenderer = GetComponent<SpriteRenderer> ();
		_item = GetComponent<Item> ();
		operativeTarget = GetComponent<OperativeTarget> ();
		thisIsStocker = stocker != null;
		bubbleCanvas = M.UI.bubbleCanvas;
		_flyingCanvas = M.UI.flyingCanvas;
	}

	public override void OnActionEnd(Operative operative)
	{
		PerformMakerActions();
	}
	
	#region findInputOutput
	
	/// <summary>
	/// When the operative's virtual item matches a virtual-input recipe, only those recipes are
	/// returned. Otherwise the list holds every recipe with no input or with an input the operative
	/// holds.
	/// </summary>
	public List<Recipe> GetCurrentRecipes(Operative operative)
	{
		List<Recipe> currentRecipes = new List<Recipe> ();

		//add virtual items
		foreach (Recipe recipe in recipes)
        {
			if (recipe.input != null && recipe.input.type == Item.Type.Virtual && operative.virtualItem == recipe.input)
			{
				currentRecipes.Add (recipe);
			}
		}

		//add recipes without input or with available input
		if (currentRecipes.Count == 0)
		{
			foreach (Recipe recipe in recipes)
			{
				if (recipe.input == null || operative.HasInventoryItem (recipe.input))
				{
					currentRecipes.Add (recipe);
				}
			}
		}

		return currentRecipes;
	}

	/// <summary>
	/// The last ghost item's virtual recipe wins. If there is none, it returns the first recipe
	/// with no input or whose input TryUseGhostItem accepts.
	/// </summary>
	public virtual Recipe GetScheduledRecipe (Operative operative)
	{
		Item ghostItem = operative.GetLastGhost ();

		if (ghostItem != null) 
		{
			foreach (Recipe recipe in recipes)
			{
				if (recipe.input != null && recipe.input.type == Item.Type.Virtual && ghostItem == recipe.input)
				{
					return recipe;
				}
			}
		}

		foreach (Recipe recipe in recipes)
		{
			if (recipe.input == null || operative.TryUseGhostItem(recipe.input)) 
			{
				return recipe;
			}
		}

		return null;
	} 

	
	/// <summary>
	/// Fails when this is an empty stocker. Otherwise a null input always passes.
	/// </summary>
	public virtual bool OperativeHasInputItem (Operative operative, Item item)
	{
		if (thisIsStocker && stocker.Count < 1)
		return false;

		return item == null || operative.HasInventoryItem (item) || operative.virtualItem == item;    
	}
	
	#endregion
	
	#region inventory
	
	void DoPulse (GameObject go)
	{
		Hashtable ht = new Hashtable();
		// Punches the scale by -0.15 on x and y over 0.75 seconds.
		ht.Add ("amount", new Vector3 (-.15f, -.15f, 0));
		ht.Add ("time", .75f);
		iTween.PunchScale (go, ht);
	}

	#endregion

	public override void OnActionStart(Operative operative)
	{
		_operative = operative;
		SetActions ();
	}

	/// <summary>
	/// With no items given, every current recipe becomes a candidate. If either item is given, only
	/// that one input/output pair is tried. Stock is taken here for each action built, so it is
	/// spent before OnActionEnd runs it.
	/// </summary>
	public void SetActions (Operative operative = null, Item inputItem = null, Item outputItem = null)
	{
		if (operative != null)
			_operative = operative;

		_makerActions = new List<Action>();
		List<Item> outputItems = new List<Item> ();
		List<Item> inputItems = new List<Item> ();

		_currentRecipes = GetCurrentRecipes (_operative).ToArray();

		if (inputItem == null && outputItem == null)
		{
			foreach (var r in _currentRecipes)
			{
				outputItems.Add (r.output);
				inputItems.Add (r.input);
			}
		}
		else
		{
			outputItems.Add (outputItem);
			inputItems.Add (inputItem);
		}

		for (int i = 0; i <outputItems.Count; i++)
		{
			inputItem = inputItems [i];
			outputItem = outputItems [i];
			var makerAction = GetActionForItems (inputItem, outputItem);


			if (makerAction != null)
			{
				_makerActions.Add (makerAction);

				if (thisIsStocker) {
					stocker.Decrement ();
					stocker.RefreshDisplay ();
				}
			}
		}
	}

	/// <summary>
	/// Later checks overwrite outputAction. For example, a virtual input with an AutoServe output
	/// first gets AddCompound and ends with FinishCompound.
	/// </summary>
	Action GetActionForItems (Item inputItem, Item outputItem)
	{
		Action outputAction = null;

		//chech if operative has required items, stocker has count
		if (!OperativeHasInputItem(_operative, inputItem))
		return null;


		if (thisIsStocker && stocker.Count < 1) {
			return null;
		}
			
		
		//check if it's cooker
		if (outputItem.type == Item.Type.Virtual)
		{
			// A virtual output goes to the first cooker with a recipe that accepts it. A busy
			// cooker gives no action; if no cooker is found, the later checks run.
			ItemCooker targetCooker = GetTargetCooker (outputItem);

			if (targetCooker != null)
			{
				if (targetCooker.currentSate == ItemCooker.State.Idle)
				{
					return () => { StartCooker (targetCooker, outputItem); };
				}
				else
				{
					return null;
				}
			}
		}

		//check if output is stocker
		Stocker targetStocker = outputItem.GetComponent<Stocker> ();

		// Restocking another stocker is allowed only below its MaxCount. A stocker that is the
		// output of its own maker is skipped.
		if (targetStocker != null && targetStocker != stocker)
		{
			if (targetStocker.Count < targetStocker.MaxCount)
			{
				return () => { RestockStocker (targetStocker, outputItem); };
			}
			else
			{
				return null;
			}
		}

		//check virtual, add bubble
		if (outputItem.type == Item.Type.Virtual || (inputItem != null && inputItem.type == Item.Type.Virtual))
		{
			if (inputItem == null) 
			{
				outputAction = () => { StartCompound (outputItem); }; 
			}
            else
            {
				outputAction = () => { AddCompound (outputItem); }; 
			}
		}

		//auto serve item
		if (outputItem.type == Item.Type.AutoServe)
		{
			Customer targetCustomer = GetTargetCustomer (outputItem);

			// With no active order that wants the item, the operative's bubble is closed and no
			// action is made.
			if (targetCustomer == null) 
			{
				BubbleSpeaker bubbleSpeaker = _operative.GetComponent<BubbleSpeaker> ();

				if (bubbleSpeaker != null && bubbleSpeaker.bubble != null)
				bubbleSpeaker.bubble.HideBubble ();


				return null;
			}

			if (inputItem == null) {
				outputAction = () => { SendAutoServeItem (outputItem, targetCustomer); };
			}
			else if (inputItem.type == Item.Type.Virtual)
			{
				outputAction = () => { FinishCompound (inputItem, outputItem, targetCustomer);};
			}
		}

        //check inventory space
        if (outputItem.IsReal)
        {
			// A real output needs a free slot unless a real input is swapped out, since
			// AddItemToInventoy removes the input before adding the output.
			if (_operative.InventoryCount < _operative.InventorySize || (inputItem != null && inputItem.type != Item.Type.Virtual))
			{
				if (inputItem != null && inputItem.type == Item.Type.Virtual) {
					outputAction = () => { FinishCompound (inputItem, outputItem); };
				} else {
					outputAction = () => { AddItemToInventoy (outputItem, inputItem); };
				}
			}
			else 
			{
				M.DM.Log ("There is no room in inventory");

				if (_operative.bubbleSpeaker != null
		       && _operative.bubbleSpeaker.bubble != null)
		        _operative.bubbleSpeaker.bubble.HideBubble ();

				outputAction = null;
				M.EM.OnInventoryFull ();
				M.UI.scoreLabelCanvas.ShowWarningLabel (_operative.bubbleSpeaker, "inventory_full");
			}        
        }

		return outputAction;
	}

	
	
	/// <summary>
	/// Flies the item's sprite from this maker to the customer and serves the order when it
	/// arrives.
	/// </summary>
	void SendAutoServeItem (Item item, Customer customer)
	{
		if (customer == null)
		return;

		M.UI.flyingCanvas.FlyItem (M.UI.flyingCanvas._prefab, 
		    FlyingCanvas.FlyingObjectType.Item,
		    transform.position,
		    customer.transform.position,
		    item.GetInventorySprite(), 
		    () => 
		    {		
				customer.order.ServeItem(_operative, item, true);
			});
	}
	
	void PerformMakerActions ()
	{
		// The virtual item is cleared before the actions run, so a compound action can set a new
		// one.
		_operative.SetVirtualItem (null);

		if (_makerActions.Count == 0 && _operative.bubbleSpeaker != null
		    && _operative.bubbleSpeaker.bubble != null)
		    _operative.bubbleSpeaker.bubble.HideBubble ();


		foreach (var makerAction in _makerActions)
		{
			makerAction ();
		}
		
		_makerActions.Clear ();
	}

	/// <summary>
	/// Returns the first cooker in the level list whose recipes take this item as input.
	/// </summary>
	ItemCooker GetTargetCooker (Item item)
	{
		foreach (var cooker in M.LM.itemCookers)
		{
			foreach (ItemCooker.CookerRecipe cookerRecipe in cooker.cookerRecipes)
			{
				if (cookerRecipe.input == item)
				{
					return cooker;
				}
			}
		}

		return null;
	}

	/// <summary>
	/// Returns the first customer with an active order that lists this item.
	/// </summary>
	Customer GetTargetCustomer (Item item)
	{
		foreach (Customer customer in M.OM.customers)
		{
			if (customer.order != null && customer.order.Active)
			{
				foreach (Item orderItem in customer.order.items)
				{
					if (orderItem == item)
					{
						return customer;
					}
				}
			}
		}

		return null;
	}

	void StartCooker (ItemCooker cooker, Item item)
	{
		if (_operative.bubbleSpeaker != null
		    && _operative.bubbleSpeaker.bubble != null)
		_operative.bubbleSpeaker.bubble.HideBubble ();

		// receivedItem makes the cooker choose the recipe that takes this item. This maker's
		// sprite is passed as the trigger to fade.
		cooker.receivedItem = item;
		cooker.OnActionEnd (_operative, GetComponent<SpriteRenderer> ());
	}

	void StartCompound (Item item)
	{
		M.EM.OnCompoundIgredientAdded (item, true);

		BubbleSpeaker bs = _operative.GetComponent<BubbleSpeaker> ();
		// Opens a new compound bubble showing the item, and sets the item as the operative's
		// virtual item.
		bs.bubble = bubbleCanvas.ShowBubble (bs, item.GetInventorySprite (), Bubble.BubbleType.Compound);
		_operative.SetVirtualItem (item);
	}

	void AddCompound (Item item, bool closeAfterCombine = false)
	{
		M.EM.OnCompoundIgredientAdded (item, false);
		BubbleSpeaker bs = _operative.GetComponent<BubbleSpeaker> ();

		// The bubble shows this maker's own Item inventory sprite when it has one, and otherwise
		// its SpriteRenderer sprite.
		Sprite spriteToAdd = _item != null ? _item.GetInventorySprite () : _spriteRenderer.sprite;

		bs.bubble.AddCompoundItem (spriteToAdd, item.GetInventorySprite(), closeAfterCombine);

		if (item.type == Item.Type.Virtual)
			_operative.SetVirtualItem (item);
	}

	void FinishCompound (Item inputItem, Item outputItem, Customer targetCustomer = null)
	{
		// Passes closeAfterCombine as true so the bubble closes once the last ingredient is added.
		AddCompound (outputItem, true);

		if (outputItem.type == Item.Type.AutoServe)
        {
			SendAutoServeItem (outputItem, targetCustomer);
        }
		else if (outputItem.IsReal)
        {
			AddItemToInventoy (outputItem, inputItem);
		}
	}
	
	void RestockStocker (Stocker stocker, Item item)
	{
		var oldCount = stocker.Count;
		stocker.Increment ();
		// The actual increase sets how many items fly, so a capped Increment flies fewer.
		var incrementDiff = stocker.Count - oldCount;
		
		StartCoroutine(SpawnRestockerFlyingItems (stocker, item, incrementDiff));
	}

	IEnumerator SpawnRestockerFlyingItems (Stocker stocker, Item item, int count)
	{
		// When the count doesn't depend on the increase, one item flies. Each arrival refreshes
		// the stocker's display.
		count = stocker.flyingItemsCountDependentOnIncrement ? count : 1;
		
		for (int i = 0; i < count; i++) 
		{
			_flyingCanvas.FlyItem (M.UI.flyingCanvas._prefab, 
			                         FlyingCanvas.FlyingObjectType.Item,
			                         transform.position,
			                         item.transform.position,
			                         item.GetInventorySprite(),
									stocker.RefreshDisplay
									);
			
			yield return new WaitForSeconds (stocker.flyingItemDelay);
		}
	}

	void AddItemToInventoy (Item outputItem, Item inputItem)
	{
		ItemView iv = M.UI.gamePlayMenu.currentHUD.GetComponent<HUD>().inventory.GetSlotForItem (outputItem);
	
		// If the HUD has no slot for the item, nothing is added and the input is kept.
		if (iv == null)
		return;
			
		Vector3 targetPos = iv.transform.position;
		var flyingItem = _flyingCanvas.FlyItem (M.UI.flyingCanvas._prefab, 
                         	FlyingCanvas.FlyingObjectType.Item,
                         	transform.position,
                         	targetPos,
                         	outputItem.GetInventorySprite(),
		                     () => { DoPulse (iv.gameObject); },
		                     FlyingObject.FadeType.FadeIn
	                        );

		_operative.SetFlyingItem (outputItem, flyingItem);
		
		// The input is removed before the output is added, which lets a held real input make room
		// for its product.
		_operative.RemoveInventoryItem (inputItem);
		_operative.AddInventoryItem (outputItem);
	}

	/// <summary>
	/// True only if the last SetActions built at least one action.
	/// </summary>
	public override bool PredictSuccess ()
	{
		return _makerActions.Count > 0;
	}
}
