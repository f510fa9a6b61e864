/*
 * Scores one point per paid customer whose visited target types include orderTargetType, whatever
 * other types were visited.
 */
using UnityEngine;

public class AchievementServeOrderTargetsOfType : Achievement {

    [SerializeField]
    private OrderTarget.Type orderTargetType;

    public override void SubscribeToEvents()
    {
        M.EM.CustomerPaid += OnCustomerPaid;
    }

    void OnCustomerPaid(Customer c)
    {
        if (c.visitedTargetsTypes.Contains(orderTargetType))
            Score();
    }

    public override void UnsubscribeFromEvents()
    {
        M.EM.CustomerPaid -= OnCustomerPaid;
    }
}
