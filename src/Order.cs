/*
 * Holds a customer's order as a list of requested Items that are served from an operative's
 * inventory. The constructor registers the order with M.OM and counts it. Serve collects and
 * removes matching items, and HandleServiceResult then either redraws the bubble or completes the
 * order. CompleteOrder runs its effects only once and awards bonuses on success. For Fill-type
 * bubbles, Activate saves the customer's satisfaction and CompleteOrder restores it. Renew refills
 * the items from the customer's sequence and registers the order again for reuse.
 */
using System.Collections.Generic;
using UnityEngine;

public class Order
{
	bool		_fullOrder;
	bool		_giveFullOrderBonus;
	public float timer;
	public bool	timeTresholdReached = false;

	public Customer	customer;

	bool			_complete;
	bool			_active;
	bool			_success;
	int				_orderSize;
	public List<Item>	items = new List<Item>();
	public string	orderTargetCategory;

	/// <summary>
	/// Only the first Serve that delivers something decides whether the order was full.
	/// </summary>
	bool			_firstService = true;

	float			_customerOriginalSatisfaction;

	public bool		IsFullOrder { get { return _fullOrder; } }
	public bool		Complete { get { return _complete; } }
	public bool		Active { get { return _active; } }
	public bool		Success { get { return _success; } }
	public int		OrderSize { get { return _orderSize; } }

	public Bubble.BubbleType	bubbleType = Bubble.BubbleType.Hearts;

	public Order()
	{
		_firstService = true;
		M.OM.AddOrder(this);
		M.OM.orderCount++;
	}

	public int	GetItemCount(Item item)
	{
		int count = 0;
		for (int i = 0; i < items.Count; i++)
		{
			if (item == items[i])
				count++;
		}
		return count;
	}

	public void	AddItem(Item item)
	{
		items.Add(item);
	}

	public void	DisplayOrderBubble(Bubble.BubbleType type = Bubble.BubbleType.Hearts)
	{
		List<Sprite>	sprites = new List<Sprite>();
		foreach (Item it in items)
		{
			sprites.Add(it.GetComponent<SpriteRenderer>().sprite);
		}
		customer.bubble = M.UI.bubbleCanvas.ShowBubble(
			customer.GetComponent<BubbleSpeaker>(),
			sprites,
			type,
			Bubble.TipType.Simple,
			false,
			false
		);
	}
	public void	DisplayOrderBubble()
	{
		DisplayOrderBubble(bubbleType);
	}

	public void		Serve(Operative servingOperative)
	{
		List<Item>	itemToRemove = GetItemsToServe(servingOperative, true);

		if (itemToRemove.Count > 0 && _firstService)
		{
			// Holding every item on the first service makes it a full order; the bonus needs at
			// least two items. Serving only A of [A,B] first rules out the bonus for good.
			_fullOrder = items.Count == itemToRemove.Count;

			if (_fullOrder && items.Count >= 2)
			{
				_giveFullOrderBonus = true;
			}

			_firstService = false;
		}

		foreach (Item it in itemToRemove)
		{
			ServeItem(servingOperative, it, false);
		}

		HandleServiceResult(itemToRemove.Count);

		M.EM.OnOrderService(servingOperative, this, itemToRemove);
	}

	public List<Item>	GetItemsToServe(Operative servingOperative, bool removeAfterMatch)
	{
		List <Item>	itemToRemove = new List<Item>();
		
		// Service-type items always match. Removing as it goes matters for duplicates: with one A
		// held and order [A,A], a preview lists both, but removal matches only one.
		foreach (Item it in items)
		{
			if (servingOperative.HasInventoryItem(it) || it.type == Item.Type.Service)
			{
				itemToRemove.Add(it);
				if (removeAfterMatch)
					servingOperative.RemoveInventoryItem(it);
			}
		}
		return (itemToRemove);
	}

	public bool	CanBeServed(Operative servingOperative)
	{
		// An empty order counts as servable.
		return (items.Count == 0 || GetItemsToServe(servingOperative, false).Count > 0);
	}

