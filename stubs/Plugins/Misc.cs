// Stand-ins for three small plug-ins: GoogleAnalyticsV4 (records the screens logged), UniVersionManager
// (the app version, as the engine stand-in's Application.version) and ClipBoard (keeps the copied text).
using System.Collections.Generic;
using UnityEngine;

public class GoogleAnalyticsV4
{
    public static readonly GoogleAnalyticsV4 instance = new GoogleAnalyticsV4();
    public readonly List<string> screens = new List<string>();
    public void LogScreen(string title) => screens.Add(title);
}

public static class UniVersionManager
{
    public static string GetVersion() => Application.version;
}

public static class ClipBoard
{
    public static string text;
    public static void ExportString(string s) => text = s;
}
