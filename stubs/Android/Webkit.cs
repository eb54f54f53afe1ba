// Stand-in for Android.Webkit: a web view that keeps its settings, chrome client, history and the
// scripts it runs, and loads http(s) pages only while the phone is online.
namespace Android.Webkit
{
    public class WebSettings : Java.Lang.Object
    {
        public bool JavaScriptEnabled { get; set; }
        public bool MediaPlaybackRequiresUserGesture { get; set; } = true;
        public bool DomStorageEnabled { get; set; }
        public bool DatabaseEnabled { get; set; }
        public bool AppCacheEnabled { get; private set; }

        public void SetAppCacheEnabled(bool flag) => AppCacheEnabled = flag;
    }

    public class WebView : Java.Lang.Object
    {
        readonly List<string> history = [];
        int index = -1;

        public WebSettings Settings { get; } = new();
        public WebChromeClient WebChromeClient { get; private set; }
        public string Url => index < 0 ? null : history[index];
        /// <summary>The scripts run in the page now showing.</summary>
        public List<string> Scripts { get; } = [];

        // What MAUI's web view client hears: a navigation about to start (true cancels it), and its end.
        internal Func<string, bool> Navigating;
        internal Action<string, bool> Navigated;

        public void SetWebChromeClient(WebChromeClient client) => WebChromeClient = client;

        public void LoadUrl(string url)
        {
            if (Navigating?.Invoke(url) == true)
                return;
            Phone.Post(() => Load(url, () =>
            {
                history.RemoveRange(index + 1, history.Count - index - 1);
                history.Add(url);
                index++;
            }));
        }

        public void Reload() => Phone.Post(() => Load(Url, null));

        public bool CanGoBack() => index > 0;

        public void GoBack() => Phone.Post(() => Load(history[index - 1], () => index--));

        public void EvaluateJavascript(string script, IValueCallback resultCallback)
        {
            // Android runs the script and passes its result to the callback. This stub only
            // records the script and never calls resultCallback.
            if (Settings.JavaScriptEnabled)
                Scripts.Add(script);
        }

        void Load(string url, Action moveInHistory)
        {
            if (Navigated == null || url == null)
                return;
            // Nothing is fetched: a URL counts as loaded only while the phone is online and only
            // with an http or https scheme. Android's WebView also loads file:, data: and other
            // URLs.
            bool loaded = Phone.Online && (url.StartsWith("http://") || url.StartsWith("https://"));
            if (loaded)
            {
                moveInHistory?.Invoke();
                Scripts.Clear();
            }
            Phone.Show(loaded ? $"page loaded: {url}" : $"page failed: {url}");
            Navigated(url, loaded);
        }
    }

    public interface IValueCallback
    {
        void OnReceiveValue(object value);
    }

    public class PermissionRequest(string[] resources) : Java.Lang.Object
    {
        public string[] GetResources() => resources;

        public void Grant(string[] granted) => Phone.Show("page granted: " + string.Join(" ", granted));

        public void Deny() => Phone.Show("page denied: " + string.Join(" ", resources));
    }

    public class WebChromeClient : Java.Lang.Object
    {
        public virtual void OnPermissionRequest(PermissionRequest request) => request.Deny();

        public virtual bool OnShowFileChooser(WebView webView, IValueCallback filePathCallback, FileChooserParams fileChooserParams) => false;

        public class FileChooserParams : Java.Lang.Object
        {
            public ChromeFileChooserMode Mode { get; init; }
        }
    }

    public enum ChromeFileChooserMode { Open = 0, OpenMultiple = 1 }

    public class CookieManager : Java.Lang.Object
    {
        public static CookieManager Instance { get; } = new();

        public bool AcceptCookie { get; private set; }
        public HashSet<WebView> ThirdPartyCookies { get; } = [];
        public int Flushes { get; private set; }

        public void SetAcceptCookie(bool accept) => AcceptCookie = accept;

        public void SetAcceptThirdPartyCookies(WebView webview, bool accept)
        {
            if (accept)
                ThirdPartyCookies.Add(webview);
            else
                ThirdPartyCookies.Remove(webview);
        }

        public void Flush() => Flushes++;
    }
}
