using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Collects the objects that have any non-empty value in this level's column. Everything else stays
/// disabled.
/// </summary>
public class CritterSheet : SheetTarget
{
    public HashSet<string> Enabled { get { return _enabled; } }
    private string _levelId;

    private int _objectIx = -1;
    private int _macrosIx = -1;

    private HashSet<string> _enabled = new HashSet<string>();

    public CritterSheet(string text, string levelId)
    {
        _levelId = '#' + levelId;
        SheetReader.LoadSheet(text, this);
    }

    public override void SetColumnNames(IList<object> columnNames)
    {
        for (int i = 0; i < columnNames.Count; i++)
        {
            string name = columnNames[i].ToString();
            if (name == "#object")
                _objectIx = i;
            else if (name == _levelId)
                _macrosIx = i;
        }

        if (_macrosIx == -1)
        {
            M.DM.LogWarning("Could not read Critter data for level: " + _levelId + ". Using default: all disabled.");
        }
    }

    public override void AddRow(IList<object> row)
    {
        if (_objectIx < 0 || _macrosIx < 0)
            return;

        // ValueOrNull covers a row too short for the level column; this guard covers the direct
        // #object access.
        if (_objectIx >= row.Count || _macrosIx > row.Count)
            return;

        string str = SheetReader.ValueOrNull(row, _macrosIx).ToString().Trim(); //macros column may not exist!

        if (str != "") //It is legal to not have any macros
        {
            _enabled.Add(row[_objectIx].ToString());  
            return;
        }
    }
}
