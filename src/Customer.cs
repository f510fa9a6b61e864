/*
 * Runs a customer group (the customer plus its followers) through a visit to order targets as a
 * step machine. GoToOrderPoint reserves a target and walks the group there, ending in the target's
 * Interact. PerformNextAction then starts the orderTarget coroutine for nextAction and advances
 * nextAction by one, so the order of the Action enum is the order of the visit. At
 * ProceedToCheckout, further entries in orders send the group back to Occupy, possibly at a
 * different target. Update drains satisfaction while dropping is allowed, refreshes mood and
 * animations, and forces a leave at zero; Leave and InstantLeave release the target and despawn.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Customer : PathWalker
{	

	/// <summary>
	/// Declaration order is the step order: PerformNextAction increments nextAction and
	/// CurrentAction subtracts one from it, so inserting or reordering values changes the flow.
	/// </summary>
	public enum Action
	{
		Occupy,
		Think,
		Order,
		Consume,
		ProceedToCheckout,
		Checkout,
		Leave,
		Despawn,
		ForcedLeave
	}

	public enum Mood
	{
		Happy,
		Neutral,
		Annoyed,
		Angry
	}

	public CustomerTarget currentTarget;
	public List<Follower> followers = new List<Follower>();
	public Order order;
	public List<Order> orders;
	/// <summary>
	/// Kept in 0..5 by SetSatisfaction and the drain in Update; each started unit is one heart, so
	/// the default 3.4 shows 4 hearts.
	/// </summary>
	public float satisfaction = 3.4f;
	/// <summary>
	/// Satisfaction lost per second while dropping is allowed; at 0.05 a full heart takes 20
	/// seconds.
	/// </summary>
	public float satisfactionDropSpeed = 0.05f;
	public bool paid;
	public TimelineEventORDER orderEvent;
	public int dialogueOptionIndex = -1;
	/// <summary>
	/// Gets the type of the target on every Occupy step, duplicates included.
	/// </summary>
	[HideInInspector]
	public List<OrderTarget.Type> visitedTargetsTypes = new List<OrderTarget.Type>();

	private OrderTarget _orderTarget;
	public OrderTarget orderTarget
	{
		get { return _orderTarget; }
		set { _orderTarget = value; }
	}

	public Actor actor;
	public Bubble bubble;
	public Action nextAction;
	public Mood mood;
	public bool ignoreHint;
	/// <summary>
	/// Index into orders of the order being served; GetNextOrder advances it before reading.
	/// </summary>
	private int currentOrderIndex;
	[HideInInspector]
	public bool useAutoDialog;
	public Item key;

	public float thinkingTime;

	/// <summary>
	/// Returns the size of the customer group (main customer + followers)
	/// </summary>
	public int GroupSize { get { return followers.Count + 1; } }

	protected List<Actor> _followerActors = new List<Actor>();
	/// <summary>
	/// Filled by GetConsumeAnimations with one name per order item and emptied one name per group
	/// member by GroupConsume.
	/// </summary>
	private Queue<string> _consumeAnimations = new Queue<string>();

	/// <summary>
	/// The step in progress is the one before nextAction; for example, a nextAction of Consume
	/// yields Order. Occupy maps to itself because nothing comes before it.
	/// </summary>
	public Action CurrentAction
	{
		get
		{
			if (nextAction != Action.Occupy)
			{
				return (Action)((int)nextAction - 1);
			}
			else
			{
				return Action.Occupy;
			}
		}
	}

	/// <summary>
	/// Rounds up, so 2.1 and 3.0 both give 3 hearts and 0 gives none.
	/// </summary>
	public int Hearts { get { return (int)Mathf.Ceil(satisfaction); } }
	/// <summary>
	/// Starts at 0, so the first Update with any hearts raises a hearts-change event.
	/// </summary>
	private int _previousHearts;
	protected bool _satisfactionDropAllowed;

	/// <summary>
	/// Sets the initial values for the customer
	/// </summary>
	/// <param name="initialSatisfaction">Initial satisfaction level</param>
	public virtual void Init(float initialSatisfaction)
	{
		nextAction = Action.Occupy;
		actor = GetComponent<Actor>();
		SetSatisfaction(initialSatisfaction);
		mood = GetMood();

		orders = new List<Order>();

		for (int i = 0; i < followers.Count; i++)
		{
			_followerActors.Add(followers[i].GetComponent<Actor>());
		}
		M.OM.customers.Add(this);
	}

	/// <summary>
	/// Makes customer and followers <see cref="PathWalker.WalkTo(PathWalker.Target, Action)">walk to</see> points in OrderTarget.
	/// </summary>
	/// <param name="ot"><see cref="OrderTarget">OrderTarget</see> to walk to</param>
	/// <param name="withFollowers">Calls followers to walk along</param>
	public void GoToOrderPoint(OrderTarget ot, bool withFollowers = true)
	{
		if (ot == null)
		{
			M.DM.Log("Target for customer: " + this.name + " is null");
			return;
		}
		//If the target isn't null, check if it has a current customer or queue target, and set the param to that if so

		if (bubble != null)
		{
			bubble.HideBubble();
		}

		if (order != null)
		{
			order.Deactivate();
		}

		// A target already held by this customer is walked to directly; otherwise the target hands
		// out a spot, which may be a queue place.
		if (ot == orderTarget || ot.customer == this)
		{
			currentTarget = ot;
		}
		else
		{
			currentTarget = ot.GetCustomerTarget();
		}

		// When no spot is given, the last queue place is cleared towards the despawn point and the
		// request is retried.
		if (currentTarget == null)
		{
			ot.ClearQueueTarget(ot.GetLastQueueTarget(), ot.despawnPoint);
			currentTarget = ot.GetCustomerTarget();
		}

		FollowerTarget[] followerTargets = null;

		orderTarget = currentTarget.GetComponent<OrderTarget>();

		if (currentTarget != null)
		{
			followerTargets = currentTarget.GetFollowerTargets();
		}

		currentTarget.Reserve(this);

		this.WalkTo(currentTarget, () => currentTarget.Interact(this, null));

		if (withFollowers)
		{
			// Follower i walks to follower target i, so the target must offer at least as many
			// follower spots as there are followers.
			for (int i = 0; i < followers.Count; i++)
			{
				// This copy of i lets each closure keep its own index instead of the loop's final
				// value.
				int tempIndex = i;
				followers[tempIndex].WalkTo(followerTargets[tempIndex], () => currentTarget.FollowerInteract(followers[tempIndex], followerTargets[tempIndex]));
			}
		}
	}
	/// <summary>
	/// Replaces any suffix after the first underscore with the current mood. For example,
	/// walk_angry while Happy becomes walk_happy, and while Neutral it becomes plain walk. With
	/// hardcodedMood the name is played unchanged.
	/// </summary>
	public void GroupPlayAnimation(string animationName, bool hardcodedMood = false)
	{
		if (!hardcodedMood)
		{
			string mood = "";
			animationName = animationName.Split('_')[0];

			switch (this.mood)
			{
				
				case Mood.Happy:
					mood = "happy";
					break;
				case Mood.Annoyed:
					mood = "annoyed";
					break;
				case Mood.Angry:
					mood = "angry";
					break;
			}

			if (mood != "")
			{
				animationName = animationName + "_" + mood;
			}
		}
		
		actor.PlayAnimation(animationName, true);
		for (int i = 0; i < _followerActors.Count; i++)
		{
			_followerActors[i].PlayAnimation(animationName, true);
		}
	}

	/// <summary>
	/// Each group member, customer first, takes the given animation or, when that is empty, the
	/// next queued name, falling back to eat. For example, a queue of drink then eat for three
	/// members gives drink, eat, eat.
	/// </summary>
	public void GroupConsume(string consumeAnimation)
	{
		string animationName = consumeAnimation;

		if (animationName == "")
		{
			if (_consumeAnimations.Count > 0)
			{
				animationName = _consumeAnimations.Dequeue();
			}
			else
			{
				animationName = "eat";
			}
		}

		actor.PlayAnimation(animationName, true);
		
		foreach (Follower f in followers)
		{
			animationName = consumeAnimation;

			if (animationName == "")
			{
				if (_consumeAnimations.Count > 0)
				{
					animationName = _consumeAnimations.Dequeue();
				}
				else
				{
					animationName = "eat";
				}
			}

			f.GetComponent<Actor>().PlayAnimation(animationName, true);
		}
	}

	/// <summary>
	/// Moves customer and followers outside the screen
	/// </summary>
	public void GoToDespawnPoint(CustomerTarget target)
	{
		// The order event is finished even when target is null; in that case nobody moves or
		// despawns.
		orderEvent.FinishOrder();

		if (target != null)
		{
			// Follower targets are matched to followers by index, as in GoToOrderPoint.
			FollowerTarget[] followerTargets = target.GetComponents<FollowerTarget>();
			this.WalkTo(target, Despawn);

			for (int i = 0; i < followers.Count; i++)
			{
				int tempIndex = i;
				followers[tempIndex].WalkTo(followerTargets[tempIndex], followers[tempIndex].Despawn);
			}
		}
	}

	public void Despawn()
	{
		if (M.LM.spawnedActors.ContainsKey(name))
		{
			M.LM.spawnedActors.Remove(name);
		}

		Destroy(this.gameObject);
	}

	public void AddHeart()
	{
		SetSatisfaction(satisfaction + 1);
	}

	public void SetSatisfaction(float sat)
	{
		// Clamps to 0..5, so AddHeart at 4.6 gives 5.
		satisfaction = Mathf.Clamp(sat, 0, 5);
	}

	public void RefillCurrentHeart()
	{
		// Ceil tops up a partial heart: 2.3 becomes 3, while a whole 3.0 stays unchanged.
		SetSatisfaction(Mathf.Ceil(satisfaction));
	}

	public bool CurrentHeartIsFull()
	{
		// Tests only the fractional part; 2.9 leaves 0.9 to compare with Bubble.heartMaxThreshold,
		// and a whole value leaves 0.
		return satisfaction - Mathf.Floor(satisfaction) >= Bubble.heartMaxThreshold;
	}

	/// <summary>
	/// Runs the step in nextAction, then increments nextAction and starts the returned coroutine.
	/// Satisfaction drop is enabled only by the Order and Checkout steps, which set withDialog.
	/// </summary>
	public virtual void PerformNextAction()
	{
		IEnumerator method = null;
		bool withDialog = false;
		switch (nextAction)
		{
			case Action.Occupy:
				foreach (Follower f in followers)
				{
					f.orderTarget = orderTarget;
				}

				key = null;
				method = orderTarget.Occupy();
				visitedTargetsTypes.Add(orderTarget.type);
				break;
			case Action.Think:
				method = orderTarget.Think();
				break;
			case Action.Order:
				M.EM.OnCustomerOrder(this);
				withDialog = true;
				order.Activate();
				method = orderTarget.Order();
				break;
			case Action.Consume:

				method = orderTarget.Consume();
				break;
			case Action.ProceedToCheckout:
				// Advances to the next queued order; if there is one, the group goes back to
				// Occupy for it instead of checking out.
				Order nextOrder = GetNextOrder();
				if (nextOrder != null)
				{
					order = nextOrder;
					GetConsumeAnimations();
					OrderTarget target = orderEvent.GetOrderTarget(order.orderTargetCategory, GroupSize);

					// withDialog is still false here, so satisfaction stops dropping while the
					// group moves.
					nextAction = Action.Occupy;
					AllowSatisfactionDrop(withDialog);

					if (target != orderTarget)
					{
						orderTarget.Release();
						orderTarget = null;
						GoToOrderPoint(target);
					}
					else
					{
						// Staying at the same target re-runs Interact with PerformNextAction as
						// its callback.
						orderTarget.Interact(this, PerformNextAction);
					}

					return; //Important, prevents the normal progression by exiting early
				}
				else
				{
					method = orderTarget.ProceedToCheckout();
				}
				break;
			case Action.Checkout:
				M.EM.OnCustomerCheckout(this);
				withDialog = true;
				method = orderTarget.Checkout();
				break;
			case Action.Leave:
				// A renewable order event orders again after a delay instead of leaving, and
				// DelayedOrder later sets nextAction itself.
				if (orderEvent.Renewable)
				{
					method = DelayedOrder(M.BM.SimpleServiceRenewDelay, Action.Order);
				}
				else
				{
					method = Leave();
				}
				break;
			// Covers Despawn and ForcedLeave; leaving here prefers the forced despawn point.
			default:
				if (orderEvent.Renewable)
				{
					method = DelayedOrder(M.BM.SimpleServiceRenewDelay, Action.Order);
				}
				else
				{
					method = Leave(true);
				}
				break;
		}

		AllowSatisfactionDrop(withDialog);

		nextAction++;

		if (method != null)
		{
			StartCoroutine(method);
		}
	}

	public void PerformAction(Action action)
	{
		nextAction = action;
		PerformNextAction();
	}

	/// <summary>
	/// Releases the target, fails any incomplete order, unregisters the customer and walks the
	/// group out; unregistering comes before the checkout register's queue update.
	/// </summary>
	protected IEnumerator Leave(bool forcedLeave = false)
	{
		_satisfactionDropAllowed = false;

		if (bubble != null)
		{
			bubble.HideBubble();
		}
		
		// A failure to snap to Current's position is only logged, so leaving still goes ahead.
		try
		{
			transform.position = Current.transform.position;
		}
		catch
		{
			M.DM.Log("Failed to set customer's position: " + this.name);
		}

		CustomerTarget despawnPoint = null;

		if (orderTarget != null)
		{
			if (forcedLeave && orderTarget.forcedDespawnPoint != null)
			{
				despawnPoint = orderTarget.forcedDespawnPoint;
			}
			else
			{
				despawnPoint = orderTarget.despawnPoint;
			}

			orderTarget.FollowersRelease(followers);
			orderTarget.StandUp(this);
			orderTarget.Release();
		}
		else if (M.LM.globalDespawn != null)
		{
			// Without an order target, the level-wide despawn point is used and the current
			// target's customer is cleared.
			despawnPoint = M.LM.globalDespawn;
			currentTarget.customer = null;
		}

		if (order != null && !order.Complete)
		{
			order.CompleteOrder(false);
		}

		M.OM.customers.Remove(this);

		GoToDespawnPoint(despawnPoint);

		M.OM.checkoutRegister.UpdateQueue();

		yield return null;
	}

	public void Pay()
	{
		M.EM.OnCustomerPaid(this);

		M.GM.AddScore(this);

		paid = true;
	}

	protected override void Update()
	{
		// The change is checked before this frame's drain, so a heart lost by the drain is
		// reported on the next frame.
		bool heartChange = Hearts != _previousHearts;
		if (heartChange)
		{
			_previousHearts = Hearts;
			M.EM.OnCustomerHeartsChange(this, Hearts);
		}

		if (_satisfactionDropAllowed)
		{
			satisfaction = Mathf.Clamp(satisfaction - Time.deltaTime * satisfactionDropSpeed, 0, 5);

			if (bubble != null)
			{
				// While Checkout is the current step, the payment sprite follows the heart count;
				// the index is Hearts - 1, so 1 heart uses the first sprite.
				if (heartChange && nextAction - 1 == Customer.Action.Checkout && heartChange && Hearts > 0)
				{
					bubble.ReplaceItemSprite(M.UI.paymentSprites[Hearts - 1], 0);
				}
				bubble.UpdateMoodValue();
			}

			if (mood != GetMood())
			{
				mood = GetMood();
				OnMoodChanged(mood);
			}
			// Reaching zero fails the order and takes the ForcedLeave path through the default
			// branch.
			if (satisfaction <= 0)
			{
				order.CompleteOrder(false);
				PerformAction(Action.ForcedLeave);
			}
		}

		ManageMovement();
	}

	public void AllowSatisfactionDrop(bool allow)
	{
		_satisfactionDropAllowed = allow;
	}

	/// <summary>
	/// Thresholds are strict, so satisfaction exactly at HappyTreshold counts as Neutral or lower.
	/// </summary>
	public Mood GetMood()
	{
		if (satisfaction > M.BM.HappyTreshold)
		{
			return Mood.Happy;
		}
		else if (satisfaction > M.BM.NeutralTreshold)
		{
			return Mood.Neutral;
		}
		else if (satisfaction > M.BM.AnnoyedTreshold)
		{
			return Mood.Annoyed;
		}

		return Mood.Angry;
	}

	private void OnMoodChanged(Mood m)
	{
		// Replays the current animation so that its mood suffix matches the new mood.
		GroupPlayAnimation(actor.GetCurrentAnimationName(), false);
	}

	/// <summary>
	/// Leaves without walking: it frees the target and followers, fails an incomplete order,
	/// unregisters the customer and destroys this customer's object.
	/// </summary>
	public virtual void InstantLeave()
	{
		if (bubble != null)
		{
			bubble.HideBubble();
		}


		if (orderTarget != null)
		{
			StopCoroutine(orderTarget.Think());
			StopCoroutine(orderTarget.Order());
			StopCoroutine(orderTarget.ProceedToCheckout());
			StopCoroutine(orderTarget.Checkout());
			StopCoroutine(Leave());
			orderTarget.FollowersRelease(followers);
			orderTarget.StandUp(this);
			orderTarget.Release();
			orderTarget = null;
		}

		if (order != null && !order.Complete)
		{
			order.CompleteOrder(false);
		}

		M.OM.customers.Remove(this);

		Despawn();
	}

	/// <summary>
	/// Appends to the queue without clearing it: drink for Drink, read for Text, eat for any other
	/// type, or a single eat when there is no order.
	/// </summary>
	public void GetConsumeAnimations()
	{
		if (order == null)
		{
			_consumeAnimations.Enqueue("eat");
			return;
		}

		foreach(Item current in order.items)
		{
			switch (current.type)
			{
				case Item.Type.Food:
					_consumeAnimations.Enqueue("eat");
					break;
				case Item.Type.Drink:
					_consumeAnimations.Enqueue("drink");
					break;
				case Item.Type.Text:
					_consumeAnimations.Enqueue("read");
					break;
				case Item.Type.Default:
					_consumeAnimations.Enqueue("eat");
					break;
				default:
					_consumeAnimations.Enqueue("eat");
					break;
			}
		}
	}

	public IEnumerator DelayedOrder(float delay, Action delayedAction = Action.Order)
	{
		// Only Order and Think are accepted as the resumed step; anything else becomes Order.
		if(delayedAction != Action.Order && delayedAction != Action.Think)
		{
			delayedAction = Action.Order;
		}

		if (bubble != null)
		{
			bubble.HideBubble();
		}

		yield return new WaitForSeconds(delay);

		if (order != null)
		{
			order.Renew();
		}

		orderTarget.DisplayConsumeEffects(false);

		GoToOrderPoint(orderTarget);

		// Set after the walk back to the customer's own target has started.
		nextAction = delayedAction;
	}

	private Order GetNextOrder()
	{
		// Increments before reading; with two orders and a starting index of 0, the first call
		// returns orders[1] and the second returns null.
		currentOrderIndex++;

		if(orders.Count > currentOrderIndex)
		{
			return orders[currentOrderIndex];
		}

		return null;
	}
}
