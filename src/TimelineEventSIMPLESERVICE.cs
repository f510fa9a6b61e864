/*
 * ORDER variant for simple service: it chooses an after-service target from "tgt" and the main
 * target from the place name, then reuses a StoryCustomer or spawns one. A "dlg" parameter sets
 * the dialogue, and a single Order is built by looking up each token as an item.
 */
using System.Collections.Generic;
using UnityEngine;

public class TimelineEventSIMPLESERVICE : TimelineEventORDER
{
    public OrderTarget afterServiceOrderTarget;

    public override void Play()
    {
        // Marks the event started directly instead of calling base.Play.
        started = true;

        Dictionary<string, string> placeParams = C.GetTimelineParams(_placeArray[0], "place");
        string placeName = placeParams["place"];

        if (placeParams.ContainsKey("key"))
        {
            SetCustomerKey(placeParams["key"]);
        }

        _orderTarget = null;
        if (placeParams.ContainsKey("tgt"))
        {
            _orderTarget = GetOrderTarget(placeParams["tgt"], _groupSize);
        }
        // Stays null when no "tgt" parameter is given.
        afterServiceOrderTarget = _orderTarget;
        _orderTarget = GetOrderTarget(placeName, _groupSize);

        GameObject actorGO = null;
        if (M.LM.spawnedActors.ContainsKey(_actor))
        {
            actorGO = M.LM.spawnedActors[_actor];
        }

        if (actorGO != null)
        {
            _customer = actorGO.GetComponent<StoryCustomer>();
        }

        bool spawned = false;

        if (_customer != null && _customer.order != null && _customer.order.Complete == false)
        {
            M.DM.LogTimelineError("Running another Order while previous will fail", _customer.name);
            Skip();
        }

        // No StoryCustomer was found, so a Customer is added to the existing actor or to a new
        // prefab instance.
        if (_customer == null)
        {
            spawned = true;
            SpawnCustomer(_actor, actorGO);
        }

        if (spawned)
        {
            _customer.transform.position = SpawnPoint.node.transform.position;
            _customer.SetNodes(SpawnPoint.node, SpawnPoint.node);
        }

        M.LM.currentTimeline.AddActiveCustomer(_customer);
        _customer.Init(GetInitialSatisfaction(_orderTarget));
        _customer.orderEvent = this;

        // An integer selects the dialogue option; any other value turns on auto dialogue.
        if (placeParams.ContainsKey("dlg"))
        {
            int dialogueIndex;
            if (int.TryParse(placeParams["dlg"], out dialogueIndex))
            {
                _customer.dialogueOptionIndex = dialogueIndex; // could be -1 for no dialogue
            }
            else
            {
                // could be "NYP" or anything, mark to use the auto dialog on play
                _customer.useAutoDialog = true;
            }

            // _customer does not have foodorder assigned yet
        }

        _customer.satisfactionDropSpeed = M.BM.SimpleServiceDropSpeed;
        // Thinking time is read per target object through the target's GameObject.
        _customer.thinkingTime = M.BM.GetValue("simpleServiceThinkTime", _orderTarget.gameObject);
        _customer.GoToOrderPoint(_orderTarget, true);

        Queue<string> order = new Queue<string>(_order);
                
        Order o = new Order();
        o.customer = _customer;
        _customer.order = o;

        _customer.ignoreHint = _ignoreHint;

        // Each token is looked up as an order item; unknown names are logged and left out of the
        // order.
        while (order.Count > 0)
        {
            string itemName = order.Dequeue();
            Item orderItem = M.LM.GetOrderItem(itemName);

            if (orderItem != null)
            {
                _customer.order.AddItem(orderItem);                
            }
            else
            {
                M.DM.LogTimelineError("Item not available", itemName);
            }
        }

        Finish();
    }
}
