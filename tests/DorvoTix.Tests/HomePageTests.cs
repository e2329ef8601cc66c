/*
 * Tests HomePage and the pages it opens. Each test reaches a fresh HomePage through the home icon
 * of the app's Headlines. It then taps tiles, labels, buttons or menu items and checks the page
 * shown, its title, list or web address, and the recorded requests, toasts, activity and hub
 * records. The constructor speeds up Phone's clock for each test, and Dispose waits for pending
 * work before restoring it. Edition, login, stored properties and installed packages are changed
 * in try blocks and put back in finally. Pages that load outside web addresses are opened inside
 * Offline, which cancels that navigation but keeps the address to check.
 */
using System;
using System.Linq;
using Android;
using Xamarin.Forms;
using Xunit;

namespace DorvoTix.Tests
{
    /// <summary>Jobs P1–P4 of HomePage, T1 (TribunalPage), G1 (SettingsPage), A1 (About) and A2 (HelpPage).</summary>
    public class HomePageTests : IDisposable
    {
        // The pages' start-up timers run faster here, and each test waits for them, so none fires in a later test.
        public HomePageTests() => Phone.ClockSpeed = 10;

        /// <summary>
        /// xUnit builds a new instance for each test and disposes it afterwards, so this runs after
        /// every test.
        /// </summary>
        public void Dispose()
        {
            // Waiting first lets timers started at the faster speed fire before the clock slows
            // down.
            Phone.WaitIdle(TimeSpan.FromSeconds(1));
            Phone.ClockSpeed = 1;
        }

        [Fact]
        public void TilesOfTheCalcuttaEditionOpenTheirPages()
        {
            var home = OpenHome();
            // Only visible tiles count, in their order in the grid.
            Assert.Equal(new[] { "headlines", "backvol", "favorites", "citationsearch", "nominalsearch", "jalvano",
                "articles", "currenttopics", "backtoschool", "totaldigest", "megadigest" },
                Phone.Get(() => Tiles(home).Where(t => t.IsVisible).Select(t => t.ClassId).ToArray()));

            Assert.IsType<SearchPage>(TapTile("backvol"));
            Assert.IsType<FavoritesPage>(TapTile("favorites"));
            Assert.IsType<SearchCitation>(TapTile("citationsearch"));
            Assert.IsType<SearchNominal>(TapTile("nominalsearch"));
            Assert.IsType<BTSPage>(TapTile("backtoschool"));
            // These tiles load outside addresses, so they are checked with navigation cancelled.
            Offline(() =>
            {
                Assert.Equal("https://www.publisher.example/", PageUrl(TapTile("jalvano")));
                Assert.Equal("https://blog.publisher.example/blog-right-sidebar/", PageUrl(TapTile("articles")));
                Assert.Equal("https://blog.publisher.example/current-topics", PageUrl(TapTile("currenttopics")));
            });

            var digest = Assert.IsType<TotalDigestPage>(TapTile("totaldigest"));
            Assert.Equal("Most Read Cases", digest.Title);
            // The digest lists the most-read cases in this order of document ids.
            Assert.Equal(new long[] { 1012, 1028, 1001, 1016, 1021, 1004 }, Phone.Get(() => digest.HeadlinesItems.Select(h => h.LFDocId).ToArray()));

            // The maker's other app: the store page when it is missing, the app itself when installed.
            TapTile("megadigest");
            Assert.Contains(Phone.RecordsOf("activity"), r => r.Text.Contains("dat=market://details?id=com.example.megadigest"));
            // The package is removed in finally so later tests see it missing again.
            Phone.InstalledPackages.Add("com.example.megadigest");
            try
            {
                TapTile("megadigest");
                Assert.Contains(Phone.RecordsOf("activity"), r => r.Text.Contains("pkg=com.example.megadigest") && !r.Text.Contains("market:"));
            }
            finally { Phone.InstalledPackages.Remove("com.example.megadigest"); }

            // The headlines tile returns the app's existing Headlines rather than a new page.
            Assert.Same(TheApp.Headlines, TapTile("headlines"));
            Assert.Empty(Phone.Crashes);
        }

