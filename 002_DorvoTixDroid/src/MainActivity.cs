using Android.App;
using Android.OS;
using DorvoTix.Services;
using Xamarin.Forms.Platform.Android;

namespace DorvoTix.Droid
{
    /// <summary>
    /// The activity the launcher opens and a tapped notification returns to: it starts Xamarin.Forms
    /// with the app, and creates the channel the push notifications are posted to.
    /// </summary>
    [Activity(Label = "Calcutta Legal Reports", MainLauncher = true)]
    public class MainActivity : FormsAppCompatActivity
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            global::Xamarin.Forms.Forms.Init(this, savedInstanceState);
            CreateNotificationChannel();
            LoadApplication(new App());
        }

        void CreateNotificationChannel()
        {
            // Android 8 and later drop notifications posted to a channel that does not exist.
            if (Build.VERSION.SdkInt >= BuildVersionCodes.O)
            {
                var channel = new NotificationChannel(AppConstants.NotificationChannelName, AppConstants.AppDisplayName, NotificationImportance.Default);
                NotificationManager.FromContext(this).CreateNotificationChannel(channel);
            }
        }
    }
}
