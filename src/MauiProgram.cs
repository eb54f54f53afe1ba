/*
 * Builds the MAUI app from the App class and registers two OpenSans font files under the aliases
 * OpenSansRegular and OpenSansSemibold, which XAML and styles can then reference by alias.
 */
using Android.Content.PM;
using Android.Graphics;
using Android.Util;
using Android.Webkit;
using AndroidX.Core.App;
using AndroidX.Core.Content;
using Microsoft.Maui;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls.Hosting;
using Microsoft.Maui.Platform;
using Microsoft.Maui.Hosting;

namespace OBRINOR
{
    public static class MauiProgram
    {
        public static MauiApp CreateMauiApp()
        {
            var builder = MauiApp.CreateBuilder();
            builder
                .UseMauiApp<App>()
                .ConfigureFonts(fonts =>
                {
                    fonts.AddFont("OpenSans-Regular.ttf", "OpenSansRegular");
                    fonts.AddFont("OpenSans-Semibold.ttf", "OpenSansSemibold");
                });


            return builder.Build();
        }
    }
}
