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
