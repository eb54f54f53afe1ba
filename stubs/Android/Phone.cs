// Stand-in for the phone under the Android stand-in: its screen, network, main looper, granted
// permissions, the permission dialog and the picker, all driven by the user's input (stubs/Device).
using System.Xml.Linq;
using Android.App;
using Android.Content;
using Android.Content.PM;

namespace Android
{
    public static class Phone
    {
        static readonly Queue<Action> looper = new();

        public static TextWriter Screen { get; set; } = Console.Out;
        public static bool Online { get; private set; } = true;
        public static HashSet<string> Declared { get; } = [];
        public static HashSet<string> Held { get; } = [];
        internal static Microsoft.Maui.PhoneConnectivity Connectivity;
        internal static (Activity Activity, string[] Permissions, int RequestCode)? Dialog;
        internal static (Activity Activity, Intent Intent, int RequestCode)? Picker;

        public static void Show(string line) => Screen.WriteLine(line);

        /// <summary>Installs the app: its manifest's permissions may be asked for, none is held yet.</summary>
        public static void Install(Stream manifest)
        {
            XNamespace android = "http://schemas.android.com/apk/res/android";
            Declared.Clear();
            Declared.UnionWith(XDocument.Load(manifest).Descendants("uses-permission").Select(e => (string)e.Attribute(android + "name")));
            Held.Clear();
            Dialog = null;
            Picker = null;
            looper.Clear();
            Online = true;
        }

        public static void SetOnline(bool online)
        {
            if (Online == online)
                return;
            Online = online;
            Connectivity?.Changed();
        }

        public static void Post(Action action) => looper.Enqueue(action);

        /// <summary>Runs what the main looper has queued, as the phone does between the user's taps.</summary>
        public static void RunLooper()
        {
            while (looper.TryDequeue(out var action))
                action();
        }

        /// <summary>The user's answer to the permission dialog; false also answers a request no dialog was shown for.</summary>
        public static bool Answer(bool allow)
        {
            if (Dialog is not var (activity, permissions, requestCode))
                return false;
            Dialog = null;
            if (allow)
                Held.UnionWith(permissions.Where(Declared.Contains));
            activity.OnRequestPermissionsResult(requestCode, permissions,
                permissions.Select(p => Held.Contains(p) ? Permission.Granted : Permission.Denied).ToArray());
            return true;
        }

        /// <summary>The user's choice in the picker: one file comes back as Data, several as ClipData, none cancels.</summary>
        public static bool Pick(string[] names)
        {
            if (Picker is not var (activity, intent, requestCode))
                return false;
            if (names.Length > 1 && !intent.Multiple)
            {
                Show("picker: pick one file");
                return true;
            }
            Picker = null;
            if (names.Length == 0)
            {
                activity.DeliverResult(requestCode, Result.Canceled, null);
                return true;
            }
            var uris = names.Select(name => Net.Uri.Parse("content://media/picked/" + name)).ToArray();
            var data = new Intent(null);
            if (uris.Length == 1)
                data.Data = uris[0];
            else
                data.ClipData = new ClipData(uris);
            activity.DeliverResult(requestCode, Result.Ok, data);
            return true;
        }
    }
}
