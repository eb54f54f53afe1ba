// Stand-in for MAUI's Android layer: the application and activity that host the app, the WebView
// handler, and Essentials' Android parts (dispatcher, connectivity, launcher, alerts) on the phone.
using System.Reflection;
using Android;
using Android.OS;
using Android.Runtime;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Internals;
using Microsoft.Maui.Dispatching;
using Microsoft.Maui.Handlers;
using Microsoft.Maui.Hosting;
using Microsoft.Maui.Networking;
using Microsoft.Maui.ApplicationModel;

namespace Microsoft.Maui
{
    public abstract class MauiApplication(nint handle, JniHandleOwnership ownership) : Android.App.Application(handle, ownership)
    {
        public static MauiApplication Current { get; private set; }
        public IServiceProvider Services { get; private set; }
        public IApplication Application { get; private set; }

        protected abstract MauiApp CreateMauiApp();

        /// <summary>
        /// Unlike MAUI, this stub's OnCreate also installs the phone's dispatcher, connectivity and
        /// launcher through non-public static setters found by reflection. It also wraps the
        /// services so that alerts reach the phone.
        /// </summary>
        public override void OnCreate()
        {
            Current = this;
            DispatcherProvider.SetCurrent(new PhoneDispatcher());
            Phone.Connectivity = new PhoneConnectivity();
            SetInternal(typeof(Connectivity), "SetCurrent", Phone.Connectivity);
            SetInternal(typeof(Launcher), "SetDefault", new PhoneLauncher());
            var mauiApp = CreateMauiApp();
            Services = new PhoneServices(mauiApp.Services);
            Application = Services.GetRequiredService<IApplication>();
            base.OnCreate();
        }

        static void SetInternal(Type type, string setter, object implementation) =>
            type.GetMethod(setter, BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, [implementation]);
    }

    /// <summary>Shows the application's window, with handlers joined down to the page's WebView.</summary>
    public class MauiAppCompatActivity : Android.App.Activity
    {
        IWindow window;

        /// <summary>
        /// MAUI gives every element of the window a handler. This stub attaches handlers only to
        /// the window, the shell, the page of the shell's current content and that page's WebViews,
        /// so any other page or element has none.
        /// </summary>
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            var context = new MauiContext(MauiApplication.Current.Services);
            window = MauiApplication.Current.Application.CreateWindow(new ActivationState(context));
            var shell = (Shell)((Controls.Window)window).Page;
            Attach((Element)window, new ElementStandIn(), context);
            Attach(shell, new ViewStandIn(), context);
            var page = (Page)((IShellContentController)shell.CurrentItem.CurrentItem.CurrentItem).GetOrCreateContent();
            Attach(page, new ViewStandIn(), context);
            foreach (var webView in page.GetVisualTreeDescendants().OfType<Controls.WebView>())
                Attach(webView, new WebViewHandler(), context);
        }

        public override void OnBackPressed()
        {
            if (!window.BackButtonClicked())
                base.OnBackPressed();
        }

        protected override void OnDestroy()
        {
            window.Destroying();
            base.OnDestroy();
        }

