using Android.Webkit;
using Microsoft.Maui.Controls;
using System;

namespace OBRINOR;

public partial class MainPage : ContentPage
{
    /// <summary>
    /// Reused on retry and reconnect; overwritten on every navigation except tel: and external:
    /// links.
    /// </summary>
    private string _lastRequestedUrl = "https://shop.example";
    /// <summary>
    /// Starts true and turns false on an offline start, so coming online after it, or after a later
    /// drop, triggers the automatic reload.
    /// </summary>
    private bool _internetPreviouslyAvailable = true;
    private bool _isFirstLoad = true;

    public MainPage()
    {
        InitializeComponent();

        // Configure WebView correctly for cookies and WebView settings
        MyWebView.HandlerChanged += (s, e) =>
        {
            try
            {
                // The native WebView exists only once the handler is attached, so settings wait
                // for HandlerChanged.
                if (MyWebView.Handler?.PlatformView is Android.Webkit.WebView nativeWebView)
                {
                    //Configure Cookie Manager
                    var cookieManager = CookieManager.Instance;
                    cookieManager.SetAcceptCookie(true);
                    // Third-party cookies are per WebView, so they need the native instance rather
                    // than the shared manager alone.
                    cookieManager.SetAcceptThirdPartyCookies(nativeWebView, true);

                    // Configure WebView settings
                    var settings = nativeWebView.Settings;
                    settings.JavaScriptEnabled = true;
                    settings.MediaPlaybackRequiresUserGesture = false;
                    settings.DomStorageEnabled = true; // Critical for sites using localStorage/sessionStorage

                    // Ensure SessionStorage/LocalStorage are enabled if needed explicitly (often same as DomStorage)
                    try
                    {
                        // These may be missing on newer Android versions; the empty catch keeps
                        // the other settings applied.
                        settings.DatabaseEnabled = true; // Also use as fallback (older Android APIs)
                        settings.SetAppCacheEnabled(true); // Browser cache can help
                    }
                    catch (Exception)
                    {
                    }

                    // Keep WebChromeClient and flush cookies
                    nativeWebView.SetWebChromeClient(new MyWebChromeClient());
                    // Flushing writes cookies to disk so logins survive an app kill.
                    cookieManager.Flush();
                }
            }
            catch (Exception)
            {
            }
        };

        // Runs before the connectivity handler is attached, so a change during startup is not seen
        // here.
        CheckInternetAndLoadWeb();
        Connectivity.Current.ConnectivityChanged += Connectivity_ConnectivityChanged;
    }

    // Manages initial loading and connection status display
    private void CheckInternetAndLoadWeb()
    {
        if (Connectivity.Current.NetworkAccess == NetworkAccess.Internet)
        {
            ShowWebView();

            // Ensure URL is loaded
            if (string.IsNullOrWhiteSpace(_lastRequestedUrl))
            {
                _lastRequestedUrl = "https://shop.example";
            }
            // Setting Source starts the load; Navigating and Navigated then manage the loading
            // indicator.
            MyWebView.Source = _lastRequestedUrl;
            _isFirstLoad = false;
        }
        else
        {
            ShowNoInternetMessage();
            _isFirstLoad = true; // Mark for first load when connection is restored
            _internetPreviouslyAvailable = false;
        }
    }

    // Correct visibility setting on main thread
    private void ShowWebView()
    {
        // Connectivity events can arrive off the UI thread, so view changes are posted to the main
        // thread.
        MainThread.BeginInvokeOnMainThread(() =>
        {
            MyWebView.IsVisible = true;
            NoInternetLayout.IsVisible = false;
            LoadingIndicator.IsVisible = true; // Usually true during load
            LoadingIndicator.IsRunning = true;
        });
    }

    private void ShowNoInternetMessage()
    {
        MainThread.BeginInvokeOnMainThread(() =>
        {
            MyWebView.IsVisible = false;
            NoInternetLayout.IsVisible = true;
            LoadingIndicator.IsVisible = false;
            LoadingIndicator.IsRunning = false;
        });
    }
    private async void WebView_Navigating(object sender, WebNavigatingEventArgs e)
    {
        //Open phone links in the same phone application
        if (!string.IsNullOrEmpty(e.Url) && e.Url.StartsWith("tel:", StringComparison.OrdinalIgnoreCase))
        {
            // Cancelling stops the WebView from trying to load a scheme it cannot open.
            e.Cancel = true;
            try
            {
                // Strips every "tel:", not just the prefix, then rebuilds the URI; "tel:123"
                // becomes "tel:123".
                var phoneNumber = e.Url.Replace("tel:", "");
                await Launcher.OpenAsync(new Uri($"tel:{phoneNumber}"));
            }
            catch (Exception ex)
            {
                await DisplayAlert("خطا", $"امکان برقراری تماس وجود ندارد: {ex.Message}", "باشه");
            }
            return;
        }
        //Open external links in the default browser
        if (!string.IsNullOrEmpty(e.Url) && e.Url.StartsWith("external:", StringComparison.OrdinalIgnoreCase))
        {
            e.Cancel = true;
            var externalUrl = e.Url.Replace("external:", "");
            try
            {
                await Launcher.OpenAsync(new Uri(externalUrl));
            }
            catch (Exception ex)
            {
                await DisplayAlert("خطا", $"امکان باز کردن لینک وجود ندارد: {ex.Message}", "باشه");
            }
            return;
        }

        // Keeps the previous value when Url is null, so retry never gets a null address.
        _lastRequestedUrl = e.Url ?? _lastRequestedUrl; // Save the URL being navigated to

        // Check internet before navigation
        if (Connectivity.Current.NetworkAccess != NetworkAccess.Internet)
        {
            ShowNoInternetMessage();
            // Cancelling keeps the WebView's current page so it is still there after reconnecting.
            e.Cancel = true;
            return;
        }

        // Show indicator on navigation start (optional but good UX)
        LoadingIndicator.IsVisible = true;
        LoadingIndicator.IsRunning = true;
    }

