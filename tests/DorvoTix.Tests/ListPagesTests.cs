/*
 * Drives the app's list pages through its UI. Most tests open a page from a HomePage tile;
 * TotalDigestPage and ArticlesPage are pushed with the running headlines page's m_HMLawService.
 * Each test waits for the timed first load, reads Headnote rows from the lstHeadlines ListView,
 * and taps labels inside the templated cells. A tap's effect is judged by the page shown next, the
 * single recorded share request, or the alerts and toasts. Tests that change login, the edition in
 * AppConstants.AppSoulPushCourtName or the server restore them in finally blocks, so later tests
 * start from the usual state.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Android;
using DorvoTix.Models;
using DorvoTix.Services;
using Xamarin.Forms;
using Xunit;

namespace DorvoTix.Tests
{
    /// <summary>
    /// L1 the list pages and L2 FavoritesPage, opened from HomePage (Headlines' home icon) as the user
    /// opens them; TotalDigestPage and ArticlesPage, which no tile or menu opens yet, are pushed as the
    /// program would push them.
    /// </summary>
    public class ListPagesTests
    {
        [Fact]
        public void BackToSchoolListsTopicsSharesOneAndOpensItsTopic()
        {
            var bts = OpenTile<BTSPage>(OpenHome(), "backtoschool");

            Assert.Equal("1400+ Questions Answered", Phone.Get(() => bts.Title));
            Assert.Equal(4, Rows(bts).Count);
            Assert.False(Busy(bts));
            ScrollToEnd(bts);   // a short first page is the whole feed: nothing more is fetched
            Assert.Equal(4, Rows(bts).Count);
            // Shows reads IsVisible: the Favorite label exists in the BTS cell but is hidden.
            Assert.False(Shows(bts, 1, "Favorite"));

            TheApp.Tap(RowLabel(bts, 1, "Share"));
            // Share text is the header, the headnote and the row's URL, joined by CRLF. Single
            // also proves the tap made exactly one request.
            Assert.Equal("Share: Share Headline | JalvaNo Headlines \r\nQ. Is the last seen theory enough to convict for murder?\r\n"
                + "https://www.judgments.example/bts/last-seen-theory", TheApp.Requests.Single());

            TheApp.Tap(RowLabel(bts, 1, "Read Topic"));
            // Read Topic opens JudgmentPage on the row's own URL, read from its private field.
            Assert.Equal("https://www.judgments.example/bts/last-seen-theory", TheApp.Element<string>(TheApp.Shown<JudgmentPage>(), "m_JudgmentUrl"));
            Assert.Empty(Phone.Crashes);
        }

        [Fact]
        public void ReprintFullTextStopsAtPackagesWhenTheLicenceIsRefusedAndAtLoginWhenLoggedOut()
        {
            TheApp.Start();
            // The login lets the first Reprint tap get past the login check to PackagePage.
            TheApp.LogIn();
            try
            {
                var home = OpenHome();
                TheApp.Tap(home, "Reprints");
                var reprints = Loaded(TheApp.Shown<ReprintPage>());

                Assert.Equal("Reprints", Phone.Get(() => reprints.Title));
                Assert.StartsWith("JalvaNo Doc Id 1001 : ", Rows(reprints)[0].HeadnoteText);
                Assert.False(Shows(reprints, 0, "Share"));

                TheApp.Tap(RowLabel(reprints, 0, "Reprint"));
                var packs = TheApp.Shown<PackagePage>();
                // Opened fetches the URL, so this checks the document it serves. The "<" after the
                // id marks where the number ends, so 1001 cannot also match a longer id that
                // starts with it.
                Assert.Contains("JalvaNo Doc Id # 1001<", Opened(TheApp.Element<string>(packs, "m_DocumentUrl")));
                Assert.Contains("Yearly pack", TheApp.Element<List<Pack>>(packs, "m_PackDetails")[0].Description);

                // PackagePage is popped to return to the reprint list. After logging out, the same
                // kind of tap takes the logged-out path to LoginPage.
                Phone.Run(() => TheApp.Navigation.PopAsync(false));
                TheApp.LogOut();
                TheApp.Tap(RowLabel(reprints, 2, "Reprint"));
                Assert.Contains("JalvaNo Doc Id # 1016<", Opened(TheApp.Element<string>(TheApp.Shown<LoginPage>(), "m_ReturnUrl")));
                Assert.Empty(Phone.Crashes);
            }
            finally { TheApp.LogOut(); }
        }

        [Fact]
        public void ReprintsWithoutTheServerSayNoInternetAndStopTheSpinner()
        {
            TheApp.Start();
            TheApp.LogIn();
            var home = OpenHome();
            // The server stops only after HomePage is open, so the Reprints fetch is the only call
            // that fails.
            TheApp.StopServer();
            try
            {
                TheApp.Tap(home, "Reprints");
                var reprints = Loaded(TheApp.Shown<ReprintPage>());

                Assert.Equal(new[] { "Headlines: No Internet [OK] -> dismissed" }, TheApp.Alerts);
                // ItemsSource stays null after the failure; no empty list replaces it.
                Assert.Null(Phone.Get(() => TheApp.Element<ListView>(reprints, "lstHeadlines").ItemsSource));
                Assert.False(Busy(reprints));
            }
            finally
            {
                TheApp.StartServer();
                TheApp.LogOut();
            }
        }

        [Fact]
        public void BareActsOfACivilEditionOpenTheActsPdf()
        {
            // The CIVIL edition is in force only while HomePage opens and the tile is tapped.
            var bareActs = InEdition("CIVIL", home => OpenTile<BareActPage>(home, "bareacts"));

            Assert.Equal("Bare Acts", Phone.Get(() => bareActs.Title));
            Assert.Equal("The Limitation Act, 1963", Rows(bareActs)[2].HeadnoteText);
            TheApp.Tap(RowLabel(bareActs, 2, "Read Bare Act"));
            Assert.Equal("https://www.judgments.example/bareacts/limitation-act-1963.pdf",
                TheApp.Element<string>(TheApp.Shown<JudgmentPage>(), "m_JudgmentUrl"));
        }

        [Fact]
        public void LeadingCasesOfTheSupremeEditionShareTheDocIdAndAskForLogin()
        {
            var leading = InEdition("SUPREME", home => OpenTile<LeadingPage>(home, "leading"));

            Assert.Equal("Leading Cases", Phone.Get(() => leading.Title));
            // The doc ids must come in exactly this order, not just as this set.
            Assert.Equal(new long[] { 1017, 1016, 1011, 1009, 1003, 1022 }, Rows(leading).Select(h => h.LFDocId));
            TheApp.Tap(RowLabel(leading, 0, "Share"));
            Assert.EndsWith("\r\nJalvaNo Doc Id # 1017", TheApp.Requests.Single());
            // No login has happened here, so Full Text must stop at LoginPage.
            FullTextAsksForLogin(leading, 0, 1017);
        }

        [Fact]
        public void ImportantJudgmentsShowWhenDecided()
        {
            var important = InEdition("SUPREME", home => OpenTile<ImportantPage>(home, "important"));

            Assert.Equal("Judgments That Changed India", Phone.Get(() => important.Title));
            Assert.Equal(4, Rows(important).Count);
            Assert.StartsWith("Decided : ", Rows(important)[0].DODText);
            TheApp.Tap(RowLabel(important, 0, "Share"));
            // This page's share text ends in "Law Finder Doc Id", not the "JalvaNo Doc Id" that
            // LeadingPage uses.
            Assert.EndsWith("\r\nLaw Finder Doc Id # 1016", TheApp.Requests.Single());
            FullTextAsksForLogin(important, 1, 1019);
        }

        [Fact]
        public void FrequentlyCitedCasesShowHowOftenTheyAreCited()
        {
            var frequent = InEdition("SUPREME", home => OpenTile<FrequentPage>(home, "frequent"));

            Assert.Equal("Frequently Cited Cases", Phone.Get(() => frequent.Title));
            // Each Frequency value keeps its leading space.
            Assert.Equal(new[] { " 57", " 41", " 33", " 29", " 18" }, Rows(frequent).Select(h => h.Frequency));
            FullTextAsksForLogin(frequent, 1, 1001);
        }

        [Fact]
        public void MostReadCasesShowTheirPublishDateAndAskForLogin()
        {
            var headlines = TheApp.Start();
            // Element reads the running headlines page's service as object, and the page is given
            // that same instance.
            var mostRead = Loaded(Push(() => new TotalDigestPage(TheApp.Element<object>(headlines, "m_HMLawService"))));

            Assert.Equal("Most Read Cases", Phone.Get(() => mostRead.Title));
            Assert.Equal(new long[] { 1012, 1028, 1001, 1016, 1021, 1004 }, Rows(mostRead).Select(h => h.LFDocId));
            // Every PublishDate must be two digits, a three-letter word and four digits, separated
            // by single spaces.
            Assert.All(Rows(mostRead), h => Assert.Matches(@"^\d\d \w{3} \d{4}$", h.PublishDate));
            FullTextAsksForLogin(mostRead, 2, 1001);
        }

        [Fact]
        public void ArticlesOpenWithTheBlogBannerAndOpenTheArticle()
        {
            var headlines = TheApp.Start();
            var articles = Loaded(Push(() => new ArticlesPage(TheApp.Element<object>(headlines, "m_HMLawService"))));

            Assert.Equal("JalvaNo Articles", Phone.Get(() => articles.Title));
            // Row 0 is the blog banner, so the first article is row 1.
            Assert.Equal("Please visit JalvaNoBlog.example for more articles", Rows(articles)[0].HeadnoteText);
            Assert.Equal(4, Rows(articles).Count);
            TheApp.Tap(RowLabel(articles, 1, "Share"));
            Assert.Equal("Share: Share Headline | JalvaNo Headlines \r\nBail is the rule, jail the exception \u2014 recent rulings surveyed\r\n"
                + "https://blog.judgments.example/bail-is-the-rule", TheApp.Requests.Single());
            TheApp.Tap(RowLabel(articles, 1, "Read Article"));
            Assert.Equal("https://blog.judgments.example/bail-is-the-rule", TheApp.Element<string>(TheApp.Shown<JudgmentPage>(), "m_JudgmentUrl"));
        }

        [Fact]
        public void FavoritesAskForLoginThenScrollForMoreAndUnfavoriteRemovesOnlyWhatTheServerDeleted()
        {
            TheApp.Tap(Tile(OpenHome(), "favorites"));
            // While logged out, the favorites tile routes to LoginPage with the FAVORITE return
            // route, and FavoritesPage is never pushed.
            Assert.Equal(ReturningLinkRoute.FAVORITE, TheApp.Element<object>(TheApp.Shown<LoginPage>(), "m_ReturnLinkType"));
            Assert.DoesNotContain(Phone.Get(() => TheApp.Navigation.Navigation.NavigationStack.ToList()), p => p is FavoritesPage);

            TheApp.LogIn();
            var service = new MDSystemService(new JalvaNoService());
            string token = Phone.Get(() => service.GetAuthenticationToken());
            // 21 favorites are saved, one more than the first page of 20, so after one is removed
            // the scroll still has something to fetch.
            var saved = Enumerable.Range(1, 21).Select(id => Phone.Run(() => service.ApiSaveFavorite(id, token, AppConstants.AppSoulPushCourtName))).ToList();
            try
            {
                var favorites = OpenTile<FavoritesPage>(OpenHome(), "favorites");

                Assert.Equal("My Favorites", Phone.Get(() => favorites.Title));
                Assert.Equal(20, Rows(favorites).Count);
                var first = Rows(favorites)[0];
                TheApp.Tap(RowLabel(favorites, 0, "Unfavorite"));
                Assert.DoesNotContain(first, Rows(favorites));
                Assert.Equal(new[] { "Favorite removed (Short)" }, TheApp.Toasts);

                ScrollToEnd(favorites);   // the rest of the 20 left, each once
                // 19 rows remain on screen and 20 remain on the server; after the scroll, 20
                // distinct ids show that no row already shown was appended again.
                Assert.Equal(20, Rows(favorites).Select(h => h.FavoriteId).Distinct().Count());
                Assert.Equal(20, Rows(favorites).Count);
                Assert.False(Busy(favorites));

                var second = Rows(favorites)[0];
                // The server deletes the row first, so the app's unfavorite finds nothing to
                // delete. The row must stay, and no second toast may appear.
                Phone.Run(() => service.ApiDeleteFavorite(second.FavoriteId, token, AppConstants.AppSoulPushCourtName));
                TheApp.Tap(RowLabel(favorites, 0, "Unfavorite"));
                Assert.Contains(second, Rows(favorites));
                Assert.Single(TheApp.Toasts);
            }
            finally
            {
                foreach (var id in saved)
                    Phone.Run(() => service.ApiDeleteFavorite(long.Parse(id), token, AppConstants.AppSoulPushCourtName));
                TheApp.LogOut();
            }
        }

        [Fact]
        public void EachListShowsARecordShorterThanItsLayoutAsARow()
        {
            var jalvaNo = TheApp.Element<object>(TheApp.Start(), "m_HMLawService");
            // The app's server stops so that Answer can take its address.
            TheApp.StopServer();
            // The token check says yes; every feed sends one item whose fields after the second are blank.
            var server = Answer(path => path.Contains("securityHandler") ? "TRUE"
                : "301-END_FIELD-1001-END_FIELD--END_OF_RECORD-\r\n");
            try
            {
                // Each factory builds a new page on the same service, and each is pushed on top of
                // the previous one.
                foreach (var open in new Func<Page>[] { () => new ArticlesPage(jalvaNo), () => new BTSPage(jalvaNo), () => new BareActPage(jalvaNo),
                    () => new FavoritesPage(jalvaNo), () => new FrequentPage(jalvaNo), () => new ImportantPage(jalvaNo),
                    () => new ReprintPage(jalvaNo), () => new TotalDigestPage(jalvaNo) })
                {
                    var list = Loaded(Push(open));
                    Assert.Empty(Phone.Crashes);
                    // Last is used because ArticlesPage puts its banner first. The row made from
                    // the short record must show "301" as HeadnoteText.
                    Assert.Equal("301", Rows(list).Last().HeadnoteText);
                }
            }
            finally
            {
                server.Close();
                TheApp.StartServer();
            }
        }

        // ---- helpers of these tests ----

        /// <summary>Answers each request on the server stand-in's address with the reply to its path.</summary>
        static System.Net.HttpListener Answer(Func<string, string> reply)
        {
            // Unlike Listen in JalvaNoServiceTests, the reply depends only on Url.AbsolutePath,
            // without the query, and the status is never set.
            var listener = new System.Net.HttpListener();
            listener.Prefixes.Add(TestHost.Address + "/");
            listener.Start();
            System.Threading.Tasks.Task.Run(async () =>
            {
                while (listener.IsListening)
                {
                    System.Net.HttpListenerContext context;
                    try { context = await listener.GetContextAsync(); } catch { return; }
                    var bytes = System.Text.Encoding.UTF8.GetBytes(reply(context.Request.Url.AbsolutePath));
                    context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                    context.Response.Close();
                }
            });
            return listener;
        }

        static HomePage OpenHome()
        {
            var headlines = TheApp.Start();
            // Activates the toolbar item whose icon file is homeicon.png, as tapping that icon
            // would.
            Phone.Run(() => ((IMenuItemController)headlines.ToolbarItems.First(t => t.IconImageSource is FileImageSource f && f.File == "homeicon.png")).Activate());
            return TheApp.Shown<HomePage>();
        }

        static ImageButton Tile(HomePage home, string classId)
            => Phone.Get(() => TheApp.Element<Grid>(home, "gridMenu").Children.OfType<ImageButton>().Single(b => b.ClassId == classId && b.IsVisible));

        static T OpenTile<T>(HomePage home, string classId) where T : Page
        {
            TheApp.Tap(Tile(home, classId));
            return Loaded(TheApp.Shown<T>());
        }

        /// <summary>Opens the page from HomePage as that edition shows it, then restores the edition.</summary>
        static T InEdition<T>(string edition, Func<HomePage, T> open)
        {
            // The edition is saved before Start and changed after it, so OpenHome builds HomePage
            // for the chosen edition.
            string current = AppConstants.AppSoulPushCourtName;
            TheApp.Start();
            AppConstants.AppSoulPushCourtName = edition;
            // finally restores the saved edition even if opening throws.
            try { return open(OpenHome()); }
            finally { AppConstants.AppSoulPushCourtName = current; }
        }

        static T Push<T>(Func<T> page) where T : Page
        {
            Phone.Run(() => TheApp.Navigation.PushAsync(page()));
            return TheApp.Shown<T>();
        }

        /// <summary>The first page is fetched by a one-second timer after the page is built.</summary>
        static T Loaded<T>(T page) where T : Page
        {
            // Waits up to two seconds, which covers the one-second timer and the fetch it starts.
            Phone.WaitIdle(TimeSpan.FromSeconds(2));
            return page;
        }

        static ListView List(Page page) => TheApp.Element<ListView>(page, "lstHeadlines");

        static IList<Headnote> Rows(Page page) => Phone.Get(() => ((IEnumerable)List(page).ItemsSource).Cast<Headnote>().ToList());

        /// <summary>
        /// A page counts as busy while either the spinner or the footer grid is visible.
        /// </summary>
        static bool Busy(Page page) => Phone.Get(() => TheApp.Element<ActivityIndicator>(page, "activityInd").IsVisible
            || TheApp.Element<Grid>(page, "gridFooter").IsVisible);

        /// <summary>A label of the row's cell as the list's template builds it.</summary>
        static Label RowLabel(Page page, int row, string text) => Phone.Get(() =>
        {
            // TemplatedItems[row] gives the cell the template built for that row. Its view tree is
            // then searched for the first label with this text.
            var cell = (ViewCell)((ITemplatedItemsView<Cell>)List(page)).TemplatedItems[row];
            return Descendants(cell.View).OfType<Label>().First(l => l.Text == text);
        });

        static bool Shows(Page page, int row, string text)
        {
            var label = RowLabel(page, row, text);
            return Phone.Get(() => label.IsVisible);
        }

        static IEnumerable<Element> Descendants(Element element)
            => new[] { element }.Concat(((IElementController)element).LogicalChildren.SelectMany(Descendants));

        /// <summary>Scrolls the list to its last row, which is when the list asks for more.</summary>
        static void ScrollToEnd(Page page)
        {
            Phone.Run(() =>
            {
                var items = (IList)List(page).ItemsSource;
                ((IListViewController)List(page)).SendCellAppearing(new ViewCell { BindingContext = items[items.Count - 1] });
            });
            // Waits for the fetch that the appearing event started.
            Phone.WaitIdle();
        }

        /// <summary>Full text of a paid edition's document when logged out: LoginPage with the judgment's URL.</summary>
        static void FullTextAsksForLogin(Page page, int row, long docId)
        {
            TheApp.Tap(RowLabel(page, row, "Full Text"));
            Assert.Contains("JalvaNo Doc Id # " + docId + "<", Opened(TheApp.Element<string>(TheApp.Shown<LoginPage>(), "m_ReturnUrl")));
            Assert.Empty(Phone.Crashes);
        }

        /// <summary>The page the judgment URL opens once the user may read it.</summary>
        static string Opened(string judgmentUrl)
        {
            using (var http = new System.Net.Http.HttpClient())
                return http.GetStringAsync(judgmentUrl).GetAwaiter().GetResult();
        }
    }
}
