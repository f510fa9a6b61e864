/*
 * Scores one point per paid customer with satisfaction strictly above 4, so exactly 4 does not
 * count.
 */
using UnityEngine;

public class AchievementServeSatisfied : Achievement {
    
    public override void SubscribeToEvents()
    {
        M.EM.CustomerPaid += OnCustomerPaid;
    }

    void OnCustomerPaid(Customer c)
    {
        if (c.satisfaction > 4f)
            Score();
    }

    public override void UnsubscribeFromEvents()
    {
        M.EM.CustomerPaid -= OnCustomerPaid;
    }
}
