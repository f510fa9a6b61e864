/*
 * Counts interaction series of one type toward goal, subscribing to M.EM.InteractionSeries in
 * Init.
 */
using UnityEngine;

public class SideObjectiveDoNInteractionsInARow : SideObjective
{
    public OperativeTarget.InteractionType interactionType;
    public int minimumSeriesLength;

    public override void Init()
    {
        base.Init();
        M.EM.InteractionSeries += OnInteractionSeries;
    }

    /// <summary>
    /// A series counts once when its count reaches minimumSeriesLength; with a minimum of 3, a
    /// series of 2 is ignored.
    /// </summary>
    private void OnInteractionSeries(OperativeTarget.InteractionType it, int count)
    {
        if (it != interactionType)
        {
            return;
        }
        if (count < minimumSeriesLength)
        {
            return;
        }

        Score();
        CheckSuccess();
    }

    public override void UnsubscribeFromEvents()
    {
        M.EM.InteractionSeries -= OnInteractionSeries;
    }
}