        static void Attach(Element element, IElementHandler handler, IMauiContext context)
        {
            handler.SetMauiContext(context);
            element.Handler = handler;
        }
    }

    sealed class ElementStandIn() : ElementHandler<IElement, object>(new PropertyMapper<IElement, ElementStandIn>(), new CommandMapper<IElement, ElementStandIn>())
    {
        protected override object CreatePlatformElement() => new();
    }

    sealed class ViewStandIn() : ViewHandler<IView, object>(new PropertyMapper<IView, ViewStandIn>())
    {
        protected override object CreatePlatformView() => new();
    }

    public class WebViewHandler() : ViewHandler<IWebView, Android.Webkit.WebView>(Mapper, Commands), IWebViewDelegate
    {
        public static readonly PropertyMapper<IWebView, WebViewHandler> Mapper = new()
        {
            [nameof(IWebView.Source)] = (handler, view) => view.Source?.Load(handler),
        };

        public static readonly CommandMapper<IWebView, WebViewHandler> Commands = new()
        {
            [nameof(IWebView.Reload)] = (handler, view, arg) => handler.PlatformView.Reload(),
            [nameof(IWebView.GoBack)] = (handler, view, arg) => handler.PlatformView.GoBack(),
            [nameof(IWebView.EvaluateJavaScriptAsync)] = (handler, view, arg) =>
            {
                // MAUI hands back the script's result. This stub always completes the request with
                // null.
                var request = (EvaluateJavaScriptAsyncRequest)arg;
                handler.PlatformView.EvaluateJavascript(request.Script, null);
                request.SetResult(null);
            },
        };

        protected override Android.Webkit.WebView CreatePlatformView() => new();

        protected override void ConnectHandler(Android.Webkit.WebView platformView)
        {
            platformView.Navigating = url => VirtualView.Navigating(WebNavigationEvent.NewPage, url);
            platformView.Navigated = (url, loaded) =>
            {
                VirtualView.CanGoBack = platformView.CanGoBack();
                VirtualView.Navigated(WebNavigationEvent.NewPage, url, loaded ? WebNavigationResult.Success : WebNavigationResult.Failure);
            };
        }

        protected override void DisconnectHandler(Android.Webkit.WebView platformView)
        {
            platformView.Navigating = null;
            platformView.Navigated = null;
        }

        public void LoadUrl(string url) => PlatformView.LoadUrl(url);

        /// <summary>
        /// MAUI's handler loads HTML strings; this one throws instead.
        /// </summary>
        public void LoadHtml(string html, string baseUrl) => throw new NotSupportedException("the app loads URLs only");
    }

    /// <summary>The phone's main thread: code that runs on it runs at once; dispatched work waits in its looper.</summary>
    sealed class PhoneDispatcher : IDispatcherProvider, IDispatcher
    {
        public bool IsDispatchRequired => false;

        public IDispatcher GetForCurrentThread() => this;

        public bool Dispatch(Action action)
        {
            Phone.Post(action);
            return true;
        }

        /// <summary>
        /// The delay is ignored, and the action joins the looper queue like any other, unlike
        /// MAUI's dispatcher, which waits first. CreateTimer throws where MAUI returns a timer.
        /// </summary>
        public bool DispatchDelayed(TimeSpan delay, Action action) => Dispatch(action);

        public IDispatcherTimer CreateTimer() => throw new NotSupportedException("the phone's looper has no clock");
    }

    sealed class PhoneConnectivity : IConnectivity
    {
        public NetworkAccess NetworkAccess => Phone.Online ? NetworkAccess.Internet : NetworkAccess.None;
        public IEnumerable<ConnectionProfile> ConnectionProfiles => Phone.Online ? [ConnectionProfile.WiFi] : [];
        public event EventHandler<ConnectivityChangedEventArgs> ConnectivityChanged;

        internal void Changed() => ConnectivityChanged?.Invoke(this, new(NetworkAccess, ConnectionProfiles));
    }

    /// <summary>The phone has a dialer for tel: and a browser for http(s); no app opens anything else.</summary>
    sealed class PhoneLauncher : ILauncher
    {
        public Task<bool> CanOpenAsync(Uri uri) => Task.FromResult(AppFor(uri) != null);

        public Task<bool> OpenAsync(Uri uri)
        {
            string app = AppFor(uri) ?? throw new InvalidOperationException($"No Activity found to handle Intent {{ act=android.intent.action.VIEW dat={uri} }}");
            Phone.Show($"{app} opened: {uri}");
            return Task.FromResult(true);
        }

        public Task<bool> OpenAsync(OpenFileRequest request) => throw new NotSupportedException("the phone opens no files");

        public async Task<bool> TryOpenAsync(Uri uri) => await CanOpenAsync(uri) && await OpenAsync(uri);

        static string AppFor(Uri uri) => uri.Scheme switch { "tel" => "dialer", "http" or "https" => "browser", _ => null };
    }

    /// <summary>The app's services, and the phone's alert dialog under the key that DisplayAlert asks for.</summary>
    sealed class PhoneServices(IServiceProvider services) : IKeyedServiceProvider
    {
        public object GetService(Type serviceType) => services.GetService(serviceType);

        public object GetKeyedService(Type serviceType, object serviceKey) =>
            serviceKey is "Microsoft.Maui.Controls.DisplayAlert"
                ? (Func<Page, AlertArguments, Task<bool>>)ShowAlert
                : ((IKeyedServiceProvider)services).GetKeyedService(serviceType, serviceKey);

        public object GetRequiredKeyedService(Type serviceType, object serviceKey) =>
            GetKeyedService(serviceType, serviceKey) ?? throw new InvalidOperationException($"No service for type '{serviceType}' has been registered.");

        static Task<bool> ShowAlert(Page page, AlertArguments alert)
        {
            Phone.Show($"alert: {alert.Title}: {alert.Message} [{alert.Cancel}]");
            // MAUI's alert waits for the user's choice. This one returns false at once, as if
            // cancel were tapped.
            return Task.FromResult(false);
        }
    }
}

namespace Microsoft.Maui.ApplicationModel
{
    public static class PlatformStandIn
    {
        internal static Android.App.Activity currentActivity;

        extension(Platform)
        {
            /// <summary>The activity in front, set when it is created and cleared when it is destroyed.</summary>
            public static Android.App.Activity CurrentActivity => currentActivity;
        }
    }
}
