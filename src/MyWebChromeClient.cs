/*
 * Lets WebView pages use the camera, microphone and an image picker by bridging WebView callbacks
 * to Android permissions and activity results. OnPermissionRequest maps requested web resources to
 * Android permissions and grants at once when none are missing. Otherwise it stores the request in
 * PendingRequest and asks the user, and MainActivity.OnRequestPermissionsResult later grants or
 * denies it. OnShowFileChooser opens an image chooser with request code 0 and keeps the WebView
 * callback in a static field, which OnActivityResult fills when MainActivity forwards the result.
 * Each static field holds one pending item, so a newer request replaces an older one.
 */
using Android.App;
using Android.Content;
using Android.Webkit;
using AndroidX.Core.App;
using AndroidX.Core.Content;
using Microsoft.Maui.ApplicationModel;
using System;
using System.Collections.Generic;
using System.Linq;

namespace OBRINOR
{
    public class MyWebChromeClient : WebChromeClient
    {
        /// <summary>
        /// Set only while the app waits for the user's answer; MainActivity reads it and clears it.
        /// </summary>
        public static PermissionRequest PendingRequest;
        public const int CAMERA_PERMISSION_REQUEST = 1001;
        public const int STORAGE_PERMISSION_REQUEST = 1002;
        private const string RESOURCE_VIDEO_CAPTURE = "android.webkit.resource.VIDEO_CAPTURE";
        private const string RESOURCE_AUDIO_CAPTURE = "android.webkit.resource.AUDIO_CAPTURE";
        private const string RESOURCE_CAMERA = "android.webkit.resource.CAMERA_CAPTURE";
        private const string RESOURCE_PHOTO_CAPTURE = "android.webkit.resource.PHOTO_CAPTURE";
        /// <summary>
        /// Holds the WebView callback that awaits chooser results; it is non-null only between a
        /// successful OnShowFileChooser and the next OnActivityResult.
        /// </summary>
        private static IValueCallback _filePathCallback;

        public override void OnPermissionRequest(PermissionRequest request)
        {
            Activity activity = Platform.CurrentActivity;
            try
            {
                // Without a foreground activity there is nothing to request permissions from, so
                // the page is refused.
                if (activity == null)
                {
                    request.Deny();
                    return;
                }
                var permissionsToRequest = new List<string>();
                string[] resources = request.GetResources();
                foreach (string resource in resources)
                {
                    // Video, audio and camera resources all map to the Camera permission alone.
                    if (resource.Equals(RESOURCE_VIDEO_CAPTURE) || resource.Equals(RESOURCE_AUDIO_CAPTURE) || resource.Equals(RESOURCE_CAMERA))
                    {
                        if (ContextCompat.CheckSelfPermission(activity, Android.Manifest.Permission.Camera) != Android.Content.PM.Permission.Granted)
                        {
                            permissionsToRequest.Add(Android.Manifest.Permission.Camera);
                        }
                    }
                    if (resource.Equals(RESOURCE_PHOTO_CAPTURE))
                    {
                        if (ContextCompat.CheckSelfPermission(activity, Android.Manifest.Permission.Camera) != Android.Content.PM.Permission.Granted)
                        {
                            permissionsToRequest.Add(Android.Manifest.Permission.Camera);
                        }
                        if (ContextCompat.CheckSelfPermission(activity, Android.Manifest.Permission.WriteExternalStorage) != Android.Content.PM.Permission.Granted)
                        {
                            permissionsToRequest.Add(Android.Manifest.Permission.WriteExternalStorage);
                        }
                    }
                }
                // Distinct removes repeats: VIDEO_CAPTURE plus PHOTO_CAPTURE with nothing granted
                // gives Camera, Camera, WriteExternalStorage, which is reduced to Camera,
                // WriteExternalStorage.
                permissionsToRequest = permissionsToRequest.Distinct().ToList();
                if (permissionsToRequest.Count > 0)
                {
                    PendingRequest = request;
                    ActivityCompat.RequestPermissions(activity, permissionsToRequest.ToArray(), CAMERA_PERMISSION_REQUEST);
                }
                else
                {
                    // All originally requested resources are granted, including any that this
                    // method did not map to a permission.
                    request.Grant(resources);
                }
            }
            catch (Exception ex)
            {
                Android.Util.Log.Error("WebChromeClient", $"Error in OnPermissionRequest: {ex}");
                // Any failure refuses the request so the page is not left waiting, and a failing
                // Deny is ignored.
                try
                {
                    request.Deny();
                }
                catch
                {
                }
            }
        }

        public override bool OnShowFileChooser(Android.Webkit.WebView webView, IValueCallback filePathCallback, WebChromeClient.FileChooserParams fileChooserParams)
        {
            Android.App.Activity activity = Platform.CurrentActivity;
            if (activity == null) return false;

            try
            {
                // GetContent with CategoryOpenable returns URIs that can be opened as streams, and
                // the type limits choices to images whatever accept types the page gives.
                Intent intent = new Intent(Intent.ActionGetContent);
                intent.AddCategory(Intent.CategoryOpenable);
                intent.SetType("image/*");

                bool isMultiple = false;
                try
                {
                    // Reads the chooser mode; any failure falls back to single selection.
                    if (fileChooserParams?.Mode == ChromeFileChooserMode.OpenMultiple)
                    {
                        isMultiple = true;
                    }
                }
                catch
                {
                    isMultiple = false;
                }
                if (isMultiple)
                {
                    intent.PutExtra(Intent.ExtraAllowMultiple, true);
                }
                activity.StartActivityForResult(Intent.CreateChooser(intent, "انتخاب عکس"), 0);
                // The callback is stored only after the chooser starts, so a failure before this
                // point returns false without keeping it.
                _filePathCallback = filePathCallback;
                return true;
            }
            catch (Exception ex)
            {
                Android.Util.Log.Error("WebChromeClient", $"Error in OnShowFileChooser: {ex}");
                return false;
            }
        }

        public static void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            // With no stored callback, no page is waiting and the result is dropped; requestCode
            // is not checked here because MainActivity filters it.
            if (_filePathCallback == null)
                return;

            try
            {
                Android.Net.Uri[] results = null;
                if (resultCode == Result.Ok && data != null)
                {
                    // Multiple selections arrive in ClipData: for example, three picked items
                    // where one has a null Uri yield an array of two.
                    var clipData = data.ClipData;
                    if (clipData != null)
                    {
                        var uris = new List<Android.Net.Uri>();
                        for (int i = 0; i < clipData.ItemCount; i++)
                        {
                            var uri = clipData.GetItemAt(i).Uri;
                            if (uri != null)
                                uris.Add(uri);
                        }
                        results = uris.ToArray();
                    }
                    else if (data.Data != null)
                    {
                        results = new[] { data.Data };
                    }
                }
                // A cancelled or empty result passes null, which the WebView treats as no files
                // chosen; the callback is then cleared so it is used only once.
                _filePathCallback.OnReceiveValue(results);
                _filePathCallback = null;
            }
            catch (Exception ex)
            {
                Android.Util.Log.Error("WebChromeClient", $"Error in OnActivityResult: {ex}");
                // Even on failure the callback receives null, so the page's file input does not
                // stay pending.
                _filePathCallback.OnReceiveValue(null);
                _filePathCallback = null;
            }
        }
    }
}
