// Stand-in for Java.Lang, AndroidX.Core and the Android resource designer:
// permissions are held and asked for on the stand-in phone.
using Android.App;
using Android.Content;
using Android.Content.PM;

namespace Java.Lang
{
    public class Object { }
}

namespace AndroidX.Core.Content
{
    public static class ContextCompat
    {
        public static Permission CheckSelfPermission(Context context, string permission) =>
            Android.Phone.Held.Contains(permission) ? Permission.Granted : Permission.Denied;
    }
}

namespace AndroidX.Core.App
{
    public static class ActivityCompat
    {
        /// <summary>
        /// Permissions the manifest does not declare are denied and held ones granted, both without
        /// a dialog; any other waits for the user's answer on the phone's dialog.
        /// </summary>
        public static void RequestPermissions(Activity activity, string[] permissions, int requestCode)
        {
            Android.Phone.Dialog = (activity, permissions, requestCode);
            var asked = permissions.Where(p => Android.Phone.Declared.Contains(p) && !Android.Phone.Held.Contains(p)).ToArray();
            if (asked.Length == 0)
                Android.Phone.Answer(false);
            else
                Android.Phone.Show("dialog: allow " + string.Join(", ", asked) + "?");
        }
    }
}

namespace _Microsoft.Android.Resource.Designer
{
    public class ResourceConstant { }
}