	public void		ServeItem(Operative servingOperative, Item item, bool singleItemService)
	{
		if (!M.OM.deliveredItems.Contains(item))
			M.OM.deliveredItems.Add(item);
		// Removes only the first occurrence, so duplicates are served one at a time.
		items.Remove(item);

		if (singleItemService)
		{
			HandleServiceResult(1);
			M.EM.OnOrderService(servingOperative, this, new List<Item>(){item});
		}
	}

	public void		HandleServiceResult(float servedItems)
	{
		// Items still missing redraw the bubble (Fill style for story customers) and refill the
		// heart only if something was served. An emptied order earns an extra heart only when it
		// was full and the current heart is full, and then completes successfully.
		if (items.Count > 0)
		{
			if (customer.GetComponent<StoryCustomer>() != null)
			{
				customer.order.DisplayOrderBubble(Bubble.BubbleType.Fill);
			}
			else
			{
				customer.order.DisplayOrderBubble();
			}
			if (servedItems > 0)
				customer.RefillCurrentHeart();
		}
		else
		{
			if (_fullOrder && customer.CurrentHeartIsFull())
			{
				customer.AddHeart();
			}
			else
			{
				customer.RefillCurrentHeart();
			}
			CompleteOrder(true);
		}
		if (!Complete)
			customer.AllowSatisfactionDrop(true);
	}

	public void		CompleteOrder(bool success)
	{
		// Repeated calls do nothing, so bonuses and events fire once.
		if (_complete) return;
		_complete = true;
		_active = false;
		_success = success;
		M.OM.RemoveOrder(this);
		M.EM.OnOrderComplete(this, _success);

		if (success)
		{
			customer.orderEvent.Success();

			//GESTIONE BONUS
			if (customer.orderTarget.giveInARowBonus)
				M.GM.CheckSeriesBonus(OperativeTarget.InteractionType.Service);
			if (_giveFullOrderBonus)
				M.GM.EarnBonus(GameplayManager.BonusType.FullOrder, "Full order", (int)M.BM.FullOrderBonus, 1, customer.orderTarget.gameObject);

			if (customer.orderTarget.giveQuickServiceBonus)
			{
				if (timer <= M.BM.QuickServiceTime)
					M.GM.EarnBonus(GameplayManager.BonusType.QuickService, "Quick Service", (int)M.BM.QuickServiceBonus, 1, customer.orderTarget.gameObject);
			}
		}

		// Puts back the satisfaction saved by Activate and the normal drop speed.
		if (bubbleType == Bubble.BubbleType.Fill)
		{
			customer.satisfaction = _customerOriginalSatisfaction;
			customer.satisfactionDropSpeed = M.BM.SatisfactionDropSpeed;
		}
	}

	public void	Activate()
	{
		// Fill orders temporarily reset satisfaction to 5 with their own drop speed.
		if (bubbleType == Bubble.BubbleType.Fill)
		{
			_customerOriginalSatisfaction = customer.satisfaction;
			customer.satisfactionDropSpeed = M.BM.SimpleServiceDropSpeed;
			customer.satisfaction = 5;
		}
		_active = true;
	}

	public void	Deactivate()
	{
		_active = false;
		timer = 0;
		timeTresholdReached = false;
		M.OM.RemoveLongAwaitingOrder(this);
	}

	public override string ToString()
	{
		string r = "ORDER:";
		foreach (Item it in items)
		{
			r += " " + it.name;
		}
		return r;
	}

	public void	Renew()
	{
		// Resets the first-service and bonus flags so the refilled order is judged afresh.
		Populate(customer.orderEvent.GetOrderFromSequence());
		customer.SetSatisfaction(5);
		_complete = false;
		_firstService = true;
		_fullOrder = false;
		_giveFullOrderBonus = false;
		M.OM.AddOrder(this);
	}

	public void		Populate(Queue<string> itemList)
	{
		items.Clear();
		// Consumes the queue; names with no matching item are logged and skipped, so OrderSize can
		// be smaller than the queue was.
		while (itemList.Count > 0)
		{
			string itemName = itemList.Dequeue();
			Item it = M.LM.GetOrderItem(itemName);
			if (it != null)
				AddItem(it);
			else
				M.DM.LogTimelineError("Item not available", itemName);
		}
		_orderSize = items.Count;
	}
}
