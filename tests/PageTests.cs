/*
 * These tests cover the main page's WebView. They check the offline layout and held-back links,
 * failed loads and retry, the WebView settings, the scripts run after a load and the cookie
 * flushes, and how tel and external links are handed to other apps. They also cover back
 * navigation and the detaching of the page when the app closes.
 */
using Android.Webkit;
using OBRINOR;
using Xunit;

public class PageTests
{
    /// <summary>
    /// The offline layout shows this text, so the tests look for it on screen.
    /// </summary>
    const string NoInternet = "اتصال اینترنت قطع شده!";

    public PageTests() => Handset.Boot(typeof(MainPage).Assembly);

    [Fact]
    public void OfflineStart_ShowsTheOfflineLayoutUntilTheNetworkReturns()
    {
        Handset.Do("offline");
        // With no web history, back leaves the app, so the start that follows relaunches it while
        // offline.
        Handset.Do("back");

        Assert.Contains(NoInternet, Handset.Do("start"));
        Handset.Do("retry");
        // A retry while still offline keeps the offline layout.
        Assert.Contains(NoInternet, Handset.Do("screen"));
        // When the network returns, the home page loads without a retry.
        Assert.Equal("page loaded: https://shop.example\n", Handset.Do("online"));
        Assert.Contains("web page: https://shop.example", Handset.Do("screen"));
    }

    [Fact]
    public void LinkTappedOffline_IsHeldBackAndLoadedWhenTheNetworkReturns()
    {
        Handset.Do("offline");

        // A tap while offline prints nothing, and the link waits until the network returns; it
        // then loads instead of the home page.
        Assert.Equal("", Handset.Do("tap https://shop.example/cart"));
        Assert.Contains(NoInternet, Handset.Do("screen"));
        Assert.Equal("page loaded: https://shop.example/cart\n", Handset.Do("online"));
    }

    [Fact]
    public void FailedLoad_ShowsTheOfflineLayout_AndRetryReloadsThePage()
    {
        // Loading a mailto link fails, which brings up the offline layout even though the network
        // is up.
        Assert.Equal("page failed: mailto:shop@example.com\n", Handset.Do("tap mailto:shop@example.com"));
        Assert.Contains(NoInternet, Handset.Do("screen"));

        // Retry loads the home page, not the link that failed.
        Assert.Equal("page loaded: https://shop.example\n", Handset.Do("retry"));
        Assert.DoesNotContain(NoInternet, Handset.Do("screen"));
    }

    [Fact]
    public void AttachedWebView_IsSetUp_AndEachLoadRunsTheThreeScriptsAndFlushesCookies()
    {
        var web = Handset.Web;
        var cookies = CookieManager.Instance;
        Assert.True(web.Settings.JavaScriptEnabled && web.Settings.DomStorageEnabled && web.Settings.DatabaseEnabled && web.Settings.AppCacheEnabled);
        Assert.False(web.Settings.MediaPlaybackRequiresUserGesture);
        Assert.IsType<MyWebChromeClient>(web.WebChromeClient);
        Assert.True(cookies.AcceptCookie);
        Assert.Contains(web, cookies.ThirdPartyCookies);

        // Flushes are counted before the tap, so only flushes caused by the tap make the count
        // grow.
        int flushes = cookies.Flushes;
        Handset.Do("tap https://shop.example/product");

        // Exactly three scripts must run, in this order.
        Assert.Collection(web.Scripts,
            script => Assert.Contains("Mobile-header", script),
            script => Assert.Contains("scrollIntoView", script),
            script => Assert.Contains("topSuggestionsSlider-link", script));
        Assert.True(cookies.Flushes > flushes);
    }

    [Fact]
    public void TelAndExternalLinks_OpenTheirApps_AndALinkNoAppOpensShowsTheAlert()
    {
        Assert.Equal("dialer opened: tel:0211234567\n", Handset.Do("tap tel:0211234567"));
        Assert.Equal("browser opened: https://partner.example/offer\n", Handset.Do("tap external:https://partner.example/offer"));
        // When no app can open the link, the alert shows the exception message after the Persian
        // prefix.
        Assert.StartsWith("alert: خطا: امکان باز کردن لینک وجود ندارد: No Activity found", Handset.Do("tap external:market://details"));
        // None of these links changes the WebView's own page.
        Assert.Equal("https://shop.example", Handset.Web.Url);
    }

    [Fact]
    public void Back_StepsThroughTheWebHistory_ThenLeavesTheApp()
    {
        Handset.Do("tap https://shop.example/product");

        // One page is in the history: the first back returns to the home page, and the second
        // closes the app.
        Assert.Equal("page loaded: https://shop.example\n", Handset.Do("back"));
        Assert.Equal("app closed\n", Handset.Do("back"));
    }

    [Fact]
    public void Leaving_DetachesThePageFromTheNetworkAndTheWebView()
    {
        // The view is kept before closing because its handler and source are checked afterwards.
        var webView = Handset.Page.FindByName<Microsoft.Maui.Controls.WebView>("MyWebView");
        Handset.Do("offline");
        int flushes = CookieManager.Instance.Flushes;

        Assert.Equal("app closed\n", Handset.Close());
        // The network returns after the app has closed, and the test passes only if this throws
        // nothing.
        Handset.Do("online");

        Assert.True(CookieManager.Instance.Flushes > flushes);
        Assert.Null(webView.Handler);
        Assert.Null(webView.Source);
    }
}
