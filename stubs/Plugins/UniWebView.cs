// Stand-in for the UniWebView plug-in (a native in-app web view) and its UniWebViewHelper and
// UniWebViewEdgeInsets: nothing is drawn; Load fetches the page for real through the engine stand-in's WWW
// (HttpClient to this machine and file://; any other host fails at once as on an offline device), and
// OnLoadComplete is raised on a later frame. url and shown are what a test reads.
using UnityEngine;

public class UniWebView : MonoBehaviour
{
    public delegate void LoadCompleteDelegate(UniWebView webView, bool success, string errorMessage);
    public event LoadCompleteDelegate OnLoadComplete;

    public UniWebViewEdgeInsets insets = new UniWebViewEdgeInsets(0, 0, 0, 0);
    public bool zoomEnable, backButtonEnable = true, autoShowWhenLoadComplete, loadOnStart;
    public string url;
    public bool shown;

    WWW loading;

    // Page layout and cache belong to the native view; there is none here.
    public void SetLoadWithOverviewMode(bool use) { }
    public void SetUseWideViewPort(bool use) { }
    public void CleanCache() { }

    public void Load(string aUrl)
    {
        url = aUrl;
        loading = new WWW(aUrl);
    }

    public void Show() => shown = true;
    public void Hide() => shown = false;

    void Update()
    {
        if (loading == null || !loading.isDone) return;
        string error = loading.error;
        loading = null;
        if (error == null && autoShowWhenLoadComplete) Show();
        OnLoadComplete?.Invoke(this, error == null, error);
    }
}

public static class UniWebViewHelper
{
    public static int screenWidth => Screen.width;
    public static int screenHeight => Screen.height;
}

public class UniWebViewEdgeInsets
{
    public int top, left, bottom, right;
    public UniWebViewEdgeInsets(int aTop, int aLeft, int aBottom, int aRight)
    {
        top = aTop; left = aLeft; bottom = aBottom; right = aRight;
    }
}
