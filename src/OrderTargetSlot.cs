/*
 * Slot that a parked boat can be brought into; Enabled means no spot is held. A factory slot frees
 * itself once its customer's next action is Leave or later in the action enum. When its spawn
 * animation ends, it activates the held spot and calls that spot's queue.
 */
using System.Collections.Generic;
using UnityEngine;

public class OrderTargetSlot : MonoBehaviour
{
	public OrderTarget orderTarget;

	public CustomerTarget spawnPoint;

	public CustomerTarget despawnPoint;

	public List<QueueTarget> queueTargets;

	public Node node;

	public bool factorySlot;

	public bool Enabled => orderTarget == null;

	private void Update()
	{
		if (factorySlot && orderTarget != null && orderTarget.customer != null && orderTarget.customer.nextAction >= Customer.Action.Leave)
		{
			orderTarget = null;
		}
	}

	public void OnSpawnAnimationEnd()
	{
		if (factorySlot)
		{
			orderTarget.gameObject.SetActive(true);
			orderTarget.CallCustomerFromQueue();
		}
	}
}
