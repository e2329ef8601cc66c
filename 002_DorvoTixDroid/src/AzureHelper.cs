/*
 * Registers the device's push token with an Azure Notification Hub as a template registration
 * under the given tags, using connection values from AppConstants. A successful registration shows
 * a short toast, and a failure is only logged and never reaches the caller.
 */
using Android.App;
using Android.Util;
using Android.Widget;
using DorvoTix.Droid;
using DorvoTix.Services;
using System;
using WindowsAzure.Messaging;
using Xamarin.Forms;

[assembly: Dependency(typeof(AzureHelper))]
namespace DorvoTix.Droid
{
    public class AzureHelper : IAzureMessaging
    {
        public void SendRegistrationToServer(string token, string[] subscriptionTags)
        {
            try
            {
                NotificationHub hub = new NotificationHub(AppConstants.NotificationHubName, AppConstants.ListenConnectionString, Android.App.Application.Context);
                var template = hub.RegisterTemplate(token, "defaultTemplate", AppConstants.FCMTemplateBody, subscriptionTags);
                // Callers register off the main thread, where Android refuses a toast.
                Device.BeginInvokeOnMainThread(() => Toast.MakeText(Android.App.Application.Context, "Registration Success", ToastLength.Short).Show());
            }
            catch (Exception e)
            {
                // Errors stay inside this method, so callers get no signal that registration
                // failed.
                Log.Error(AppConstants.DebugTag, "Error registering device: " + e.Message);
            }
        }
    }
}
