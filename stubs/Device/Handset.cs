// Stand-in for the phone the app runs on: it installs and boots the app as Android does and turns
// the user's typed commands into taps, network changes, the page's requests and dialog answers.
using System.Reflection;
using Android;
using Android.App;
using Android.Runtime;
using Android.Views;
using Android.Webkit;
using Microsoft.Maui.Controls;

public static class Handset
{
    static Assembly app;

    public static Activity Activity { get; private set; }
    public static Page Page { get; private set; }
    public static bool Running => Activity is { IsFinishing: false };
    public static Android.Webkit.WebView Web =>
        (Android.Webkit.WebView)Page.GetVisualTreeDescendants().OfType<Microsoft.Maui.Controls.WebView>().First().Handler?.PlatformView;

    /// <summary>Installs the app on a phone that is online and holds no permission, and starts it.</summary>
    public static string Boot(Assembly appAssembly) => Run(() =>
    {
        app = appAssembly;
        Phone.Install(app.GetManifestResourceStream("AndroidManifest.xml"));
        Start();
    });

    /// <summary>Runs one typed command and returns what the phone showed meanwhile.</summary>
    public static string Do(string line) => Run(() =>
    {
        var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        switch (words.FirstOrDefault())
        {
            case null:
                break;
            case "online" or "offline":
                Phone.SetOnline(words[0] == "online");
                break;
            case "start":
                if (Running)
                    Phone.Show("the app is running");
                else
                    Start();
                break;
            case var _ when !Running:
                Phone.Show("the app is closed: start opens it");
                break;
            default:
                Use(words);
                break;
        }
    });

    /// <summary>End of input: the app is closed.</summary>
    public static string Close() => Run(() =>
    {
        if (Running)
            Activity.Finish();
    });

    static string Run(Action action)
    {
        var screen = new StringWriter();
        Phone.Screen = screen;
        bool wasRunning = Running;
        action();
        Phone.RunLooper();
        if (wasRunning && !Running)
            Phone.Show("app closed");
        return screen.ToString();
    }

    static void Start()
    {
        var types = app.GetTypes();
        var application = (Android.App.Application)Activator.CreateInstance(
            types.Single(t => t.IsDefined(typeof(ApplicationAttribute))), (nint)0, JniHandleOwnership.DoNotTransfer);
        application.OnCreate();
        // Android starts the activity that the manifest lists with the MAIN action and the
        // LAUNCHER category. Here it is the type whose ActivityAttribute sets MainLauncher, and it
        // is always created with no saved state.
        Activity = (Activity)Activator.CreateInstance(types.Single(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true));
        Activity.Create(null);
        Page = ((Shell)Microsoft.Maui.Controls.Application.Current.Windows[0].Page).CurrentPage;
        Phone.RunLooper();
        ShowScreen();
    }

    static void Use(string[] words)
    {
        var chrome = Web?.WebChromeClient ?? new WebChromeClient();
        switch (words[0])
        {
            case "tap" when words.Length == 2:
                Web.LoadUrl(words[1]);
                break;
            case "retry":
                if (Shown(Page).OfType<Button>().SingleOrDefault() is IButtonController button)
                    button.SendClicked();
                else
                    Phone.Show("no button on the screen");
                break;
            case "back":
                Activity.OnBackPressed();
                break;
            case "screen":
                ShowScreen();
                break;
            case "ask" when words.Length > 1:
                chrome.OnPermissionRequest(new PermissionRequest(words[1..].Select(r => "android.webkit.resource." + r).ToArray()));
                break;
            case "allow" or "deny":
                if (!Phone.Answer(words[0] == "allow"))
                    Phone.Show("no permission dialog");
                break;
            case "upload":
                if (!chrome.OnShowFileChooser(Web, new FileInput(), new() { Mode = words.Contains("multiple") ? ChromeFileChooserMode.OpenMultiple : ChromeFileChooserMode.Open }))
                    Phone.Show("no chooser shown");
                break;
            case "pick" when words.Length > 1:
            case "cancel":
                if (!Phone.Pick(words[1..]))
                    Phone.Show("no picker");
                break;
            default:
                Phone.Show("commands: online, offline, start, tap URL, retry, back, screen, ask RESOURCE..., allow, deny, upload [multiple], pick NAME..., cancel");
                break;
        }
    }

    static void ShowScreen()
    {
        var window = Activity.Window;
        Phone.Show($"status bar {window.StatusBarColor}{(((SystemUiFlags)window.DecorView.SystemUiVisibility).HasFlag(SystemUiFlags.LightStatusBar) ? " with light-status-bar icons" : "")}, soft input {window.SoftInputMode}");
        foreach (var element in Shown(Page))
        {
            string line = element switch
            {
                Microsoft.Maui.Controls.WebView => $"web page: {Web?.Url} ({Web?.Scripts.Count ?? 0} scripts run)",
                ActivityIndicator { IsRunning: true } => "loading indicator",
                Label label => label.Text,
                Button button => $"[{button.Text}]",
                _ => null,
            };
            if (line != null)
                Phone.Show(line);
        }
    }

    static IEnumerable<IVisualTreeElement> Shown(IVisualTreeElement element) =>
        element is VisualElement { IsVisible: false } ? [] : element.GetVisualChildren().SelectMany(Shown).Prepend(element);

    /// <summary>The page's file input, which shows what its callback receives.</summary>
    sealed class FileInput : Java.Lang.Object, IValueCallback
    {
        public void OnReceiveValue(object value) =>
            Phone.Show("page received: " + (value is Android.Net.Uri[] uris ? string.Join(" ", uris.AsEnumerable()) : "null"));
    }
}
