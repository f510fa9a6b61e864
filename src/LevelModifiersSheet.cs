/*
 * Reads numeric modifiers for one level from a sheet where each row names a modifier and each
 * level has its own column headed '#' plus the level id. Only that level's column is read; rows
 * with an empty cell there are skipped, and parsed values are stored by modifier name.
 */
using System.Globalization;
using System.Collections.Generic;

public class LevelModifiersSheet : SheetTarget
{
    private string _levelId;

    private int _modifierIx = -1;
    private int _macrosIx = -1;

    public Dictionary<string, float> levelModifiers = new Dictionary<string, float>();

    public LevelModifiersSheet(string text, string levelId)
    {
        _levelId = '#' + levelId;
        SheetReader.LoadSheet(text, this);
    }

    public override void SetColumnNames(IList<object> columnNames)
    {
        for (int i = 0; i < columnNames.Count; i++)
        {
            string name = columnNames[i].ToString();
            if (name == "#modifier")
                _modifierIx = i;
            else if (name == _levelId)
                _macrosIx = i;
        }

        if (_macrosIx == -1)
        {
            M.DM.LogWarning("Could not read Order Target data for level: " + _levelId + ". Using default: all enabled.");
        }
    }

    /// <summary>
    /// A repeated modifier name with a value goes through Dictionary.Add, which throws on an
    /// existing key.
    /// </summary>
    public override void AddRow(IList<object> row)
    {
        if (_modifierIx < 0 || _macrosIx < 0)
            return;

        if (_modifierIx >= row.Count)
            return;

        string str = SheetReader.ValueOrNull(row, _macrosIx).ToString().Trim(); //macros column may not exist!

        if (str != "")
        {
            float modifier = 0f;

            // Parsed with British formatting, so a dot is the decimal mark: "1.5" gives 1.5f. Text
            // that fails to parse is only logged.
            if(float.TryParse(str, NumberStyles.Any, CultureInfo.CreateSpecificCulture("en-GB"), out modifier))
            {
                levelModifiers.Add(row[_modifierIx].ToString(), modifier);
            }
            else
            {
                M.DM.LogWarning("Could not parse level modifier: " + str + " for level: " + _levelId);
            }
            
        }
    }
}
