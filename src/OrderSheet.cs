/*
 * Builds, for one level, a table that maps group names to weighted order names. Each row's cell in
 * the level column ('#' plus the level id) holds entries such as "12.34%Item", separated by spaces
 * or newlines, and each entry adds the row's order name and its weight to that group's list.
 * SetColumnNames must run first so that AddRow has the column indices; rows with an empty level
 * cell go into a separate set instead.
 */
using System.Collections;
using System.Collections.Generic;
using System.Globalization;

public class OrderSheet : ISheetTarget
{
	public class OrderSheetDataRow{
		public string order;//order # 123.others%
		public string pc;//do we have pc in level?
		public string[] macros;
	}

    private string _levelId;

    private int _orderIx = -1;
    private int _pcIx = -1;
    private int _macrosIx = -1;

    //"1" for full chance
    //"1.2" for 120% increase chance
    //"0.4" for 40% lower chance
    //"*" for 1

	private HashSet<string> disabled = new HashSet<string>();
    /// <summary>
    /// Maps a group name to its (order name, weight) pairs in row order; an order listed twice
    /// under one group appears twice.
    /// </summary>
    public Dictionary<string, List<KeyValuePair<string, float>>> macros = new Dictionary<string, List<KeyValuePair<string, float>>>();

    public OrderSheet(string text, string levelId)
    {
        _levelId = '#' + levelId;
        SheetReader.LoadSheet(text, this);
    }

	public void SetColumnNames(IList<object> columnNames)
    {
        for (int i = 0; i < columnNames.Count; i++)
        {
            string name = columnNames[i].ToString();
			if (name == "#order")
				_orderIx = i;
			else if (name == "#pc")
				_pcIx = i;
			else if (name == _levelId)
				_macrosIx = i;
        }

        if(_macrosIx == -1)
        {
            UnityEngine.Debug.LogWarning("Could not read Order data for level: " + _levelId + ". Item groups will not work, only direct item names!");
        }
	}

	public void AddRow(IList<object> row)
    {
        if (_orderIx < 0 || _pcIx < 0 || _macrosIx < 0)
            return;

        if (_orderIx >= row.Count || _pcIx > row.Count || _macrosIx >= row.Count)
            return;
        
        string str = row[_macrosIx].ToString().Trim();

		if (str == "")
		{
			disabled.Add (row [_orderIx].ToString());
			return;
		}

		// Runs of separators produce empty pieces, which the length check below skips.
		string[] splitted = str.Split (new char[]{ '\n', ' ' });

		for (int i = 0; i < splitted.Length; i++) {
			string macro = splitted [i];
			if (macro.Length < 1)
				continue;
			KeyValuePair<string, float> perc = ParseMacro (macro);
			// A number with no name after it, such as "5%", leaves no key and is dropped.
			if (perc.Key == null)
				continue;

			List<KeyValuePair<string, float>> ret = null;
			if (!macros.TryGetValue (perc.Key, out ret)) {
				ret = new List<KeyValuePair<string,float>> ();
				macros [perc.Key] = ret;
			}
			ret.Add (new KeyValuePair<string, float>(row [_orderIx].ToString(), perc.Value));
		}
	}

	/// <summary>
	/// Reads an optional leading number, then an optional '%' that divides it by 100 and an
	/// optional '*', and returns the rest as the name. For example, "12.34%Item" gives (Item,
	/// 0.1234), "3*Item" gives (Item, 3) and "Item" gives (Item, 1).
	/// </summary>
	private KeyValuePair<string, float> ParseMacro(string macro)
	{
		int i = 0;
		int len = macro.Length;
		float perc = 1f;

		if (macro [i] == '.' || (macro [i] >= '0' && macro [i] <= '9')) {
			while (i < len && (macro [i] >= '0' && macro [i] <= '9'))
				i++;
			
			if (i < len && macro [i] == '.')
				i++;
			while (i < len && (macro [i] >= '0' && macro [i] <= '9'))
				i++;


			perc = float.Parse (macro.Substring (0, i), CultureInfo.InvariantCulture);
			
			if (i < len && macro [i] == '%') {
				++i;
				perc /= 100f;
			}

			if (i < len && macro[i] == '*') {
				++i;
			}
		}
		return new KeyValuePair<string, float> (i < len ? macro.Substring (i) : null, perc);
	}

    public override string ToString()
    {
        string ret = "";
        foreach(KeyValuePair<string, List<KeyValuePair<string, float>>> kv in macros)
        {
            ret += "Macro '" + kv.Key + "':\n";
            foreach(KeyValuePair<string, float> o in kv.Value)
            {
                // Writes one line per entry as weight, '*', then order name, e.g. "0.1234*Order5".
                ret += o.Value + "*" + o.Key + "\n";
            }
            
        }
        return ret;
    }
}
