// Stand-in for the AppsFlyer Unity plugin (v4 static API, global namespace), a tracking SDK: calls
// are only logged, nothing is sent.
using System.Collections.Generic;
using UnityEngine;

public static class AppsFlyer
{
    public static void setIsDebug(bool shouldEnable)
    {
    }

    public static void init(string devKey)
    {
        Debug.Log("AppsFlyer.init");
    }

    public static void setAppID(string appleAppId)
    {
    }

    public static void trackRichEvent(string eventName, Dictionary<string, string> eventValues)
    {
        Debug.Log("AppsFlyer.trackRichEvent " + eventName);
    }
}
