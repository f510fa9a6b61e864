/*
 * Scores one point per successful order whose customer's visited target types include
 * orderTargetType; failed orders add nothing.
 */
using UnityEngine;

public class AchievementServeItemsToOrderTarget : Achievement
{
    [SerializeField]
    private OrderTarget.Type orderTargetType;
        
    public override void SubscribeToEvents()
    {
        M.EM.OrderComplete += OnOrderComplete;
    }

    void OnOrderComplete(Order order, bool success)
    {
        if (success && order.customer.visitedTargetsTypes.Contains(orderTargetType))
            Score();
    }

    public override void UnsubscribeFromEvents()
    {
        M.EM.OrderComplete -= OnOrderComplete;
    }
}
