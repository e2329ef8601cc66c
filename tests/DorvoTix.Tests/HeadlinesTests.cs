/*
 * Runs the Headlines page through the TheApp and Phone helpers. Each test starts the app, which
 * returns the Headlines page with its first page loaded. It then taps named elements, list-row
 * labels or toolbar items and checks HeadlinesItems, the recorded alerts, toasts, requests and
 * activity records, and Phone.Crashes. Reads and writes of pages go through Phone.Get and
 * Phone.Run, and Phone.WaitIdle or WaitUntil waits for background loading. State shared between
 * tests (server up, clock speed, login, edition, stored properties, message subscriptions) is
 * changed inside try blocks and put back in finally, so each test finds the app as the previous
 * one found it.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using Android;
using DorvoTix.Models;
using DorvoTix.Services;
using Xamarin.Forms;
using Xunit;

namespace DorvoTix.Tests
{
    /// <summary>Jobs H1–H11 of the Headlines page and C1 of CourtsPage, from MainActivity against the server stand-in.</summary>
    public class HeadlinesTests
    {
        /// <summary>
        /// Checks the first load, then a refresh with the server stopped, then a direct call to the
        /// record parser.
        /// </summary>
        [Fact]
        public void FirstLoadShowsPageOneAndNoInternetWhenTheServerIsDown()
        {
            // TheApp.Start hands back the Headlines page with page one in place, which holds 20
            // items.
            var headlines = TheApp.Start();
            var first = Phone.Get(() => headlines.HeadlinesItems[0]);
            Assert.Equal(20, Phone.Get(() => headlines.HeadlinesItems.Count));
            // Comparing tuples checks four fields of the first headline in one assertion.
            Assert.Equal((1L, 1001L, "Full Text", "31 Mar 2025"), (first.HeadlineId, first.LFDocId, first.FullTextLabel, first.PublishDate));
            Assert.StartsWith("Decided on", first.DODText);

            // The server is started again in finally, because every later test needs it running.
            TheApp.StopServer();
            try
            {
                // A clock 100 times faster makes the page's refresh timer fire inside the
                // one-second WaitIdle below.
                Phone.ClockSpeed = 100;
                Phone.Run(() => headlines.StartTimer());
                Phone.WaitIdle(TimeSpan.FromSeconds(1));
                Assert.Contains(TheApp.Alerts, a => a.StartsWith("Headlines: No Internet"));
                // The failed refresh leaves the 20 items already shown in place rather than
                // clearing the list.
                Assert.Equal(20, Phone.Get(() => headlines.HeadlinesItems.Count));
            }
            finally
            {
                // The normal clock is restored before the server comes back, so no sped-up timer
                // spills into another test.
                Phone.ClockSpeed = 1;
                TheApp.StartServer();
            }

            // A record of just the nine fields the parser asks for (no link, no decided-on text) is a headline too.
            var nine = Phone.Run(() => headlines.FillPageBucketsInfinite(string.Join("-END_FIELD-",
                "2:1002", "<b>Headnote</b>", "Calcutta High Court", "#FFFFFF", "True", "True", "True", "True", "01 Apr 2025") + "-END_OF_RECORD-\r\n"));
            // Assert.Single both checks that the text held exactly one record and returns it.
            var only = Assert.Single(nine);
            // With no decided-on field in the record, the decided-on text is hidden.
            Assert.Equal((2L, 1002L, "01 Apr 2025", false), (only.HeadlineId, only.LFDocId, only.PublishDate, only.DODTextVisible));
            // Tapping All after the direct parse checks that the page still reloads its feed
            // without a crash.
            TheApp.Tap(TheApp.Element<Label>(headlines, "lblAll"));
            Assert.Empty(Phone.Crashes);
        }

        /// <summary>
        /// Scrolling to the last row loads the next page once, and scrolling again at the real end
        /// adds nothing.
        /// </summary>
        [Fact]
        public void ScrollingToTheEndAppendsTheNextPage()
        {
            var headlines = Reloaded();
            // Each page is parsed into the page's collection on the main thread, where the list reads it.
            var parsed = TheApp.Element<ObservableCollection<Headnote>>(headlines, "m_HeadNotes");
            // Counts the collection changes raised from any thread other than the main one.
            var offMain = 0;
            NotifyCollectionChangedEventHandler changed = (s, e) => { if (!Phone.IsMainThread) offMain++; };
            // The handler is removed in finally, so later tests don't count into this closure.
            parsed.CollectionChanged += changed;
            try
            {
                ScrollToEnd(headlines);
            }
            finally
            {
                parsed.CollectionChanged -= changed;
            }
            // Zero means every change to the parsed collection came on the main thread.
            Assert.Equal(0, offMain);
            // The 20 items of page one plus 13 from the next page give 33.
            Assert.Equal(33, Phone.Get(() => headlines.HeadlinesItems.Count));
            ScrollToEnd(headlines);
            // A second scroll to the end leaves 33, so no further page is appended.
            Assert.Equal(33, Phone.Get(() => headlines.HeadlinesItems.Count));
            Assert.Empty(Phone.Crashes);
        }

        /// <summary>
        /// A subject label narrows the feed, and All brings back the full first page.
        /// </summary>
        [Fact]
        public void SubjectLabelsFilterTheFeedAndAllResetsIt()
        {
            var headlines = TheApp.Start();
            // In the default edition the subject grid is shown and the court grid is hidden.
            Assert.True(Phone.Get(() => TheApp.Element<Grid>(headlines, "gridSubject").IsVisible));
            Assert.False(Phone.Get(() => TheApp.Element<Grid>(headlines, "gridCourt").IsVisible));
            try
            {
                TheApp.Tap(TheApp.Element<Label>(headlines, "lblCriminal"));
                var criminal = Phone.Get(() => headlines.HeadlinesItems.Select(h => h.LFDocId).ToList());
                // NotEmpty rules out the case where the Subset check below passes on an empty
                // list.
                Assert.NotEmpty(criminal);
                // The Criminal judgments of the Calcutta edition (Calcutta High Court and Supreme Court).
                Assert.Subset(new HashSet<long> { 1001, 1002, 1006, 1009, 1012, 1016, 1017, 1021 }, criminal.ToHashSet());
            }
            finally
            {
                // All is tapped in finally so the feed is unfiltered for later tests even if an
                // assertion fails.
                TheApp.Tap(TheApp.Element<Label>(headlines, "lblAll"));
            }
            Assert.Equal(20, Phone.Get(() => headlines.HeadlinesItems.Count));
            // The unfiltered feed holds at least one item whose LFDocId is negative.
            Assert.Contains(Phone.Get(() => headlines.HeadlinesItems.ToList()), h => h.LFDocId < 0);
        }

        /// <summary>
        /// A court edition shows the court grid, a court label filters, and the user's court label
        /// opens CourtsPage when no court is chosen yet.
        /// </summary>
        [Fact]
        public void CourtLabelsOfACourtEditionFilterTheFeedAndSelectCourtOpensCourts()
        {
            TheApp.Start();
            // Declared outside try so the finally block can unsubscribe the page it creates.
            Headlines headlines = null;
            try
            {
                // The court grid belongs to editions such as CRIMINAL; their Headlines opens as the app's does.
                AppConstants.AppSoulPushCourtName = AppConstants.PushNameCRIMINAL;
                // A faster clock lets the new page's load finish inside WaitUntil.
                Phone.ClockSpeed = 10;
                // The page is assigned inside the lambda so the test keeps the instance it pushed.
                Phone.Run(() => TheApp.Navigation.PushAsync(headlines = new Headlines("")));
                // WaitUntil returns false if the list is still empty when it stops waiting.
                Assert.True(Phone.WaitUntil(() => headlines.HeadlinesItems.Count > 0));
                Assert.True(Phone.Get(() => TheApp.Element<Grid>(headlines, "gridCourt").IsVisible));

                TheApp.Tap(TheApp.Element<Label>(headlines, "lblSC"));
                var supreme = Phone.Get(() => headlines.HeadlinesItems.Select(h => h.LFDocId).ToList());
                Assert.NotEmpty(supreme);
                // Every Supreme Court headline has an LFDocId from 1016 to 1023 inclusive.
                Assert.All(supreme, id => Assert.InRange(id, 1016, 1023));

                // With no court chosen yet, the user's court label opens CourtsPage instead of
                // filtering.
                TheApp.Tap(TheApp.Element<Label>(headlines, "lblUserCourt"));
                TheApp.Shown<CourtsPage>();
                // Starting again returns to the app's own Headlines before this instance is pushed
                // back on top.
                TheApp.Start();

                // A court with no headlines, alone, empties the list.
                Phone.Run(() => TheApp.Navigation.PushAsync(headlines));
                Phone.Run(() => headlines.SelectedCourt = "Patna");
                TheApp.Tap(TheApp.Element<Label>(headlines, "lblSC"));
                // This time a court is set, so the same label filters the list instead of opening
                // CourtsPage.
                TheApp.Tap(TheApp.Element<Label>(headlines, "lblUserCourt"));
                Assert.Empty(Phone.Get(() => headlines.HeadlinesItems.ToList()));
            }
            finally
            {
                // The edition and clock go back to their defaults for later tests.
                Phone.ClockSpeed = 1;
                AppConstants.AppSoulPushCourtName = AppConstants.PushNameCALCUTTA;
                // The pushed page subscribed to the reminder message, so unsubscribing keeps later
                // reminders from reaching it.
                Phone.Run(() => MessagingCenter.Unsubscribe<Headlines>(headlines, "REMINDER_SUBSCRIPTION"));
            }
            Assert.Empty(Phone.Crashes);
        }

        /// <summary>
        /// The sort toolbar item flips its icon and reloads the list in the reverse order, and a
        /// second press restores the first order.
        /// </summary>
        [Fact]
        public void SortToggleReloadsInTheOtherOrder()
        {
            var headlines = Reloaded();
            var before = Phone.Get(() => headlines.HeadlinesItems.Select(h => h.HeadlineId).ToList());
            // The sort item is found by its icon file, which names the current direction.
            var sort = Phone.Get(() => headlines.ToolbarItems.First(t => Icon(t) == "sortdesc.png"));
            try
            {
                // Activate runs the item's command as a tap would.
                Phone.Run(() => ((IMenuItemController)sort).Activate());
                Phone.WaitIdle();
                Assert.Equal("sortasc.png", Icon(sort));
                Assert.NotEqual(before, Phone.Get(() => headlines.HeadlinesItems.Select(h => h.HeadlineId).ToList()));
            }
            finally
            {
                // The toggle is pressed again in finally, so later tests see the descending order.
                Phone.Run(() => ((IMenuItemController)sort).Activate());
                Phone.WaitIdle();
            }
            // After two presses the order matches the list before the test.
            Assert.Equal(before, Phone.Get(() => headlines.HeadlinesItems.Select(h => h.HeadlineId).ToList()));
        }

        /// <summary>
        /// Sharing a headline sends one share request with the app title, the headnote as plain
        /// text and the document id.
        /// </summary>
        [Fact]
        public void ShareSendsTheAppNamePlainTextAndDocId()
        {
            var headlines = Reloaded();
            // Headline 1 carries LFDocId 1001, which the request must end with.
            TheApp.Tap(Link(headlines, Item(headlines, 1), "Share"));

            // Exactly one request is recorded, and it is the share.
            string shared = Assert.Single(TheApp.Requests);
            Assert.StartsWith("Share: Share Headline | Calcutta Legal Reports \r\n", shared);
            Assert.EndsWith("\r\nJalvaNo Doc Id # 1001", shared);
            // No '<' means the headnote's markup was stripped before sharing.
            Assert.DoesNotContain("<", shared);
        }

        /// <summary>
        /// Favourite opens LoginPage while logged out, and saves the favourite once logged in.
        /// </summary>
        [Fact]
        public void FavoriteIsSavedWhenLoggedInElseLoginOpens()
        {
            var headlines = Reloaded();
            TheApp.Tap(Link(headlines, Item(headlines, 1), "Favorite"));
            // The login page records FAVORITE as where to return after signing in.
            Assert.Equal(ReturningLinkRoute.FAVORITE, TheApp.Element<object>(TheApp.Shown<LoginPage>(), "m_ReturnLinkType"));

            // Start returns to Headlines so the same row label can be tapped again.
            TheApp.Start();
            TheApp.LogIn();
            try
            {
                TheApp.Tap(Link(headlines, Item(headlines, 1), "Favorite"));
                Assert.Contains("Marked as favorite (Long)", TheApp.Toasts);
                // The stored favourite pairs the user name with the headline id.
                Assert.Contains("demo@dorvotix.example:1", TheApp.Store.Favourites.Select(f => f.UserName + ":" + f.HeadlineId));
            }
            finally
            {
                // Logging out in finally keeps later tests anonymous.
                TheApp.LogOut();
            }
        }

        /// <summary>
        /// The link label of a row opens the judgment page, a document in that page, or the
        /// browser, depending on the headline.
        /// </summary>
        [Fact]
        public void FullTextOpensTheJudgmentTheDocumentOrTheBrowser()
        {
            var headlines = Reloaded();
            // Headline 1's full text opens JudgmentPage on the judgment address built from the
            // document id.
            TheApp.Tap(Link(headlines, Item(headlines, 1), "Full Text"));
            var judgment = TheApp.Shown<JudgmentPage>();
            Assert.Contains("/JudgementMD.aspx?v=", TheApp.Element<string>(judgment, "m_JudgmentUrl"));

            TheApp.Start();
            // Headline 31's bare-act link shows the linked document inside JudgmentPage.
            TheApp.Tap(Link(headlines, Item(headlines, 31), "Read Bare Act"));
            Assert.Equal("https://www.judgments.example/bareacts/wb-premises-tenancy-act-1997.pdf",
                TheApp.Element<string>(TheApp.Shown<JudgmentPage>(), "m_JudgmentUrl"));

            TheApp.Start();
            // Headline 36's link goes to the browser as a request and leaves Headlines on top.
            TheApp.Tap(Link(headlines, Item(headlines, 36), "Open Link"));
            Assert.Equal(new[] { "Browser: https://www.judgments.example/causelist/calcutta" }, TheApp.Requests);
            Assert.Same(headlines, Phone.CurrentPage);
            Assert.Empty(Phone.Crashes);
        }

        /// <summary>
        /// The version check stays quiet when the server's version equals the app's, and offers the
        /// store when the server's is higher.
        /// </summary>
        [Fact]
        public void VersionCheckOffersTheStoreOnlyForANewerVersion()
        {
            var headlines = TheApp.Start();
            try
            {
                // A clock 1000 times faster makes the version timer fire within one second.
                Phone.ClockSpeed = 1000;
                Phone.Run(() => headlines.StartTimerVersion());
                Phone.WaitIdle(TimeSpan.FromSeconds(1));
                Assert.Empty(TheApp.Alerts);

                // Raising the server's version by one makes the app's version outdated.
                SetVersion(AppConstants.AppVersion + 1);
                // The prepared answer is given to the next prompt, so the check goes on to open
                // the store.
                Phone.Answer("Update Now");
                Phone.Run(() => headlines.StartTimerVersion());
                Phone.WaitIdle(TimeSpan.FromSeconds(1));
                // The launch's own check (30 s after start) may fall in this window and ask too.
                Assert.Contains(TheApp.Alerts, a => a.StartsWith("Update: You are using an outdated version of Calcutta Legal Reports."));
                // Opening the store shows up as an activity record naming the app's package.
                Assert.Contains(Phone.RecordsOf("activity"), r => r.Text.Contains("com.lorvenex.calcuttalr"));
            }
            finally
            {
                Phone.ClockSpeed = 1;
                // The server's version is put back so the launch check of later tests asks
                // nothing.
                SetVersion(AppConstants.AppVersion);
            }
        }

        /// <summary>
        /// Resuming the app checks the subscription: an unreadable reply shows nothing, three days
        /// left gives a toast, and the last day gives a prompt that opens PackagePage.
        /// </summary>
        [Fact]
        public void SubscriptionReminderPromptsOrToastsByDaysLeft()
        {
            TheApp.Start();
            TheApp.LogIn();
            try
            {
                // An unreadable reply ("ERRORNET" while the server is down) shows nothing.
                TheApp.StopServer();
                Resume();
                // The server is started and the user logged in again before the next checks.
                TheApp.StartServer();
                TheApp.LogIn();
                Assert.Empty(TheApp.Alerts);

                // Three days ahead gives a toast, not an alert.
                SetPackEnds(DateTime.Today.AddDays(3));
                Resume();
                Assert.Contains("Your subscription ends in 3 days. Please renew. (Long)", TheApp.Toasts);

                // Ending today gives the renewal prompt, and the prepared answer opens the package
                // page.
                SetPackEnds(DateTime.Today);
                Phone.Answer("Renew Now");
                Resume();
                Assert.Contains(TheApp.Alerts, a => a.StartsWith("Renew Subscription: Your Calcutta Legal Reports subscription ends today."));
                TheApp.Shown<PackagePage>();
            }
            finally
            {
                // Cleanup logs out, stops the server, and starts the app again at Headlines.
                TheApp.LogOut();
                TheApp.StopServer();
                TheApp.Start();
            }
        }

        /// <summary>
        /// Each toolbar item opens its page, and the search icon of a Headlines pushed over a
        /// SearchPage brings that page forward instead of pushing another.
        /// </summary>
        [Fact]
        public void ToolbarOpensEachPage()
        {
            var headlines = TheApp.Start();
            // Checks no crash so far, returns to Headlines, activates the item found by its text
            // or its icon file, and returns the page of type T then shown.
            T Opens<T>(string text) where T : Page
            {
                Assert.Empty(Phone.Crashes);
                TheApp.Start();
                var item = Phone.Get(() => headlines.ToolbarItems.First(t => t.Text == text || Icon(t) == text));
                Phone.Run(() => ((IMenuItemController)item).Activate());
                return TheApp.Shown<T>();
            }
            Opens<SearchPage>("searchbar.png");
            Opens<HomePage>("homeicon.png");
            Opens<SearchPage>("Headnote Search");
            Opens<SearchCitation>("Citation Search");
            Opens<SearchNominal>("Nominal Search");
            // Reprints while logged out goes to LoginPage with HOME as the return route.
            Assert.Equal(ReturningLinkRoute.HOME, TheApp.Element<object>(Opens<LoginPage>("Reprints"), "m_ReturnLinkType"));
            Opens<ServicePage>("Contact Us");
            Opens<About>("About Brightline Press");
            Opens<MyAccount>("My Account");
            Assert.Equal(ReturningLinkRoute.HOME, TheApp.Element<object>(Opens<LoginPage>("Login"), "m_ReturnLinkType"));

            // The search icon of a Headlines opened over a SearchPage brings that SearchPage back on top.
            var search = Opens<SearchPage>("searchbar.png");
            var over = new Headlines("");
            try
            {
                Phone.Run(() => TheApp.Navigation.PushAsync(over));
                TheApp.Shown<Headlines>();
                Phone.Run(() => ((IMenuItemController)over.ToolbarItems.First(t => Icon(t) == "searchbar.png")).Activate());
                Assert.Same(search, TheApp.Shown<SearchPage>());
                // The stack ends with the earlier SearchPage above the new Headlines, so that page
                // was moved forward and no new one was pushed.
                Assert.Equal(new Page[] { headlines, over, search }, Phone.Get(() => TheApp.Navigation.Navigation.NavigationStack.ToArray()));
            }
            finally
            {
                // The extra page subscribed to the reminder message, so it is unsubscribed here.
                Phone.Run(() => MessagingCenter.Unsubscribe<Headlines>(over, "REMINDER_SUBSCRIPTION"));
            }

            TheApp.Start();
            TheApp.Tap(headlines, "View Downloaded PDF");
            // Viewing the downloaded PDF starts an activity for the PDF type and leaves Headlines
            // on top.
            Assert.Contains(Phone.RecordsOf("activity"), r => r.Text.Contains("application/pdf"));
            Assert.Same(headlines, Phone.CurrentPage);

            TheApp.LogIn();
            try
            {
                // SetLoginStatus rebuilds the toolbar for the logged-in user, so Reprints now
                // opens ReprintPage.
                Phone.Run(() => headlines.SetLoginStatus());
                Opens<ReprintPage>("Reprints");
                TheApp.Start();
                TheApp.Tap(headlines, "Log Out");
                // After Log Out the toolbar offers Login again.
                Assert.NotNull(Phone.Get(() => headlines.ToolbarItems.FirstOrDefault(t => t.Text == "Login")));
            }
            finally
            {
                TheApp.LogOut();
            }
            Assert.Empty(Phone.Crashes);
        }

        /// <summary>
        /// A court picked on CourtsPage is saved in the application properties and handed to the
        /// open Headlines and to Nominal Search.
        /// </summary>
        [Fact]
        public void PickedCourtIsStoredAndHandedToTheOpenPages()
        {
            var headlines = TheApp.Start();
            var home = Phone.Get(() => headlines.ToolbarItems.First(t => Icon(t) == "homeicon.png"));
            Phone.Run(() => ((IMenuItemController)home).Activate());
            try
            {
                TheApp.Tap(TheApp.Element<Label>(TheApp.Shown<HomePage>(), "lblCourt"));
                var courts = TheApp.Shown<CourtsPage>();
                // The court buttons carry the court name in ClassId.
                TheApp.Tap(Phone.Get(() => TheApp.Element<Grid>(courts, "gridCourts").Children.OfType<ImageButton>().First(b => b.ClassId == "Delhi")));

                TheApp.Shown<HomePage>();
                Assert.Equal("Delhi", Phone.Get(() => Application.Current.Properties["SelectedCourt"]));
                Assert.Equal("Delhi", Phone.Get(() => headlines.SelectedCourt));
                TheApp.Start();
                TheApp.Tap(headlines, "Nominal Search");
                var nominal = TheApp.Shown<SearchNominal>();
                Assert.Equal("Delhi", Phone.Get(() => nominal.SelectedCourt));
            }
            finally
            {
                // The stored court is removed and saved, and the page's copy is cleared, so later
                // tests start with no court.
                Phone.Run(async () =>
                {
                    Application.Current.Properties.Remove("SelectedCourt");
                    await Application.Current.SavePropertiesAsync();
                    headlines.SelectedCourt = "";
                });
                TheApp.Start();
            }
        }

        // ---- helpers of these tests ----

        static Headlines Reloaded()
        {
            // Taps All to reload the unfiltered feed, then starts again so the test begins at
            // Headlines with page one.
            var headlines = TheApp.Start();
            TheApp.Tap(TheApp.Element<Label>(headlines, "lblAll"));
            TheApp.Start();
            return headlines;
        }

        /// <summary>
        /// First throws if no loaded item has this HeadlineId.
        /// </summary>
        static Headnote Item(Headlines headlines, long headlineId)
            => Phone.Get(() => headlines.HeadlinesItems.First(h => h.HeadlineId == headlineId));

        /// <summary>
        /// Reports the last item's cell as appearing, which the page treats as reaching the end of
        /// the list; WaitIdle lets the next page finish loading.
        /// </summary>
        static void ScrollToEnd(Headlines headlines)
        {
            var list = TheApp.Element<ListView>(headlines, "lstHeadlines");
            Phone.Run(() => ((IListViewController)list).SendCellAppearing(new ViewCell { BindingContext = headlines.HeadlinesItems.Last() }));
            Phone.WaitIdle();
        }

        /// <summary>
        /// Returns null when the icon is missing or isn't a file image.
        /// </summary>
        static string Icon(ToolbarItem item) => (item.IconImageSource as FileImageSource)?.File;

        /// <summary>The label with this text in the headline's row, as the list's template builds it.</summary>
        static Label Link(Headlines headlines, Headnote item, string text) => Phone.Get(() =>
        {
            // A fresh cell is built from the row template and bound to the item, so the label
            // carries that row's bindings and gestures.
            var cell = (ViewCell)TheApp.Element<ListView>(headlines, "lstHeadlines").ItemTemplate.CreateContent();
            cell.BindingContext = item;
            return Views(cell.View).OfType<Label>().First(l => l.Text == text);
        });

        /// <summary>
        /// Walks depth-first, the view itself first, through layout children and ContentView
        /// content.
        /// </summary>
        static IEnumerable<View> Views(View view) => new[] { view }.Concat(
            view is Layout<View> layout ? layout.Children.SelectMany(Views)
            : view is ContentView content && content.Content != null ? Views(content.Content) : Enumerable.Empty<View>());

        /// <summary>
        /// Changes the version the server reports.
        /// </summary>
        static void SetVersion(int version) => TheApp.Store.Corpus.Accounts.Version = version;

        /// <summary>
        /// Moves the demo user's subscription end date on the server.
        /// </summary>
        static void SetPackEnds(DateTime ends) => TheApp.Store.FindUser("demo@dorvotix.example").PackEnds = ends;

        /// <summary>The user comes back to the app with the day's reminder not yet given.</summary>
        static void Resume()
        {
            // Removing the stored reminder date makes the reminder due again on this resume.
            Phone.Run(() => Application.Current.Properties.Remove("ReminderDateSub"));
            Phone.Resume();
            Phone.WaitIdle();
        }
    }
}
