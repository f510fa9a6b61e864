/*
 * Decides what an operative's visit does from the state of the OrderTarget on the same object and
 * its customer. The visit can serve the order when the operative can, refuse with a "no"
 * animation, bill at checkout, send the operative to the checkout register, or clean a dirty
 * target. Interact picks the branch, sets interactionType and starts the matching coroutine. Each
 * coroutine ends by calling onFinish. Interact then reports the type, clears the operative's
 * virtual item and stops blinking if the operative has no further visit here scheduled.
 * _orderTarget and _customer are cached by Interact and read by the coroutines, Serve, TryAutoBill
 * and GetTarget.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using Rewired;

public class ServicePoint : OperativeTarget
{
    public Operative.Role cleaner;

	public bool autoBill = true;
	public string workAnimation = "work";
	public string cleanAnimation = "clean";
	public string customerBeingServedAnimation = "ambient";

	protected OrderTarget _orderTarget;
	protected Customer _customer;

	void Start()
	{
		_stageable = GetComponent<Stageable>();
	}

	public override void Interact(PathWalker walker, Action onFinish)
	{
        // The visit is recorded even when the point is busy and the call returns below.
        M.PP.VisitOperativeTarget(name);

        // While a serve is running, further visits return here without changing anything.
        if (_working)
        {
            return;
        }

        operative = walker.GetComponent<Operative>();
        _orderTarget = GetComponent<OrderTarget>();
        _customer = _orderTarget.customer;

        if (!_orderTarget.served && _customer != null)
        {
            // Steps back one value in the Customer.Action enum from nextAction; the branches below
            // compare that value with Order and Checkout.
            Customer.Action action = _customer.nextAction - 1;

            if (action == Customer.Action.Order)
            {
                // serve if op has item in inventory
                if (_customer.order.CanBeServed(operative))
                {
                    interactionType = InteractionType.Service;

                    PlayInteractionAnimation(walker, workAnimation);
                    StartCoroutine(Interaction(walker.GetComponent<Operative>(), onFinish));
                }
                else  // else No No
                {
                    // A customer whose order the operative cannot fill gets a 0 service result
                    // before the refusal plays.
                    _customer.order.HandleServiceResult(0f);
                    interactionType = InteractionType.NoNo;

                    StartCoroutine(NoNo(onFinish));
                }
            }
            else if (action == Customer.Action.Checkout)
            {
                // With autoBill off the customer pays right here; with it on, the operative is
                // sent to the checkout register instead.
                if (!autoBill)
                {
                	interactionType = InteractionType.Checkout;
                    Bill(walker, onFinish);
                }
                else
                {
                    interactionType = InteractionType.NoNo;
                    StartCoroutine(GoToCheckout(operative, onFinish));
                }
            }
            else
            {
                interactionType = InteractionType.NoNo;
                StartCoroutine(NoNo(onFinish));
            }
        }
        else if (_orderTarget.cleanable && _orderTarget.isDirty) 
        {
            // When the target needs a cleaning item, the cleaning counts as Service for series
            // checks rather than Cleaning.
            if (_orderTarget.cleaningItem != null)
            {
                interactionType = InteractionType.Service;
            }
            else
            {
                interactionType = InteractionType.Cleaning;
            }

            StartCoroutine(Clean(walker, onFinish));
        }
        else
        {
            interactionType = InteractionType.NoNo;

            StartCoroutine(NoNo(onFinish));
        }

        // Reported for every branch that got past the busy check.
        M.GM.CheckInteractionSeries(interactionType);

        operative.SetVirtualItem(null);

        if (!operative.HasTargetInSchedule(this))
        {
            StopBlinking();
        }
	}

    IEnumerator Clean(PathWalker walker, Action onFinish)
    {
        Operative op = walker.GetComponent<Operative>();

        InteractionType interactionType = InteractionType.Cleaning;

        // Cleaning runs only if no item is required or the operative carries it. Otherwise the
        // coroutine skips to the series bonus and onFinish, and the target stays dirty.
        if (_orderTarget.cleaningItem == null || op.HasInventoryItem(_orderTarget.cleaningItem))
        {
            _orderTarget.isBeingCleaned = true;

            if (_orderTarget.cleaningItem != null)
            {
                op.RemoveInventoryItem(_orderTarget.cleaningItem);

                interactionType = InteractionType.Service;
            }

            PlayInteractionAnimation(walker, cleanAnimation);

            yield return new WaitForSeconds(M.BM.CleaningTime);

        M.GM.SetCleaningFlag();
            _orderTarget.SetDirty(false);

        _orderTarget.isBeingCleaned = false;

            // Targets created from a key do not call the next customer here; the key block below
            // decides their fate.
            if (_orderTarget != null && !_orderTarget.IsReserved
                && _orderTarget.key ==  null)
            {
                _orderTarget.CallCustomerFromQueue();
            }

            GetComponent<BubbleSpeaker>().bubble.HideBubble();

        // CHECK FOR KEY
        if (_orderTarget.key != null)
        {
            KeySetter ks = Array.Find(FindObjectsOfType<KeySetter>(), k =>
            {
                return k.GetComponent<Item>() == _orderTarget.key;
            });

            if (ks != null)
            {
                Stocker stocker = ks.GetComponent<Stocker>();

                if (stocker != null)
                {
                    M.UI.flyingCanvas.FlyItem(M.UI.flyingCanvas._prefab, FlyingCanvas.FlyingObjectType.Item,
                        transform.position, stocker.transform.position, _orderTarget.key.GetComponent<SpriteRenderer>().sprite, () =>
                        {
                            stocker.Increment();
                            stocker.RefreshDisplay();
                        });

                    // deactivate OT
                    _orderTarget.gameObject.SetActive(false);

                    // remove from OM orderPoints
                    M.OM.orderPoints.Remove(_orderTarget);

                    // remove schedule
                    operative.DeleteTargetFromSchedule(this);

                    // This destroys the object this ServicePoint lives on. No yield follows, so
                    // the rest of the coroutine, including onFinish, still runs in the same frame.
                    Destroy(_orderTarget.gameObject);
                    
                    M.EM.OnServicePointDespawned(this);
                }
                else
                {
                    _orderTarget.CallCustomerFromQueue();
                }

                
            }
        }
        }

        M.GM.CheckSeriesBonus(interactionType);

        HandlePostInteractionTarget(interactionType);

        onFinish();
    }

	/// <summary>
	/// Marks the customer paid at most once; returns false when autoBill is off or the customer has
	/// already paid.
	/// </summary>
	public bool TryAutoBill()
	{
		bool success = autoBill && !_orderTarget.customer.paid;

		if (success)
		{
			_orderTarget.customer.paid = true;
		}

		return success;
	}

    private void Bill(PathWalker walker, Action onFinish)
    {
    	_orderTarget.customer.Pay();

        onFinish();
    }

    /// <summary>
    /// Serves on behalf of the operative matching operativeRole, falling back to the main
    /// operative, not necessarily the one who walked up.
    /// </summary>
    public virtual void Serve()
    {
        Operative op = M.LM.GetOperativeByRole(operativeRole);

        if (op == null)
        {
            op = M.LM.GetMainOperative();
        }

        _customer.order.Serve(op);
    }

    protected IEnumerator NoNo(Action onFinish)
    {
        Operative op = M.LM.GetOperativeByRole(operativeRole);

        if (op == null)
        {
            op = M.LM.GetMainOperative();
        }

        // The refusal animation finishes before the interaction is reported and the walker
        // released.
        yield return op.NoCoroutine();

    	HandlePostInteractionTarget(InteractionType.NoNo);

        onFinish();
    }

    public override IEnumerator Interaction(Operative operative, Action onFinish, Mechanics mechanics = null)
    {
        _working = true;

        _customer.GroupPlayAnimation(customerBeingServedAnimation, !_orderTarget.useCustomerMoodForAnimations);

        // The serve time is looked up by the key "serveTime" together with this object's name.
        yield return new WaitForSeconds(M.BM.GetValue("serveTime", name));

        _working = false;

        Serve();

        // A complete order advances the Stageable; otherwise the customer group goes back to its
        // order animation for the remaining items.
        if (_customer.order.Complete)
        {
            if (_stageable != null)
            {
                _stageable.Interact(_stageable.actionType);
            }
        }
        else
        {
            _customer.GroupPlayAnimation(_orderTarget.orderAnimation, !_orderTarget.useCustomerMoodForAnimations);
        }

    	HandlePostInteractionTarget(InteractionType.Service);

        yield return null;

        onFinish();        
    }

    private IEnumerator GoToCheckout(Operative operative, Action onFinish)
    {
        // onFinish is called at once, so the operative's next step is the checkout register just
        // added.
        operative.AddTarget(M.LM.CheckoutRegister, true, false, false);

        onFinish();

    	yield return null;
    }

    public override OperativeTarget GetTarget()
    {
    	// Redirects to the checkout register only when this point shares the register's role, the
    	// target is not dirty, the customer is at checkout and autoBill is on; otherwise the base
    	// target is used.
    	bool anyDirty = (_orderTarget != null && _orderTarget.cleanable && _orderTarget.isDirty);

    	if (operativeRole == M.LM.CheckoutRegister.operativeRole && !anyDirty)
    	{
	    	if (_customer != null && _customer.CurrentAction == Customer.Action.Checkout && autoBill)
	    	{
	    		return M.LM.CheckoutRegister;
	    	}
	    }

    	return base.GetTarget();
    }
}
