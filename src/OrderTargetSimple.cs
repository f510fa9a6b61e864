/*
 * Service spot with no items. The customer shows serviceIcon and waits until served is set true or
 * satisfaction reaches zero. Freeze mode stops satisfaction from dropping and uses a simple
 * bubble, while Drop mode uses a fill bubble. Interact saves the customer's satisfaction and sets
 * it to 5, and OnServiceFinished restores the saved value. It then renews the service, sends the
 * customer away, or hands them to afterServiceOrderTarget. With hideWhenNoOrder, renderers and
 * colliders are hidden except while an order is open.
 */
using System.Collections;
using UnityEngine;

public class OrderTargetSimple : OrderTarget
{
	public enum SatisfactionMode
	{
		Drop,
		Freeze
	}

	public SatisfactionMode satisfactionMode;

	public Sprite serviceIcon;

	public bool hideWhenNoOrder;

	public bool forceClickPriority;

	private float _initialSatisfaction;

	public override System.Collections.Generic.List<Item> GetOrderItems()
	{
		return new System.Collections.Generic.List<Item>();
	}

	public override void Interact(PathWalker walker, System.Action onFinish = null)
	{
		// The value is saved before being forced to 5 so RenewSatisfaction can restore it after
		// service.
		_initialSatisfaction = customer.satisfaction;
		customer.SetSatisfaction(5f);
		base.Interact(walker, onFinish);
	}

	public override IEnumerator Occupy()
	{
		if (seat != null)
		{
			Actor component = customer.GetComponent<Actor>();
			if (component != null)
			{
				component.SetSkeleton(Actor.SkeletonType.Sit, seat.direction == Node.Dir.W);
				seat.Sit(component);
			}
		}
		StartCoroutine(base.Occupy());
		yield return null;
	}

	public override IEnumerator Order()
	{
		bool timedOut = false;
		// This method only sets served to false, so the wait ends as served only when served is
		// set true from outside it.
		served = false;
		// The customer is kept here so the failure event can still name them if the field is
		// cleared during the wait.
		Customer eventCustomer = customer;
		Bubble.BubbleType type = Bubble.BubbleType.Fill;
		if (hideWhenNoOrder)
		{
			Enable();
		}
		if (satisfactionMode == SatisfactionMode.Freeze)
		{
			type = Bubble.BubbleType.Simple;
			customer.AllowSatisfactionDrop(false);
		}
		customer.bubble = M.UI.bubbleCanvas.ShowBubble(customer.GetComponent<BubbleSpeaker>(), serviceIcon, type, Bubble.TipType.Simple);
		customer.GroupPlayAnimation(orderAnimation, !useCustomerMoodForAnimations);
		while (customer != null && !served && !timedOut)
		{
			timedOut = customer.satisfaction <= 0f;
			yield return null;
		}
		if (hideWhenNoOrder)
		{
			Disable();
		}
		if (served)
		{
			StartCoroutine(OnServiceFinished());
			yield break;
		}
		// On timeout it reports a failed service, then forces the customer out only while their
		// order event is still unfinished.
		M.EM.OnSimpleServiceComplete(eventCustomer, this, false);
		if (customer != null && customer.orderEvent != null && !customer.orderEvent.finished)
		{
			customer.PerformAction(Customer.Action.ForcedLeave);
		}
	}

	/// <summary>
	/// Timed orders reuse Order as a separate coroutine, and this one ends right after starting it.
	/// </summary>
	public override IEnumerator TimeoutOrder()
	{
		StartCoroutine(Order());
		yield return null;
	}

	/// <summary>
	/// The consume animation plays, with a wait of serviceConsumeTime, only when consumeAnimation
	/// is set and an Actor exists. A renewable event with timeline events still pending resets
	/// satisfaction to 5 and advances. With no after-service spot, the order completes and the
	/// customer leaves. Otherwise the drop speed is set from balance data, the next action becomes
	/// Occupy and the customer moves on while this spot is released.
	/// </summary>
	private IEnumerator OnServiceFinished()
	{
		RenewSatisfaction();
		if (customer.bubble != null)
		{
			customer.bubble.HideBubble();
		}
		if (consumeAnimation != "")
		{
			Actor component = customer.GetComponent<Actor>();
			if (component != null)
			{
				component.PlayAnimation(consumeAnimation, !useCustomerMoodForAnimations);
				yield return new WaitForSeconds(M.BM.GetValue("serviceConsumeTime", base.name));
			}
		}
		customer.order.Deactivate();
		TimelineEventSIMPLESERVICE evt = customer.orderEvent as TimelineEventSIMPLESERVICE;
		OrderTarget postsessionTarget = evt.afterServiceOrderTarget;
		Customer eventCustomer = customer;
		if (evt.Renewable && !M.LM.currentTimeline.AllEventsFinished)
		{
			customer.GroupPlayAnimation("ambient", !useCustomerMoodForAnimations);
			customer.SetSatisfaction(5f);
			customer.PerformNextAction();
		}
		else if (postsessionTarget == null)
		{
			customer.order.CompleteOrder(true);
			customer.PerformAction(Customer.Action.Leave);
		}
		else
		{
			customer.satisfactionDropSpeed = M.BM.SatisfactionDropSpeed;
			customer.nextAction = Customer.Action.Occupy;
			customer.GoToOrderPoint(postsessionTarget, true);
			served = false;
			Release();
		}
		M.EM.OnSimpleServiceComplete(eventCustomer, this, true);
	}

	private void RenewSatisfaction()
	{
		customer.satisfaction = _initialSatisfaction;
	}

	private void Disable()
	{
		SpriteRenderer[] spriteRenderers = GetComponentsInChildren<SpriteRenderer>();
		Collider2D[] colliders = GetComponentsInChildren<Collider2D>();
		foreach (SpriteRenderer spriteRenderer in spriteRenderers)
		{
			spriteRenderer.enabled = false;
		}
		foreach (Collider2D collider in colliders)
		{
			collider.enabled = false;
		}
	}

	private void Enable()
	{
		SpriteRenderer[] spriteRenderers = GetComponentsInChildren<SpriteRenderer>();
		Collider2D[] colliders = GetComponentsInChildren<Collider2D>();
		foreach (SpriteRenderer spriteRenderer in spriteRenderers)
		{
			spriteRenderer.enabled = true;
		}
		foreach (Collider2D collider in colliders)
		{
			collider.enabled = true;
		}
	}

	/// <summary>
	/// Hidden at init when hideWhenNoOrder is set, so the spot appears only while Order runs.
	/// </summary>
	public override void Init()
	{
		base.Init();
		if (hideWhenNoOrder)
		{
			Disable();
		}
	}
}