        /// <summary>
        /// Pricing opens the package page, and the service and helpline labels dial the default
        /// number, or the provider's once signed in.
        /// </summary>
        [Fact]
        public void ExtrasOpenPackagesAndCallTheProviderOrHelpline()
        {
            // Clears any provider stored by an earlier sign-in, so the default number is dialled.
            ForgetProvider();
            var home = OpenHome();
            // This edition shows neither the court frame nor the tribunal frame.
            Assert.False(Phone.Get(() => TheApp.Element<Frame>(home, "fraCourt").IsVisible || TheApp.Element<Frame>(home, "fraTribunal").IsVisible));

            Offline(() => TheApp.Tap(TheApp.Element<Label>(home, "lblPricing")));
            Assert.Equal("Calcutta Legal Reports", TheApp.Shown<PackagePage>().Title);

            home = OpenHome();
            TheApp.Tap(TheApp.Element<Label>(home, "lblService"));
            TheApp.Tap(TheApp.Element<Label>(home, "lblHelpline"));
            // With no provider stored, both labels dial the same number.
            Assert.Equal(new[] { "PhoneDialer: +910000000001", "PhoneDialer: +910000000001" }, TheApp.Requests);

            // A signed-in user's service provider comes with the token and is the number called.
            TheApp.LogIn();
            try
            {
                home = OpenHome();
                TheApp.Tap(TheApp.Element<Label>(home, "lblService"));
                // After sign-in the service label dials the provider's number instead.
                Assert.Equal(new[] { "PhoneDialer: +919830011111" }, TheApp.Requests);
            }
            finally
            {
                TheApp.LogOut();
                ForgetProvider();
            }
        }

        [Fact]
        public void WhatsAppButtonOpensTheChatInTheBrowser()
        {
            var home = OpenHome();
            TheApp.Tap(TheApp.Element<ImageButton>(home, "imgWhatsapp"));
            // The chat address carries the app title as its text parameter.
            Assert.Equal(new[] { "Browser: https://wa.me/910000000000?text=Calcutta Legal Reports" }, TheApp.Requests);
        }

        /// <summary>
        /// The home page's title follows the login state, and Recent Cases goes back to the app's
        /// Headlines.
        /// </summary>
        [Fact]
        public void ToolbarShowsTheLoginStateAndReturnsToRecentCases()
        {
            TheApp.Start();
            TheApp.LogIn();
            try
            {
                var home = OpenHome();
                // The title greets the signed-in user by name.
                Assert.Equal("Hi! Demo Reader", home.Title);
                TheApp.Tap(home, "Log Out");
                Assert.Equal("Please Login", home.Title);
                Assert.Contains(home.ToolbarItems, t => t.Text == "Login");
                TheApp.Tap(home, "Recent Cases");
                // Recent Cases returns to the existing Headlines instance.
                Assert.Same(TheApp.Headlines, TheApp.Shown<Headlines>());
            }
            finally
            {
                TheApp.LogOut();
                ForgetProvider();
            }
        }

        [Fact]
        public void ArticlesMenuItemOpensTheArticlesList()
        {
            TheApp.Tap(OpenHome(), "Articles");
            var articles = TheApp.Shown<ArticlesPage>();
            // Waits for the articles list to finish loading.
            Phone.WaitIdle(TimeSpan.FromSeconds(1));
            Assert.Equal("JalvaNo Articles", articles.Title);
            Assert.Equal(new[] { "Please visit JalvaNoBlog.example for more articles", "Bail is the rule, jail the exception — recent rulings surveyed" },
                Phone.Get(() => articles.HeadlinesItems.Take(2).Select(h => h.HeadnoteText).ToArray()));
            // The list holds four rows, the first being the note that points to more articles.
            Assert.Equal(4, Phone.Get(() => articles.HeadlinesItems.Count));
        }

