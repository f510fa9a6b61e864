using System.Collections;
using System.Collections.Generic;
using System.Globalization;

/// <summary>
/// Reads weighted item groups for one level. Each object row lists the groups it belongs to, in
/// that level's column, with an optional weight prefix.
/// </summary>
public class ChanceSheet : SheetTarget
{
    public HashSet<string> Disabled { get { return _disabled; } }
    public HashSet<string> NewItems { get { return _newItems; } }

    private string _levelId;
    private string _sheetName;

    private int _orderIx = -1;
    private int _macrosIx = -1;
    private int _argIx = -1;

    private HashSet<string> _disabled = new HashSet<string>();
    private HashSet<string> _newItems = new HashSet<string>();
    public Dictionary<string, RandomExpr> macros = new Dictionary<string, RandomExpr>();

    //"1" for full chance
    //"1.2" for 120% increase chance
    //"0.4" for 40% lower chance
    //"*" for 1

    /*
    Item Groups:
    front
    4.33452Item1
    Item2%

    back
    4.14543Item3Item4%

    */

    public ChanceSheet(string text, string levelId, string sheetName)
    {
        // Level columns are headed by '#' plus the level id.
        _levelId = '#' + levelId;
        _sheetName = sheetName;
        SheetReader.LoadSheet(text, this);

        // Normalizing happens only after all rows are in, so each group's weights are scaled over
        // its complete member list.
        foreach (string key in macros.Keys)
            macros[key].Normalize();
    }

    public override void SetColumnNames(IList<object> columnNames)
    {
        for(int i = 0; i < columnNames.Count; i++)
        {
            string name = columnNames[i].ToString();
            if (name == "#object")
                _orderIx = i;
            else if (name == "#arg")
                _argIx = i;


            if (name == _levelId)//our macros column, here we are always sure it exists as the editors remove the column when empty
                _macrosIx = i;
        }

        if(_macrosIx == -1)
        {
            M.DM.LogWarning("Could not read " + _sheetName + ". Groups will not work, only direct names!");
        }
    }


    public override void AddRow(IList<object> row)
    {
        if (_orderIx < 0 || _macrosIx < 0)  //at least one of those is mandatory
            return;

        // Rows with no object name are skipped. The index check guards the direct row access
        // below.
        if (_orderIx >= row.Count || row[_orderIx].ToString() == "") //One more chance, we have skipped invalid ids
            return;
        
        string str = SheetReader.ValueOrNull(row, _macrosIx).ToString().Trim(); //macros column may not exist!

        if (str == "") //It is legal to not have any macros
        {
            _disabled.Add(row[_orderIx].ToString());    //if the macros string is empty, let's also mark this object as unused
            return;
        }

        // A row counts as a new item only when both the column just left of the level column and
        // the #arg column are empty.
        if(_macrosIx > 1)   //New items for the Builder (Levels Edtor) - no name in the first column meaning no name
        {
            string name = SheetReader.ValueOrNull(row, _macrosIx - 1).ToString().Trim();
            string arg = "";
            if (_argIx >= 0)
                arg = SheetReader.ValueOrNull(row, _argIx).ToString().Trim();
            if (name == "" && arg == "")
                _newItems.Add(row[_orderIx].ToString());
        }

        string[] splitted = str.Split(new char[] { '\n', ' ' }); //macros in the list are separated by spaces and/or new lines

        for (int i = 0; i < splitted.Length; i++)
        {
            string macro = splitted[i];
            if (macro.Length < 1)
                continue;
            // A macro with no name after its number, such as "5%", yields a null key and is
            // skipped.
            KeyValuePair<string, float> perc = ParseMacro(macro);
            if (perc.Key == null)
                continue;

            RandomExpr ret = null;
            if (!macros.TryGetValue(perc.Key, out ret))
            {
                // Each group is created on first use with weight 1, and members are added as later
                // rows name it.
                ret = new RandomExpr(new List<RandomExpr>(), 1.0f);
                macros[perc.Key] = ret;
            }
            ret.Add(new RandomExpr(row[_orderIx].ToString(), perc.Value));
        }
    }

    /// <summary>
    /// Examples: "12.34%Item" gives (Item, 0.1234), "2*Item" gives (Item, 2), and a bare "Item"
    /// gives (Item, 1). An optional '%' divides the number by 100, and an optional '*' is skipped.
    /// </summary>
    private KeyValuePair<string, float> ParseMacro(string macro)//Splitting string percentage into value e.g "12.34%Item" => Item, 0.1234f
    {
        int i = 0;
        int len = macro.Length;
        float perc = 1f;

        if (macro[i] == '.' || (macro[i] >= '0' && macro[i] <= '9'))
        {
            // Only digits and one dot are taken. Signs and exponents are not part of the number.
            while (i < len && (macro[i] >= '0' && macro[i] <= '9')) //add the signs in front
                i++;

            if (i < len && macro[i] == '.') //Fractions
                i++;
            while (i < len && (macro[i] >= '0' && macro[i] <= '9')) //Numbers after the dot - fractions
                i++;

            perc = float.Parse(macro.Substring(0, i), CultureInfo.InvariantCulture); //InvariantCulture for a dot since FR culture uses a comma

            if (i < len && macro[i] == '%')
            {
                ++i;
                perc /= 100f;
            }

            if (i < len && macro[i] == '*')
            {
                ++i;
            }
        }
        return new KeyValuePair<string, float>(i < len ? macro.Substring(i) : null, perc);
    }

    public override string ToString()
    {
        string ret = "";
        foreach(KeyValuePair<string, RandomExpr> kv in macros)
        {
                ret += "Macro '" + kv.Key + "':\n";
        }
        return ret;
    }

    //Macro group resolveing methods
    public string GetRandom(string group)
    {
        RandomExpr value;
        if (macros.TryGetValue(group, out value))
            return value.Random();

        // An unknown group name is returned unchanged, so direct object names work without a
        // group.
        return group;
    }
}
