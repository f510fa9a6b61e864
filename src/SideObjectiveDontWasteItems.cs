/// <summary>
/// Fails on the first M.EM.ItemWasted event, whatever the item. Init sets succeedAtTimelineEnd.
/// </summary>
public class SideObjectiveDontWasteItems : SideObjective
{
    public override void Init()
    {
        base.Init();
        succeedAtTimelineEnd = true;
        M.EM.ItemWasted += OnItemWasted;
    }

    private void OnItemWasted(Item it)
    {
        Complete(false);
    }

    public override void UnsubscribeFromEvents()
    {
        M.EM.ItemWasted -= OnItemWasted;
    }
}
