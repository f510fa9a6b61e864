/*
 * Receives a sheet's header and rows through the target callbacks and keeps neither.
 */
using System.Collections;
using System.Collections.Generic;

public class CustomerSheet : ISheetTarget
{
	public void SetColumnNames(IList<object> columnNames)
    {
		
	}

	public void AddRow(IList<object> row)
    {
		
	}
}
