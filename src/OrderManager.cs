/*
 * Tracks the orders in play, the OrderTarget points and CheckoutRegister found in the scene, and a
 * first-in-first-out queue of orders flagged as long-awaiting. Init resets all of this state and
 * fills the lists from the scene. Each frame, Update advances timers and moves newly active orders
 * into the long-awaiting queue, while RemoveOrder and TakeLongAwaitingOrder take them out again.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class OrderManager : MonoBehaviour {
	public List<Order> orders = new List<Order>();
	public List<OrderTarget> orderPoints;
	public List<Customer> customers;
	public int orderCount = 0;
	public List<Order> longAwaitingOrders;
	public List<Item> deliveredItems;
	public CheckoutRegister checkoutRegister = null;

	public void Init() {
		longAwaitingOrders = new List<Order>();
		deliveredItems = new List<Item>();

		customers = new List<Customer>();
		orderCount = 0;
		orders.Clear();

		orderPoints = new List<OrderTarget>();
		OrderTarget[] points = FindObjectsOfType<OrderTarget>();
		foreach (OrderTarget point in points) {
			orderPoints.Add(point);
		}
		checkoutRegister = FindObjectOfType<CheckoutRegister>();
	}

	void Update() {
		foreach (Order order in orders) {
			// Update order timer
			if (order.customer.CurrentAction == Customer.Action.Order) {
                // The timer only grows while the customer is in the Order action, so time spent in
                // other actions is not counted.
                order.timer += Time.deltaTime;
			}
			// The flag lets each order enter the queue at most once, on the first frame it is
			// Active, and it stays set after TakeLongAwaitingOrder removes it.
			if (order.Active && !order.timeTresholdReached) {
				order.timeTresholdReached = true;
				longAwaitingOrders.Add(order);
			}
		}
	}

	public void AddOrder(Order o) {
		orders.Add(o);
	}

	public void RemoveOrder(Order o) {
		orders.Remove(o);
		RemoveLongAwaitingOrder(o);
    }

	public void RemoveLongAwaitingOrder(Order o) {
		if (longAwaitingOrders.Contains(o)) {
			longAwaitingOrders.Remove(o);
		}
	}

	public Order TakeLongAwaitingOrder() {
		Order awaitingOrder = null;
		// Returns the oldest flagged order and removes it from the queue, or null when the queue
		// is empty.
		if (longAwaitingOrders.Count > 0) {
			awaitingOrder = longAwaitingOrders[0];
			longAwaitingOrders.Remove(awaitingOrder);
		}

		return awaitingOrder;
    }

	public List<OrderTarget> GetOrderTargetsByQueueTarget(QueueTarget queueTarget) {
		List<OrderTarget> ret = new List<OrderTarget>();
		foreach (OrderTarget orderTarget in orderPoints) {
			// Locked targets and repeats are left out.
			if (orderTarget.QueueContainsTarget(queueTarget) && !ret.Contains(orderTarget) && !orderTarget.locked)
				ret.Add(orderTarget);
		}

		return ret;
	}

	public Order FindActiveOrderContainingItem(Item item) {
		Order orderFound = null;
		if (item != null) {
			foreach (Order currOrder in GetActiveOrders()) {
				if (currOrder.items.Contains(item)) {
					orderFound = currOrder;
					break;
				}
			}
		}
		return orderFound;
	}

	public List<Order> GetActiveOrders() {
		List<Order> activeOrders = new List<Order>();
		foreach (Order tempOrder in orders) {
			if (tempOrder.Active) {
				activeOrders.Add(tempOrder);
			}
		}
		return activeOrders;
	}

	public List<Customer> GetHintableCustomers() {
		List<Customer> customers = new List<Customer>();

		if (this.customers != null) {
			foreach (Customer customer in this.customers) {
				if (customer != null && !customer.ignoreHint) {
					customers.Add(customer);
				}
			}
		}

		return customers;
    }
}
