/*
 * Lets shared code start other apps, the Play Store and a file picker through the dependency
 * service. Every launch goes through the application context rather than this activity, so each
 * intent carries NewTask.
 */
using System;
using Android.Content;
using Android.Net;
using Android.OS;
using DorvoTix.Services;
using Xamarin.Essentials;
using Xamarin.Forms;
using static Android.Provider.Settings;

[assembly: Dependency(typeof(DorvoTix.Droid.OpenAppActivity))]

namespace DorvoTix.Droid
{
    [Android.App.ActivityAttribute(Exported = false)]
    public class OpenAppActivity : Android.App.Activity, IOpenAppService
    {
        /// <summary>
        /// Takes a package name and returns true once an activity has been started, or false if any
        /// step throws.
        /// </summary>
        public bool Launch(string stringUri)
        {
            try
            {
                var launchIntent = Android.App.Application.Context.PackageManager.GetLaunchIntentForPackage(stringUri);


                string whatsappShareLink = "https://api.whatsapp.com/send?phone=+910000000000&text=" + AppConstants.AppDisplayName;
                // A null launch intent means the package is not installed or has no launcher
                // activity, so the store page for that package opens instead.
                if (launchIntent != null)
                {

                    // For any package name containing "whatsapp", the launch intent is turned into
                    // a send action carrying the app display name as text and the share link as
                    // data.
                    if (stringUri.IndexOf("whatsapp") >= 0)
                    {
                        launchIntent.SetType("text/plain");
                        launchIntent.PutExtra("EXTRA_TEXT", AppConstants.AppDisplayName);
                        launchIntent.SetAction("ACTION_SEND");
                        launchIntent.SetData(Android.Net.Uri.Parse(whatsappShareLink));
                    }
                    launchIntent.AddFlags(ActivityFlags.NewTask);

                    Android.App.Application.Context.StartActivity(launchIntent);
                }
                else
                {
                    Android.Content.Intent marketIntent = new Intent(Android.Content.Intent.ActionView);
                    marketIntent.AddFlags(ActivityFlags.NewTask);
                    marketIntent.SetData(Android.Net.Uri.Parse("market://details?id=" + stringUri));
                    Android.App.Application.Context.StartActivity(marketIntent);
                }

                return true;
            }
            catch (Exception ex)
            {
                return false;
            }

        }

        public void LaunchFileManager()
        {
            // There is no try block here, so when no app can handle this intent, the exception
            // reaches the caller.
            var serviceIntent = new Intent(Intent.ActionView);
            Android.Net.Uri pdfPath = Android.Net.Uri.FromFile(Android.OS.Environment.DataDirectory.ParentFile);
            serviceIntent.SetDataAndType(pdfPath, "application/pdf");
            serviceIntent.AddFlags(ActivityFlags.NewTask);
            serviceIntent.SetType("*/*");
            String[] mimetypes = { "application/pdf"};
            // The mime-type extra narrows the picker to PDF files while the type itself stays a
            // wildcard.
            serviceIntent.PutExtra(Android.Content.Intent.ExtraMimeTypes, mimetypes);
            Android.App.Application.Context.StartActivity(serviceIntent);
        }

        /// <summary>
        /// Failures, such as no app handling market links, are swallowed and the caller gets no
        /// result.
        /// </summary>
        public void LaunchPlayStore(string stringUri)
        {

            try
            {
                Android.Content.Intent launchPlayStoreIntent = new Intent(Intent.ActionView);
                //The AddFlags(ActivityFlags.NewTask) flag should be added whenever an Activity is launched from a non-Activity context.
                launchPlayStoreIntent.AddFlags(ActivityFlags.NewTask);
                launchPlayStoreIntent.SetData(Android.Net.Uri.Parse("market://details?id=" + stringUri));
                Android.App.Application.Context.StartActivity(launchPlayStoreIntent);
            }
            catch (Exception ex)
            {

            }
        }
    }
}
