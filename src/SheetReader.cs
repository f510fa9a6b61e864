/*
 * Turns sheet JSON into calls on a sheet target: the first row of "values" goes to SetColumnNames
 * and each later row goes to AddRow, in order. GetWWW finds the JSON, and because the online path
 * falls back to offline, it always reads a local streaming-assets file. A RESOURCE_EXHAUSTED error
 * opens a retry/cancel popup, while other errors and unreadable text load nothing.
 */
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;
using System.IO;
using System;

public static class SheetReader
{
    //https://developers.google.com/sheets/api/reference/limits
    //https://support.google.com/firebase/answer/7313640?hl=en

    public static void LoadSheet(string sheet, ISheetTarget targetSheet)
    {
        // If the JSON root is not an object, the 'as' cast gives null, which LoadSheetFromJSON
        // logs and ignores.
        IDictionary<string, object> json = Spine.Json.Deserialize(new StringReader(sheet)) as IDictionary<string, object>;
        LoadSheetFromJSON(targetSheet, json);
    }

    private static void LoadSheetFromJSON(ISheetTarget targetSheet, IDictionary<string, object> json)
    {
        if (json == null)
        {
            M.DM.Log("Could not read sheet: " + targetSheet);
            return;
        }

        if (json.ContainsKey("error"))
        {
            if ((json["error"] as IDictionary<string, object>)["status"].ToString() == "RESOURCE_EXHAUSTED")
            {
                // Retry reloads the data; cancel goes back to the main menu from gameplay.
                M.UI.confirmationPopup.Open(
                    () => {
                        M.DM.Reload();
                    },
                    () => {
                        M.MM.PlayContent(MainManager.ContentType.MainMenu, MainManager.ContentType.GamePlay, true);
                    },
                M.LANG["error_generic_title"], M.LANG["error_sheet"], M.LANG["try_again"], "CANCEL");
            }
            return;
        }

        IList<object> rows = json["values"] as IList<object>;
        if (rows.Count < 1)
            return;

        // The header goes first because the targets' AddRow methods rely on the column indices
        // found here.
        targetSheet.SetColumnNames(rows[0] as IList<object>);

        for (int i = 1; i < rows.Count; i++)
        {
            targetSheet.AddRow(rows[i] as IList<object>);
        }
    }

    #region www wrappers
    public static CustomWWW GetWWW(string document, string worksheet, bool forceOffline = false)
    {
        CustomWWW www = null;

        if (!C.IF_ONLINE_MODE || forceOffline)
        {
            www = GetWWWOffline(document, worksheet);
        }
        else
            www = GetWWWOnline(document, worksheet);

        return www;
    }

    public static CustomWWW GetWWWOnline(string document, string worksheet)
    {
        M.DM.LogWarning("Trying to load online sheets, but online sheets are not allowed through Scripting Define Symbols. Using offline shhets instead.");
        return GetWWWOffline(document, worksheet);
    }

    public static CustomWWW GetWWWOffline(string document, string worksheet)
    {
        // Builds the path <streaming assets>/document/worksheet.json.
        string url = Application.streamingAssetsPath + "/" + document + "/" + worksheet + ".json";

        CustomWWW customWWW = C.ReadFromFile(url);

        IDictionary<string, object> json = Spine.Json.Deserialize(new StringReader(customWWW.getData())) as IDictionary<string, object>;

        return customWWW;
    }

    #endregion

    #region Sheet target
    public static object ValueOrNull(this IList<object> list, int ix)
    {
        // Returns an empty string, not null, for an out-of-range index, so callers can call
        // ToString on the result directly.
        if (list.Count <= ix || ix < 0)
            return "";
        return list[ix];
    }

    public static object ValueOrNull(this object[] array, int ix)
    {
        if (array.Length <= ix)
            return "";
        return array[ix];
    }

    public static string ReduceWhiteSpaces(string myString)
    {
        myString = myString.Trim();
        // Collapses each run of whitespace, newlines included, to one space: "  a \n  b " becomes
        // "a b".
        myString = Regex.Replace(myString, @"\s+", " ");
        return myString;
    }

    public static string[] BuildArrayOfStrings(IList<object> row, int columnIndex)
    {
        string str = SheetReader.ValueOrNull(row, columnIndex).ToString();
        str = ReduceWhiteSpaces(str);

        if (str == "")
            return new string[] { };

        // After ReduceWhiteSpaces only single spaces remain, so the split gives one entry per
        // word; a blank cell gives an empty array.
        string[] strArray = str.Split(new char[] { '\n', ' ' });
        return strArray;
    }
    #endregion
}
