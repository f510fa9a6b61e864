using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>
/// A level's stations, operatives and world clicks, on the few objects of its scene that each
/// rule needs.
/// </summary>
public class StationTests
{
    [Fact]
    public void OrderPointsHoldEachTableOnceOverTheLevelsTimelines()
    {
        using (LevelScene level = new LevelScene())
        {
            OrderTarget table = level.Add<OrderTarget>("Table1");

            // The intro, then the gameplay timeline: each start takes up the level's tables.
            level.PlayGameplay();

            Assert.Equal(new[] { table }, M.OM.orderPoints);
        }
    }

    [Fact]
    public void WorldClickOnOverlappingStationsPrefersTheOneALaterOrderNeeds()
    {
        using (LevelScene level = new LevelScene())
        {
            level.Add<Item>("cake");
            Station(level, "shelf", null, Vector3.zero);
            OperativeTarget kettle = Station(level, "kettle", level.Add<Item>("coffee"), new Vector3(0.25f, 0f));
            level.PlayGameplay();
            // A cake, which no station makes, is ordered before a coffee.
            level.Customer("cake", "coffee").orders.ForEach(order => order.Activate());
            List<OperativeTarget> added = new List<OperativeTarget>();
            Action<OperativeTarget, Operative> onAdded = (target, operative) => added.Add(target);
            M.EM.OperativeTargetAdded += onAdded;

            // A click on the shelf, within reach of the kettle too.
            Input.mousePosition = M.CM.MainCamera.WorldToScreenPoint(Vector3.zero);
            Input.ReleaseMouseButton(0);
            Host.Frames(1);

            M.EM.OperativeTargetAdded -= onAdded;
            Assert.Equal(new[] { kettle }, added);
        }
    }

    [Fact]
    public void OperativeHasAnItemInScheduleThatAnyQueuedStationMakes()
    {
        using (LevelScene level = new LevelScene())
        {
            Item coffee = level.Add<Item>("coffee");
            OperativeTarget counter = Station(level, "counter", null, Vector3.zero);
            OperativeTarget kettle = Station(level, "kettle", coffee, Vector3.zero);
            OperativeTarget oven = Station(level, "oven", level.Add<Item>("cake"), Vector3.zero);
            Operative chef = level.PlayGameplay();

            // The player clicks the counter, then the kettle and the oven.
            foreach (OperativeTarget station in new[] { counter, kettle, oven })
            {
                M.IN.CallMouseEvent(station.gameObject, InputManager.ActionButtonEventType.ButtonUp);
            }

            Assert.True(chef.HasItemInSchedule(coffee));
        }
    }

    [Fact]
    public void StationTakenOffTheScheduleNoLongerSendsItsItem()
    {
        using (LevelScene level = new LevelScene())
        {
            Item coffee = level.Add<Item>("coffee");
            OperativeTarget counter = Station(level, "counter", null, Vector3.zero);
            OperativeTarget kettle = Station(level, "kettle", coffee, Vector3.zero);
            Operative chef = level.PlayGameplay();
            M.IN.CallMouseEvent(counter.gameObject, InputManager.ActionButtonEventType.ButtonUp);
            M.IN.CallMouseEvent(kettle.gameObject, InputManager.ActionButtonEventType.ButtonUp);

            // What a cleaned station spawned from a key does to the operative's schedule.
            chef.DeleteTargetFromSchedule(kettle);

            Assert.False(chef.HasItemFromList(new List<Item> { coffee }));
        }
    }

    [Fact]
    public void StationWithoutAutoBillMakesItsCustomerPay()
    {
        using (LevelScene level = new LevelScene())
        {
            level.Balance("scorePerItem", 100f);
            level.Add<Item>("coffee");
            OrderTarget table = level.Add(null, "Table1", typeof(OrderTarget), typeof(ServicePoint)).GetComponent<OrderTarget>();
            table.GetComponent<ServicePoint>().autoBill = false;
            Operative chef = level.PlayGameplay();
            // A customer seated at the table, at its checkout.
            Customer customer = level.Customer("coffee");
            table.customer = customer;
            customer.nextAction = Customer.Action.Checkout + 1;
            List<Customer> paid = new List<Customer>();
            Action<Customer> onPaid = paid.Add;
            M.EM.CustomerPaid += onPaid;

            // What the operative's arrival at the table does.
            table.GetComponent<ServicePoint>().Interact(chef, () => { });

            M.EM.CustomerPaid -= onPaid;
            Assert.True(customer.paid);
            Assert.Equal(new[] { customer }, paid);
            Assert.Equal(100, M.GM.score);
        }
    }

    [Fact]
    public void WalkGraphGuidesEachNodeOnItsShortestWayOnAnEvenGrid()
    {
        using (LevelScene level = new LevelScene())
        {
            // A square of nodes one apart: a at the bottom left, c above it, b and d to the right.
            Node a = level.Node("a"), b = level.Node("b"), c = level.Node("c"), d = level.Node("d");
            b.transform.position = new Vector3(1f, 0f);
            c.transform.position = new Vector3(0f, 1f);
            d.transform.position = new Vector3(1f, 1f);
            a[Node.Dir.E] = b;
            a[Node.Dir.N] = c;
            c[Node.Dir.E] = d;
            b[Node.Dir.N] = d;
            PathTarget target = level.Add<PathTarget>("target");
            target.node = a;

            a.transform.parent.gameObject.AddComponent<NodeGraph>().Init();

            Assert.Equal(Node.Dir.W, target.Guide(b));
            Assert.Equal(Node.Dir.S, target.Guide(c));
        }
    }

