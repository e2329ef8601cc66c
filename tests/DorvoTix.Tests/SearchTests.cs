/*
 * Drives the app through its search jobs from Headlines: taps, typing and prompt answers go
 * through TheApp and Phone, then each test waits for the expected page and checks label text, the
 * headnote web view's HTML and the alerts, toasts and crashes the phone recorded. TheApp.Start
 * pops back to the root page before each job, so every test begins on Headlines. Network failure
 * is produced by stopping the server and restarting it in a finally block, so later tests still
 * find it running. Tests that log in always log out in finally. The private helpers find toolbar
 * icons, walk the logical element tree depth first, and build list rows from a ListView's item
 * template.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Android;
using DorvoTix.Models;
using DorvoTix.Services;
using Xamarin.Forms;
using Xunit;

namespace DorvoTix.Tests
{
    /// <summary>
    /// The search screens (jobs Q1–Q3), the hit list in both forms (R1, R2) and the judgment (J1).
    /// </summary>
    public class SearchTests
    {
        [Fact]
        public void HeadnoteSearchCountsHitsOpensHitlistAndReusesHistory()
        {
            var headlines = TheApp.Start();
            // Both stored properties are removed so the history starts empty and the later check
            // that it holds only "bail" does not depend on earlier runs.
            Phone.Run(() => { Application.Current.Properties.Remove("QueryHistory"); Application.Current.Properties.Remove("QueryBuffer"); });
            TapIcon(headlines, "searchbar.png");
            var search = TheApp.Shown<SearchPage>();
            var keywords = TheApp.Element<Entry>(search, "txtHeadnote");
            var searchButton = TheApp.Element<ImageButton>(search, "btnSearch");

            // Empty keywords: the search button is grey and does nothing.
            Assert.False(Phone.Get(() => searchButton.IsEnabled));
            // Tapping the grey button and then finding the search page still on screen shows that
            // the tap opened nothing.
            TheApp.Tap(searchButton);
            Assert.Same(search, Phone.CurrentPage);

            TheApp.Type(keywords, "bail");
            // Tapping lblCriminal limits the search to one subject, so the expected counts of 3
            // below hold only for criminal headnotes.
            TheApp.Tap(TheApp.Element<Label>(search, "lblCriminal"));
            TheApp.Tap(searchButton);
            var hits = TheApp.Shown<HitlistPage>();
            // txtResult is read from the search page, not the hit list: the search screen keeps
            // the count it fetched while the hit list opens over it.
            Assert.Equal("3 hits", Phone.Get(() => TheApp.Element<Label>(search, "txtResult").Text));
            Assert.Equal("3 Headnotes found, sorted by Relevancy", Phone.Get(() => TheApp.Element<Label>(hits, "lblMatches").Text));

            // Popping back to the search page is what shows the history; it must hold exactly the
            // one query run so far.
            Phone.Run(() => TheApp.Navigation.PopAsync());
            TheApp.Shown<SearchPage>();
            var history = TheApp.Element<ListView>(search, "queries");
            Assert.Equal(new[] { "bail" }, Phone.Get(() => ((IEnumerable<QueryText>)history.ItemsSource).Select(q => q.SearchText).ToArray()));
            // The keywords are changed first so that the refill from the history row can be seen
            // to overwrite them.
            TheApp.Type(keywords, "zzqx");
            // NotifyRowTapped(0, null) acts as a tap on the first history row.
            Phone.Run(() => history.NotifyRowTapped(0, null));
            Assert.Equal("bail", Phone.Get(() => keywords.Text));
            // An operator as the last word joins nothing.
            TheApp.Type(keywords, "bail AND");
            TheApp.Tap(searchButton);
            hits = TheApp.Shown<HitlistPage>();
            Assert.Equal("3 Headnotes found, sorted by Relevancy", Phone.Get(() => TheApp.Element<Label>(hits, "lblMatches").Text));
            Phone.Run(() => TheApp.Navigation.PopAsync());
            TheApp.Shown<SearchPage>();

            // With the server up, a query with no match raises the first expected alert; the
            // second tap, made while the server is down, raises the second.
            TheApp.Type(keywords, "zzqx");
            TheApp.Tap(searchButton);
            TheApp.StopServer();
            try
            {
                TheApp.Tap(searchButton);
            }
            finally
            {
                // The server is restarted even if the tap throws, so later tests still have it.
                TheApp.StartServer();
            }
            // Alerts() drops the recorded answer, and the order here is the order the alerts were
            // raised.
            Assert.Equal(new[] { "Legal Reports: No headnote found matching your query. Please try again using different court, keyword or sentence.",
                "Legal Reports: No Internet" }, Alerts());

            TapIcon(search, "help.png");
            TheApp.Shown<HelpPage>();
            Assert.Empty(Phone.Crashes);
        }

        [Fact]
        public void NominalSearchFindsThePartyInTheEditionsCourt()
        {
            var headlines = TheApp.Start();
            TheApp.Tap(headlines, "Nominal Search");
            var nominal = TheApp.Shown<SearchNominal>();
            // The predicate accepts any ImageButton, so this takes the first one in depth-first
            // order of the logical tree as the search button.
            var searchButton = Phone.Get(() => Find<ImageButton>(nominal, b => true));

            // An empty party name raises the first alert; "Nobody" matches no judgment and raises
            // the second.
            TheApp.Tap(searchButton);
            TheApp.Type(TheApp.Element<Entry>(nominal, "txtParties"), "Nobody");
            TheApp.Tap(searchButton);
            Assert.Equal(new[] { "Legal Reports: Party name is required.",
                "Legal Reports: No judgment found matching the party name. Please try again using different court or name." }, Alerts());

            // Every word must be in the parties: Tarun Kanti Ghosh's case is not a hit.
            TheApp.Type(TheApp.Element<Entry>(nominal, "txtParties"), "Anima Ghosh");
            TheApp.Tap(searchButton);
            var hits = TheApp.Shown<HitlistPage>();
            Assert.Equal("1 Headnotes found, sorted by Relevancy", Phone.Get(() => TheApp.Element<Label>(hits, "lblMatches").Text));
            // The headnote HTML must name the searched party, which shows that the single hit
            // really is that party's case.
            Assert.Contains("Anima Ghosh", Phone.Get(() => ((HtmlWebViewSource)TheApp.Element<WebView>(hits, "hmCaroView").Source).Html));
            Assert.Empty(Phone.Crashes);
        }

        [Fact]
        public void CitationSearchOpensTheCitedJudgmentAndRefillsFromHistory()
        {
            var headlines = TheApp.Start();
            // Clearing the stored citation history makes this test's query the first entry read at
            // the end.
            Phone.Run(() => Application.Current.Properties.Remove("CitationHistory"));
            try
            {
                foreach (var (edition, header) in new[] { ("IPR", "Citations Relating to Intellectual Property Rights"), ("GST", "Citations Relating to Sales Tax, VAT & GST") })
                {
                    // The header text depends on the static court edition, so it is set before the
                    // page is opened.
                    AppConstants.AppSoulPushCourtName = edition;
                    TheApp.Tap(headlines, "Citation Search");
                    var page = TheApp.Shown<SearchCitation>();
                    Assert.Equal(header, Phone.Get(() => TheApp.Element<Label>(page, "lblHeader2").Text));
                    // Popping back to Headlines lets the next edition open a new citation page.
                    Phone.Run(() => TheApp.Navigation.PopAsync());
                }
            }
            finally
            {
                // The edition is static, so it is set back to Calcutta even on failure; the later
                // citation lookups and the other tests expect it.
                AppConstants.AppSoulPushCourtName = "CALCUTTA";
            }

            TheApp.Tap(headlines, "Citation Search");
            var citation = TheApp.Shown<SearchCitation>();
            // The fields are kept in journal, year, volume, page order so that the loop below
            // types values in the same order.
            var fields = new[] { "txtMagName", "txtYear", "txtVol", "txtPage" }.Select(n => TheApp.Element<Entry>(citation, n)).ToArray();
            // With every field empty only the journal alert is raised, so the journal is checked
            // first.
            TheApp.Tap(TheApp.Element<ImageButton>(citation, "btnSearch"));
            Assert.Equal(new[] { "Legal Reports: Journal name is required." }, Alerts());

            for (int i = 0; i < 4; i++)
                TheApp.Type(fields[i], new[] { "CLT", "2023", "2", "145" }[i]);
            TheApp.Tap(TheApp.Element<ImageButton>(citation, "btnSearch"));
            var hits = TheApp.Shown<HitlistPage>();
            Assert.Equal("1 Headnotes found, sorted by Relevancy", Phone.Get(() => TheApp.Element<Label>(hits, "lblMatches").Text));
            // Later requests of the hit list ask for the same citation.
            TheApp.Tap(hits, "Sort By Date");
            // After the date sort the footer still shows a single hit, so the new request kept the
            // citation instead of falling back to a wider query.
            Assert.Equal("Go to 1 of 1", Phone.Get(() => TheApp.Element<Label>(hits, "txtFooter").Text));
            TheApp.Tap(hits, "List View");
            var list = TheApp.Shown<HitlistVPage>();
            // The list view loads its rows asynchronously, so the test waits for at least one
            // before checking that exactly one, document 1001, came back.
            Assert.True(Phone.WaitUntil(() => list.HeadlinesItems.Count > 0));
            Assert.Equal(1001, Phone.Get(() => Assert.Single(list.HeadlinesItems).LFDocId));
            Phone.Run(() => TheApp.Navigation.PopAsync());

            // The first pop closed the list view; this one closes the hit list and returns to the
            // citation page.
            Phone.Run(() => TheApp.Navigation.PopAsync());
            TheApp.Shown<SearchCitation>();
            // The refresh button reloads the history list, which shows the citation as
            // year(volume) journal page, for example 2023(2) CLT 145.
            TheApp.Tap(TheApp.Element<ImageButton>(citation, "btnRefresh"));
            var history = TheApp.Element<ListView>(citation, "queries");
            Assert.Equal("2023(2) CLT 145", Phone.Get(() => ((IEnumerable<QueryText>)history.ItemsSource).First().SearchText));
            Phone.Run(() => history.NotifyRowTapped(0, null));
            // Tapping the history row must refill all four fields from the stored citation.
            Assert.Equal(new[] { "CLT", "2023", "2", "145" }, Phone.Get(() => fields.Select(f => f.Text).ToArray()));
            Assert.Empty(Phone.Crashes);
        }

        [Fact]
        public void HitlistPagesSortsRefinesAndGuardsTheFullText()
        {
            var hits = SearchFor("the");
            var footer = TheApp.Element<Label>(hits, "txtFooter");
            // The footer reads "Go to N of M", and its last word is the total; for example, "Go to
            // 1 of 25" gives 25.
            var matches = Phone.Get(() => int.Parse(footer.Text.Split(' ').Last()));
            // More than 10 hits are needed so that the jumps to hit 10 and hit 11 below exist.
            Assert.True(matches > 10, footer.Text);
            Assert.True(Phone.Get(() => TheApp.Element<Image>(hits, "star1").IsVisible && !TheApp.Element<Image>(hits, "stargray1").IsVisible));
            var headnote = TheApp.Element<WebView>(hits, "hmCaroView");
            // The local function reads the web view source each time it is called, so each call
            // returns the headnote currently shown.
            string Html() => Phone.Get(() => ((HtmlWebViewSource)headnote.Source).Html);

            TheApp.Tap(TheApp.Element<ImageButton>(hits, "btnNext"));
            Assert.Equal("Go to 2 of " + matches, Phone.Get(() => footer.Text));
            // The answer is set before the footer tap because the tap raises the prompt that reads
            // it; "10" jumps to the tenth hit.
            Phone.Answer("10");
            TheApp.Tap(footer);
            var tenth = Html();
            TheApp.Tap(TheApp.Element<ImageButton>(hits, "btnNext"));
            Assert.Equal("Go to 11 of " + matches, Phone.Get(() => footer.Text));
            // Next from hit 10 must show different HTML, and Prev must bring back exactly the
            // tenth headnote.
            Assert.NotEqual(tenth, Html());
            TheApp.Tap(TheApp.Element<ImageButton>(hits, "btnPrev"));
            Assert.Equal(tenth, Html());

            TheApp.Tap(hits, "Sort By Date");
            var header = TheApp.Element<Label>(hits, "lblMatches");
            Assert.Equal(matches + " Headnotes found, sorted by Date", Phone.Get(() => header.Text));
            // After the date sort the first hit must be the newest judgment of the court.
            Assert.Contains("Debasish Pal", Html());     // the newest Calcutta judgment
            // Go to page keeps the sort that Next pages in.
            Phone.Answer("10");
            TheApp.Tap(footer);
            TheApp.Tap(TheApp.Element<ImageButton>(hits, "btnNext"));
            var eleventh = Html();
            Phone.Answer("11");
            TheApp.Tap(footer);
            // Stepping from 10 to 11 and jumping straight to 11 must show the same headnote, so a
            // jump uses the date order that Next uses.
            Assert.Equal(eleventh, Html());
            TheApp.Tap(hits, "Sort By Relevance");

            // The refine prompt reads this answer when lblSws is tapped; refining the results by
            // "bail" leaves 2 hits.
            Phone.Answer("bail");
            TheApp.Tap(TheApp.Element<Label>(hits, "lblSws"));
            Assert.Equal("Go to 1 of 2", Phone.Get(() => footer.Text));
            Assert.Equal("2 Headnotes found, sorted by Relevancy", Phone.Get(() => header.Text));
            // framePrev offers a way back to the unrefined results, and lblPrevRefine restores the
            // full count and the relevance header.
            Assert.True(Phone.Get(() => TheApp.Element<Frame>(hits, "framePrev").IsVisible));
            TheApp.Tap(TheApp.Element<Label>(hits, "lblPrevRefine"));
            Assert.Equal("Go to 1 of " + matches, Phone.Get(() => footer.Text));
            Assert.Equal(matches + " Headnotes found, sorted by Relevancy", Phone.Get(() => header.Text));
            // The previous results page on with their own query.
            Phone.Answer("10");
            TheApp.Tap(footer);
            TheApp.Tap(TheApp.Element<ImageButton>(hits, "btnNext"));
            // Paging from 10 to 11 works only if the restored results use their own query, since
            // the refined query had just 2 hits.
            Assert.Equal("Go to 11 of " + matches, Phone.Get(() => footer.Text));

            var fullText = Phone.Get(() => Find<Label>(hits, l => l.Text == "Full Text"));
            TheApp.Tap(fullText);
            // Logged out, Full Text opens the login page, which is popped before logging in.
            TheApp.Shown<LoginPage>();
            Phone.Run(() => TheApp.Navigation.PopAsync());
            TheApp.LogIn();
            try
            {
                TheApp.Tap(fullText);
                // Logged in as the default demo user, Full Text opens the packages page.
                TheApp.Shown<PackagePage>();
            }
            finally
            {
                TheApp.LogOut();
            }
            Assert.Empty(Phone.Crashes);
        }

        [Fact]
        public void ListViewScrollsTheSameHitsAndSortsThem()
        {
            var hits = SearchFor("the");
            var matches = Phone.Get(() => int.Parse(TheApp.Element<Label>(hits, "txtFooter").Text.Split(' ').Last()));
            TheApp.Tap(hits, "List View");
            var list = TheApp.Shown<HitlistVPage>();
            var rows = TheApp.Element<ListView>(list, "lstHeadlines");
            Assert.Equal(matches + " Headlines found, sorted by Relevancy", Phone.Get(() => TheApp.Element<Label>(list, "lblMatches").Text));
            Assert.True(Phone.WaitUntil(() => list.HeadlinesItems.Count == 10));

            // Raising the appearing event for the last loaded item acts as a scroll to the end of
            // the list, which asks for more rows.
            Phone.Run(() => ((IListViewController)rows).SendCellAppearing(new ViewCell { BindingContext = list.HeadlinesItems.Last() }));
            Phone.WaitIdle();
            // After the scroll the list holds every hit, and the eleventh row is labelled Page 11,
            // so row numbers continue across loads.
            Assert.Equal(matches, Phone.Get(() => list.HeadlinesItems.Count));
            Assert.Equal("Page 11", Phone.Get(() => list.HeadlinesItems[10].PageNumber));

            TheApp.Tap(list, "Sort By Date");
            Assert.Equal("Page 1", Phone.Get(() => list.HeadlinesItems[0].PageNumber));
            Assert.Equal("Calcutta High Court", Phone.Get(() => list.HeadlinesItems[0].Court));
            // The date sort starts again at Page 1, and its first row is Calcutta document 1012.
            Assert.Equal(1012, Phone.Get(() => list.HeadlinesItems[0].LFDocId));
            // A sort that cannot fetch keeps the list, its order and the header, and the list free to load.
            TheApp.StopServer();
            try
            {
                TheApp.Tap(list, "Sort By Relevance");
            }
            finally
            {
                TheApp.StartServer();
            }
            // A failed sort must raise only the No Internet alert.
            Assert.Equal(new[] { "Headlines: No Internet" }, Alerts());
            Assert.Equal(10, Phone.Get(() => list.HeadlinesItems.Count));
            Assert.Equal(1012, Phone.Get(() => list.HeadlinesItems[0].LFDocId));
            Assert.Equal(matches + " Headlines found, sorted by Date", Phone.Get(() => TheApp.Element<Label>(list, "lblMatches").Text));
            // IsFetching must be false again, or further scrolling could never load more rows.
            Assert.False(Phone.Get(() => list.IsFetching));

            // CellLabel builds a fresh row from the list's template for the first item; tapping
            // its Full Text label while logged out must open the login page.
            TheApp.Tap(CellLabel(rows, Phone.Get(() => list.HeadlinesItems[0]), l => l.Text == "Full Text"));
            TheApp.Shown<LoginPage>();
            Assert.Empty(Phone.Crashes);
        }

        [Fact]
        public void JudgmentShowsCreditsAndPrintsToTheDownloadFolder()
        {
            var headlines = TheApp.Start();
            var first = Phone.Get(() => headlines.HeadlinesItems[0]);
            // The first ListView found under Headlines is the one that shows HeadlinesItems.
            var list = Phone.Get(() => Find<ListView>(headlines, l => true));
            try
            {
                // Logged out: no credits, so Print asks for a login.
                TheApp.Tap(CellLabel(list, first, l => l.ClassId == first.LFDocInfo));
                var judgment = TheApp.Shown<JudgmentPage>();
                Assert.True(Phone.WaitUntil(() => TheApp.Element<Label>(judgment, "lblCredits").Text == "0 Print Credits Available"));
                // The web records must show that the judgment request succeeded, and not just that
                // the page opened.
                Assert.Contains(Phone.RecordsOf("web"), r => r.Text.Contains("/JudgementMD.aspx?v=") && r.Text.Contains("-> Success"));
                TheApp.Tap(judgment, "Print PDF");
                TheApp.Shown<LoginPage>();

                // Start returns to Headlines before logging in, so the judgment is opened again
                // with the new credits.
                TheApp.Start();
                TheApp.LogIn();
                TheApp.Tap(CellLabel(list, first, l => l.ClassId == first.LFDocInfo));
                judgment = TheApp.Shown<JudgmentPage>();
                Assert.True(Phone.WaitUntil(() => TheApp.Element<Label>(judgment, "lblCredits").Text == "3 Print Credits Available"));
                var pdf = Path.Combine(Phone.Get(() => DependencyService.Get<IBaseUrl>().GetDownloadFolderPath()), "1001.pdf");
                // The PDF is deleted first so that its presence afterwards proves this print wrote
                // it.
                File.Delete(pdf);
                TheApp.Tap(judgment, "Print PDF");
                Assert.Contains("Saving PDF to Download folder. (Long)", TheApp.Toasts);
                Assert.True(File.Exists(pdf));

                // The judgment page's Citation Search item must open the citation search page.
                TheApp.Tap(judgment, "Citation Search");
                TheApp.Shown<SearchCitation>();

                // No credits and the licence refused: Print lists the packs, and a second Print lists them once.
                TheApp.Start();
                // This second account has no credits and a refused licence, so Print must lead to
                // the packages page.
                TheApp.LogIn("reader2@dorvotix.example", "reader2pass");
                TheApp.Tap(CellLabel(list, first, l => l.ClassId == first.LFDocInfo));
                judgment = TheApp.Shown<JudgmentPage>();
                Assert.True(Phone.WaitUntil(() => TheApp.Element<Label>(judgment, "lblCredits").Text == "0 Print Credits Available"));
                TheApp.Tap(judgment, "Print PDF");
                TheApp.Shown<PackagePage>();
                Phone.Run(() => TheApp.Navigation.PopAsync(false));
                TheApp.Tap(TheApp.Shown<JudgmentPage>(), "Print PDF");
                var packs = TheApp.Shown<PackagePage>();
                // Opening the packages page twice must still list the two packs only once each.
                Assert.Equal(2, Phone.Get(() => TheApp.Element<List<Pack>>(packs, "m_PackDetails").Count));

                // Opened from a link without a document: nothing to print, the menu kept.
                TheApp.Start();
                TapIcon(headlines, "homeicon.png");
                TheApp.Tap(TheApp.Element<ImageButton>(TheApp.Shown<HomePage>(), "mnuArticle"));
                var article = TheApp.Shown<JudgmentPage>();
                // The print item is looked for both by text and by icon, because it may show
                // either one.
                Assert.DoesNotContain(Phone.Get(() => article.ToolbarItems.ToArray()), t => t.Text == "Print PDF" || (t.IconImageSource as FileImageSource)?.File == "printer64.png");
                Assert.Contains(Phone.Get(() => article.ToolbarItems.ToArray()), t => t.Text == "Recent Cases");
            }
            finally
            {
                // Logging out in finally leaves later tests logged out even if an assertion fails.
                TheApp.LogOut();
                // The print used a credit: a fresh server restores the sample accounts.
                TheApp.StopServer();
                TheApp.StartServer();
            }
            Assert.Empty(Phone.Crashes);
        }

        /// <summary>
        /// The alerts shown, without the answer given.
        /// </summary>
        private static string[] Alerts() => TheApp.Alerts.Select(a => a.Substring(0, a.LastIndexOf(" ["))).ToArray();

        /// <summary>
        /// Headnote search for the words over all subjects, from Headlines' search icon.
        /// </summary>
        private static HitlistPage SearchFor(string words)
        {
            var headlines = TheApp.Start();
            TapIcon(headlines, "searchbar.png");
            var search = TheApp.Shown<SearchPage>();
            TheApp.Type(TheApp.Element<Entry>(search, "txtHeadnote"), words);
            // Tapping lblAll searches every subject, so common words give many hits.
            TheApp.Tap(TheApp.Element<Label>(search, "lblAll"));
            TheApp.Tap(TheApp.Element<ImageButton>(search, "btnSearch"));
            return TheApp.Shown<HitlistPage>();
        }

        /// <summary>
        /// Taps the toolbar item that shows this icon.
        /// </summary>
        private static void TapIcon(Page page, string icon)
        {
            // The item is matched by its icon file name; First throws if no toolbar item shows
            // that icon. Activate fires the item as a tap does, and WaitIdle lets the page settle.
            Phone.Run(() => ((IMenuItemController)page.ToolbarItems.First(t => (t.IconImageSource as FileImageSource)?.File == icon)).Activate());
            Phone.WaitIdle();
        }

        /// <summary>
        /// The first element under root (itself included) that matches.
        /// </summary>
        private static T Find<T>(Element root, Func<T, bool> match) where T : Element
        {
            // The root is checked before its children, so the search is depth first in pre-order
            // and returns the earliest match.
            if (root is T found && match(found))
                return found;
            foreach (Element child in ((IElementController)root).LogicalChildren)
            {
                var inner = Find(child, match);
                if (inner != null)
                    return inner;
            }
            // Null means no element in this subtree matched, and the caller then moves on to the
            // next child.
            return null;
        }

        /// <summary>
        /// A label of the row the list's template builds for the item, as the screen shows it.
        /// </summary>
        private static Label CellLabel(ListView list, object item, Func<Label, bool> match) => Phone.Get(() =>
        {
            // The template builds a new cell that is not on screen; setting its BindingContext to
            // the item resolves its bindings, such as Text and ClassId, as they are on the shown
            // row.
            var cell = (Cell)list.ItemTemplate.CreateContent();
            cell.BindingContext = item;
            return Find(cell, match);
        });
    }
}
