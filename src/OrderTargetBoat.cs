/*
 * Boat version of an occupiable spot. The party is seated on the boat, rows 5 units along negative
 * x, and then a separate distant boat crosses from the object tagged as launcher to the one tagged
 * as catcher. After that the boat is queued at the scene's OrderTargetParking. Move and
 * DistantBoatMove report progress through isMoving and distantBoatIsMoving, which Consume and the
 * parking code poll every frame. Seating uses the Boat skeleton instead of sit legs, and standing
 * up restores the default skeleton.
 */
using System.Collections;
using UnityEngine;

public class OrderTargetBoat : OrderTargetOccupiable
{
	public Animator animator;

	public float speed = 2f;

	public bool isMoving;

	public bool distantBoatIsMoving;

	public GameObject distantBoat;

	/// <summary>
	/// Seats the customer on chair 0 when chairs exist, then turns off sit legs for the customer
	/// and for any follower that has them.
	/// </summary>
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
		customer.actor.sitLegs.enabled = false;
		foreach (Follower follower in customer.followers)
		{
			Actor component = follower.GetComponent<Actor>();
			if (component != null && component.sitLegs != null)
			{
				component.sitLegs.enabled = false;
			}
		}
		customer.PerformNextAction();
		yield return null;
	}

	public override IEnumerator Consume()
	{
		if (customer.bubble != null)
		{
			customer.bubble.HideBubble();
		}
		customer.GroupPlayAnimation("row", false);
		// The boat rows to a point 5 units left of where it currently stands.
		StartCoroutine(Move(base.transform.position - new Vector3(5f, 0f, 0f)));
		while (isMoving)
		{
			yield return null;
		}
		StartCoroutine(DistantBoatMove());
		while (distantBoatIsMoving)
		{
			yield return null;
		}
		// Once both moves finish, the boat waits in the parking queue. The parking code later
		// moves it into a slot and advances the customer, so this method does not call
		// PerformNextAction.
		OrderTargetParking parking = UnityEngine.Object.FindObjectOfType<OrderTargetParking>();
		if (parking != null)
		{
			parking.orderTargets.Enqueue(this);
		}
		yield return null;
	}

	/// <summary>
	/// Unlike the base, the boat becomes dirty here rather than in Consume. Followers are also
	/// stood up before the customer leaves for checkout.
	/// </summary>
	public override IEnumerator ProceedToCheckout()
	{
		if (cleanable)
		{
			SetDirty();
		}
		if (payHere)
		{
			StayHereForCheckout();
			customer.PerformNextAction();
		}
		else
		{
			FollowersRelease(customer.followers);
			GoToCheckoutPoint();
			Release();
		}
		yield return null;
	}

	/// <summary>
	/// Places the walker exactly on the chair with the Boat skeleton, flipped for west-facing
	/// chairs. Unlike the table version, it applies no depth offset and adds nothing to
	/// occupiedChairs.
	/// </summary>
	public override void SitDown(int chairIndex, PathWalker walker, Transform tr)
	{
		Vector3 position = chairs[chairIndex].transform.position;
		walker.transform.position = position;
		Actor component = walker.GetComponent<Actor>();
		bool flip = chairs[chairIndex].direction == Node.Dir.W;
		component.SetSkeleton(Actor.SkeletonType.Boat, flip);
		occupants.Add(walker);
	}

	public override void StandUp(PathWalker walker)
	{
		Actor component = walker.GetComponent<Actor>();
		component.SetSkeleton(Actor.SkeletonType.Default, false);
		component.PlayAnimation("ambient", true);
		base.StandUp(walker);
	}

	/// <summary>
	/// Steps the parent along x at speed units per second toward target.x until the remaining
	/// distance is under one frame's step, then snaps the parent to target. The first distance is
	/// the full 3D distance; later ones are the signed x gap, compared by absolute value. For
	/// example, speed 2 at 60 fps moves about 0.033 per frame, so the 5-unit trip takes about 150
	/// frames.
	/// </summary>
	public IEnumerator Move(Vector3 target)
	{
		isMoving = true;
		Transform parentTransform = base.transform.parent.transform;
		float deltaTime = Time.deltaTime;
		Vector3 translation = new Vector3(speed * deltaTime, 0f, 0f);
		float distance = Vector3.Distance(target, base.transform.position);
		while (Mathf.Abs(distance) >= Mathf.Abs(translation.x))
		{
			float translationSpeed = ((target.x > base.transform.position.x) ? speed : (0f - speed));
			deltaTime = Time.deltaTime;
			translation = new Vector3(translationSpeed * deltaTime, 0f, 0f);
			Translate(translation);
			distance = target.x - base.transform.position.x;
			yield return null;
		}
		parentTransform.position = target;
		isMoving = false;
	}

	/// <summary>
	/// Speed is set so the crossing takes M.BM.BoatAwayTime seconds: a gap of 12 with a time of 6
	/// gives 2 units per second. If either tagged object is missing, it logs an error and stops
	/// before setting distantBoatIsMoving, so Consume does not wait on it.
	/// </summary>
	public IEnumerator DistantBoatMove()
	{
		GameObject boatLauncher = GameObject.FindGameObjectWithTag("DistantBoatLauncher");
		GameObject boatCatcher = GameObject.FindGameObjectWithTag("DistantBoatCatcher");
		if (boatLauncher == null)
		{
			Debug.LogError("Could not find distant boat launcher object");
			yield break;
		}
		if (boatCatcher == null)
		{
			Debug.LogError("Could not find distant boat catcher object");
			yield break;
		}
		Vector3 start = boatLauncher.transform.position;
		Vector3 end = boatCatcher.transform.position;
		distantBoatIsMoving = true;
		distantBoat.transform.position = start;
		distantBoat.SetActive(true);
		float distance = end.x - start.x;
		float boatSpeed = distance / M.BM.BoatAwayTime;
		Vector3 translation = new Vector3(boatSpeed * Time.deltaTime, 0f, 0f);
		while (Mathf.Abs(distance) >= Mathf.Abs(translation.x))
		{
			translation = new Vector3(boatSpeed * Time.deltaTime, 0f, 0f);
			distantBoat.transform.Translate(translation);
			distance = end.x - distantBoat.transform.position.x;
			yield return null;
		}
		distantBoatIsMoving = false;
		distantBoat.SetActive(false);
	}
}
