/*
 * Scans a key/value sheet with '#id' and '#value' columns for the row whose id is BalanceSheetName
 * and keeps that row's value; all other ids are read and then ignored.
 */
using System;
using System.Collections;
using System.Collections.Generic;

public class MainSheet : SheetTarget
{
    public string BalanceSheetName;

    /// <summary>
    /// Counts the header as row 1, so logged numbers match the sheet's rows.
    /// </summary>
    private int _rowNumber = 1;
    private int _idIx = -1;
    private int _valueIx = -1;

    public MainSheet(string text, string name) : base(text, name)
    {
    }

    public override void SetColumnNames(IList<object> columnNames)
    {
        for (int i = 0; i < columnNames.Count; i++)
        {
            if (columnNames[i].ToString() == "#id")
                _idIx = i;
            else if (columnNames[i].ToString() == "#value")
                _valueIx = i;
        }
    }

    public override void AddRow(IList<object> row)
    {
        _rowNumber++;

        string id;
        string value;
        try
        {
            id = row[_idIx].ToString();
            value = row[_valueIx].ToString();
        }
        catch (Exception e)
        {
            UnityEngine.Debug.LogError("Couldn't read MainSheet row (" + _rowNumber + "): " + e.Message);
            return;
        }

        // If the id appears more than once, the last row wins.
        if (id == "BalanceSheetName")
        {
            BalanceSheetName = value;
        }
    }
}
