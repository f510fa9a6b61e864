/*
 * Models a queue as a tree of waiting spots, where each QueueTarget links to the spots behind it
 * through queueTargets and carries a depth measured from the front. IncrementQueueDepth fills
 * those depths so that GetFreeQueueTarget can pick the free spot nearest the front and
 * GetLastQueueTarget can find the farthest one. GetCustomerFromQueue walks the same links to find
 * a waiting customer that fits the caller. Interact starts a customer's order when it arrives at a
 * spot.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class QueueTarget : CustomerTarget
{
    /// <summary>
    /// Spots directly behind this one; the recursive methods walk these links.
    /// </summary>
    public List<QueueTarget> queueTargets;

    [HideInInspector]
    public int depth;

    protected bool FollowersAllowed
    {
        get { return Capacity > 1; }
    }

    public int Capacity
    {
        // Each FollowerTarget component adds one seat, so a spot with two followers seats three.
        get
        {
            return
                GetComponents<FollowerTarget>().Length + 1;
        }   
    }

    public virtual QueueTarget GetFreeQueueTarget(bool includeSelf = true)
    {
        QueueTarget freeQueueTarget = null;
        OrderTarget ownOT = GetComponent<OrderTarget>();
        CheckoutRegister register = GetComponent<CheckoutRegister>();
        OrderTargetVariantSwitch switchTarget = GetComponent<OrderTargetVariantSwitch>();
        // This spot counts as free only if it has no register or variant switch, is unreserved,
        // and any cleanable OrderTarget on it is clean.
        if (includeSelf &&
            register == null &&
            switchTarget == null &&
            (!IsReserved))
        {
            if (ownOT == null || (ownOT.cleanable && !ownOT.isDirty) || !ownOT.cleanable)
                return this;
        }

        // A depth of zero means nothing has been found yet, so the first hit is always taken and
        // later hits replace it only when they are shallower.
        int depth = 0;
        for (int i = 0; i < queueTargets.Count; i++)
        {
            QueueTarget target = queueTargets[i].GetFreeQueueTarget();
            if(target != null)
            {
                if (target.depth < depth || depth == 0)
                {
                    depth = target.depth;
                    freeQueueTarget = target;
                }
            }
        }
        return freeQueueTarget;
    }

    public virtual Customer GetCustomerFromQueue(QueueTarget caller, out QueueTarget qt)
    {
        qt = this;
        Customer ret = null;
        // A customer is only handed out from spots without an OrderTarget, and only if the caller
        // seats the whole group (or takes no followers) and any key on the caller matches.
        if (qt.IsReserved && qt.GetComponent<OrderTarget>() == null)
        {
            if (!caller.FollowersAllowed ||
                (caller.Capacity >= qt.customer.GroupSize))
            {
                if (caller.key == null || caller.key == customer.key)
                {
                    return customer;
                }
            }
        }

        for (int i = 0; i < queueTargets.Count; i++)
        {
            ret = queueTargets[i].GetCustomerFromQueue(caller, out qt);
            // The search stops at the first match from a spot without an OrderTarget; otherwise qt
            // holds whatever the last child returned.
            if (ret != null && qt.GetComponent<OrderTarget>() == null)
                break;
        }
        return ret;
    }

    public void IncrementQueueDepth()
    {
        for (int i = 0; i < queueTargets.Count; i++)
        {
            QueueTarget target = queueTargets[i];
            if (target == null) continue;
            // Keeps the smallest depth seen, so a spot reachable by several paths gets its
            // shortest distance.
            if (target.depth == 0 || target.depth > depth + 1) target.depth = depth + 1;
            target.IncrementQueueDepth();
        }
    }

    public QueueTarget GetLastQueueTarget()
    {
        QueueTarget ret = this;

        foreach (QueueTarget i in queueTargets)
        {
            QueueTarget temp = i.GetLastQueueTarget();
            // The deepest spot wins, and on a tie the later branch is kept.
            if (temp.depth >= ret.depth) ret = temp;
        }

        return ret;
    }

    public void ClearQueueTarget(QueueTarget qt, CustomerTarget despawnPoint)
    {
        if (qt.IsReserved)
        {
            // The bubble is hidden before the forced leave, and the reservation is cleared
            // afterwards.
            if (qt.customer.bubble != null) qt.customer.bubble.HideBubble();
            qt.customer.PerformAction(Customer.Action.ForcedLeave);
            qt.customer = null;
        }
    }

    public override void Interact(PathWalker walker, System.Action onFinish)
    {
        Customer customer = walker.GetComponent<Customer>();
        if (customer != null)
        {
            customer.AllowSatisfactionDrop(true);
            // Only a customer with a key gets a bubble showing the key's sprite and an active
            // order.
            if (customer.key != null)
            {
                customer.bubble = M.UI.bubbleCanvas.ShowBubble(customer.GetComponent<BubbleSpeaker>(),
                    customer.key.GetComponent<SpriteRenderer>().sprite, Bubble.BubbleType.Hearts, Bubble.TipType.Simple, false, false);
                customer.order.Activate();
            }
        }

        walker.Idle();
    }

    public override List<Item> GetOrderItems()
    {
        List<Item> ret = new List<Item>();
        if(customer != null)
        {
            // The order is the customer's key, so an empty spot yields an empty list.
            ret.Add(customer.key);
        }

        return ret;
    }

    public bool QueueContainsTarget(QueueTarget target)
    {
        if (target == this) return true;
        foreach (QueueTarget qt in queueTargets)
        {
            if (qt.QueueContainsTarget(target)) return true;
        }
        return false;
    }
}
