/*
 * Scores one point whenever a purchase is reported with the all-purchased flag set; purchases that
 * leave the set incomplete add nothing.
 */
using UnityEngine;

public class AchievementPurchaseAllCollectibles : Achievement {

    public override void SubscribeToEvents()
    {
        M.EM.CollectiblePurchased += OnCollectiblePurchased;
    }

    void OnCollectiblePurchased(Collectible collectible, bool allCollectiblesPurchased)
    {
        if (allCollectiblesPurchased)
            Score();
    }

    public override void UnsubscribeFromEvents()
    {
        M.EM.CollectiblePurchased -= OnCollectiblePurchased;
    }
}
