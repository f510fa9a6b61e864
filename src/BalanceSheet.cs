/*
 * Parses a sheet of tuning parameters, where each row gives one parameter's value for easy, medium
 * and hard, into a lookup keyed by parameter name. SetColumnNames finds the column positions from
 * the header row, and AddRow then uses them for every data row, so the header must be processed
 * first.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BalanceSheet : SheetTarget
{
    /// <summary>
    /// Starts at 1 for the header row, so the first data row is reported as row 2.
    /// </summary>
    private int _rowNumber = 1;
    private int _parameterIx = -1;
    private int _easyIx = -1;
    private int _mediumIx = -1;
    private int _hardIx = -1;

    /// <summary>
    /// Keyed by the whitespace-reduced parameter text; a later row with the same parameter replaces
    /// the earlier one.
    /// </summary>
    public Dictionary<string, BalanceSheetData> rows = new Dictionary<string, BalanceSheetData>();

    public class BalanceSheetData
    {
        public string parameter;
        public string easy;
        public string medium;
        public string hard;
    }

    public BalanceSheet(string text, string name) : base(text, name){   }

    public override void SetColumnNames(IList<object> columnNames)
    {
        for (int i = 0; i < columnNames.Count; i++)
        {
            switch (columnNames[i].ToString())
            {
                case "#parameter":
                    _parameterIx = i; break;
                case "#easy":
                    _easyIx = i; break;
                case "#medium":
                    _mediumIx = i; break;
                case "#hard":
                    _hardIx = i; break;
                default:
                    break;
            }
        }
    }

    public override void AddRow(IList<object> row)
    {
        _rowNumber++;

        BalanceSheetData data = null;

        // If any of the four columns is still -1 or lies past the row's end, the indexer throws,
        // and the row is logged and dropped rather than stored partly filled.
        try
        {
            data = new BalanceSheetData
            {
                parameter = SheetReader.ReduceWhiteSpaces(row[_parameterIx].ToString()),
                easy = SheetReader.ReduceWhiteSpaces(row[_easyIx].ToString()),
                medium = SheetReader.ReduceWhiteSpaces(row[_mediumIx].ToString()),
                hard = SheetReader.ReduceWhiteSpaces(row[_hardIx].ToString()),
            };
        }
        catch (System.Exception e)
        {
            Debug.LogError("Couldn't read BalanceSheet row (" + _rowNumber + "): " + e.Message);
            return;
        }

        rows[data.parameter] = data;
    }
}
