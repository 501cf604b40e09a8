/*
 * Opens a URL in a UniWebView that is shown below a title bar once loading succeeds, and destroys
 * both the view and this object when the page asks to close or the return button is pressed.
 */
using UnityEngine;
using UnityEngine.UI;

public class WebView : MonoBehaviour
{
    UniWebView _webView;
    bool _webViewReady = false;
    public Text TitleText;
    public GameObject Loading;

    public bool fade { get; set; }

    public int transitionEdge { get; set; }

    /// <summary>
    /// Must be called before OnReturnButtonClicked, which uses the view created here.
    /// </summary>
    public void Load(string url)
    {
        _webView = CreateWebView();
        _webView.Load(url);
    }

    public void OnReturnButtonClicked()
    {
        Loading.gameObject.SetActive(false);
        _webView.Hide(false, 0, 0.4f, null);
        _webView.HideToolBar(true);
        Destroy(gameObject);
        Destroy(_webView);
    }

    UniWebView CreateWebView()
    {
        // Reuses a scene object named WebView if one exists, but adds a new component on each
        // call.
        GameObject webViewObject = GameObject.Find("WebView");
        if (webViewObject == null)
        {
            webViewObject = new GameObject("WebView");
        }
        var webView = webViewObject.AddComponent<UniWebView>();
        webView.OnLoadComplete += (view, success, errorMessage) =>
        {
            if (success)
            {
                Loading.gameObject.SetActive(false);
                // Top inset scales 100 units of a 720-high layout to the screen, e.g. 150 px on a
                // 1080-high screen.
                float titleHeight = (float)100 * Screen.height / 720;
                _webView.insets = new UniWebViewEdgeInsets((int)titleHeight, 0, 0, 0);
                _webView.Show(false, 0, 0.4f, null);
            }
            else
            {
                Loading.gameObject.SetActive(false);
                Debug.LogError("Loading failed: " + errorMessage);
            }
        };

        webView.OnWebViewShouldClose += view =>
        {
            Loading.gameObject.SetActive(false);
            webView.Hide(false, 0, 0.4f, null);
            webView.HideToolBar(true);
            Destroy(this.gameObject);
            Destroy(webView);
            return false;
        };

        return webView;
    }
}
