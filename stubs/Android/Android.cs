// Stand-in for the Android bindings (Android.App, Content, OS, Views, Graphics, Util, Runtime, Net,
// Manifest): only the members that the app calls, doing their work on the stand-in phone (Phone.cs).
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Microsoft.Maui.ApplicationModel;

namespace Android.App
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Theme { get; set; }
        public bool MainLauncher { get; set; }
        public ConfigChanges ConfigurationChanges { get; set; }
        public LaunchMode LaunchMode { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ApplicationAttribute : Attribute { }

    public enum Result { Canceled = 0, Ok = -1 }

    public class Application : Context
    {
        /// <summary>Android hands the native handle in; the stand-in has none.</summary>
        public Application(nint handle, JniHandleOwnership transfer) { }

        public virtual void OnCreate() { }
    }

    public class Activity : Context
    {
        public Views.Window Window { get; } = new();
        public bool IsFinishing { get; private set; }

        internal void Create(Bundle savedInstanceState) => OnCreate(savedInstanceState);

        /// <summary>
        /// Unlike Android's Activity, the base OnCreate and OnDestroy here set and clear the
        /// activity that Platform.CurrentActivity returns. An override that skips the base call
        /// leaves it unset or stale.
        /// </summary>
        protected virtual void OnCreate(Bundle savedInstanceState) => PlatformStandIn.currentActivity = this;

        protected virtual void OnDestroy() => PlatformStandIn.currentActivity = null;

        public virtual void OnBackPressed() => Finish();

        /// <summary>
        /// Finish calls OnDestroy at once, with no pause or stop. Android only schedules the
        /// teardown and runs those callbacks later.
        /// </summary>
        public void Finish()
        {
            IsFinishing = true;
            OnDestroy();
        }

        /// <summary>The only activity started for a result is the picker, which the user answers on the phone.</summary>
        public void StartActivityForResult(Intent intent, int requestCode)
        {
            // Android would start the intent's activity. This stub starts nothing and only records
            // the request, so the result arrives when Phone.Pick is called.
            Phone.Picker = (this, intent, requestCode);
            Phone.Show($"picker: {intent.Title} ({(intent.Target ?? intent).Type}{(intent.Multiple ? ", several" : "")})");
        }

        internal void DeliverResult(int requestCode, Result resultCode, Intent data) => OnActivityResult(requestCode, resultCode, data);

        protected virtual void OnActivityResult(int requestCode, Result resultCode, Intent data) { }

        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults) { }
    }
}

namespace Android.Content
{
    public class Context : Java.Lang.Object { }

    public class Intent(string action) : Java.Lang.Object
    {
        public const string ActionGetContent = "android.intent.action.GET_CONTENT";
        public const string CategoryOpenable = "android.intent.category.OPENABLE";
        public const string ExtraAllowMultiple = "android.intent.extra.ALLOW_MULTIPLE";

        public string Action => action;
        public string Type { get; private set; }
        public List<string> Categories { get; } = [];
        public Dictionary<string, object> Extras { get; } = [];
        public Intent Target { get; private set; }
        public string Title { get; private set; }
        public Net.Uri Data { get; set; }
        public ClipData ClipData { get; set; }
        internal bool Multiple => (Target ?? this).Extras.GetValueOrDefault(ExtraAllowMultiple) is true;

        public Intent AddCategory(string category)
        {
            Categories.Add(category);
            return this;
        }

        public Intent SetType(string type)
        {
            Type = type;
            return this;
        }

        public Intent PutExtra(string name, bool value)
        {
            Extras[name] = value;
            return this;
        }

        public static Intent CreateChooser(Intent target, string title) =>
            new("android.intent.action.CHOOSER") { Target = target, Title = title };
    }

    public class ClipData(IEnumerable<Net.Uri> uris) : Java.Lang.Object
    {
        readonly List<Item> items = uris.Select(uri => new Item(uri)).ToList();

        public int ItemCount => items.Count;

        public Item GetItemAt(int index) => items[index];

        public class Item(Net.Uri uri) : Java.Lang.Object
        {
            public Net.Uri Uri => uri;
        }
    }
}

namespace Android.Content.PM
{
    [Flags]
    public enum ConfigChanges
    {
        Orientation = 0x80, ScreenLayout = 0x100, UiMode = 0x200, ScreenSize = 0x400, SmallestScreenSize = 0x800, Density = 0x1000
    }

    public enum LaunchMode { SingleTop = 1 }

    public enum Permission { Granted = 0, Denied = -1 }
}

namespace Android.OS
{
    public class Bundle : Java.Lang.Object { }

    public enum BuildVersionCodes { Lollipop = 21, M = 23, UpsideDownCake = 34 }

    public static class Build
    {
        public static class VERSION
        {
            /// <summary>The stand-in phone runs Android 14.</summary>
            public static BuildVersionCodes SdkInt => BuildVersionCodes.UpsideDownCake;
        }
    }
}

namespace Android.Views
{
    public enum SoftInput { AdjustResize = 0x10 }

    [Flags]
    public enum StatusBarVisibility { }

    [Flags]
    public enum SystemUiFlags { LightStatusBar = 0x2000 }

    public class View : Java.Lang.Object
    {
        public StatusBarVisibility SystemUiVisibility { get; set; }
    }

    public class Window : Java.Lang.Object
    {
        public SoftInput SoftInputMode { get; private set; }
        public Graphics.Color StatusBarColor { get; private set; }
        public View DecorView { get; } = new();

        public void SetSoftInputMode(SoftInput mode) => SoftInputMode = mode;

        public void SetStatusBarColor(Graphics.Color color) => StatusBarColor = color;
    }
}

namespace Android.Graphics
{
    public readonly record struct Color(uint Argb)
    {
        /// <summary>#RRGGBB (opaque) or #AARRGGBB, as Android parses them.</summary>
        public static Color ParseColor(string colorString)
        {
            // Android's ParseColor also accepts color names and throws IllegalArgumentException
            // for any length other than 7 or 9. Here a name throws FormatException, and a string
            // such as #FFF parses as 0x00000FFF, fully transparent.
            uint value = Convert.ToUInt32(colorString.TrimStart('#'), 16);
            return new(colorString.Length == 7 ? value | 0xFF000000 : value);
        }

        public override string ToString() => $"#{Argb & 0xFFFFFF:x6}";
    }
}

namespace Android.Util
{
    public static class Log
    {
        /// <summary>
        /// Android sends these lines to the system log; this stub writes them to standard error.
        /// </summary>
        public static void Error(string tag, string msg) => Console.Error.WriteLine($"E/{tag}: {msg}");

        public static void Warn(string tag, string msg) => Console.Error.WriteLine($"W/{tag}: {msg}");
    }
}

namespace Android.Runtime
{
    public enum JniHandleOwnership { DoNotTransfer = 0 }
}

namespace Android.Net
{
    public class Uri : Java.Lang.Object
    {
        string text;

        public static Uri Parse(string uriString) => new() { text = uriString };

        public override string ToString() => text;
    }
}

namespace Android
{
    public static class Manifest
    {
        public static class Permission
        {
            public const string Camera = "android.permission.CAMERA";
            public const string WriteExternalStorage = "android.permission.WRITE_EXTERNAL_STORAGE";
        }
    }
}
