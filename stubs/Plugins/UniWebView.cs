// Stand-in for the UniWebView plug-in (global namespace): an in-game browser view. No page is
// fetched or drawn; the view records what it was asked to load (url, or the HTML and its base),
// reports each load finished through OnLoadComplete on the next frame, keeps its shown state,
// and asks InsetsForScreenOreitation for its insets when shown, as the plug-in does.
// The plug-in's own enums are defined here too: the view's members take them, and a library
// cannot reach types of the game assembly (so src/DataStructs.cs, which holds only these two
// enums, stays out of the game's build).
using System.Collections.Generic;
using UnityEngine;

public enum UniWebViewTransitionEdge { None, Top, Left, Bottom, Right }

public enum UniWebViewOrientation { Portrait, LandScape }

public class UniWebViewEdgeInsets
{
    public int top, left, bottom, right;

    public UniWebViewEdgeInsets(int aTop, int aLeft, int aBottom, int aRight)
    {
        top = aTop;
        left = aLeft;
        bottom = aBottom;
        right = aRight;
    }

    public override string ToString() => $"[EdgeInsets: top={top}, left={left}, bottom={bottom}, right={right}]";
}

public class UniWebView : MonoBehaviour
{
    public delegate void LoadCompleteDelegate(UniWebView webView, bool success, string errorMessage);
    public delegate UniWebViewEdgeInsets InsetsForScreenOrientationDelegate(UniWebView webView, UniWebViewOrientation orientation);

    public event LoadCompleteDelegate OnLoadComplete;
    public event InsetsForScreenOrientationDelegate InsetsForScreenOreitation;

    public string url;
    public readonly List<string> scripts = new List<string>();

    public string html { get; private set; }
    public string baseUrl { get; private set; }
    public bool isShown { get; private set; }
    public bool useWideViewPort { get; private set; }
    public Color backgroundColor { get; private set; } = Color.white;
    public UniWebViewEdgeInsets insets { get; private set; } = new UniWebViewEdgeInsets(0, 0, 0, 0);

    public void Load() => Load(url);

    public void Load(string aUrl)
    {
        url = aUrl;
        html = null;
        baseUrl = null;
        Debug.Log("[UniWebView] load " + aUrl);
        Finished();
    }

    public void LoadHTMLString(string htmlString, string baseUrl = null)
    {
        html = htmlString;
        this.baseUrl = baseUrl;
        Finished();
    }

    // Loads end on the next frame, without error: there is no page to fail.
    void Finished() => EngineLoop.Post(() => { if (this != null) OnLoadComplete?.Invoke(this, true, null); });

    public void Show(bool fade = false, UniWebViewTransitionEdge direction = UniWebViewTransitionEdge.None, float duration = 0.4f)
    {
        isShown = true;
        var handler = InsetsForScreenOreitation;
        if (handler != null) insets = handler(this, Screen.width > Screen.height ? UniWebViewOrientation.LandScape : UniWebViewOrientation.Portrait);
    }

    public void Hide(bool fade = false, UniWebViewTransitionEdge direction = UniWebViewTransitionEdge.None, float duration = 0.4f) =>
        isShown = false;

    public void SetBackgroundColor(Color color) => backgroundColor = color;

    public void SetUseWideViewPort(bool use) => useWideViewPort = use;

    public void AddJavaScript(string javaScript) => scripts.Add(javaScript);

    public void EvaluatingJavaScript(string javaScript) => Debug.Log("[UniWebView] evaluate " + javaScript);

    public void CleanCookie(string key = null) { }

    void OnDestroy() => isShown = false;
}
