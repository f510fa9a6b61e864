/*
 * Marks a spot on a path that a customer can claim: Reserve stores the customer, IsReserved is
 * true while one is stored, and walkers and followers that arrive here are only set idle.
 */
using System.Collections.Generic;
using UnityEngine;

public class CustomerTarget : PathTarget
{
    public Item key;
    public Customer customer;

    public virtual bool IsReserved { get { return customer != null; } }

    protected override Material DebugMaterial { get { return MaterialManager.WHITE; } }

    public override void Interact(PathWalker walker, System.Action onFinish)
    {
        walker.Idle();
    }

    public virtual void FollowerInteract(PathWalker follower, FollowerTarget followerTarget)
    {
        follower.Idle();
    }

    public void Reserve(Customer cust)
    {
        customer = cust;
    }

    public virtual List<Item> GetOrderItems()
    {
        return new List<Item>();
    }

    public FollowerTarget[] GetFollowerTargets()
    {
        // Collects the FollowerTarget components attached to this same GameObject.
        return GetComponents<FollowerTarget>();
    }
}
