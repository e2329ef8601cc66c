/*
 * Handles Firebase messaging: each data message becomes a local notification that opens
 * MainActivity and is also passed to App.AddMessage. The data payload supplies the body, ids,
 * button visibility flags, background colour, optional image and link URLs, and the title. A new
 * token is registered with Azure Notification Hubs and stored. OnNewToken starts that registration
 * as a fire-and-forget async call, so its outcome shows only in the saved token and handle or the
 * error log.
 */
using System;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using AndroidX.Core.App;
using Firebase.Messaging;
using WindowsAzure.Messaging;
using DorvoTix.Services;
using Android.Util;
using Microsoft.Azure.NotificationHubs;

namespace DorvoTix.Droid
{
    [Service(Exported = true)]
    [IntentFilter(new[] { "com.google.firebase.MESSAGING_EVENT" })]
    public class FirebaseService : FirebaseMessagingService
    {
        private int notifId;
        private string m_ImageUrl = "";

        public override void OnMessageReceived(RemoteMessage message)
        {
            base.OnMessageReceived(message);
            string bodyText = string.Empty;
            string headlineId = string.Empty;
            string lfdocId = string.Empty;
            bool showShare = false;
            bool showFav = false;
            bool showFullText = false;
            string backColor = "#FFFFFF";
            string linkUrl = "";
            string imageUrl = "";
            string notificationTitle = "JalvaNo Headlines";

            // Notification-payload messages stop here: nothing is shown and App.AddMessage is not
            // called.
            if (message.GetNotification() != null)
            {
                bodyText = message.GetNotification().Title;
                return;
            }

            bodyText = message.Data["message"];
            headlineId = message.Data["id"];
            lfdocId = message.Data["lfdocid"];
            // Convert.ToBoolean accepts "true" or "false" in any letter case and maps a null value
            // to false; any other text throws FormatException out of this method before a
            // notification is shown.
            showShare = Convert.ToBoolean(message.Data["showshare"]);
            showFav = Convert.ToBoolean(message.Data["showfav"]);
            showFullText = Convert.ToBoolean(message.Data["showfulltext"]);
            backColor = message.Data["backcolor"];
            // Image and link URLs are optional and stay empty when absent.
            if (message.Data.ContainsKey("imageurl"))
            {
                imageUrl = message.Data["imageurl"];
                m_ImageUrl = imageUrl;
            }

            if (message.Data.ContainsKey("linkurl"))
            {
                linkUrl = message.Data["linkurl"];
            }
            if (message.Data.ContainsKey("title"))
            {
                string title = message.Data["title"];
                if (!string.IsNullOrEmpty(title))
                {
                    notificationTitle = title;
                }
            }
            Android.Util.Log.Debug("OnMessageReceived", message.Data["message"]);

            // The notification is posted first, so a failure while forwarding to the page below
            // cannot suppress it.
            SendLocalNotification(bodyText, notificationTitle);

            // Errors from App.AddMessage are swallowed by the empty catch, so message handling
            // still completes.
            try
            {
                SendMessageToMainPage(bodyText, headlineId, lfdocId, backColor, showShare, showFav, showFullText, linkUrl, imageUrl);
            }
            catch (Exception)
            {
            }
        }

        // Called when Firebase issues a new or refreshed token; the async registration is started
        // but not awaited.
        public override void OnNewToken(string token)
        {
            SendRegistrationToServer(token);

        }

