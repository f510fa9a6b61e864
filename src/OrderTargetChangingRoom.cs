/*
 * Changing-room spot. During Consume the customer walks inside and the curtain closes when they
 * arrive. After a wait set by balance data, the room may become dirty and the curtain reopens
 * unless the customer is meant to stay inside.
 */
using System.Collections;
using UnityEngine;

public class OrderTargetChangingRoom : OrderTargetOccupiable
{
	public PathTarget insideTarget;

	public SpriteRenderer openedCurtain;

	public SpriteRenderer closedCurtain;

	public SpriteRenderer dirty;

	private void Reset()
	{
		type = Type.ChangingRoom;
	}

	public override IEnumerator Consume()
	{
		if (customer.bubble != null)
		{
			customer.bubble.HideBubble();
		}
		// The curtain closes only when the walk ends, but the wait below starts right away rather
		// than after arrival.
		customer.WalkTo(insideTarget, delegate
		{
			customer.Idle();
			OpenCurtain(false);
		}, customer.Idle);
		float t;
		if (customer.GetComponent<StoryCustomer>() != null)
		{
			t = M.BM.GetValue("storyCustomerTableEatTime", base.name);
		}
		else
		{
			t = M.BM.GetValue("tableEatTime", base.name);
		}
		customer.GroupPlayAnimation(consumeAnimation, false);
		yield return new WaitForSeconds(t);
		if (cleanable)
		{
			SetDirty();
		}
		// When stayConsumingOnFinish is set and all timeline events are finished, the curtain
		// stays closed and stayedConsuming records this.
		if (!stayConsumingOnFinish || !M.LM.currentTimeline.AllEventsFinished)
		{
			OpenCurtain();
		}
		else
		{
			stayedConsuming = true;
		}
		customer.PerformNextAction();
	}

	private void OpenCurtain(bool open = true)
	{
		if (openedCurtain != null)
		{
			openedCurtain.enabled = open;
		}
		if (closedCurtain != null)
		{
			closedCurtain.enabled = !open;
		}
	}
}
