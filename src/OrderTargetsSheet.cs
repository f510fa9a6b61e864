/*
 * Reads one level's column from a sheet to find which order targets are disabled or locked.
 * SetColumnNames finds the "#object" column and the column headed '#' plus the level id. AddRow
 * then files each object by its cell in that column: empty means disabled, "l" or "L" means
 * locked, and anything else leaves it enabled. The results are exposed through Disabled and
 * Locked.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

public class OrderTargetsSheet : SheetTarget
{
    private string _levelId;
    public HashSet<string> Disabled { get { return _disabled; } }
    public HashSet<string> Locked { get { return _locked; } }

    private int _objectIx = -1;
    private int _macrosIx = -1;
    private HashSet<string> _disabled = new HashSet<string>();
    private HashSet<string> _locked = new HashSet<string>();

    public OrderTargetsSheet(string text, string levelId)
    {
        // _levelId must be set before LoadSheet, because loading calls SetColumnNames, which
        // compares headers against it; for example, level "3" matches the header "#3".
        _levelId = '#' + levelId;
        SheetReader.LoadSheet(text, this);
    }

    public override void SetColumnNames(IList<object> columnNames)
    {
        for (int i = 0; i < columnNames.Count; i++)
        {
            string label = columnNames[i].ToString();
            if (label == "#object")
            {
                _objectIx = i;
                continue;
            }

            if (label == _levelId)
            {
                _macrosIx = i;
                continue;
            }
        }

        if (_macrosIx == -1)
        {
            M.DM.LogWarning("Could not read Order Target data for level: " + _levelId +
              ". Using default: all enabled.");
        }
    }

    public override void AddRow(IList<object> row)
    {
        // Without both columns nothing is recorded, so every object stays enabled, as the warning
        // says. Rows too short to hold the object name are skipped.
        if (_objectIx < 0 || _macrosIx < 0)
        {
            return;
        }

        if (_objectIx >= row.Count)
        {
            return;
        }

        string macro = SheetReader.ValueOrNull(row, _macrosIx).ToString().Trim();
        if (macro == "")
        {
            _disabled.Add(row[_objectIx].ToString());
            return;
        }

        if (macro.ToLower() == "l")
        {
            _locked.Add(row[_objectIx].ToString());
            return;
        }
    }
}