    private void WebView_Navigated(object sender, WebNavigatedEventArgs e)
    {
        LoadingIndicator.IsRunning = false;
        LoadingIndicator.IsVisible = false;

        // Any failed load shows the offline notice, even if the network itself is up.
        if (e.Result != WebNavigationResult.Success)
        {
            ShowNoInternetMessage();
            return;
        }

        try
        {
            // Hide unnecessary elements
            string hideCSS = @"
                    (function() {
                        var idsToHide = ['App-Download', 'Mobile-header', 'Mobile-footer', 'Desctop-footer'];
                        idsToHide.forEach(function(id) {
                            var el = document.getElementById(id);
                            if(el) { el.style.display = 'none'; }
                        });
                    })();";
            // The scripts run after each page load because the site rebuilds these elements on
            // every page; results are not awaited.
            MyWebView.EvaluateJavaScriptAsync(hideCSS);

            // Autoscroll for input fields
            string scrollScript = @"
                    (function() {
                        document.querySelectorAll('input, textarea').forEach(input => {
                            input.addEventListener('focus', function() {
                                setTimeout(() => {
                                    this.scrollIntoView({ behavior: 'smooth', block: 'center' });
                                }, 300);
                            });
                        });
                    })();";
            MyWebView.EvaluateJavaScriptAsync(scrollScript);


            // Handle suggestion slider links to open in external browser
            string openExternalScript = @"
                    (function() {
                        document.querySelectorAll('.topSuggestionsSlider-link').forEach(function(link) {
                            link.addEventListener('click', function(e) {
                                e.preventDefault();
                                window.location.href = 'external:' + this.href;
                            });
                        });
                    })();";
            MyWebView.EvaluateJavaScriptAsync(openExternalScript);

        }
        catch (Exception)
        {
        }
        // Flush cookies
        try { CookieManager.Instance.Flush(); } catch { }
    }

    private async void RetryButton_Clicked(object sender, EventArgs e)
    {
        // Only act if internet is available
        if (Connectivity.Current.NetworkAccess == NetworkAccess.Internet)
        {
            ShowWebView(); // Show web view and hide error message, start loading indicator

            // Prefer Reload() to maintain session state and history
            // If initial load failed, Source might be null, use _lastRequestedUrl instead
            if (MyWebView.Source == null || string.IsNullOrEmpty(_lastRequestedUrl))
            {
                MyWebView.Source = "https://shop.example";
            }
            else
            {
                try
                {
                    // Reload keeps history and session, unlike setting Source again.
                    MyWebView.Reload(); // Reload current page
                }
                catch
                {
                    // Fallback if Reload() fails
                    MyWebView.Source = _lastRequestedUrl;
                }
            }
            // The LoadingIndicator will be set to false by the WebView_Navigated event
        }
        else
        {
            ShowNoInternetMessage(); // Show error if still no internet
        }
    }
    protected override bool OnBackButtonPressed()
    {
        try
        {
            // Walks back through site history before letting the back button leave the page.
            if (MyWebView.CanGoBack)
            {
                MyWebView.GoBack();
                return true;
            }
        }
        catch { }
        return base.OnBackButtonPressed();
    }



    private void Connectivity_ConnectivityChanged(object sender, ConnectivityChangedEventArgs e)
    {
        // Internet status has changed
        bool internetAvailable = e.NetworkAccess == NetworkAccess.Internet;

        MainThread.BeginInvokeOnMainThread(() =>
        {
            // Acts only on a change from offline to online, so repeated online events do not
            // reload the page again.
            if (internetAvailable && !_internetPreviouslyAvailable)
            {
                // Internet has just returned. If we have a URL, reload it.
                if (!string.IsNullOrEmpty(_lastRequestedUrl))
                {
                    ShowWebView(); // Restore WebView visibility
                    MyWebView.Source = _lastRequestedUrl; // Reload previous URL
                }
                // Else: If internet returns without a URL, manual retry button must be used
            }
            // Updated on the main thread so it stays in order with the check above.
            _internetPreviouslyAvailable = internetAvailable; // Save for next check
        });
    }
    protected override void OnDisappearing()
    {
        base.OnDisappearing();
        // Detaching prevents callbacks to a page whose WebView handler is disconnected below.
        Connectivity.Current.ConnectivityChanged -= Connectivity_ConnectivityChanged;
        try { CookieManager.Instance.Flush(); } catch { }
        try { MyWebView.Handler?.DisconnectHandler(); } catch { }
        MyWebView.Source = null;
    }
}
