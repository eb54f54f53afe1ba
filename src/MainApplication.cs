/*
 * Android application entry point whose JNI-handle constructor defers to the base class and whose
 * MAUI app comes from MauiProgram.CreateMauiApp.
 */
using Android.App;
using Android.Content.PM;
using Android.Runtime;
using Microsoft.Maui;
using Microsoft.Maui.Controls.Handlers.Items;
using Microsoft.Maui.Hosting;
using Microsoft.Maui.Platform;

namespace OBRINOR
{
	[Application]
	public class MainApplication : MauiApplication
	{
		public MainApplication(nint handle, JniHandleOwnership ownership)
			: base(handle, ownership)
		{
		}

		protected override MauiApp CreateMauiApp() => MauiProgram.CreateMauiApp();
	}
}
