/*
 * Holds boats waiting to return and brings them back one at a time. Each frame, if a boat is
 * queued and the slot is empty, it dequeues the boat and runs CallOrderTarget. That coroutine
 * claims the slot, moves the spot to queueSpot, and copies the slot's spawn, despawn, queue
 * targets and nodes onto it and its follower targets. It then rebinds the path guides, rows the
 * boat into the slot and advances the customer.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class OrderTargetParking : MonoBehaviour
{
	public OrderTargetSlot orderTargetSlot;

	public Queue<OrderTarget> orderTargets;

	public GameObject queueSpot;

	private void Start()
	{
		orderTargets = new Queue<OrderTarget>();
	}

	private IEnumerator CallOrderTarget(OrderTarget ot)
	{
		// Claiming the slot first makes Enabled false, so Update starts no second call while this
		// one runs.
		orderTargetSlot.orderTarget = ot;
		Vector3 translation = queueSpot.transform.position - ot.transform.position;
		ot.Translate(translation);
		ot.spawnPoint = orderTargetSlot.spawnPoint;
		ot.despawnPoint = orderTargetSlot.despawnPoint;
		ot.queueTargets = orderTargetSlot.queueTargets;
		ot.node = orderTargetSlot.node;
		ot.customer.SetNodes(ot.node, ot.node);
		orderTargetSlot.orderTarget = ot;
		ServicePoint component = ot.GetComponent<ServicePoint>();
		ServicePoint component2 = orderTargetSlot.GetComponent<ServicePoint>();
		component.node = component2.node;
		component.operativeRole = component2.operativeRole;
		FollowerTarget[] components = ot.GetComponents<FollowerTarget>();
		FollowerTarget[] components2 = orderTargetSlot.GetComponents<FollowerTarget>();
		// FollowerTargets are paired by component order, so the spot and the slot must list them
		// in the same order. Followers are then placed on the matching nodes by index.
		for (int i = 0; i < components.Length; i++)
		{
			components[i].node = components2[i].node;
			components[i].node.transform.parent.GetComponent<NodeGraph>().SetGuides(components[i]);
		}
		for (int j = 0; j < ot.customer.followers.Count; j++)
		{
			ot.customer.followers[j].SetNodes(components[j].node, components[j].node);
		}
		component.node.transform.parent.GetComponent<NodeGraph>().SetGuides(component);
		ot.node.transform.parent.GetComponent<NodeGraph>().SetGuides(ot);
		OrderTargetBoat boat = ot.GetComponent<OrderTargetBoat>();
		if (boat != null)
		{
			StartCoroutine(boat.Move(orderTargetSlot.transform.position));
			while (boat.isMoving)
			{
				yield return null;
			}
		}
		ot.customer.PerformNextAction();
	}

	private void Update()
	{
		if (orderTargets.Count > 0 && orderTargetSlot.Enabled)
		{
			StartCoroutine(CallOrderTarget(orderTargets.Dequeue()));
		}
	}
}
