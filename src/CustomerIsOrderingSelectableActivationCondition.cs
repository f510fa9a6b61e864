/*
 * Reports the condition as met only while this object's OrderTarget has a customer whose current
 * action is Order; without an OrderTarget or customer it reports false.
 */
using UnityEngine;

public class CustomerIsOrderingSelectableActivationCondition : MonoBehaviour, ISelectableActivationCondition
{
    private OrderTarget _orderTarget;

    private void Start()
    {
        _orderTarget = GetComponent<OrderTarget>();
    }

    public bool ConditionIsMet()
    {
        if (_orderTarget != null && _orderTarget.customer != null && _orderTarget.customer.CurrentAction == Customer.Action.Order)
            return true;
        else
            return false;
    }
}