    /// <summary>
    /// A customer at a table whose speaker has no bubble point: its bubbles are put at the
    /// customer.
    /// </summary>
    [Fact]
    public void CustomerAtATableWithoutABubblePointSpeaksFromItself()
    {
        using (LevelScene level = new LevelScene())
        {
            OrderTarget table = level.Add(null, "Table1", typeof(OrderTarget), typeof(BubbleSpeaker)).GetComponent<OrderTarget>();
            table.bubbleSpeaker = table.GetComponent<BubbleSpeaker>();
            Customer customer = level.Customer();
            BubbleSpeaker speaker = customer.gameObject.AddComponent<BubbleSpeaker>();
            customer.transform.position = new Vector3(2f, 1f, 0f);
            customer.orderTarget = table;

            Assert.Equal(customer.transform.position, speaker.BubblePoint);
        }
    }

    /// <summary>
    /// A controller's selection leaves a slot whose station went inactive while it was selected.
    /// </summary>
    [Fact]
    public void LeavingASlotWhoseStationWentInactiveHidesItsFrame()
    {
        using (LevelScene level = new LevelScene())
        {
            SelectableSlot slot = level.Add<SelectableSlot>("slot");
            slot.selectionFrame = level.Add(slot.gameObject, "frame");
            slot.selectableObjects = new[] { level.Add(slot.gameObject, "station", typeof(SelectableObject)).GetComponent<SelectableObject>() };
            slot.Select(true);
            slot.selectableObjects[0].gameObject.SetActive(false);

            slot.Select(false);

            Assert.False(slot.selectionFrame.activeSelf);
        }
    }

    [Fact]
    public void FollowUpOnSuccessIsNotQueuedAfterAFailedInteraction()
    {
        using (LevelScene level = new LevelScene())
        {
            OperativeTarget shelf = Station(level, "shelf", null, Vector3.zero);
            OperativeTarget toaster = Station(level, "toaster", level.Add<Item>("toast"), Vector3.zero);
            // Toast is made from bread, which the chef doesn't carry.
            toaster.GetComponent<ItemMaker>().recipes[0].input = level.Add<Item>("bread");
            toaster.postInteractionTarget = shelf;
            toaster.postInteractionTargetBehaviour = OperativeTarget.PostInteractionTargetBehaviour.OnSuccess;
            Operative chef = level.PlayGameplay();

            // What the chef's arrival at the toaster does.
            toaster.Interact(chef, () => { });
            Assert.True(BootedGame.RunUntil(() => !toaster.IsWorking));

            Assert.False(chef.HasTargetInSchedule(shelf));
        }
    }

    [Fact]
    public void StockerDrawnByAMeshWithAnImageCounterIsReadiedAtTheLevelsStart()
    {
        using (LevelScene level = new LevelScene())
        {
            GameObject flour = level.Add(null, "flour", typeof(MeshRenderer), typeof(OperativeTarget), typeof(Stocker));
            StockerCounter counter = level.Add(flour, "counter", typeof(StockerCounter)).GetComponent<StockerCounter>();
            counter.images = new[] { level.Add(counter.gameObject, "one"), level.Add(counter.gameObject, "two"), level.Add(counter.gameObject, "three") };
            level.PlayGameplay();

            Assert.Equal(3, flour.GetComponent<Stocker>().DisplayedCount);
        }
    }

    [Fact]
    public void CookerGivesAVirtualOutputWithoutAMakerAndGoesIdle()
    {
        using (LevelScene level = new LevelScene())
        {
            Item warmth = level.Add<Item>("warmth");
            warmth.type = Item.Type.Virtual;
            ItemCooker stove = level.Add(null, "stove", typeof(OperativeTarget), typeof(ItemCooker)).GetComponent<ItemCooker>();
            stove.useTimerDisplay = false;
            stove.cookerRecipes.Add(new ItemCooker.CookerRecipe { output = warmth, stages = new Item[0] });
            Operative chef = level.PlayGameplay();
            stove.OnActionEnd(chef);
            Assert.True(BootedGame.RunUntil(() => stove.currentSate == ItemCooker.State.Done));

            // The chef collects what is done.
            stove.OnActionEnd(chef);

            Assert.Equal(ItemCooker.State.Idle, stove.currentSate);
            Assert.Same(warmth, chef.virtualItem);
        }
    }

    /// <summary>
    /// A station the player clicks, at that place on the walk graph, which makes that item (if
    /// any) from nothing.
    /// </summary>
    private static OperativeTarget Station(LevelScene level, string name, Item makes, Vector3 position)
    {
        GameObject station = level.Add(null, name, typeof(BoxCollider2D), typeof(OperativeTarget));
        station.transform.position = position;
        station.GetComponent<BoxCollider2D>().size = new Vector2(0.1f, 0.1f);
        OperativeTarget target = station.GetComponent<OperativeTarget>();
        target.node = level.Node(name);
        if (makes != null)
        {
            station.AddComponent<ItemMaker>().recipes.Add(new ItemMaker.Recipe { output = makes });
        }
        return target;
    }
}
