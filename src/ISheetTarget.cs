/*
 * Receiver for tabular data, given as column names and rows of values.
 */
using System;
using System.Collections.Generic;

public interface ISheetTarget
{
	void SetColumnNames(IList<System.Object> names);
	void AddRow(IList<System.Object> data);
}
