using System;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Android;
using DorvoTix.Droid;
using DorvoTix.Services;
using JalvaNoServer;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xunit;

namespace DorvoTix.Tests
{
    /// <summary>
    /// The app as the phone runs it: the server stand-in on TestHost's address, and MainActivity opened
    /// once, as the launcher does. Tests tap, type and answer through the phone stand-in.
    /// </summary>
    public static class TheApp
    {
        private static WebApplication s_Server;

        public static Headlines Headlines { get; private set; }

        public static NavigationPage Navigation => (NavigationPage)Application.Current.MainPage;

        /// <summary>
        /// Opens the app once (server started, first headlines shown), then brings it back to its
        /// main page with the records cleared.
        /// </summary>
        public static Headlines Start()
        {
            if (s_Server == null)
                StartServer();
            if (Headlines == null)
            {
                Phone.Launch<MainActivity>();
                Headlines = Phone.Get(() => (Headlines)((NavigationPage)Application.Current.MainPage).RootPage);
                Assert.True(Phone.WaitUntil(() => Headlines.HeadlinesItems.Count > 0), "no headlines shown");
            }
            Phone.WaitIdle();
            Phone.Run(() => Navigation.PopToRootAsync(false));
            Phone.WaitIdle();
            Phone.Clear();
            lock (PhoneRequests.Requests) PhoneRequests.Requests.Clear();
            return Headlines;
        }

        public static void StartServer()
        {
            s_Server = JalvaNoServerHost.StartAsync(TestHost.Address).GetAwaiter().GetResult();
        }

        /// <summary>
        /// The in-process server stand-in's state (accounts, favourites, sent "SMS", payments).
        /// </summary>
        public static JalvaNoStore Store => s_Server.Services.GetRequiredService<JalvaNoStore>();

        public static void StopServer()
        {
            s_Server?.StopAsync().GetAwaiter().GetResult();
            s_Server = null;
        }

        /// <summary>
        /// Waits until the page on screen is a T and returns it.
        /// </summary>
        public static T Shown<T>() where T : Page
        {
            Assert.True(Phone.WaitUntil(() => Phone.CurrentPage is T), typeof(T).Name + " not shown; on screen: " + Phone.CurrentPage);
            Phone.WaitIdle();
            return (T)Phone.CurrentPage;
        }

        /// <summary>
        /// Taps the toolbar item (or menu entry) with this text on the page.
        /// </summary>
        public static void Tap(Page page, string toolbarText)
        {
            Phone.Run(() => ((IMenuItemController)page.ToolbarItems.First(t => t.Text == toolbarText)).Activate());
            Phone.WaitIdle();
        }

        /// <summary>
        /// Taps a view: a button's click, or each tap gesture it carries.
        /// </summary>
        public static void Tap(View view)
        {
            Phone.Run(() =>
            {
                if (view is Button button)
                    button.SendClicked();
                else if (view is ImageButton imageButton)
                    ((IButtonController)imageButton).SendClicked();
                foreach (var tap in view.GestureRecognizers.OfType<TapGestureRecognizer>())
                    tap.SendTapped(view);
            });
            Phone.WaitIdle();
        }

        /// <summary>
        /// Types text into an entry, as the keyboard does.
        /// </summary>
        public static void Type(Entry entry, string text)
        {
            Phone.Run(() => entry.Text = text);
            Phone.WaitIdle();
        }

        /// <summary>
        /// A named element of a page: its x:Name field, or a field of code-built pages.
        /// </summary>
        public static T Element<T>(object page, string name) where T : class
        {
            for (var type = page.GetType(); type != null; type = type.BaseType)
            {
                var field = type.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
                if (field != null)
                    return (T)field.GetValue(page);
            }
            return Phone.Get(() => ((Element)page).FindByName<T>(name));
        }

        /// <summary>
        /// Signs the demo user in as LoginPage does (login checked, token created and stored), for
        /// jobs that start logged in.
        /// </summary>
        public static void LogIn(string user = "demo@dorvotix.example", string password = "demo1234")
        {
            var service = new MDSystemService(new JalvaNoService());
            Phone.Run(async () =>
            {
                Assert.Equal("TRUE", await service.ApiVerifyLogin(user, password, "test"));
                service.PersistAuthenticationToken(await service.ApiCreateToken(user));
            });
        }

        public static void LogOut() => Phone.Run(() => new MDSystemService().LogOutUser());

        public static string[] Alerts => Phone.RecordsOf("alert").Select(r => r.Text).ToArray();

        public static string[] Toasts => Phone.RecordsOf("toast").Select(r => r.Text).ToArray();

        public static string[] Requests
        {
            get { lock (PhoneRequests.Requests) return PhoneRequests.Requests.ToArray(); }
        }
    }
}
