/*
 * Scores one point for every spawned order target, whatever factory or target the event passes.
 */
using UnityEngine;

public class AchievementSpawnOrderTargets : Achievement {

    public override void SubscribeToEvents()
    {
        M.EM.OrderTargetSpawned += OnOrderTargetSpawned;
    }

    void OnOrderTargetSpawned(OrderTargetVariantSwitch factory, OrderTarget orderTarget)
    {
        Score();
    }

    public override void UnsubscribeFromEvents()
    {
        M.EM.OrderTargetSpawned -= OnOrderTargetSpawned;
    }
}
