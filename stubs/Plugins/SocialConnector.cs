// Stand-in for the SocialConnector plug-in (the native share sheet): no sheet opens; the last share is kept
// in static fields a test reads.
public static class SocialConnector
{
    public enum ServiceType { TWITTER, LINE }

    public static ServiceType lastService;
    public static string lastText, lastUrl, lastImagePath;

    public static void PostMessage(ServiceType service, string text, string url = null, string imagePath = null)
    {
        lastService = service;
        lastText = text;
        lastUrl = url;
        lastImagePath = imagePath;
    }
}