        /// <summary>
        /// The tribunal edition shows a tribunal picker that lists matches by name and stores the
        /// tapped tribunal's full and short names.
        /// </summary>
        [Fact]
        public void TribunalEditionPicksATribunalByName()
        {
            AppConstants.AppSoulPushCourtName = "CORPORATE";
            try
            {
                var home = OpenHome();
                Assert.True(Phone.Get(() => TheApp.Element<Frame>(home, "fraTribunal").IsVisible));
                TheApp.Tap(TheApp.Element<Label>(home, "lblTribunal"));
                var tribunals = TheApp.Shown<TribunalPage>();
                var list = TheApp.Element<ListView>(tribunals, "tribListView");
                TheApp.Type(TheApp.Element<Entry>(tribunals, "txtTribName"), "co");
                // Two letters leave the list hidden.
                Assert.False(Phone.Get(() => list.IsVisible));
                TheApp.Type(TheApp.Element<Entry>(tribunals, "txtTribName"), "competition");
                // The list is shown only with matches; null here means it stayed hidden.
                Assert.Equal(new[] { "COMPETITION APPELLATE TRIBUNAL", "COMPETITION APPELLATE TRIBUNAL, NEW DELHI", "COMPETITION COMMISSION OF INDIA" },
                    Phone.Get(() => list.IsVisible ? list.ItemsSource.Cast<Models.GeneralObj>().Select(t => t.GOFullName).ToArray() : null));

                // Row 2 is the third match, the commission.
                Phone.Run(() => list.NotifyRowTapped(2, null));
                Phone.WaitIdle();
                // Picking a tribunal returns to the same HomePage.
                Assert.Same(home, TheApp.Shown<HomePage>());
                Assert.Equal("COMPETITION COMMISSION OF INDIA", Phone.Get(() => Application.Current.Properties["SelectedTribunal"]));
                Assert.Equal("Competition Commission", Phone.Get(() => Application.Current.Properties["SelectedTribunalShortName"]));
            }
            finally
            {
                // The edition and the stored tribunal are reset for later tests.
                AppConstants.AppSoulPushCourtName = "CALCUTTA";
                Phone.Run(() =>
                {
                    Application.Current.Properties.Remove("SelectedTribunal");
                    Application.Current.Properties.Remove("SelectedTribunalShortName");
                });
            }
        }

        [Fact]
        public void NotificationSwitchesAreStoredAndRegisterTheirTagsForTheDevicesHandle()
        {
            try
            {
                var home = OpenHome();
                // A new device token is stored and registered, which leaves two hub records.
                Phone.IssueToken("fcm-token-g1");
                Assert.True(Phone.WaitUntil(() => Phone.RecordsOf("hub").Count == 2));
                Assert.Equal("fcm-token-g1", Phone.Get(() => Application.Current.Properties[AppConstants.KEY_PNSHANDLE]));
                TheApp.Tap(home, "Notification Settings");
                var settings = TheApp.Shown<SettingsPage>();
                // Every category starts switched on.
                Assert.Equal("True:True:True:True", Phone.Get(() => Application.Current.Properties["SettingsNotify"]));

                Phone.Run(() => TheApp.Element<Switch>(settings, "chkRent").IsToggled = false);
                // Each switch change re-registers and raises one toast, so the count is awaited
                // before the next change.
                Assert.True(Phone.WaitUntil(() => TheApp.Toasts.Length == 1));
                Phone.Run(() => TheApp.Element<Switch>(settings, "chkCriminal").IsToggled = false);
                Assert.True(Phone.WaitUntil(() => TheApp.Toasts.Length == 2));
                // With two switches off, two of the four stored flags are False.
                Assert.Equal("False:True:True:False", Phone.Get(() => Application.Current.Properties["SettingsNotify"]));
                var template = (WindowsAzure.Messaging.TemplateRegistration)Phone.RecordsOf("hub").Last().Item;
                Assert.Equal(("fcm-token-g1", "defaultTemplate"), (template.PNSHandle, template.Name));
                // The last registration uses the device's handle and the default template, tagged
                // with the categories still on.
                Assert.Equal(new[] { "civil", "service" }, template.Tags);
                Assert.Equal("Registration Success (Short)", TheApp.Toasts[1]);

                TheApp.Tap(OpenHome(), "Notification Settings");
                settings = TheApp.Shown<SettingsPage>();
                Assert.False(Phone.Get(() => TheApp.Element<Switch>(settings, "chkRent").IsToggled));
                // Opening re-registers as each stored choice is set on its switch.
                Assert.True(Phone.WaitUntil(() => TheApp.Toasts.Length == 2));
                // Every category on again registers the general tag alone in place of the narrower choice.
                Phone.Run(() => TheApp.Element<Switch>(settings, "chkRent").IsToggled = true);
                Assert.True(Phone.WaitUntil(() => TheApp.Toasts.Length == 3));
                Phone.Run(() => TheApp.Element<Switch>(settings, "chkCriminal").IsToggled = true);
                Assert.True(Phone.WaitUntil(() => TheApp.Toasts.Length == 4));
                // The tag string is compared exactly as the code spells it.
                Assert.Equal(new[] { "genearlLaw" }, ((WindowsAzure.Messaging.TemplateRegistration)Phone.RecordsOf("hub").Last().Item).Tags);
                // No log records means no registration failed.
                Assert.Empty(Phone.RecordsOf("log"));
                Assert.Empty(Phone.Crashes);
            }
            finally { Phone.Run(() => Application.Current.Properties.Remove("SettingsNotify")); }
        }

