/*
 * Turns a timeline ORDER entry into a customer who walks to an order target carrying one or more
 * orders. Init resolves the actor and follower names, splits the place string on '&' and reads the
 * rnw, fac and igh flags from the first place's parameters. Play reuses or spawns the customer and
 * picks a target through GetOrderTarget's fallback chain. It then spawns followers and builds one
 * Order per '&'-separated token group, each paired with the place at the same index, or with the
 * last place. In factory mode, Update calls Play again after a delay whenever no customer is held,
 * until Success has counted up to the limit.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class TimelineEventORDER : TimelineEvent
{
    /// <summary>
    /// Resolved customer name; it is the key into M.LM.spawnedActors and, up to its first '_', the
    /// key into the prefab table.
    /// </summary>
    protected string _actor;
    /// <summary>
    /// Index 0 alone supplies the flags read in Init, while Play pairs place i with order group i.
    /// </summary>
    protected string[] _placeArray; // Contains multiple destinations, split by '&'
    protected string _text;
    /// <summary>
    /// Raw order tokens where a lone "&amp;" token separates per-place groups; it is only ever
    /// copied, never dequeued, so Play can run repeatedly.
    /// </summary>
    protected Queue<string> _order;
    List<string> _followers;

    /// <summary>
    /// Followers plus the actor, e.g. two followers give 3; target selection compares this against
    /// Capacity.
    /// </summary>
    protected int _groupSize;
    protected Customer _customer;
    StoryCustomer _storyCustomer;
    protected OrderTarget _orderTarget;
    bool _renewable = false;
    bool _factory = false;
    protected bool _ignoreHint = false;
    bool _useActorOnScene;
    /// <summary>
    /// Seconds left before the next factory replay, reset to M.BM.SimpleServiceRenewDelay.
    /// </summary>
    float _factoryTimer;
    /// <summary>
    /// Stays 0 when neither rnw nor fac is given, which stops the factory loop; when both are
    /// given, fac's value wins because it is parsed last.
    /// </summary>
    protected int _successLimit;
    protected int _successCount = 0;
    /// <summary>
    /// Captured in Init so Renewable checks the timeline this event was created in.
    /// </summary>
    protected Timeline _timeline;
    /// <summary>
    /// Reassigned in Play to each place's parameters in turn, so between calls it holds the last
    /// place parsed.
    /// </summary>
    Dictionary<string, string> placeParams;

    public string Text { get { return _text; } }

    /// <summary>
    /// True only while the renew flag holds (Success clears it at the limit) and the timeline still
    /// has unfinished events.
    /// </summary>
    public bool Renewable
    {
        get
        {
            return _renewable && _timeline != null && !_timeline.AllEventsFinished;
        }
    }

    public override bool Skipable
    {
        get
        {
            return _customer != null || !finished;
        }
    }

    /// <summary>
    /// Before a target is chosen this is the level's global spawn; Play reads it only after
    /// assigning _orderTarget, so new customers appear at the target's own spawn point.
    /// </summary>
    public CustomerTarget SpawnPoint
    {
        get
        {
            return _orderTarget != null ? _orderTarget.spawnPoint : M.LM.globalSpawn;
        }
    }   

    public void Init(string actorName, string place, List<string> followers, Queue<string> order, string text)
    {
        // "@Name" becomes "Name" and marks the actor as one already on the scene.
        if (actorName.StartsWith("@"))
        {
            actorName = actorName.Remove(0, 1);
            _useActorOnScene = true;
        }

        // A non-empty level override name replaces the given name; the group error below still
        // reports the original name.
        string custName = M.LM.GetCustomerName(actorName);
        if (custName == "")
        {
            _actor = actorName;
        }
        else
        {
            _actor = custName;
        }

        // Errors are only logged and Init carries on, so a bad name fails later at prefab lookup.
        if (!IsActorPrefab(_actor))
        {
            if (custName == "")
            {
                M.DM.LogTimelineError("ORDER bad actor name for action", _actor);
            }
            else
            {
                M.DM.LogTimelineError("ORDER bad actor defined for group " + actorName, _actor);
            }            
        }
        _placeArray = place.Split('&');

        // If there is different name in the level overrides for the follower, make sure we are spawning the correct one
        for (int i = 0; i < followers.Count; i++)
        {
            string followerName = M.LM.GetCustomerName(followers[i]);
            if (followerName != null && followerName != "")
            {
                followers[i] = followerName;
            }
        }

        _followers = followers;
        _order = order;
        _groupSize = (_followers == null ? 0 : _followers.Count) + 1;
        _text = text;
        placeParams = C.GetTimelineParams(_placeArray[0], "place");

        _successLimit = 0;
        _renewable = placeParams.ContainsKey("rnw");
        // TryParse writes 0 on failure, hence the reset: "rnw" with value 3 gives a limit of 3, a
        // non-integer value gives 99999.
        if (_renewable)
        {
            if (!int.TryParse(placeParams["rnw"], out _successLimit))
            {
                _successLimit = 99999;
            }
        }

        _timeline = M.LM.currentTimeline;

        _factory = placeParams.ContainsKey("fac");
        if (_factory)
        {
            if (!int.TryParse(placeParams["fac"], out _successLimit))
            {
                _successLimit = 99999;
            }            
        }

        // First factory replay waits one full renew delay after init.
        _factoryTimer = M.BM.SimpleServiceRenewDelay;
        _ignoreHint = placeParams.ContainsKey("igh");
    }

    public override void Play()
    {
        base.Play();

        GameObject actorGO = null;
        // Whether the actor is already in spawnedActors decides between reusing it and spawning
        // from its prefab.
        if (M.LM.spawnedActors.ContainsKey(_actor))
        {
            actorGO = M.LM.spawnedActors[_actor];
        }

        _storyCustomer = null;
        if (actorGO != null)
        {
            _storyCustomer = actorGO.GetComponent<StoryCustomer>();
        }

        bool spawned = false;

        // A StoryCustomer is used as is; a scene actor without a Customer gets one added in place;
        // an actor that already has a Customer, or no actor at all, leads to a fresh prefab
        // instance.
        if (_storyCustomer == null)
        {
            if (actorGO != null)
            {
                if (actorGO.GetComponent<Customer>() == null)
                {
                    PathWalker pw = actorGO.GetComponent<PathWalker>();
                    SpawnCustomer(_actor, actorGO);
                    if (pw != null)
                    {
                        // The new customer starts from the node the walker currently stands on
                        // instead of teleporting.
                        _customer.SetNodes(pw.Current, pw.Current);
                    }
                }
                else
                {
                    spawned = true;
                    SpawnCustomer(_actor, null);
                }
            }
            else
            {
                spawned = true;
                SpawnCustomer(_actor, null);
            }
        }
        else
        {
            _customer = _storyCustomer;
        }

        M.LM.currentTimeline.AddActiveCustomer(_customer);

        Queue<string>[] orders = GetOrderSequence();

        // Reparsed because placeParams may still hold the last place from a previous run of the
        // loop below.
        placeParams = C.GetTimelineParams(_placeArray[0], "place");
        string placeName = placeParams["place"];

        // Only the first customer of the level, when no orders have been counted, gets
        // FirstCustomerThinkTime.
        _customer.thinkingTime = M.OM.orderCount == 0 ? M.BM.FirstCustomerThinkTime : M.BM.ThinkTime;

        // The customer's previous ORDER event is finished through its FinishOrder before this
        // event takes over the orderEvent link.
        if (_customer.orderEvent != null)
        {
            Debug.LogWarning("Level design issue: customer: " + _customer.name + " got new Order event before previous one was finished");
            M.DM.LogWarning("Level design issue: customer: " + _customer.name + " got new Order event before previous one was finished");
            _customer.orderEvent.FinishOrder();
        }

        _customer.orderEvent = this;

        // The key must be set before target selection, because GetOrderTarget prefers targets
        // whose key is null or equals _customer.key.
        if (placeParams.ContainsKey("key"))
        {
            SetCustomerKey(placeParams["key"]);
        }

        _orderTarget = GetOrderTarget(placeName, _groupSize);

        // Only fresh instances are moved to the spawn point; reused actors keep their position.
        if (spawned)
        {
           _customer.transform.position = SpawnPoint.node.transform.position;
           _customer.SetNodes(SpawnPoint.node, SpawnPoint.node);
        }
        
        SpawnFollowers(_followers);
        // Followers are attached before Init, and the starting satisfaction depends on whether the
        // chosen target is occupiable.
        _customer.Init(GetInitialSatisfaction(_orderTarget));

        // Example: tokens "A B & C" with place "TABLE&CASH" yield an order for A,B at TABLE and
        // one for C at CASH; a third group would reuse CASH.
        for (int i = 0; i < orders.Length; i++)
        {
            Queue<string> orderTokens = orders[i];

            if (i < _placeArray.Length)
            {
                placeParams = C.GetTimelineParams(_placeArray[i], "place");
            }
            else
            {
                placeParams = C.GetTimelineParams(_placeArray[_placeArray.Length - 1], "place");                        
            }

            placeName = placeParams["place"];

            string orderTargetName = "";
            if (placeParams.ContainsKey("obt"))
                orderTargetName = placeParams["obt"];
            // Without an "obt" parameter the name passed is "" and Hearts is the fallback type.
            Bubble.BubbleType bubbleType = Bubble.GetBubbleTypeFromString(orderTargetName, Bubble.BubbleType.Hearts);

            Order o = new Order();
            o.customer = _customer;
            o.orderTargetCategory = placeName;
            o.bubbleType = bubbleType;
            o.Populate(orderTokens);

            // The first order built becomes the active order; every order, the first included, is
            // also appended to the orders list.
            if (_customer.order == null)
            {
                _customer.order = o;
                _customer.GetConsumeAnimations();
            }

            _customer.orders.Add(o);
        }

        _customer.ignoreHint = _ignoreHint;
        _customer.satisfactionDropSpeed = M.BM.SatisfactionDropSpeed;

        _customer.GoToOrderPoint(_orderTarget, true);

        // The event finishes as soon as the customer is sent off, so the timeline does not wait
        // for the service to complete.
        Finish();
    }

    /// <summary>
    /// Splits a copy of _order on "&amp;" tokens and always returns at least one queue; "A &amp;
    /// &amp; B" gives [A], [], [B], and a trailing "&amp;" adds an empty last queue.
    /// </summary>
    private Queue<string>[] GetOrderSequence()
    {      
        Queue<string> orderCopy = GetOrderCopy();
        List<Queue<string>> queues = new List<Queue<string>>();
        Queue<string> q = new Queue<string>();
        queues.Add(q);
        while (orderCopy.Count > 0)
        {
            string item = orderCopy.Dequeue();
            if (item == '&'.ToString())
            {
                q = new Queue<string>();
                queues.Add(q);
            }
            else
            {
                q.Enqueue(item);
            }
        }

        return queues.ToArray();
    }

    /// <summary>
    /// Returns the group at index _successCount, or the last group when there are fewer; with 2
    /// groups and _successCount 5 the loop steps down to index 1.
    /// </summary>
    public Queue<string> GetOrderFromSequence()
    {
        int index = _successCount;

        var sequences = GetOrderSequence();
        
        for (; index >= 0; index--)
        {
            if (sequences.Length > index)
            {
                return sequences[index];
            }
        }

        return new Queue<string>();
    }

    public Queue<string> GetOrderCopy()
    {
        return new Queue<string>(_order);
    }

    /// <summary>
    /// When no GameObject is given, a prefab instance is created and renamed; either way a new
    /// Customer component is added, so _customer always refers to a component created here.
    /// </summary>
    public virtual void SpawnCustomer(string actorName, GameObject actorGO)
    {
        if (actorGO == null)
        {
            actorGO = Instantiate(GetActorPrefab(actorName));
            C.CustomizeName(actorGO, actorName);
        }

        // The Timeline must sit on the same GameObject as this event for the spawned object to be
        // tracked.
        GetComponent<Timeline>().spawnedCustomers.Add(actorGO);
        Actor actor = actorGO.GetComponent<Actor>();
        if (actor != null)
        {
            actor.Init();
        }

        _customer = actorGO.AddComponent<Customer>();
        
        if (M.LM.customersParent != null)
        {
            _customer.transform.parent = M.LM.customersParent;
        }
    }

    /// <summary>
    /// Reuses a follower found in the scene by name or instantiates one; new instances stand on the
    /// spawn point's FollowerTarget with the same index, so the spawn point needs at least as many
    /// FollowerTarget components as there are followers.
    /// </summary>
    private void SpawnFollowers(List<string> followers)
    {
        FollowerTarget[] followerTargets = this.SpawnPoint.GetComponents<FollowerTarget>();
        for (int i = 0; i < followers.Count; i++) 
        {
            GameObject followerGO = GameObject.Find(followers[i]);
            Follower follower = null;

            if (followerGO == null)
            {
                followerGO = Instantiate(GetActorPrefab(followers[i]));
                follower = followerGO.AddComponent<Follower>();
                C.CustomizeName(followerGO, followers[i]);
                followerGO.transform.position = followerTargets[i].node.transform.position;
                follower.SetNodes(followerTargets[i].node, followerTargets[i].node);
            }
            else
            {
                PathWalker pw = followerGO.GetComponent<PathWalker>();
                follower = followerGO.AddComponent<Follower>();
                if (pw != null)
                {
                    follower.SetNodes(pw.Current, pw.Current);
                    // A reused follower's PathWalker is removed once the Follower has taken over
                    // its current node.
                    Destroy(pw);
                }
            }

            follower.customer = _customer;

            followerGO.GetComponent<Actor>().Init();

            _customer.followers.Add(follower);
        }
    }

    /// <summary>
    /// Only the part before the first '_' is looked up, e.g. "Chef_2" checks "Chef"; a name with no
    /// '_' is used whole.
    /// </summary>
    bool IsActorPrefab(string actorName)
    {
        string prefabName = actorName.Split('_')[0];
        return M.LM.actorPrefabs.ContainsKey(prefabName);
    }

    GameObject GetActorPrefab(string actorName)
    {
        string prefabName = actorName.Split('_')[0];
        if (!IsActorPrefab(actorName))
        {
            M.DM.LogTimelineError("You are trying to use actor that has not been declared for this level.", prefabName);
        }
        return M.LM.actorPrefabs[prefabName];
    }

    /// <summary>
    /// Maps a category string to candidate targets; CASH yields the OrderTargets on the checkout
    /// register's queue slots, and an unknown category yields null.
    /// </summary>
    OrderTarget[] GetTargetsInCategory(string orderTargetCategory)
    {
        OrderTarget[] targets;
        switch (orderTargetCategory)
        {
            case "TABLE":
                targets = FindObjectsOfType<OrderTargetTable>();
                break;

            case "CASH":
                QueueTarget[] qts = FindObjectOfType<CheckoutRegister>().GetComponent<OrderTarget>().queueTargets.ToArray();
                List<OrderTarget> otl = new List<OrderTarget>();
                foreach (QueueTarget qt in qts)
                {
                    otl.Add(qt.GetComponent<OrderTarget>());
                }
                targets = otl.ToArray();
                break;

            case "CLOTHES":
                targets = FindObjectsOfType<OrderTargetChangingRoom>();
                break;

            case "SIMPLE_SERVICE":
                targets = FindObjectsOfType<OrderTargetSimple>();
                break;

            case "BOAT":
                targets = FindObjectsOfType<OrderTargetBoat>();
                break;

            default:
                targets = null;
                break;
        }

        return targets;
    }

    protected float GetInitialSatisfaction(OrderTarget ot)
    {
        float satisfactionValue = M.BM.SatisfactionCash; // Default is CASH

        // Anything occupiable counts as table satisfaction; everything else, and no target at
        // all, uses the cash value.
        if (ot != null && ot.GetComponent<OrderTargetOccupiable>() != null)
        {
            satisfactionValue = M.BM.SatisfactionTable;
        }

        return satisfactionValue;
    }

    /// <summary>
    /// A scene object named exactly like the category and carrying an OrderTarget wins outright;
    /// otherwise the category's targets go through a priority cascade.
    /// </summary>
    public OrderTarget GetOrderTarget(string orderTargetCategory, int groupSize)
    {
        OrderTarget target = null;

        GameObject go = GameObject.Find(orderTargetCategory);
        if (go != null)
        {
            target = go.GetComponent<OrderTarget>();
        }

        if (target != null)
        {
            // Just return the given OrderTarget instead of selecting from a list of category
            return target;
        }                

        OrderTarget[] categoryTargets = GetTargetsInCategory(orderTargetCategory);
        // Allowed means not a service point that is cleanable and dirty, not locked, and large
        // enough for the group.
        OrderTarget[] allowedTargets = Array.FindAll(categoryTargets, t => 
            (
                t.GetComponent<ServicePoint>() == null
                ||
                (!t.cleanable || (t.cleanable && !t.isDirty))
            )
            && !t.locked 
            && t.Capacity >= groupSize);
        // If nothing qualifies, the search falls back to the whole category so a target can still
        // be found.
        OrderTarget[] targetPool = allowedTargets.Length > 0 ? allowedTargets : categoryTargets;
        
        if (target == null)
        {
            // First preference: a target already held by this customer.
            target = Array.Find(targetPool, t => t.customer == _customer);
        }

        if (target == null)
        {
            // Then, with a key match meaning no key or the customer's key, an unreserved exact fit
            // comes first; e.g. for a group of 2, a free 2-seat table beats a free 4-seat one.
            target = Array.Find(targetPool, t => !t.locked && t.Capacity == groupSize && !t.IsReserved && (t.key == null || t.key == _customer.key));
        }

        if (target == null)
        {
            target = Array.Find(targetPool, t => !t.locked && t.Capacity >= groupSize && !t.IsReserved && (t.key == null || t.key == _customer.key));
        }

        if (target == null)
        {
            target = Array.Find(targetPool, t => !t.locked && t.Capacity == groupSize && (t.key == null || t.key == _customer.key));
        }

        if (target == null)
        {
            target = Array.Find(targetPool, t => !t.locked && t.Capacity >= groupSize && (t.key == null || t.key == _customer.key));
        }

        // Last pool search drops both the reservation and the key requirements.
        if (target == null)
        {
            target = Array.Find(targetPool, t => !t.locked && t.Capacity >= groupSize);
        }

        if (target == null)
        {
            // Final fallback is the variant switch target, used only when its tag equals the
            // category name.
            OrderTargetVariantSwitch vs = FindObjectOfType<OrderTargetVariantSwitch>();
            OrderTarget vsTarget = null;
            if (vs != null)
            {
                vsTarget = vs.GetComponent<OrderTarget>();
            }
            if (vsTarget != null && vsTarget.tag == orderTargetCategory)
            {
                target = vsTarget;
            }
        }

        if (target != null)
        {
            // When the chosen target has no free queue slot, its last queue slot is cleared toward
            // the despawn point to make room.
            if (target.GetFreeQueueTarget(true) == null)
            {
                target.ClearQueueTarget(target.GetLastQueueTarget(), target.despawnPoint);
            }
        }

        if (target == null)
        {
            M.DM.Log("Target is null.");
        }
        
        return target;
    }

    public override void Skip()
    {
        GameObject actorGO = null;
        if (M.LM.spawnedActors.ContainsKey(_actor))
        {
            actorGO = M.LM.spawnedActors[_actor];
        }

        if (actorGO != null)
        {
            _storyCustomer = actorGO.GetComponent<StoryCustomer>();
        }

        // Nothing has played yet: the actor and followers are removed from spawnedActors and
        // destroyed.
        if (_customer == null && _storyCustomer == null)
        {
            // Customer hasn't yet played, customer order only goes to _customer, or path target.
            // These are spawned directly after the order event.

            List<GameObject> customersAndFollowers = new List<GameObject>();
            // Copy so that appending the actor name leaves _followers unchanged.
            List<string> customerNames = new List<string>(_followers);
            customerNames.Add(_actor);
            for (int i = 0; i < customerNames.Count; i++)
            {
                string name = customerNames[i];
                if (M.LM.spawnedActors.ContainsKey(name))
                {
                    customersAndFollowers.Add(M.LM.spawnedActors[name]);
                    M.LM.spawnedActors.Remove(name);
                }
            }

            for (int i = 0; i < customersAndFollowers.Count; i++)
            {
                Destroy(customersAndFollowers[i]);
            }            
        }

        if (_customer != null && _storyCustomer == null && _storyCustomer == null)
        {
            // A plain customer that already exists leaves at once; story customers are left in
            // place.
            _customer.InstantLeave();
        }
        base.Skip();
    }

    /// <summary>
    /// Looks up a scene object by name that must carry an Item; an empty name is skipped, and on a
    /// failed lookup only a warning is logged, leaving the customer's key unchanged.
    /// </summary>
    protected void SetCustomerKey(string keyName)
    {
        if (keyName != "")
        {
            GameObject keyGO = GameObject.Find(keyName);

            if (keyGO != null)
            {
                Item key = keyGO.GetComponent<Item>();
                if (key != null)
                {
                    _customer.key = key;
                }
                else
                {
                    M.DM.LogWarning("Could not set key: " + keyName + ". The object is not an Item.");
                }
            }
            else
            {
                M.DM.LogWarning("Could not set key: " + keyName + ". The object is not in the scene.");
            }
        }
    }

    public void FinishOrder()
    {
        M.LM.currentTimeline.RemoveActiveCustomer(_customer);
    }

    /// <summary>
    /// With a limit of 3, the third success turns renewal off; once false it stays false.
    /// </summary>
    public void Success()
    {
        _successCount++;
        _renewable = _renewable && _successCount < _successLimit; 
    }

    /// <summary>
    /// In factory mode the timer runs only while the event has started and holds no customer.
    /// </summary>
    void Update()
    {
        if (!_factory || !started || _customer != null)
            return;

        if (_factory)
        {
            // The timer is decremented before the stop checks, so it keeps counting down even once
            // the limit is reached.
            _factoryTimer -= Time.deltaTime;
            if (_successCount >= _successLimit || _successLimit <= 0 || M.LM.currentTimeline.AllEventsFinished)
            { // If all orders done
                return;
            }
            
            if (_factoryTimer < 0)
            {
                _factoryTimer = M.BM.SimpleServiceRenewDelay;
                // Play spawns and sends a new customer, which stops the countdown until that
                // customer is gone.
                Play();
            }
        }
    }
}
