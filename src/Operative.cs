/*
 * Runs a character that works through a queue of targets: it walks to each one, interacts with it,
 * and keeps track of items it holds and "ghost" items it expects from scheduled recipes. AddTarget
 * wraps a target in an Event, attaching a ghost when the target's ItemMaker has a recipe scheduled
 * for this operative, and calls CheckTargets if the operative is free. CheckTargets pops the head
 * of the schedule and walks there. Both the walk's and the interaction's callbacks call it again,
 * so the queue drains until Idle runs. Picked-up items move from the ghost list into _inventory.
 * Init must run first, since it sets _actor and the idle thresholds.
 */
using RedBlueGames.Tools.TextTyper;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class Operative : PathWalker
{
	[Serializable]
	public enum Role
	{
		Main,
		Helper1,
		Helper2,
		Helper3
	}
	public Role		role;
	public Item		virtualItem;
	
	/// <summary>
	/// One held or expected item. used is set by TryUseGhostItem and cleared only by EventFailed.
	/// receipeSteps lists outputs of later virtual-input recipes chained onto this ghost. inCooker
	/// marks a virtual output that some cooker recipe takes as input.
	/// </summary>
	class InventoryItem
	{
		public Item	item;
		public bool	used;
		public bool	inCooker;
		public List<Item>	receipeSteps;
		public FlyingObject flyingItem;

		public InventoryItem()
		{
			receipeSteps = new List<Item>();
		}
	}

	/// <summary>
	/// A queued target paired with the ghost its recipe should produce; ghostItem stays null when
	/// the target has no scheduled recipe.
	/// </summary>
	class Event
	{
		public OperativeTarget	operativeTarget;
		public InventoryItem	ghostItem;
	}

	private int		_inventorySize;
	List<InventoryItem> _inventory = new List<InventoryItem>();
	/// <summary>
	/// Items expected but not yet picked up, in creation order; AddTarget appends chained recipe
	/// steps to the last one.
	/// </summary>
	List<InventoryItem> _inventoryGhosts = new List<InventoryItem>();
	List<Event>		_schedule = new List<Event>();
	Event			_currentEvent;
	private Coroutine	_idleCoroutine;
	private float	_idleMinTreshold;
	private float	_idleMaxTreshold;

	[HideInInspector]
	public OperativeTarget	currentInteractiontarget;
	[HideInInspector]
	public BubbleSpeaker	bubbleSpeaker;

	private bool		_isBusy = false;
	public bool	IsBusy { get { return _isBusy; } }

	public bool			targetLock;

	public bool	ignoreIdleAnimation;

	public int	InventorySize { get { return _inventorySize; } set { _inventorySize = value; } }
	/// <summary>
	/// Sets the default inventory capacity of 4 and reads the idle animation thresholds used by
	/// IdleCoroutine.
	/// </summary>
	public void	Init()
	{
		_actor = GetComponent<Actor>();
		_inventorySize = 4;
		_idleMinTreshold = M.BM.IdleMinTime;
		_idleMaxTreshold = M.BM.IdleMaxTime;
		bubbleSpeaker = GetComponent<BubbleSpeaker>();
	}

	public void		AddTarget(OperativeTarget target, bool addAsFirst = false, bool breakLock = false, bool ignoreLock = false)
	{
		OrderTarget ot = target.GetComponent<OrderTarget>();
		if (ot != null && ot.customer != null)
		{
			//se il target è l'OT di un cliente
			bool isDirty = ot.cleanable && ot.isDirty;
			// When this operative serves the checkout register, a customer who is leaving and
			// whose spot needs no cleaning is sent to the register instead of to the customer's
			// own order target.
			if (M.LM.GetOperativeByRole(M.LM.CheckoutRegister.operativeRole) == this && !isDirty && ot.customer.nextAction == Customer.Action.Leave)
			{
				CheckoutRegister checkoutTarget = M.LM.CheckoutRegister;
				if (checkoutTarget != null)
					target = checkoutTarget;
			}
		}

		Event itemToAdd = new Event();
		itemToAdd.operativeTarget = target;
		// CheckTargets always takes index 0 next, so addAsFirst makes this target the next one
		// visited.
		if (addAsFirst)
			_schedule.Insert(0, itemToAdd);
		else
			_schedule.Add(itemToAdd);
		target.OnTargetAdded();
		M.EM.OnOperativeTargetAdded(target, this);
		
		ItemMaker im = target.gameObject.GetComponent<ItemMaker>();
		ItemMaker.Recipe r = null;
		if (im != null)
		{
			r = im.GetScheduledRecipe(this);
		}
		if (r != null)
		{
			InventoryItem ii = null;
			// A virtual input at a cooker starts a new ghost. At any other maker it continues the
			// latest ghost and adds the output as a step, which needs at least one existing ghost
			// because Last() throws on an empty list.
			if (r.input != null && r.input.type == Item.Type.Virtual)
			{
				if (im.GetComponent<ItemCooker>() != null)
				{
					ii = new InventoryItem();
					_inventoryGhosts.Add(ii);
				}
				else
				{
					ii = _inventoryGhosts.Last();
					ii.receipeSteps.Add(r.output);
					M.DM.Log("Added recipe step: "+ii.item.name);
				}
			}
			else
			{
				ii = new InventoryItem();
				_inventoryGhosts.Add(ii);
				// Any other recipe gets a fresh ghost; a virtual output is flagged inCooker as
				// soon as the first cooker recipe accepting it is found, and the two breaks end
				// the scene scan there.
				ItemCooker[] cookables = FindObjectsOfType<ItemCooker>();
				if (r.output.type == Item.Type.Virtual)
				{
					foreach (ItemCooker cooker in cookables)
					{
						foreach (ItemCooker.CookerRecipe cooked in cooker.cookerRecipes)
						{
							if (cooked.input == r.output)
							{
								ii.inCooker = true;
								break;
							}
						}
						if (ii.inCooker)
							break;
					}
				}
			}
			
			ii.item = r.output;
			// For a Stocker output, the expected item is the target's own Item component rather
			// than the recipe output.
			if (r.output.GetComponent<Stocker>() != null)
				ii.item = target.GetComponent<Item>();
			itemToAdd.ghostItem = ii;
		}

		// The queue is started only when the operative is idle or breakLock asks to override; the
		// idle coroutine is stopped in either case because work is now pending.
		if (!_isBusy | breakLock)
			CheckTargets(breakLock, ignoreLock);
		if (_idleCoroutine != null)
			StopCoroutine(_idleCoroutine);
	}

	void	CheckTargets(bool breakLock = false, bool ignoreLock = false)
	{
		// A held lock leaves the schedule untouched unless breakLock clears it, or ignoreLock
		// skips the check without clearing it.
		if (targetLock && !ignoreLock)
		{
			if (breakLock)
				targetLock = false;
			else
				return ;
		}

		currentInteractiontarget = null;
		if (_schedule.Count < 1)
		{
			Idle();
			return ;
		}

		// While _target is still set, returns without popping, leaving the next event for the
		// pending walk's callback.
		if (_target != null)
			return ;

		// A new event with a different ghost ends the previous chain, so its bubble is hidden and
		// its ghost discarded.
		if (_currentEvent != null && _currentEvent.ghostItem != _schedule[0].ghostItem)
		{
			BubbleSpeaker bs = GetComponent<BubbleSpeaker>();
			if (bs != null && bs.bubble != null)
				bs.bubble.HideBubble();
			_inventoryGhosts.Remove(_currentEvent.ghostItem);
		}
		_currentEvent = _schedule[0];
		currentInteractiontarget = _currentEvent.operativeTarget.GetTarget();
		_target = currentInteractiontarget;
		// Captured so the interaction callback uses this target even if _target changes before the
		// walk completes.
		PathTarget	delegateTarget = _target;
		_schedule.RemoveAt(0);

		_isBusy = true;
		
		ItemMaker im = currentInteractiontarget.GetComponent<ItemMaker>();
		if (im != null)
		{
			// A virtual item that the new target cannot take as a recipe input is dropped.
			if (!im.recipes.Any(r => r.input == virtualItem))
			{
				SetVirtualItem(null);
			}
		}

		// A successful walk interacts and then records success; a failed walk records failure.
		// Both then continue with the next event.
		WalkTo(_target, () => {
			delegateTarget.Interact(this, () => {
				EventSucceded();
				CheckTargets();
			});
		}, () => {
			EventFailed();
			CheckTargets();
		});

	}

	public void		SetVirtualItem(Item it)
	{
		if (it != null)
			M.DM.Log("Virtual item set to: "+it.name);
		else
		{
			M.DM.Log("Virtual item item reset");
			BubbleSpeaker bs = GetComponent<BubbleSpeaker>();
		}
		virtualItem = it;
	}

	public int	InventoryCount { get { return _inventory.Count; } }
	public void	AddInventoryItem(Item it)
	{
		// Helpers hand the item to the main operative when it has room; otherwise the item is not
		// stored anywhere.
		if (role != Role.Main)
		{
			Operative o = M.LM.GetMainOperative();
			if (o.InventoryCount < o.InventorySize)
				o.AddInventoryItem(it);
			return ;
		}
		// An item matching the current event's ghost promotes that entry, keeping its steps, flags
		// and flying object; any other item gets a fresh entry.
		if (_currentEvent != null && _currentEvent.ghostItem != null && _currentEvent.ghostItem.item == it)
		{
			InventoryItem ii = _currentEvent.ghostItem;
			_inventoryGhosts.Remove(ii);
			_inventory.Add(ii);
		}
		else
		{
			M.DM.Log("GHOST sth unexpected happened, why I get not expected item?");
			InventoryItem ii = new InventoryItem { item = it};
			_inventory.Add(ii);
		}
		M.EM.OnItemPicked(this, it);
	}
	public bool	HasInventoryItem(Item item)
	{
		for (int i = 0; i < _inventory.Count; i++)
		{
			if (item == _inventory[i].item)
				return true;
		}
		return false;
	}
	public bool	HasItemFromList(List<Item> items)
	{
		for (int i = 0; i < items.Count; i++)
		{
			Item it = items[i];
			if (HasInventoryItem(it) || HasInventoryGhostItem(it))
				return true;
		}
		return false;
	}
	public int	GetFirstIndexOfInventoryItemNotInList(List<Item> itemList)
	{
		return GetItemIndexInInventory(GetFirstInventoryItemNotInList(itemList));
	}
	/// <summary>
	/// Returns the first held item absent from itemList, falling back to itemList[0] (null if the
	/// list is empty). For example, held [A,B] with list [A] gives B, and held [A] with list [A,C]
	/// gives A.
	/// </summary>
	public Item GetFirstInventoryItemNotInList(List<Item> itemList)
	{
		Item res = null;
		bool notInList = true;
		for (int i = 0; i < _inventory.Count; i++)
		{
			notInList = true;
			for (int j = 0; j < itemList.Count && notInList; j++)
				notInList &= _inventory[i].item != itemList[j];
			if (notInList)
			{
				res = _inventory[i].item;
				break;
			}
		}
		if (res == null && itemList.Count > 0)
			res = itemList[0];
		return (res);
	}
	public int	GetItemIndexInInventory(Item item)
	{
		if (item != null)
		{
			for (int i = 0; i < _inventory.Count; i++)
			{
				if (item == _inventory[i].item)
					return i;
			}
		}
		return -1;
	}
	public int	GetItemCount(Item item)
	{
		int count = 0;
		for (int i = 0; i < _inventory.Count; i++)
		{
			if (item == _inventory[i].item)
				count++;
		}
		return count;
	}
	/// <summary>
	/// Removes only the first matching entry.
	/// </summary>
	public void	RemoveInventoryItem(Item item)
	{
		for (int i = 0; i < _inventory.Count; i++)
		{
			if (item == _inventory[i].item)
			{
				_inventory.RemoveAt(i);
				return ;
			}
		}
	}

	void EventFailed()
	{
		M.DM.Log("Event failed");
		// Failure releases every claim on held items and discards all expected ghosts.
		for (int i = 0; i < _inventory.Count; i++)
			_inventory[i].used = false;
		_inventoryGhosts.Clear();
	}
	void EventSucceded()
	{
		if (virtualItem == null)
		{
			// With no virtual item the event's ghost is no longer needed. With one, a matching
			// first recipe step is consumed. Otherwise, if the virtual item is neither the ghost's
			// item nor among its steps, the chain counts as failed.
			_inventoryGhosts.Remove(_currentEvent.ghostItem);
		}
		else
		{
			if (_currentEvent.ghostItem != null)
			{
				if (_currentEvent.ghostItem.receipeSteps.Any() && 
					_currentEvent.ghostItem.receipeSteps.First() == virtualItem)
				{
					M.DM.Log("Removed recipe step: "+_currentEvent.ghostItem.receipeSteps[0]);
					_currentEvent.ghostItem.receipeSteps.RemoveAt(0);
				}
				else if (_currentEvent.ghostItem.item != virtualItem)
				{
					if (!_currentEvent.ghostItem.receipeSteps.Contains(_currentEvent.ghostItem.item))
						EventFailed();
				}
			}
		}
	}

	/// <summary>
	/// Indexes held items first, then ghosts. Held items count as ghosts only while a flying object
	/// is attached; past both lists the result is null with isGhost true. For example, with 2 held
	/// and 3 ghosts, i=3 returns ghost 1.
	/// </summary>
	public Item	GetGhostItem(int i, out bool isGhost)
	{
		isGhost = false;
		if (i < _inventory.Count)
		{
			isGhost = _inventory[i].flyingItem != null;
			return _inventory[i].item;
		}
		isGhost = true;
		i -= _inventory.Count;
		if (i < _inventoryGhosts.Count)
		{
			return _inventoryGhosts[i].item;
		}
		return null;
	}
	public Item	GetLastGhost()
	{
		if (_inventoryGhosts.Any())
			return _inventoryGhosts.Last().item;
		return (null);
	}
	/// <summary>
	/// Claims the first unused match, preferring held items over ghosts.
	/// </summary>
	public bool	TryUseGhostItem(Item item)
	{
		for (int i = 0; i < _inventory.Count(); i++)
		{
			InventoryItem ii = _inventory[i];
			if (ii.item == item && !ii.used)
			{
				ii.used = true;
				return true;
			}
		}
		for (int i = 0; i < _inventoryGhosts.Count(); i++)
		{
			InventoryItem ii = _inventoryGhosts[i];
			if (ii.item == item && !ii.used)
			{
				ii.used = true;
				return true;
			}
		}
		return false;
	}

	public override void Idle()
	{
		_isBusy = false;
		string	idleTarget = "";
		switch (role)
		{
			case Role.Helper1:
				idleTarget = "Helper1 Home";
				break;
			case Role.Helper2:
				idleTarget = "Helper2 Home";
				break;
			case Role.Helper3:
				idleTarget = "Helper3 Home";
				break;
			case Role.Main:
			default:
				break;
		}
		// A helper without a virtual item goes home. If already at its node, it loops the home
		// target's interaction animation. Otherwise it walks there while marked busy and calls
		// CheckTargets on arrival, which runs Idle again if the schedule is still empty.
		if (idleTarget != "" && virtualItem == null)
		{
			GameObject go = GameObject.Find(idleTarget);
			if (go != null)
			{
				OperativeTarget ot = go.GetComponent<OperativeTarget>();
				if (ot.node == Current)
				{
					if (_actor != null && ot.interactionAnimation != "")
					{
						bool horizFlip;
						_actor.PlayAnimation(_actor.DirectionToSkeletonType(ot.workDirection, out horizFlip), ot.interactionAnimation, true, horizFlip);
					}
					else
						base.Idle();
				}
				else
				{
					_isBusy = true;
					WalkTo(ot, () => {
						CheckTargets();
					}, () => {
						CheckTargets();
					});
				}
			}
			else
				base.Idle();
		}
		else
		{
			base.Idle();
		}

		// The random idle animation runs only in the gameplay timeline and is restarted on each
		// Idle.
		if (M.LM.currentTimeline.type == LevelManager.TimelineType.Gameplay)
		{
			if (_idleCoroutine != null)
				StopCoroutine(_idleCoroutine);
			if (!ignoreIdleAnimation)
				_idleCoroutine = StartCoroutine(IdleCoroutine());
		}
		M.EM.OnOperativeIdle(this);
	}
	public IEnumerator	NoCoroutine()
	{
		_actor.PlayAnimation(Actor.SkeletonType.Default, "no", false);
		yield return new WaitForSeconds(M.BM.WorkTime);
	}

	public bool	HasTargetInSchedule(OperativeTarget ot)
	{
		// Counts the target currently walked to as well as queued ones.
		return _schedule.Find(e => e.operativeTarget == ot) != null || _target == ot;
	}

	public bool	HasyAnyTargetInSchedule()
	{
		return _schedule.Count > 0;
	}
	
	public bool	HasItemInSchedule(Item it)
	{
		bool itemIsHandled = false;
		// Returns false whenever no target is being walked to, even if events are queued.
		if (_target == null)
			return false;
		ItemMaker im = _target.GetComponent<ItemMaker>();
		
		if (im != null)
			itemIsHandled = im.recipes.Find(r => r.output == it) != null;
		if (!itemIsHandled)
		{
			foreach (Event e in _schedule)
			{
				im = e.operativeTarget.GetComponent<ItemMaker>();
				if (im != null)
					itemIsHandled |= im.recipes.Find(r => r.output == it) != null;
			}
		}

		return itemIsHandled;
	}

	public bool	HasInventoryGhostItem(Item item)
	{
		for (int i = 0; i < _inventoryGhosts.Count; i++)
		{
			if (item == _inventoryGhosts[i].item)
				return true;
		}
		return false;
	}

	public void	SetFlyingItem(Item it, FlyingObject fo)
	{
		// Searches ghosts from newest to oldest; the flying object travels with the ghost when
		// AddInventoryItem promotes it, and GetGhostItem keeps reporting it as a ghost until
		// ResetFlyingItem clears it.
		for (int i = _inventoryGhosts.Count - 1; i >= 0; i--)
		{
			if (_inventoryGhosts[i].item == it)
			{
				_inventoryGhosts[i].flyingItem = fo;
				break ;
			}
		}
	}

	public void	ResetFlyingItem(Item it)
	{
		for (int i = _inventory.Count - 1; i >= 0; i--)
		{
			if (_inventory[i].item == it && _inventory[i].flyingItem != null)
			{
				_inventory[i].flyingItem = null;
				break ;
			}
		}
	}

	public override void	Halt()
	{
		if (_target != null)
			_target.GetComponent<OperativeTarget>().StopBlinking();
		base.Halt();
		// Clears queued targets but leaves _currentEvent and the ghost list as they are.
		foreach (Event ev in _schedule)
			ev.operativeTarget.StopBlinking();
		_schedule.Clear();
		if (_actor != null)
			_actor.PlayAnimation(Actor.SkeletonType.Default, "ambient", false);
	}
	
	IEnumerator	IdleCoroutine()
	{
		float timer = 0;
		float diceRoll = UnityEngine.Random.Range(0f, 1f);
		// Once timer passes the minimum, the animation fires when (timer - min)/(max - min)
		// reaches the dice roll; with min 5, max 15 and roll 0.3 it fires after 8 seconds. Equal
		// thresholds end the loop, which also avoids dividing by zero.
		while (M.LM.currentTimeline.type == LevelManager.TimelineType.Gameplay && _idleMinTreshold != _idleMaxTreshold)
		{
			if (timer > _idleMinTreshold && diceRoll <= ((timer - _idleMinTreshold) / (_idleMaxTreshold - _idleMinTreshold)))
			{
				Queue<string> chain = new Queue<string>();
				chain.Enqueue("idle");
				chain.Enqueue("ambient");
				float duration = 0;
				_actor.PlaySequence(chain, out duration, false);
				yield return new WaitForSeconds(duration);
				// Time spent playing the sequence is not counted; a new roll starts the next wait.
				timer = 0;
				diceRoll = UnityEngine.Random.Range(0f, 1f);
			}
			timer += Time.deltaTime;
			yield return null;
		}
	}

	public bool	IsGettingItem(Item item)
	{
		if (!HasInventoryGhostItem(item))
			return false;
		// Only the first cooker producing the item decides: true once it is Done. Items no cooker
		// makes count as being fetched.
		foreach (ItemCooker cooker in M.LM.itemCookers)
		{
			bool isGettingItem = cooker.cookerRecipes.Find(r => r.output == item) != null;
			if (isGettingItem)
				return cooker.currentSate == ItemCooker.State.Done;
		}
		return true;
	}

	public bool	IsGonnaUseItemElsewhere(Item item, OperativeTarget checkTarget)
	{
		ItemMaker im = null;
		foreach (Event ev in _schedule)
		{
			im = ev.operativeTarget.GetComponent<ItemMaker>();
			if (im != null)
			{
				if (im.recipes.Any(r => r.input == item))
					return true;
			}
		}
		// The current interaction target is counted unless it is the target being checked.
		if (currentInteractiontarget != null && currentInteractiontarget != checkTarget)
		{
			im = currentInteractiontarget.GetComponent<ItemMaker>();
			if (im != null && im.recipes.Any(r => r.input == item))
				return true;
		}
		return false;
	}
	public void	DeleteTargetFromSchedule(OperativeTarget operativeTarget)
	{
		// Iterating backwards keeps indices valid while every matching event is removed.
		for (int i = _schedule.Count - 1; i >= 0; i--)
		{
			if (_schedule[i].operativeTarget == operativeTarget)
			{
				InventoryItem ghost = _schedule[i].ghostItem;
				_schedule.RemoveAt(i);
				// Its expected item is no longer on its way, unless the current or a queued event
				// shares its ghost.
				if ((_currentEvent == null || _currentEvent.ghostItem != ghost) && !_schedule.Any(e => e.ghostItem == ghost))
					_inventoryGhosts.Remove(ghost);
			}
		}
	}

}
