/*
 * Moves a customer through a service spot as a chain of coroutine steps: Occupy, Think, Order or
 * TimeoutOrder, Consume, ProceedToCheckout and Checkout. Each step hands control back by calling
 * the customer's PerformNextAction or PerformAction, so the customer decides which step runs next.
 * The spot keeps its current customer in the inherited customer field. Release clears it, and
 * CallCustomerFromQueue pulls the next waiting customer forward. SetDirty keeps isDirty,
 * cleaningItem, the bubble over the spot and the dirty sprite in step, and reports each change to
 * M.EM. Subclasses override the virtual steps for tables, changing rooms, boats and simple
 * services.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class OrderTarget : QueueTarget
{
	public enum Type
	{
		Default,
		Table,
		ChangingRoom,
		Boat
	}

	[HideInInspector]
	public BubbleSpeaker bubbleSpeaker;

	public CustomerTarget spawnPoint;

	public CustomerTarget despawnPoint;

	public CustomerTarget forcedDespawnPoint;

	public bool locked;

	public bool isDirty;

	public bool isBeingCleaned;

	public bool cleanable;

	public SpriteRenderer dirtySpriteRenderer;

	[HideInInspector]
	public bool served;

	public List<Item> cleaningItems;

	[HideInInspector]
	public Item cleaningItem;

	public bool queueDestination;

	[HideInInspector]
	public ServicePoint servicePoint;

	public bool payHere = true;

	public string thinkAnimation = "thinkabout";

	public string orderAnimation = "order";

	public string consumeAnimation = "";

	public string afterConsumeAnimation = "ambient";

	public string storyCustomerNotServedAnimation = "ambient";

	public bool useCustomerMoodForAnimations = true;

	public bool giveInARowBonus = true;

	public bool giveQuickServiceBonus = true;

	public bool stayConsumingOnFinish;

	[HideInInspector]
	public bool stayedConsuming;

	public bool renewableThinking;

	public Type type;

	/// <summary>
	/// Returns the current customer's live items list rather than a copy, so callers see items
	/// disappear as they are served. With no customer it returns a new empty list.
	/// </summary>
	public override List<Item> GetOrderItems()
	{
		if (customer != null)
		{
			return customer.order.items;
		}
		return new List<Item>();
	}

	/// <summary>
	/// The lookups run in Start, so servicePoint and bubbleSpeaker stay null until Unity calls
	/// Start on this component.
	/// </summary>
	private void Start()
	{
		servicePoint = GetComponent<ServicePoint>();
		bubbleSpeaker = GetComponent<BubbleSpeaker>();
	}

	/// <summary>
	/// A queue destination adds one to its queue depth before the spot is marked clean.
	/// SetDirty(false) also clears cleaningItem, hides any bubble and raises the dirty event with
	/// false.
	/// </summary>
	public virtual void Init()
	{
		if (queueDestination)
		{
			IncrementQueueDepth();
		}
		SetDirty(false);
	}

	/// <summary>
	/// The walker must carry a Customer component. Arriving here only advances that customer to its
	/// next action.
	/// </summary>
	public override void Interact(PathWalker walker, Action onFinish = null)
	{
		walker.GetComponent<Customer>().PerformNextAction();
	}

	public CustomerTarget GetCustomerTarget()
	{
		return GetFreeQueueTarget(true);
	}

	/// <summary>
	/// Does nothing while locked. A waiting customer is moved only when a free slot exists at a
	/// lower depth than the slot it holds, and a keyed spot accepts only the customer with the same
	/// key. After each move the method recurses. For example, a customer at depth 3 with a free
	/// slot at depth 1 is sent to the spot, then the call repeats until no waiting customer can
	/// advance.
	/// </summary>
	public void CallCustomerFromQueue()
	{
		if (locked)
		{
			return;
		}
		QueueTarget depthTarget;
		Customer customerFromQueue = GetCustomerFromQueue(this, out depthTarget);
		QueueTarget queueTarget = GetFreeQueueTarget(true);
		if (!(customerFromQueue != null) || !(queueTarget != null) || !(queueTarget.depth < depthTarget.depth))
		{
			return;
		}
		if (key == null || key == customerFromQueue.key)
		{
			// The slot being left is cleared before the move, so the recursive call runs with it
			// already empty.
			depthTarget.customer = null;
			customerFromQueue.GoToOrderPoint(this, FollowersAllowed);
			CallCustomerFromQueue();
		}
	}

	public virtual IEnumerator Occupy()
	{
		customer.PerformNextAction();
		yield return null;
	}

	/// <summary>
	/// Turns the customer to workDirection, shows a thought bubble and waits thinkingTime seconds
	/// before advancing.
	/// </summary>
	public virtual IEnumerator Think()
	{
		bool flip = false;
		customer.actor.SetSkeleton(customer.actor.DirectionToSkeletonType(workDirection, out flip), flip);
		customer.GroupPlayAnimation(thinkAnimation, !useCustomerMoodForAnimations);
		customer.bubble = M.UI.bubbleCanvas.ShowBubble(customer.GetComponent<BubbleSpeaker>(), M.UI.dotSprites, Bubble.BubbleType.Thought, Bubble.TipType.SimpleCentered);
		yield return new WaitForSeconds(customer.thinkingTime);
		customer.PerformNextAction();
	}

	/// <summary>
	/// Polls once per frame until the order's items list is empty (served) or satisfaction drops to
	/// zero (timed out). A served customer advances and a timed-out one is sent to Leave. If the
	/// customer becomes null, the loop ends with neither flag set and nothing further happens. The
	/// local served hides the field of the same name, which this method leaves unchanged.
	/// </summary>
	public virtual IEnumerator Order()
	{
		bool served = false;
		bool timedOut = false;
		customer.order.DisplayOrderBubble();
		customer.GroupPlayAnimation(orderAnimation, !useCustomerMoodForAnimations);
		while (customer != null && !served && !timedOut)
		{
			if (customer.order != null)
			{
				served = customer.order.items.Count <= 0;
			}
			timedOut = customer.satisfaction <= 0f;
			if (served || timedOut)
			{
				break;
			}
			yield return null;
		}
		if (served)
		{
			customer.PerformNextAction();
		}
		else if (customer != null)
		{
			customer.PerformAction(Customer.Action.Leave);
		}
	}

	/// <summary>
	/// Unlike Order, this waits for the order itself to report Complete and never checks
	/// satisfaction. It then hides the bubble, advancing on Success and leaving otherwise.
	/// </summary>
	public virtual IEnumerator TimeoutOrder()
	{
		customer.order.DisplayOrderBubble(Bubble.BubbleType.Fill);
		customer.GroupPlayAnimation(orderAnimation, !useCustomerMoodForAnimations);
		while (!customer.order.Complete)
		{
			yield return null;
		}
		customer.bubble.HideBubble();
		if (customer.order.Success)
		{
			customer.PerformNextAction();
		}
		else
		{
			customer.PerformAction(Customer.Action.Leave);
		}
	}

	/// <summary>
	/// Marks a cleanable spot dirty as consuming starts, then advances at once without waiting.
	/// </summary>
	public virtual IEnumerator Consume()
	{
		if (cleanable)
		{
			SetDirty();
		}
		customer.GroupPlayAnimation(consumeAnimation, !useCustomerMoodForAnimations);
		customer.PerformNextAction();
		yield return null;
	}

	/// <summary>
	/// With payHere the customer stays facing the spot and advances. Otherwise the customer is sent
	/// to the register's spot and this spot is freed for the next in the queue.
	/// </summary>
	public virtual IEnumerator ProceedToCheckout()
	{
		if (payHere)
		{
			StayHereForCheckout();
			customer.PerformNextAction();
		}
		else
		{
			GoToCheckoutPoint();
			Release();
		}
		yield return null;
	}

	/// <summary>
	/// The payment sprite is chosen by heart count: with 3 hearts it uses paymentSprites[2], and
	/// only if the list holds at least 3 entries. The method then waits until the customer has paid
	/// or satisfaction reaches zero. The next action is started before the timeout event fires.
	/// </summary>
	public virtual IEnumerator Checkout()
	{
		customer.Idle();
		BubbleSpeaker bubbleSpeaker = customer.GetComponent<BubbleSpeaker>();
		if (customer.Hearts > 0 && M.UI.paymentSprites.Count >= customer.Hearts)
		{
			customer.bubble = M.UI.bubbleCanvas.ShowBubble(bubbleSpeaker, M.UI.paymentSprites[customer.Hearts - 1], Bubble.BubbleType.Hearts, Bubble.TipType.Simple);
		}
		bool timedOut = false;
		while (!customer.paid && !timedOut)
		{
			timedOut = customer.satisfaction <= 0f;
			yield return null;
		}
		customer.PerformNextAction();
		if (timedOut)
		{
			M.EM.OnCustomerTimeout(this, customer);
		}
	}

	/// <summary>
	/// Finds a CheckoutRegister in the scene and returns the OrderTarget on that same object.
	/// </summary>
	public virtual OrderTarget GetCheckoutTarget()
	{
		return UnityEngine.Object.FindObjectOfType<CheckoutRegister>().GetComponent<OrderTarget>();
	}

	public virtual void StayHereForCheckout()
	{
		bool flip = false;
		customer.actor.SetSkeleton(customer.actor.DirectionToSkeletonType(workDirection, out flip), flip);
		customer.GroupPlayAnimation(orderAnimation, !useCustomerMoodForAnimations);
	}

	/// <summary>
	/// Sends the customer on to the checkout spot, then drops the reference so later code on this
	/// spot sees no customer.
	/// </summary>
	public virtual void GoToCheckoutPoint()
	{
		customer.MoveToCurrentTarget();
		customer.GoToOrderPoint(GetCheckoutTarget(), false);
		customer = null;
	}

	public void Release()
	{
		customer = null;
		CallCustomerFromQueue();
	}

	/// <summary>
	/// When dirty, picks a random entry from cleaningItems; Random.Range with ints excludes the
	/// upper bound, so any index from 0 to Count-1 can come up. With an empty list the earlier
	/// cleaningItem is kept. The bubble shows that item's sprite, or an exclamation mark when there
	/// is none. Cleaning hides any bubble. The event fires on every call, even when the state is
	/// unchanged.
	/// </summary>
	public virtual void SetDirty(bool dirty = true)
	{
		if (dirty)
		{
			if (cleaningItems.Count > 0)
			{
				cleaningItem = cleaningItems[UnityEngine.Random.Range(0, cleaningItems.Count)];
			}
		}
		else
		{
			cleaningItem = null;
		}
		isDirty = dirty;
		BubbleSpeaker bs = GetComponent<BubbleSpeaker>();
		if (bs != null)
		{
			if (dirty)
			{
				if (cleaningItem != null)
				{
					M.UI.bubbleCanvas.ShowBubble(bs, cleaningItem.GetComponent<SpriteRenderer>().sprite, Bubble.BubbleType.Simple, Bubble.TipType.Simple);
				}
				else
				{
					M.UI.bubbleCanvas.ShowBubble(bs, M.UI.exclamationMark, Bubble.BubbleType.Simple, Bubble.TipType.Simple);
				}
			}
			else if (bs.bubble != null)
			{
				bs.bubble.HideBubble();
			}
		}
		if (dirtySpriteRenderer != null)
		{
			dirtySpriteRenderer.enabled = dirty;
		}
		M.EM.OnOrderTargetSetDirty(this, dirty);
	}

	/// <summary>
	/// Moves the walker to its current target and, if it has an Actor, loops the default skeleton's
	/// ambient animation.
	/// </summary>
	public virtual void StandUp(PathWalker walker)
	{
		walker.MoveToCurrentTarget();
		Actor component = walker.GetComponent<Actor>();
		if (component != null)
		{
			component.PlayAnimation(Actor.SkeletonType.Default, "ambient", true);
		}
	}

	/// <summary>
	/// Stands followers up in list order and stops at the first follower with no orderTarget. Only
	/// the last follower's spot calls its queue, and only if the loop gets that far.
	/// </summary>
	public virtual void FollowersRelease(List<Follower> followers)
	{
		for (int i = 0; i < followers.Count; i++)
		{
			Follower follower = followers[i];
			if (follower.orderTarget == null)
			{
				break;
			}
			follower.orderTarget.StandUp(follower);
			if (i == followers.Count - 1)
			{
				follower.orderTarget.CallCustomerFromQueue();
			}
		}
	}

	public virtual void VirtualStandUp(PathWalker walker)
	{
	}

	/// <summary>
	/// Shifts this spot's parent, the current customer and every follower by the same offset. A
	/// customer must be present.
	/// </summary>
	public void Translate(Vector3 translation)
	{
		base.transform.parent.transform.Translate(translation);
		customer.transform.Translate(translation);
		foreach (Follower follower in customer.followers)
		{
			follower.transform.Translate(translation);
		}
	}

	public virtual void DisplayConsumeEffects(bool show)
	{
	}
}
