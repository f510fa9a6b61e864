/*
 * Loads a two-column key/value table from sheet text into rows, keyed by the "#id" column with
 * values from the "#value" column. Loading happens inside the base constructor, which calls
 * SetColumnNames for the header and AddRow for each data row.
 */
using System.Collections;
using System.Collections.Generic;
using System;

public class Sheet : SheetTarget
{
    private int _rowNumber = 1;

    private int _idIx = -1;
    private int _valueIx = -1;

    public Dictionary<string, string> rows = new Dictionary<string, string>();

    /// <summary>
    /// Field initializers run before the base constructor, so rows and the -1 indices already exist
    /// when loading calls back into this class. The check here then sees the loaded state.
    /// </summary>
    public Sheet(string text, string name)
        : base(text, name)
    {
        if (rows.Count == 0 || _idIx == -1)
        {
            LogWarning("Unable to read data from document");
        }
    }

    public override void SetColumnNames(IList<object> columnNames)
    {
        for (int i = 0; i < columnNames.Count; i++)
        {
            switch (columnNames[i].ToString())
            {
                case "#id":
                    _idIx = i;
                    break;
                case "#value":
                    _valueIx = i;
                    break;
                default:
                    break;
            }
        }
    }

    public override void AddRow(IList<object> row)
    {
        // Counting starts at 1 for the header, so the first data row is reported as row 2. A row
        // with no value cell stores "", a row that throws while being read is logged and skipped,
        // and a repeated id overwrites the earlier value.
        _rowNumber++;

        string id = "";
        string value = "";

        try
        {
            id = row[_idIx].ToString();

            if (row.Count <= _valueIx)
                value = "";
            else
                value = row[_valueIx].ToString();
        }
        catch (Exception e)
        {
            UnityEngine.Debug.LogError("Couldn't read Sheet row (" + _rowNumber + "): " + e.Message);
            return;
        }

        rows[id] = value;
    }
}
