/*
 * Scores one point for each order reported through M.EM.OrderComplete as unsuccessful.
 */
using UnityEngine;

public class AchievementDontServeCustomers : Achievement {
    public override void SubscribeToEvents()
    {
        M.EM.OrderComplete += OnOrderComplete;
    }

    void OnOrderComplete(Order o, bool _success)
    {
        if (!_success)
            Score();
    }

    public override void UnsubscribeFromEvents()
    {
        M.EM.OrderComplete -= OnOrderComplete;
    }
}
