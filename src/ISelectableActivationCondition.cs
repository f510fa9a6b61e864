/// <summary>
/// Contract for a single yes-or-no condition, checked through ConditionIsMet.
/// </summary>
public interface ISelectableActivationCondition
{
	bool ConditionIsMet();
}