        void SendLocalNotification(string body, string notificationTitle)
        {
            // ClearTop closes activities above an existing MainActivity in its task so that it
            // receives this intent, and the "message" extra carries the body to it.
            var intent = new Intent(this, typeof(MainActivity));
            intent.AddFlags(ActivityFlags.ClearTop);
            intent.PutExtra("message", body);
            DateTime date = new DateTime(2020, 1, 1);

            // The id is elapsed ticks since a fixed reference moment cast to int, keeping only the
            // low 32 bits; a difference of 4294967298 ticks, for example, gives 2.
            notifId = (int)(DateTime.Now.Ticks - date.Ticks);
            // OneShot lets the intent fire only once, and Immutable is required for targets of API
            // 31 and above. The notification's id is also the request code, so each notification
            // has a PendingIntent of its own with its own extras.
            PendingIntent pendingIntent = PendingIntent.GetActivity(this, notifId, intent, PendingIntentFlags.Immutable | PendingIntentFlags.OneShot);

            AndroidX.Core.App.NotificationCompat.BigTextStyle bigTextStyle = new AndroidX.Core.App.NotificationCompat.BigTextStyle();
            bigTextStyle.BigText(body);

            var builder = new AndroidX.Core.App.NotificationCompat.Builder(this, AppConstants.NotificationChannelName)
                .SetSmallIcon(Resource.Drawable.icon_white)
                .SetLargeIcon(BitmapFactory.DecodeResource(this.Resources, Resource.Drawable.headlineiconhc))
                .SetAutoCancel(true)
                .SetShowWhen(true)
                .SetContentTitle(notificationTitle)
                .SetStyle(bigTextStyle)
                .SetContentIntent(pendingIntent);
            // The large icon set above is replaced here according to AppSoulPushCourtName; an
            // unrecognised value falls through to the same icon the builder started with.
            if (AppConstants.AppSoulPushCourtName == "CIVIL")
            {
                builder.SetLargeIcon(BitmapFactory.DecodeResource(this.Resources, Resource.Drawable.icon_civil));
            }
            else if (AppConstants.AppSoulPushCourtName == "CRIMINAL")
            {
                builder.SetLargeIcon(BitmapFactory.DecodeResource(this.Resources, Resource.Drawable.icon_criminal));
            }
            else if (AppConstants.AppSoulPushCourtName == "SCT")
            {
                builder.SetLargeIcon(BitmapFactory.DecodeResource(this.Resources, Resource.Drawable.icon_sct));
            }
            else if (AppConstants.AppSoulPushCourtName == "SUPREME")
            {
                builder.SetLargeIcon(BitmapFactory.DecodeResource(this.Resources, Resource.Drawable.headlineicon));
            }
            else
            {
                builder.SetLargeIcon(BitmapFactory.DecodeResource(this.Resources, Resource.Drawable.headlineiconhc));

            }
            // Channels exist only from API 26, so the channel id is set explicitly on those
            // versions.
            if (Build.VERSION.SdkInt >= BuildVersionCodes.O)
            {
                builder.SetChannelId(AppConstants.NotificationChannelName);
            }
            var notifManager = NotificationManager.FromContext(this);
            notifManager.Notify(notifId, builder.Build());
        }

        void SendMessageToMainPage(string body,string headlineId, string lfdocid, string backColor, bool shareVisible, bool favVisible, bool fullTextVisible, string docUrl, string imageUrl)
        {
            App.AddMessage(body, headlineId, lfdocid, backColor, shareVisible, favVisible, fullTextVisible, docUrl, imageUrl);
        }

        void SendRegistrationToServerOld(string token)
        {
            try
            {
                NotificationHub hub = new NotificationHub(AppConstants.NotificationHubName, AppConstants.ListenConnectionString, this);
                var registration = hub.Register(token, AppConstants.SubscriptionTags);
                string hubRegistrationId = registration.PNSHandle;
                var template = hub.RegisterTemplate(hubRegistrationId, "defaultTemplate", AppConstants.FCMTemplateBody, AppConstants.SubscriptionTags);
            }
            catch (Exception e)
            {
                Log.Error(AppConstants.DebugTag, "Error registering device: " + e.Message);
            }
        }

        // Creates a native FCM v1 registration through the management client, then registers a
        // template with the same tags against the PNS handle it returns. The token and handle are
        // saved only when both steps succeed, because an exception skips straight to the log.
        private async void SendRegistrationToServer(string token)
        {
            try
            {
                var hub = NotificationHubClient.CreateClientFromConnectionString(AppConstants.ListenConnectionString, AppConstants.NotificationHubName);
                FcmV1RegistrationDescription registration =  await hub.CreateFcmV1NativeRegistrationAsync(token, AppConstants.SubscriptionTags);
                string pnsRegistrationId = registration.PnsHandle;
                NotificationHub nHub = new NotificationHub(AppConstants.NotificationHubName, AppConstants.ListenConnectionString, this);
                TemplateRegistration templateRegistration = nHub.RegisterTemplate(pnsRegistrationId, "defaultTemplate",AppConstants.FCMTemplateBody, AppConstants.SubscriptionTags);
                App.SaveFcmToken(token);
                App.SavePnsHandle(pnsRegistrationId);
            }
            catch (Exception e)
            {
                Log.Error(AppConstants.DebugTag, "Error registering device: " + e.Message);
            }
        }

    }
}
