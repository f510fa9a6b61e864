/*
 * Fails the objective the first time a matching cooker burns its recipe, watching
 * M.EM.CookerChangeState. Init sets succeedAtTimelineEnd.
 */
using System.Collections.Generic;

public class SideObjectiveDontBurnItems : SideObjective
{
    public List<string> cookerNames;
    public List<string> itemNames;

    public override void Init()
    {
        base.Init();
        succeedAtTimelineEnd = true;
        M.EM.CookerChangeState += OnCookerChangeState;
    }

    /// <summary>
    /// Only the Burned state matters. Each name list filters only when it is non-empty, and both
    /// must match: with cookerNames empty and itemNames ["Toast"], any cooker burning Toast fails
    /// it.
    /// </summary>
    private void OnCookerChangeState(ItemCooker cooker, ItemCooker.State state, ItemCooker.CookerRecipe recipe)
    {
        if ( state != ItemCooker.State.Burned)
        {
            return;
        }
        if ((cookerNames.Count > 0) && (!cookerNames.Contains(cooker.name)))
        {
            return;
        }

        if ((itemNames.Count > 0) && (!itemNames.Contains(recipe.output.name)))
        {
            return;
        }
        Complete(false);
    }

    public override void UnsubscribeFromEvents()
    {
        M.EM.CookerChangeState -= OnCookerChangeState;
    }
}
