using System.Collections;
using UnityEngine;

/// <summary>
/// Handles story customers and their actions in the game.
/// </summary>
public class StoryCustomer : Customer
{
    private Coroutine lastActionCoroutine;
    
    public void Init()
    {
        // Actions run in enum order starting at Occupy. PerformNextAction advances nextAction by
        // one each time it starts a coroutine, so the order of Occupy, Think, Order and Consume
        // sets the flow.
        nextAction = Action.Occupy;
        actor = GetComponent<Actor>();
        orders = new System.Collections.Generic.List<Order>();
        SetSatisfaction(5);

        for (int i = 0; i < followers.Count; i++)
        {
            _followerActors.Add(followers[i].GetComponent<Actor>());
        }
    }

    /// <summary>
    /// Performs all necessary methods to get customers ready.
    /// </summary>
    /// <param name="initialSatisfaction">reset satisfaction to given value</param>
    public override void Init(float initialSatisfaction)
    {
        mood = GetMood();
        M.OM.customers.Add(this);
        Init();
    }

    /// <summary>
    /// Starts next customer action.
    /// </summary>
    public override void PerformNextAction()
    {
        // stop any currently running coroutine
        if (lastActionCoroutine != null)
        {
            // Only one action coroutine runs at a time; starting the next one stops the previous.
            StopCoroutine(lastActionCoroutine);
        }

        IEnumerator coroutine = null;
        bool stopSatisfaction = false;

        // decides next animation and coroutine
        switch (nextAction)
        {
            case Action.Occupy:
                coroutine = orderTarget.Occupy();
                break;
            case Action.Think:
                coroutine = orderTarget.Think();
                break;
            case Action.Order:
                // This is passed to AllowSatisfactionDrop, so satisfaction drains only during the
                // Order step. Every other step passes false.
                stopSatisfaction = true;
                order.Activate();
                coroutine = orderTarget.TimeoutOrder();
                break;
            case Action.Consume:
                coroutine = orderTarget.Consume();
                break;
            default:
                // A renewable order schedules another round after the renew delay, starting at
                // Think or Order. Otherwise the coroutine stays null and the customer goes to
                // FinishOrder.
                if (orderEvent.Renewable)
                {
                    coroutine = DelayedOrder(M.BM.SimpleServiceRenewDelay, orderTarget.renewableThinking ? Action.Think : Action.Order);
                }
                if (!order.Complete || !order.Success)
                {
                    if (orderTarget != null)
                    {
                        GroupPlayAnimation((orderTarget.storyCustomerNotServedAnimation), orderTarget.useCustomerMoodForAnimations);
                    }
                    else
                    {
                        string afterConsumeAnim = orderTarget != null ? orderTarget.afterConsumeAnimation : "ambient";
                        GroupPlayAnimation(afterConsumeAnim, false);
                    }
                }
                else
                {
                    if (orderTarget != null && orderTarget.stayConsumingOnFinish && !orderTarget.stayedConsuming)
                    {
                        if (order.Success) orderTarget.DisplayConsumeEffects(true);
                    }
                    else
                    {
                        bool useMood = orderTarget != null ? !orderTarget.useCustomerMoodForAnimations : false;
                        string afterConsumeAnim = orderTarget != null ? orderTarget.afterConsumeAnimation : "ambient";
                        GroupPlayAnimation(afterConsumeAnim, useMood);
                    }
                }
                break;
        }

        AllowSatisfactionDrop(stopSatisfaction);

        // set and start next animation or customer leaves
        if (coroutine != null)
        {
            // nextAction is advanced before the coroutine starts, so the following
            // PerformNextAction call moves on to the next step.
            nextAction++;
            lastActionCoroutine = StartCoroutine(coroutine);
        }
        else
        {
            StartCoroutine(FinishOrder());
        }
    }

    /// <summary>
    /// Finishes order by hiding the bubble, finishing the order event and resetting some settings.
    /// </summary>
    private IEnumerator FinishOrder()
    {
        yield return null;
        if (bubble != null) bubble.HideBubble();
        orderEvent.FinishOrder();
        // Resets to Occupy with full satisfaction so the same customer can take a new order.
        nextAction = Action.Occupy;
        SetSatisfaction(5);
        if (orderTarget != null)
        {
            orderTarget = null;
        }
    }

    /// <summary>
    /// Moves the customer and updates satisfaction.
    /// </summary>
    protected override void Update()
    {
        if (_satisfactionDropAllowed)
        {
            // update satisfaction and bubble display
            satisfaction = Mathf.Clamp(satisfaction - (Time.deltaTime * M.BM.SimpleServiceDropSpeed), 0, 5);
            if (bubble != null)
            {
                bubble.UpdateMoodValue();
            }

            // time's up
            if (satisfaction <= 0 && !order.Complete)
            {
                order.CompleteOrder(false);
                PerformAction(Action.ForcedLeave);
            }
        }

        // move if this customer has a path set
        ManageMovement();
    }

    /// <summary>
    /// Finishes the order and releases the customer's target and its followers.
    /// </summary>
    public override void InstantLeave()
    {
        orderEvent.FinishOrder();

        if (bubble != null) bubble.HideBubble();

        if (lastActionCoroutine != null) StopCoroutine(lastActionCoroutine);
        StopCoroutine(orderTarget.Think());
        StopCoroutine(orderTarget.Order());

        StopCoroutine(orderTarget.ProceedToCheckout());
        StopCoroutine(orderTarget.Checkout());
        StopCoroutine(Leave(false));
        StopCoroutine(orderTarget.TimeoutOrder());

        // Followers are released before the target itself, then the reference is cleared.
        orderTarget.FollowersRelease(followers);
        orderTarget.Release();
        orderTarget = null;
    }
}
