/*
 * Spot with chairs for a whole party. The customer takes chair 0, and each follower takes the
 * chair one past the index of the FollowerTarget it used. occupants tracks who is seated and
 * drives both IsReserved and the wait in Think. occupiedChairs tracks which chairs get dish
 * sprites while the party consumes. Standing up removes entries from both lists.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class OrderTargetOccupiable : OrderTarget
{
	public Chair[] chairs;

	public List<PathWalker> occupants;

	private List<Chair> occupiedChairs = new List<Chair>();

	/// <summary>
	/// Stays reserved while a customer is assigned or anyone is still seated, so seated followers
	/// keep the spot after the customer reference is cleared.
	/// </summary>
	public override bool IsReserved
	{
		get
		{
			if (!(customer != null))
			{
				return occupants.Count > 0;
			}
			return true;
		}
	}

	private void Reset()
	{
		type = Type.Table;
	}

	public override void Init()
	{
		base.Init();
		occupants = new List<PathWalker>();
		occupiedChairs = new List<Chair>();
		ShowDishes(false);
	}

	/// <summary>
	/// A follower's chair is the index of its FollowerTarget among this object's FollowerTarget
	/// components, plus one; the second FollowerTarget maps to chair 2. An unmatched target falls
	/// back to chair 1.
	/// </summary>
	public override void FollowerInteract(PathWalker follower, FollowerTarget followerTarget)
	{
		int chairIndex = 0;
		FollowerTarget[] components = GetComponents<FollowerTarget>();
		for (int i = 0; i < components.Length; i++)
		{
			if (followerTarget == components[i])
			{
				chairIndex = i;
				break;
			}
		}
		SitDown(chairIndex + 1, follower, base.transform);
	}

	public override IEnumerator Occupy()
	{
		if (chairs.Length != 0)
		{
			SitDown(0, customer, base.transform);
		}
		else
		{
			customer.Idle();
		}
		customer.PerformNextAction();
		yield return null;
	}

	/// <summary>
	/// Waits until the whole group is seated before thinking. With no chairs there is no wait.
	/// </summary>
	public override IEnumerator Think()
	{
		while (chairs.Length != 0 && occupants.Count < customer.GroupSize)
		{
			yield return null;
		}
		customer.GroupPlayAnimation(thinkAnimation, !useCustomerMoodForAnimations);
		customer.bubble = M.UI.bubbleCanvas.ShowBubble(customer.GetComponent<BubbleSpeaker>(), M.UI.dotSprites, Bubble.BubbleType.Thought, Bubble.TipType.SimpleCentered);
		yield return new WaitForSeconds(customer.thinkingTime);
		customer.PerformNextAction();
	}

	public override IEnumerator Consume()
	{
		DisplayConsumeEffects(true);
		if (customer.bubble != null)
		{
			customer.bubble.HideBubble();
		}
		customer.GroupConsume(consumeAnimation);
		// Story customers use a separate eat time from the balance data, looked up by this
		// object's name.
		float eatTime = ((customer.GetComponent<StoryCustomer>() == null) ? M.BM.GetValue("tableEatTime", base.name) : M.BM.GetValue("storyCustomerTableEatTime", base.name));
		yield return new WaitForSeconds(eatTime);
		DisplayConsumeEffects(false);
		if (cleanable)
		{
			SetDirty();
		}
		customer.PerformNextAction();
	}

	/// <summary>
	/// The customer stands up here, before the base code moves them away and clears the reference.
	/// </summary>
	public override void GoToCheckoutPoint()
	{
		customer.GroupPlayAnimation(afterConsumeAnimation, !useCustomerMoodForAnimations);
		StandUp(customer);
		base.GoToCheckoutPoint();
	}

	/// <summary>
	/// Sets the walker's z a little below the table's z, and pairs of chairs with lower indices get
	/// a larger offset. For example, with 4 chairs, index 0 gives (2-0)*0.001=0.002 and z = table z
	/// - 0.007, while index 3 gives (2-1)*0.001 and z = table z - 0.006.
	/// </summary>
	public virtual void SitDown(int chairIndex, PathWalker walker, Transform tr)
	{
		float depthOffset = ((float)(chairs.Length / 2) - Mathf.Floor(chairIndex / 2)) * 0.001f;
		Vector3 position = chairs[chairIndex].transform.position;
		walker.transform.position = new Vector3(position.x, position.y, base.transform.position.z - 0.005f - depthOffset);
		Actor component = walker.GetComponent<Actor>();
		if (component != null)
		{
			component.EnableSitLegs(position);
		}
		bool flip = chairs[chairIndex].direction == Node.Dir.W;
		component.SetSkeleton(Actor.SkeletonType.Sit, flip);
		occupants.Add(walker);
		occupiedChairs.Add(chairs[chairIndex]);
	}

	/// <summary>
	/// occupiedChairs drops its last entry no matter which walker stands, so it tracks how many
	/// chairs are taken rather than which ones.
	/// </summary>
	public override void StandUp(PathWalker walker)
	{
		occupants.Remove(walker);
		if (occupiedChairs.Count > 0)
		{
			occupiedChairs.Remove(occupiedChairs[occupiedChairs.Count - 1]);
		}
		base.StandUp(walker);
	}

	/// <summary>
	/// Removes the walker from occupants only; position, skeleton and occupiedChairs stay as they
	/// are.
	/// </summary>
	public override void VirtualStandUp(PathWalker walker)
	{
		occupants.Remove(walker);
	}

	public override void SetDirty(bool dirty = true)
	{
		base.SetDirty(dirty);
	}

	/// <summary>
	/// Showing turns on dishes only at occupied chairs, while hiding turns off the dish at every
	/// chair.
	/// </summary>
	private void ShowDishes(bool show = true)
	{
		if (show)
		{
			foreach (Chair occupiedChair in occupiedChairs)
			{
				if (occupiedChair.dishRenderer != null)
				{
					occupiedChair.dishRenderer.enabled = true;
				}
			}
			return;
		}
		foreach (Chair chair in chairs)
		{
			if (chair.dishRenderer != null)
			{
				chair.dishRenderer.enabled = false;
			}
		}
	}

	public override void DisplayConsumeEffects(bool show)
	{
		ShowDishes(show);
	}
}
