// Stand-in for AppsFlyer (the AppsFlyer tracking plugin, not rebuilt): keeps the app id and the init calls in memory.
using System.Collections.Generic;

public static class AppsFlyer
{
    public static string AppId { get; private set; }
    public static readonly List<string> Events = new List<string>();
    public static void setAppID(string appleAppId) => AppId = appleAppId;
    public static void init(string devKey, string callbackObject) => Events.Add("init:" + devKey + ":" + callbackObject);
}
