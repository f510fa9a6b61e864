/// <summary>
/// Fails as soon as any customer's hearts change to a value below minimumHearts, checked on
/// M.EM.CustomerHeartsChange; exactly the minimum is allowed. Init sets succeedAtTimelineEnd.
/// </summary>
public class SideObjectiveDontGetLessThanNHearts : SideObjective
{
    public int minimumHearts;

    public override void Init()
    {
        base.Init();
        succeedAtTimelineEnd = true;
        M.EM.CustomerHeartsChange += OnCUstomerHeartsChange;
    }

    private void OnCUstomerHeartsChange( Customer c, int hearts)
    {
        if (hearts >= minimumHearts)
        {
            return;
        }

        Complete(false);
    }
    public override string GetObjectivesName { get { return "_dont_get_less_than_n_hearts"; } }

    public override void UnsubscribeFromEvents()
    {
        M.EM.CustomerHeartsChange -= OnCUstomerHeartsChange;
    }
}
