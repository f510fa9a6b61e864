/*
 * Runs the checkout when an Operative reaches the register. Awake gathers the OrderTarget of every
 * QueueTarget owned by this object's OrderTarget and uses them as the checkout lines. Interact
 * starts the Interaction coroutine, which makes each waiting customer on those lines pay in turn
 * and pays a combo bonus from the second customer on. GetCustomersToCheckout is the one scan used
 * by both the coroutine and the blink highlighting, so "waiting" means the same thing in both
 * places.
 */
using System.Collections.Generic;
using System.Collections;
using System;
using UnityEngine;

/* The CheckoutRegister is an OperativeTarget which handles the checkout lines. Checkout lines are the OrderTargets of the QueueTargets owned by the register's OrderTarget.
 * 
 * When an Operative interacts with the register, every customer waiting to check out on any of the lines pays, one after another.
 * Serving more than one customer in a row earns a combo bonus.
 * */

public class CheckoutRegister : OperativeTarget
{
	public List<ServicePoint> servicePoints;

	/// <summary>
	/// Counts the customers paid in the current interaction; Interact resets it and it sets the
	/// combo size.
	/// </summary>
	private int customerCounter;

	private Queue<Customer> _customersToCheckout;

	private OrderTarget _orderTarget;
	private List<OrderTarget> _checkoutLines;
	private SpriteRenderer _spriteRenderer;
	public bool animate;
	private Operative _operative;
	private Actor _actorComponent;

	private void Awake()
	{
		_actorComponent = GetComponent<Actor>();
		if (_actorComponent != null)
		{
			_actorComponent.Init();
		}
		_spriteRenderer = GetComponent<SpriteRenderer>();
		_orderTarget = GetComponent<OrderTarget>();
		_checkoutLines = new List<OrderTarget>();
		// The lines are built in queueTargets order, which is also the order customers pay in.
		// Each QueueTarget is expected to carry an OrderTarget.
		foreach (QueueTarget qTarget in _orderTarget.queueTargets)
		{
			var ot = qTarget.GetComponent<OrderTarget>();
			_checkoutLines.Add(ot);
		}
	}

	public override void Interact(PathWalker walker, Action onFinish)
	{
		// A second Interact while the coroutine is still running returns here, and onFinish is not
		// called for that caller.
		if (_working)
			return;

		_customersToCheckout = new Queue<Customer>();

		M.PP.VisitOperativeTarget(name);

		customerCounter = 0;

		// The Operative is taken from the first walker and then reused for every later
		// interaction.
		if (_operative == null)
			_operative = walker.GetComponent<Operative>();
		// StartCoroutine runs Interaction up to its first yield at once, so _working and the
		// OnCheckout event are already set before the calls below.
		StartCoroutine(Interaction(walker, onFinish));
		M.GM.CheckInteractionSeries(InteractionType.Checkout);
		_operative.SetVirtualItem(null);

		if (!_operative.HasTargetInSchedule(this))
			StopBlinking();
	}

	public void UpdateQueue()
	{
		foreach (QueueTarget qt in _orderTarget.queueTargets)
		{
			qt.GetComponent<OrderTarget>().CallCustomerFromQueue();
		}
	}

	public IEnumerator Interaction(PathWalker walker, Action onFinish)
	{
		_working = true;

		M.EM.OnCheckout(walker, this);

		_customersToCheckout = GetCustomersToCheckout();
		if (_customersToCheckout.Count == 0)
		{
			//We have arrived too early
			yield return StartCoroutine(_operative.NoCoroutine());
		}

		while (_customersToCheckout.Count > 0)
		{
			PlayInteractionAnimation(walker, "cash");

			if (animate && _actorComponent != null)
			{
				_actorComponent.PlayAnimation(Actor.SkeletonType.Default, "work", false, false);
			}

			_customersToCheckout.Dequeue().Pay();
			customerCounter++;
			// The combo starts with the second customer. With a CashComboBonus of 10, the third
			// customer earns (3 - 1) * 10 = 20, passed with a count of 2.
			if (customerCounter > 1)
			{
				M.GM.EarnBonus(GameplayManager.BonusType.Combo, "Combo: " + customerCounter.ToString(), ((customerCounter - 1) * (int)M.BM.CashComboBonus), customerCounter - 1, null);
			}
			yield return new WaitForSeconds(M.BM.CheckoutTime);
			// Rescanning after each wait picks up customers who reached a line in the meantime, so
			// they pay in the same run and extend the combo.
			_customersToCheckout = GetCustomersToCheckout();
		}
		_working = false;

		if (_actorComponent != null && animate)
		{
			Queue<string> animationQueue = new Queue<string>();
			animationQueue.Enqueue("idle");
			animationQueue.Enqueue("sleep");
			float duration;
			_actorComponent.PlaySequence(animationQueue, out duration, true);
		}

		onFinish();
	}

	public Queue<Customer> GetCustomersToCheckout()
	{
		Queue<Customer> customersToCheckout = new Queue<Customer>();
		foreach (OrderTarget orderTarget in _checkoutLines)
		{
			Customer customer = orderTarget.customer;
			// This is enum arithmetic: a customer qualifies when its nextAction is the member
			// right after Checkout.
			if (customer != null && customer.nextAction - 1 == Customer.Action.Checkout)
			{
				// Stops a customer who is referenced by two lines from paying twice.
				if (!customersToCheckout.Contains(customer))
				{
					customersToCheckout.Enqueue(customer);
				}
			}
		}

		return customersToCheckout;
	}

	public bool AnyCustomersToCheckout()
	{
		foreach (OrderTarget orderTarget in _checkoutLines)
		{
			Customer customer = orderTarget.customer;
			if (customer != null && customer.nextAction - 1 == Customer.Action.Checkout)
			{
				return true;
			}
		}
		return false;
	}

	public bool IsCheckoutLine(OrderTarget ot)
	{
		foreach (OrderTarget orderTarget in _checkoutLines)
		{
			if (ot == orderTarget)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Highlights every customer ready to pay, plus the register's own MeshRenderer when it has
	/// one.
	/// </summary>
	protected override List<MeshRenderer> GetMeshRenderersToBlink()
	{
		var retList = new List<MeshRenderer>();

		var customersToCheckout = GetCustomersToCheckout();
		while (customersToCheckout.Count > 0)
		{
			var customer = customersToCheckout.Dequeue();
			retList.Add(customer.GetComponent<MeshRenderer>());
		}

		var mr = GetComponent<MeshRenderer>();
		if (mr != null)
		{
			retList.Add(mr);
		}

		return retList;
	}
}
