/*
 * Hosts the MAUI app as its launcher activity, colors the status bar at startup, and relays two
 * kinds of Android callbacks to MyWebChromeClient's static state. File-chooser results arrive with
 * request code 0, the same code MyWebChromeClient passes to StartActivityForResult, and are
 * forwarded to its static OnActivityResult. Runtime-permission results for
 * CAMERA_PERMISSION_REQUEST settle the WebView PermissionRequest that MyWebChromeClient stored in
 * PendingRequest before asking the user.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Webkit;
using Android.Views;
using Android.Content;
using Android.Graphics;
using Android.Util;
using Android;
using System;
using System.Linq;

namespace OBRINOR
{
    /// <summary>
    /// The listed configuration changes are handled without recreating the activity, and SingleTop
    /// reuses an instance already at the top of the task instead of stacking a new one.
    /// </summary>
    [Activity(
     Theme = "@style/Maui.SplashTheme",
     MainLauncher = true,
     ConfigurationChanges = ConfigChanges.ScreenSize
                             | ConfigChanges.Orientation
                             | ConfigChanges.UiMode
                             | ConfigChanges.ScreenLayout
                             | ConfigChanges.SmallestScreenSize
                             | ConfigChanges.Density,
     LaunchMode = LaunchMode.SingleTop
 )]
    public class MainActivity : MauiAppCompatActivity
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // AdjustResize shrinks the window when the soft keyboard opens, so focused inputs stay
            // visible instead of being covered.
            Window.SetSoftInputMode(SoftInput.AdjustResize);

            // SetStatusBarColor needs API 21, while the light-status-bar flag needs API 23, hence
            // the nested check.
            if (Build.VERSION.SdkInt >= BuildVersionCodes.Lollipop)
            {
                // شما می‌خواهید statusBarColor=#fdb815 باشد
                Window.SetStatusBarColor(Android.Graphics.Color.ParseColor("#fdb815"));

                // این بخش را برای آیکن‌های روشن/تیره می‌خواهید (مثل overlay)
                if (Build.VERSION.SdkInt >= BuildVersionCodes.M)
                {
                    // Existing flags are kept and the light-status-bar bit is OR-ed in, so other
                    // visibility settings survive.
                    // اگر نمی‌خواهید statusBarDarkContentEnabled، این بخش را حذف کنید
                    Window.DecorView.SystemUiVisibility |= (StatusBarVisibility)SystemUiFlags.LightStatusBar;
                }
            }


        }

        protected override void OnActivityResult(int requestCode, Result resultCode, Android.Content.Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);
            if (requestCode == 0) // کد درخواست برای فایل
            {
                // Only code 0 reaches the chooser callback, because OnShowFileChooser starts its
                // chooser with that code.
                MyWebChromeClient.OnActivityResult(requestCode, resultCode, data);
            }
        }


        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, Android.Content.PM.Permission[] grantResults)
        {
            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
            if (requestCode == MyWebChromeClient.CAMERA_PERMISSION_REQUEST)
            {
                // The stored WebView request is granted for every resource it asked for, not only
                // those mapped to Android permissions.
                if (grantResults.All(result => result == Android.Content.PM.Permission.Granted) && MyWebChromeClient.PendingRequest != null)
                {
                    try
                    {
                        MyWebChromeClient.PendingRequest.Grant(MyWebChromeClient.PendingRequest.GetResources());
                    }
                    catch (Exception ex)
                    {
                        Log.Error("Permission", $"Error granting permission: {ex}");
                    }
                    finally
                    {
                        // PendingRequest is cleared in finally, so a later permission result
                        // cannot settle the same request twice.
                        MyWebChromeClient.PendingRequest = null;
                    }
                }
                else
                {
                    Log.Warn("CameraPermission", "User denied required permissions.");
                    if (MyWebChromeClient.PendingRequest != null)
                    {
                        try
                        {
                            // A failing Deny is ignored, and the request is dropped either way.
                            MyWebChromeClient.PendingRequest.Deny();
                        }
                        catch
                        {
                        }
                        finally
                        {
                            MyWebChromeClient.PendingRequest = null;
                        }
                    }
                }
            }
        }
    }
}
