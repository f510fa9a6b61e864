/*
 * Base for sheet readers that receive header and row callbacks from SheetReader.LoadSheet and log
 * problems tagged with the sheet name. The two-argument constructor loads immediately, so
 * overrides run before any subclass constructor body. The empty constructor lets a subclass set
 * its state first.
 */
using System.Collections;
using System.Collections.Generic;

public abstract class SheetTarget : ISheetTarget
{
    private string _sheetName;

    public SheetTarget()
    {
    }

    public SheetTarget(string text, string name)
    {
        _sheetName = name;
        SheetReader.LoadSheet(text, this);
    }

    public void LogSheetError(string text, string value)
    {
        M.DM.LogSheetError(_sheetName, text, value);
    }

    public void LogWarning(string msg)
    {
        M.DM.LogWarning(_sheetName + " - " + msg);
    }

    public abstract void SetColumnNames(IList<object> columnNames);
    public abstract void AddRow(IList<object> row);
}
