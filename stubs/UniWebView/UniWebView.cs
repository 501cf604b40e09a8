// Plain stand-in for the UniWebView plug-in: there is no web view on this machine, so a load
// reports failure, Show/Hide only finish, and the back key asks whether the view may close.
using System;
using UnityEngine;

public struct UniWebViewEdgeInsets
{
    public int top;
    public int left;
    public int bottom;
    public int right;

    public UniWebViewEdgeInsets(int top, int left, int bottom, int right)
    {
        this.top = top;
        this.left = left;
        this.bottom = bottom;
        this.right = right;
    }
}

public enum UniWebViewTransitionEdge
{
    None = 0,
    Top,
    Left,
    Bottom,
    Right
}

public class UniWebView : MonoBehaviour
{
    public delegate void LoadCompleteDelegate(UniWebView webView, bool success, string errorMessage);

    public delegate bool WebViewShouldCloseDelegate(UniWebView webView);

    public event LoadCompleteDelegate OnLoadComplete;

    public event WebViewShouldCloseDelegate OnWebViewShouldClose;

    public UniWebViewEdgeInsets insets { get; set; }

    public void Load(string url)
    {
        Debug.Log("UniWebView: no web view on this machine for " + url);
        if (OnLoadComplete != null)
        {
            OnLoadComplete(this, false, "no web view on this machine");
        }
    }

    public void Show(bool fade, UniWebViewTransitionEdge direction, float duration, Action finishAction)
    {
        if (finishAction != null)
        {
            finishAction();
        }
    }

    public void Hide(bool fade, UniWebViewTransitionEdge direction, float duration, Action finishAction)
    {
        if (finishAction != null)
        {
            finishAction();
        }
    }

    public void HideToolBar(bool animate)
    {
    }

    /// The back key of the device: asks the page's owner whether the view may close.
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape) && OnWebViewShouldClose != null && OnWebViewShouldClose(this))
        {
            Destroy(this);
        }
    }
}
