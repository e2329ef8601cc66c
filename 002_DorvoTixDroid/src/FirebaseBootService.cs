/*
 * Turns incoming Firebase messages into local notifications by handing each one to a background
 * IntentService. OnMessageReceived copies the payload into a Bundle on an intent whose action
 * names a messaging event. RunIntentInService takes a shared partial wake lock, retargets that
 * intent at FirebaseIntentService and starts it. OnHandleIntent dispatches on the action and
 * releases the lock, and HandleMessage picks the body and title and posts the notification. The
 * wake lock is static and shared by every call, so each acquire must be matched by one release.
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

namespace DorvoTix.Droid
{
    [BroadcastReceiver(Enabled = true, Exported = false)]
    [IntentFilter(new[] { "android.intent.action.BOOT_COMPLETED" })]
    [IntentFilter(new[] { "com.google.firebase.MESSAGING_EVENT" })]
    public class FirebaseBootService : FirebaseMessagingService
    {
        public override void OnMessageReceived(RemoteMessage message)
        {
            base.OnMessageReceived(message);
            string bodyText = string.Empty;
            string headlineId = string.Empty;
            string lfdocId = string.Empty;
            string titleText = "";
            string notificationTitle = "";
            // A notification payload yields only its body; the ids and title stay empty, so
            // HandleMessage later falls back to its default title.
            if (message.GetNotification() != null)
            {
                bodyText = message.GetNotification().Body;
            }
            else
            {
                // These four data keys are read without a ContainsKey check, unlike the optional
                // keys HandleMessage looks for.
                bodyText = message.Data["message"];
                headlineId = message.Data["id"];
                lfdocId = message.Data["lfdocid"];
                titleText = message.Data["title"];
                if (!string.IsNullOrEmpty(titleText))
                {
                    // The asterisk marks titles that came from a data message; an empty title
                    // stays empty rather than becoming a lone asterisk.
                    notificationTitle = titleText + " *";
                }
            }

            // Every key is written even when empty, so the service always finds "title" and relies
            // on its own emptiness check instead.
            Intent intent = new Intent("com.google.firebase.MESSAGING_EVENT");
            Bundle extras = new Bundle();
            extras.PutString("message", bodyText);
            extras.PutString("id", headlineId);
            extras.PutString("lfdocid", lfdocId);
            extras.PutString("title", notificationTitle);
            intent.PutExtras(extras);
            FirebaseIntentService.RunIntentInService(message, this, intent);
        }
    }

    [Service(Exported = false)]
    public class FirebaseIntentService : IntentService
    {
        static object LOCK = new object();
        private string m_ImageUrl = "";
        private int notifId;
        static Android.OS.PowerManager.WakeLock sWakeLock;
        /// <summary>
        /// Pairs with OnHandleIntent: each call acquires the wake lock once, and the service's
        /// finally block releases it once after handling, keeping the CPU awake between receiving
        /// the message and the background work.
        /// </summary>
        public static void RunIntentInService(RemoteMessage message, Context context, Intent intent)
        {
            lock (LOCK)
            {
                // The lock guards only the lazy creation, so concurrent first calls still end up
                // sharing a single wake lock instance.
                if (sWakeLock == null)
                {
                    //otherwise still leaves the device to work!
                    var pm = PowerManager.FromContext(context);
                    sWakeLock = pm.NewWakeLock(WakeLockFlags.Partial, "My WakeLock Tag");
                }
            }
            sWakeLock.Acquire();

            intent.SetClass(context, typeof(FirebaseIntentService));
            try
            {
                context.StartService(intent);
            }
            catch
            {
                // A service that does not start never reaches OnHandleIntent's release.
                lock (LOCK)
                {
                    sWakeLock.Release();
                }
                // The exception is rethrown after the release, so the caller still sees the start
                // failure.
                throw;
            }
        }

        /// <summary>
        /// Runs on the IntentService's worker thread; actions other than the two below are ignored
        /// but still release the wake lock.
        /// </summary>
        protected override void OnHandleIntent(Intent intent)
        {

            try
            {
                string action = intent.Action;
                if (action.Equals("com.google.android.c2dm.intent.REGISTRATION"))
                {
                    HandleRegistration(intent);
                }
                else if (action.Equals("com.google.firebase.MESSAGING_EVENT"))
                {
                    HandleMessage(intent);
                }
            }
            finally
            {
                lock (LOCK)
                {
                    //Sanity check for null as this is a public method
                    if (sWakeLock != null)
                        sWakeLock.Release();
                }
            }
        }

        void HandleRegistration(Intent intent)
        {
        }

        void SendLocalNotification(string body, string notificationTitle)
        {
            AndroidX.Core.App.NotificationCompat.BigTextStyle bigTextStyle = new AndroidX.Core.App.NotificationCompat.BigTextStyle();
            bigTextStyle.BigText(body);

            var builder = new AndroidX.Core.App.NotificationCompat.Builder(this, AppConstants.NotificationChannelName)
                .SetSmallIcon(Resource.Drawable.icon_white)
                .SetLargeIcon(BitmapFactory.DecodeResource(this.Resources, Resource.Drawable.headlineicon))
                .SetAutoCancel(true)
                .SetShowWhen(true)
                .SetContentTitle(notificationTitle)
                .SetStyle(bigTextStyle);
            if (Build.VERSION.SdkInt >= BuildVersionCodes.O)
            {
                builder.SetChannelId(AppConstants.NotificationChannelName);
            }
            var notifManager = NotificationManager.FromContext(this);
            DateTime date = new DateTime(2020, 1, 1);

            // The id is the tick count since a fixed reference moment cast to int, which keeps
            // only the low 32 bits and can be negative; a difference of 4294967297 ticks, for
            // example, gives id 1. Different ids let notifications stack rather than replace one
            // another.
            notifId = (int)(DateTime.Now.Ticks - date.Ticks);
            notifManager.Notify(notifId, builder.Build());
        }

        void HandleMessage(Intent intent)
        {
            string body = string.Empty;
            string headlineId = string.Empty;
            string lfdocId = string.Empty;
            string linkUrl = "";
            string imageUrl = "";
            string notificationTitle = "JalvaNo Headlines";
            Bundle extras = intent.Extras;
            // A missing or empty "message" extra falls back to the "default" extra.
            if (string.IsNullOrEmpty(extras.GetString("message")))
            {
                body = extras.GetString("default");
            }
            else
            {
                body = extras.GetString("message");
            }

            if (extras.ContainsKey("imageurl"))
            {
                imageUrl = extras.GetString("imageurl");
                m_ImageUrl = imageUrl;
            }

            if (extras.ContainsKey("linkurl"))
            {
                linkUrl = extras.GetString("linkurl");
            }
            if (extras.ContainsKey("title"))
            {
                string title = extras.GetString("title");
                // The default title survives when the title extra is present but empty, which is
                // the case for every notification-payload message.
                if (!string.IsNullOrEmpty(title))
                {
                    notificationTitle = title;
                }
            }
            SendLocalNotification(body, notificationTitle);
        }
    }
}
