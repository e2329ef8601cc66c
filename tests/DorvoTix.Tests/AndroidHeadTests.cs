/*
 * Checks the Android head of the app. It covers start-up and a second launch, and push messages
 * turned into notifications and top headline entries. It also covers hub registration for a new
 * token, the boot service path, the once-a-day renewal reminder on resume, and the classes
 * DependencyService hands out. Phone records what the platform was asked to do under kinds such as
 * notification, hub, service, wakelock, alert and activity, and the tests assert on those records.
 * Tests that change shared state put it back in a finally block or at the end, so the next test
 * finds the usual app. That state includes the launched app, the stored court, a user's pack end,
 * pushed headlines and the reminder date.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Android;
using Android.App;
using Android.OS;
using DorvoTix.Droid;
using DorvoTix.Services;
using Firebase.Messaging;
using JalvaNoServer;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.Android;
using Xunit;
using Application = Xamarin.Forms.Application;

namespace DorvoTix.Tests
{
    public class AndroidHeadTests
    {
        /// <summary>
        /// Shows an app again as MainActivity does, to put the first one back after a second start.
        /// </summary>
        private sealed class ShowAgain : FormsAppCompatActivity
        {
            /// <summary>
            /// LoadApplication is protected, so this subclass exposes it in order to reload the
            /// first Application.
            /// </summary>
            public void Show(Application app) => LoadApplication(app);
        }

        /// <summary>
        /// The in-process server's state.
        /// </summary>
        private static JalvaNoStore Store => TheApp.Store;

        /// <summary>
        /// Split with a limit of 2 keeps any later '=' inside the value. Each pair becomes one
        /// entry of the message's data.
        /// </summary>
        private static RemoteMessage Push(params string[] pairs)
            => new RemoteMessage(pairs.Select(p => p.Split('=', 2)).ToDictionary(p => p[0], p => p[1]));

        [Fact]
        public void StartShowsRecentHeadlinesFromTheServer()
        {
            var headlines = TheApp.Start();

            Assert.Same(headlines, TheApp.Navigation.RootPage);
            Assert.Equal("Recent Cases", Phone.Get(() => headlines.Title));
            // A fresh start loads 20 headlines, the count that the push test measures against.
            Assert.Equal(20, Phone.Get(() => headlines.HeadlinesItems.Count));
            Assert.Empty(Phone.Crashes);
        }

        [Fact]
        public void StartHandsTheStoredCourtToHeadlines()
        {
            var first = TheApp.Start();
            var firstApp = Phone.Get(() => Application.Current);
            Phone.ClockSpeed = 10;
            try
            {
                // The stored court is saved before the relaunch, so the new MainActivity hands it
                // to its new Headlines page.
                Phone.Run(() => { Application.Current.Properties["SelectedCourt"] = "Calcutta High Court"; return Application.Current.SavePropertiesAsync(); });
                Phone.Launch<MainActivity>();

                var headlines = Phone.Get(() => (Headlines)TheApp.Navigation.RootPage);
                Assert.NotSame(first, headlines);
                Assert.Equal("Calcutta High Court", Phone.Get(() => headlines.SelectedCourt));
                Assert.True(Phone.WaitUntil(() => headlines.HeadlinesItems.Count == 20));
                // The discarded page is unsubscribed, so it no longer reacts to that message once
                // the first app is back.
                Phone.Run(() => MessagingCenter.Unsubscribe<Headlines>(headlines, "REMINDER_SUBSCRIPTION"));
            }
            finally
            {
                Phone.ClockSpeed = 1;
                Phone.Run(() =>
                {
                    // The first app is reloaded, and App's private static headlinesMainPage is set
                    // back to the first page, so later Start calls return the page the other tests
                    // expect.
                    new ShowAgain().Show(firstApp);
                    typeof(App).GetField("headlinesMainPage", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, first);
                    Application.Current.Properties.Remove("SelectedCourt");
                    return Application.Current.SavePropertiesAsync();
                });
                TheApp.Start();
            }
            Assert.Empty(Phone.Crashes);
        }

        [Fact]
        public void PushPostsItsNotificationAndPutsTheHeadlineOnTop()
        {
            var headlines = TheApp.Start();

            // With showfav=false, the entry put on top has FavoriteVisible false. The list grows
            // from 20 to 21.
            Phone.DeliverPush(Push("message=New judgment on bail", "id=77", "lfdocid=1001", "showshare=true", "showfav=false",
                "showfulltext=true", "backcolor=#FFFFFF", "title=Calcutta Legal Reports"));
            Phone.WaitIdle();

            var shown = (Notification)Assert.Single(Phone.RecordsOf("notification")).Item;
            Assert.Equal(AppConstants.NotificationChannelName, shown.ChannelId);
            Assert.Equal(Resource.Drawable.icon_white, shown.SmallIcon);
            Assert.Equal(2131165385, shown.LargeIcon.ResourceId);
            Assert.Equal("Calcutta Legal Reports", shown.Title);
            Assert.Equal("New judgment on bail", shown.Text);
            Assert.Equal(typeof(MainActivity), shown.ContentIntent.Intent.ComponentType);
            var top = Phone.Get(() => headlines.HeadlinesItems[0]);
            Assert.Equal(("New judgment on bail", 77L, 1001L, "Full Text", false), (top.HeadnoteText, top.HeadlineId, top.LFDocId, top.FullTextLabel, top.FavoriteVisible));
            Assert.Equal(21, Phone.Get(() => headlines.HeadlinesItems.Count));

            // A second notification's tap carries its own message.
            Phone.DeliverPush(Push("message=Rent appeal allowed", "id=78", "lfdocid=1002", "showshare=true", "showfav=false",
                "showfulltext=true", "backcolor=#FFFFFF", "title=Calcutta Legal Reports"));
            Phone.WaitIdle();
            var second = (Notification)Phone.RecordsOf("notification")[1].Item;
            // The first notification's intent still carries its own message after the second one
            // arrives, so each notification has its own intent.
            Assert.Equal("New judgment on bail", shown.ContentIntent.Intent.GetStringExtra("message"));
            Assert.Equal("Rent appeal allowed", second.ContentIntent.Intent.GetStringExtra("message"));
            // Both pushed entries are removed so that the list is back to 20 for other tests.
            Phone.Run(() => { headlines.HeadlinesItems.RemoveAt(0); headlines.HeadlinesItems.RemoveAt(0); });
            Assert.Empty(Phone.Crashes);
        }

        [Fact]
        public void NewTokenRegistersWithTheHub()
        {
            TheApp.Start();

            Phone.IssueToken("fcm-token-1");
            // A new token gives two hub records in order: the native FCM v1 registration, then the
            // template registration. Both carry the subscription tags, and nothing is logged.
            Assert.True(Phone.WaitUntil(() => Phone.RecordsOf("hub").Count == 2));

            var hub = Phone.RecordsOf("hub").Select(r => r.Item).ToArray();
            var native = Assert.IsType<Microsoft.Azure.NotificationHubs.FcmV1RegistrationDescription>(hub[0]);
            Assert.Equal("fcm-token-1", native.FcmV1RegistrationId);
            Assert.Equal(AppConstants.SubscriptionTags, native.Tags);
            var template = Assert.IsType<WindowsAzure.Messaging.TemplateRegistration>(hub[1]);
            Assert.Equal(("fcm-token-1", "defaultTemplate", AppConstants.FCMTemplateBody), (template.PNSHandle, template.Name, template.BodyTemplate));
            Assert.Equal(AppConstants.SubscriptionTags, template.Tags);
            Assert.Empty(Phone.RecordsOf("log"));
        }

        [Fact]
        public void BootServiceMessageIsNotifiedByTheIntentServiceUnderAWakeLock()
        {
            TheApp.Start();

            // The boot service is called directly. It starts FirebaseIntentService, recorded as a
            // service, which posts the notification with " *" after the title. Two wake-lock
            // records are made, and the second is no longer held.
            new FirebaseBootService().OnMessageReceived(Push("message=Court closed on Monday", "id=5", "lfdocid=0", "title=Notice"));
            Assert.True(Phone.WaitUntil(() => Phone.RecordsOf("notification").Count == 1));
            Phone.WaitIdle();

            Assert.Equal(typeof(FirebaseIntentService), ((Android.Content.Intent)Assert.Single(Phone.RecordsOf("service")).Item).ComponentType);
            var shown = (Notification)Phone.RecordsOf("notification")[0].Item;
            Assert.Equal(("Notice *", "Court closed on Monday", AppConstants.NotificationChannelName), (shown.Title, shown.Text, shown.ChannelId));
            var wakeLock = Phone.RecordsOf("wakelock");
            Assert.Equal(2, wakeLock.Count);
            Assert.False(((PowerManager.WakeLock)wakeLock[1].Item).IsHeld);
            Assert.Empty(Phone.Crashes);
        }

        [Fact]
        public void ResumeRunsTheSubscriptionReminderOncePerDay()
        {
            TheApp.Start();
            var demo = Store.FindUser("demo@dorvotix.example");
            var packEnds = demo.PackEnds;
            TheApp.LogIn();
            try
            {
                // The pack is made to end today, and the stored reminder date is cleared, so the
                // next resume is due to remind.
                demo.PackEnds = DateTime.Today;
                Phone.Run(() => Application.Current.Properties.Remove("ReminderDateSub"));

                Phone.Resume();
                Phone.WaitIdle();
                Assert.Equal(new[] { "Renew Subscription" }, Phone.RecordsOf("alert").Select(a => ((AlertArguments)a.Item).Title));
                // One resume gives one Renew Subscription alert and stores tomorrow as the next
                // date. A second resume on the same day adds no alert.
                Assert.Equal(DateTime.Today.AddDays(1), Phone.Get(() => Application.Current.Properties["ReminderDateSub"]));

                Phone.Resume();
                Phone.WaitIdle();
                Assert.Single(Phone.RecordsOf("alert"));
            }
            finally
            {
                // The pack end, the reminder date and the login are put back even if an assertion
                // fails.
                demo.PackEnds = packEnds;
                Phone.Run(() => Application.Current.Properties.Remove("ReminderDateSub"));
                TheApp.LogOut();
            }
        }

        [Fact]
        public void DependencyServicesResolveToTheAndroidHead()
        {
            TheApp.Start();

            Phone.Run(() =>
            {
                Assert.IsType<Message_Android>(DependencyService.Get<IMessage>());
                DependencyService.Get<IMessage>().LongAlert("Saved");
                var openApp = Assert.IsType<OpenAppActivity>(DependencyService.Get<IOpenAppService>());
                Assert.True(openApp.Launch("com.example.megadigest"));
                openApp.LaunchFileManager();
                var baseUrl = Assert.IsType<BaseUrl_Android>(DependencyService.Get<IBaseUrl>());
                Assert.True(Directory.Exists(baseUrl.GetDownloadFolderPath()));
                Assert.IsType<AzureHelper>(DependencyService.Get<IAzureMessaging>());
            });
            // This call is made outside Phone.Run. Toasts are recorded with their length, as in
            // "Saved (Long)", and the activity records show a market link for Launch and a PDF
            // type for the file manager.
            DependencyService.Get<IAzureMessaging>().SendRegistrationToServer("pns-1", new[] { "calcutta" });
            Phone.WaitIdle();

            Assert.Equal(new[] { "Saved (Long)", "Registration Success (Short)" }, TheApp.Toasts);
            var opened = Phone.RecordsOf("activity").Select(a => a.Text).ToArray();
            Assert.Equal(2, opened.Length);
            Assert.Contains("dat=market://details?id=com.example.megadigest", opened[0]);
            Assert.Contains("application/pdf", opened[1]);
            Assert.Equal("pns-1", ((WindowsAzure.Messaging.TemplateRegistration)Assert.Single(Phone.RecordsOf("hub")).Item).PNSHandle);
        }
    }
}
