/// <summary>
/// Occupiable spot whose Reset sets the type to Table by default.
/// </summary>
public class OrderTargetTable : OrderTargetOccupiable
{
	private void Reset()
	{
		type = Type.Table;
	}
}
