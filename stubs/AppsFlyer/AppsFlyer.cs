// Stand-in for the AppsFlyer plugin: nothing is sent; each event is logged with its values. The
// dev key is taken but not printed.
using System.Collections.Generic;
using UnityEngine;

public static class AppsFlyer
{
    public static void setAppsFlyerKey(string key)
    {
        Debug.Log("AppsFlyer: key set");
    }

    public static void trackRichEvent(string eventName, Dictionary<string, string> eventValues)
    {
        List<string> values = new List<string>();
        foreach (KeyValuePair<string, string> pair in eventValues)
        {
            values.Add(pair.Key + "=" + pair.Value);
        }
        Debug.Log("AppsFlyer: event " + eventName + " {" + string.Join(", ", values) + "}");
    }
}