        [Fact]
        public void AboutShowsTheServersAboutText()
        {
            TheApp.Tap(OpenHome(), "About Legal Reports");
            var about = TheApp.Shown<About>();
            Phone.WaitIdle(TimeSpan.FromSeconds(1));
            // The heading text starts with a space.
            Assert.Equal(" About Calcutta Legal Reports", Phone.Get(() => TheApp.Element<Label>(about, "lblHeading").Text));
            Assert.StartsWith("Law reports of the Calcutta High Court and the Supreme Court", Phone.Get(() => TheApp.Element<Label>(about, "lblJalvaNo2").Text));
            Assert.True(Phone.Get(() => TheApp.Element<Frame>(about, "fraLogo").IsVisible));
        }

        [Fact]
        public void HelpShowsTheEditionsHelpPage()
        {
            Offline(() =>
            {
                TheApp.Tap(TheApp.Element<Label>(OpenHome(), "lblHelp"));
                var help = TheApp.Shown<HelpPage>();
                Assert.Equal("Calcutta Legal Reports - Help", help.Title);
                // The help address names the edition.
                Assert.Equal("https://www.legalreports.example/megadigest/CALCUTTAHelp.aspx", PageUrl(help));
            });
        }

        /// <summary>
        /// Opens a fresh HomePage from the app's Headlines through its home toolbar icon.
        /// </summary>
        static HomePage OpenHome()
        {
            var headlines = TheApp.Start();
            Phone.Run(() => ((IMenuItemController)headlines.ToolbarItems.First(t => (t.IconImageSource as FileImageSource)?.File == "homeicon.png")).Activate());
            return TheApp.Shown<HomePage>();
        }

        // Signing in stores the user's service provider, which outlives the sign-out.
        static void ForgetProvider() => Phone.Run(() => Application.Current.Properties.Remove("ServiceProvider"));

        static ImageButton[] Tiles(HomePage home) => TheApp.Element<Grid>(home, "gridMenu").Children.OfType<ImageButton>().ToArray();

        /// <summary>
        /// Opens a fresh home page, taps the tile, takes the page on top right after the tap, then
        /// waits up to a second for its loading to finish.
        /// </summary>
        static Page TapTile(string classId)
        {
            var home = OpenHome();
            TheApp.Tap(Phone.Get(() => Tiles(home).First(t => t.ClassId == classId)));
            var page = Phone.CurrentPage;
            Phone.WaitIdle(TimeSpan.FromSeconds(1));
            return page;
        }

        /// <summary>
        /// The cast throws if the page's web view has no address source.
        /// </summary>
        static string PageUrl(Page page) => Phone.Get(() => ((UrlWebViewSource)FindWebView(page).Source).Url);

        /// <summary>
        /// Searches depth-first through logical children and returns the first WebView, or null.
        /// </summary>
        static WebView FindWebView(Element element) => element as WebView
            ?? ((IElementController)element).LogicalChildren.Select(FindWebView).FirstOrDefault(w => w != null);

        /// <summary>
        /// No network reaches outside this machine: pages pushed meanwhile don't load outside web
        /// addresses (their WebView navigation is cancelled, as an offline phone shows nothing).
        /// </summary>
        static void Offline(Action test)
        {
            // Each WebView added under the navigation page gets a handler that cancels any
            // navigation to a non-loopback address; the |= keeps a cancellation already set.
            EventHandler<ElementEventArgs> guard = (sender, e) =>
            {
                if (e.Element is WebView web)
                    web.Navigating += (s, n) => n.Cancel |= !new Uri(n.Url).IsLoopback;
            };
            // The guard is removed in finally so later tests load pages normally.
            Phone.Run(() => TheApp.Navigation.DescendantAdded += guard);
            try { test(); }
            finally { Phone.Run(() => TheApp.Navigation.DescendantAdded -= guard); }
        }
    }
}
