/*
 * Shows a search's hits as an endlessly scrolling list of headlines, ten to a page, and lets the
 * user share a headline or open its full text. The constructor sets up an InfiniteScrollCollection
 * whose OnLoadMore asks FetchHitlistPage for the next page and passes the raw text to
 * FillPageBucketsInfinite, which splits it into Headnote records; LoadHeadlinesInfinite loads the
 * first page the same way. IsFetching is the shared busy flag, bound to both the activity
 * indicator and the scroll behavior. A full-text tap builds an encrypted document verb and checks
 * the app mode, and in paid mode the token and licence, before pushing the judgment, package or
 * login page. The sort toolbar fetches page one again in date or relevance order and replaces the
 * list.
 */
using HtmlAgilityPack;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Extended;
using Xamarin.Forms.Xaml;

namespace DorvoTix
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HitlistVPage : ContentPage
    {
        /// <summary>
        /// Page of the last hitlist request. FillPageBucketsInfinite uses it to number items, so
        /// OnLoadMore and the sort toolbar set it before they parse.
        /// </summary>
        private long m_CurrentPage = 1;
        /// <summary>
        /// Order sent with every hitlist request: "R" for relevance, "D" for date, as the sort
        /// toolbar switches them.
        /// </summary>
        private string _sortType = "R";
        /// <summary>
        /// A plain wrapper that raises no change notification.
        /// </summary>
        public string SortType
        {
            get { return _sortType; }
            set
            {
                _sortType = value;
            }
        }

        /// <summary>
        /// Query text, kept so the request verb can be rebuilt for every page and every sort.
        /// </summary>
        private string m_CplQuery;
        private Models.LfQueryType m_QueryType;
        private string m_SelectedCourt = "";
        /// <summary>
        /// Raw text of the last fetched page. It is empty after a failed fetch.
        /// </summary>
        private string m_HitContent;
        private long m_Matches;

        /// <summary>
        /// Total hit count from the caller. OnCanLoadMore stops loading once the list holds this
        /// many. The setter notifies bindings, but FillPageBuckets writes the field directly and
        /// skips the notification.
        /// </summary>
        public long QueryMatches
        {
            get { return m_Matches; }
            set
            {
                m_Matches = value;
                OnPropertyChanged("QueryMatches");
            }
        }

        private int m_PageInit = 1;
        private int m_TotalPages = 1;
        private int m_PagePrevious = 1;
        /// <summary>
        /// Nothing in this class changes it, so DisplayFullText passes 1 as the page number of
        /// every document request.
        /// </summary>
        private int m_PageNext = 1;
        private string m_VerbNext = "";
        private string m_VerbPrev = "";
        private bool _isFetching;
        private bool m_PageNextVisible;
        private bool m_PagePreviousVisible;
        /// <summary>
        /// Document id of the last full-text tap. ApiShowDocument reads it when it builds
        /// JudgmentPage.
        /// </summary>
        private long m_LFDocId;
        private int m_HeadNoteIndex;

        /// <summary>
        /// Scratch collection refilled by each parse. FillPageBucketsInfinite returns this same
        /// instance, and its count after the latest parse decides whether more pages may load.
        /// </summary>
        private ObservableCollection<Models.Headnote> m_HeadNotes = new ObservableCollection<Models.Headnote>();
        private List<string> m_StarRating = new List<string>();
        private string m_DocumentUrl = "";
        private List<Models.Pack> m_PackDetails = new List<Models.Pack>();

        /// <summary>
        /// Ten flags each, one per star slot. UpdateStarsVisibilityStatus rewrites them for one
        /// record at a time, and the two Get helpers read them.
        /// </summary>
        private List<bool> m_ImgStars = new List<bool>();
        private List<bool> m_ImgStarsGray = new List<bool>();

        private DorvoTix.Services.MDSystemService m_HMSysService;
        private DorvoTix.Services.JalvaNoService m_HMLawService;
        private System.Collections.Generic.IDictionary<string, object> m_AppProperties;

        /// <summary>
        /// jalvaNo must be a JalvaNoService, or the cast below throws InvalidCastException. The
        /// system service is built around that same instance.
        /// </summary>
        public HitlistVPage(string cplQuery, string hitContent, int matches, object jalvaNo, Models.LfQueryType queryType = Models.LfQueryType.Main)
        {
            InitializeComponent();
            Title = AppConstants.AppDisplayName;
            m_HMLawService = (DorvoTix.Services.JalvaNoService)jalvaNo;
            m_HMSysService = new Services.MDSystemService(m_HMLawService);

            QueryMatches = matches;
            m_CplQuery = cplQuery;
            m_QueryType = queryType;
            // The first label assumes relevance order, which matches the "R" default in _sortType.
            lblMatches.Text = matches.ToString() + " Headlines found, sorted by Relevancy";

            if (Device.RuntimePlatform == "iOS")
            {
                lblMatches.HorizontalOptions = Xamarin.Forms.LayoutOptions.CenterAndExpand;
            }

            // The star lists must hold exactly ten entries before any parse, because the Get
            // helpers index positions 1 to 10.
            for (int t = 0; t < 10; t++)
            {
                m_ImgStars.Add(false);
                m_ImgStarsGray.Add(true);
            }

            m_AppProperties = Xamarin.Forms.Application.Current.Properties;
            // OnCanLoadMore allows more loading only while fewer items are shown than the match
            // count and the latest parse produced exactly ten. A page with nine valid records, or
            // an empty page after a failed fetch, ends scrolling.
            HeadlinesItems = new InfiniteScrollCollection<Models.Headnote>
            {
                OnLoadMore = async () =>
                {
                    IsFetching = true;

                    // load the next items from your data source, in this case we'll do it in blocks of 10
                    var page = HeadlinesItems.Count / 10;
                    // Integer division counts the full pages already loaded, so 20 items give 2
                    // and the request is for page 3. This relies on every earlier page adding
                    // exactly ten items, which OnCanLoadMore checks for the latest page.
                    page++;

                    // Set before parsing, so FillPageBucketsInfinite numbers the new items from
                    // this page.
                    m_CurrentPage = page;
                    // A failed fetch returns an empty string, which splits into no records and so
                    // adds no items.
                    m_HitContent = await FetchHitlistPage((int)page);

                    var items = await FillPageBucketsInfinite(m_HitContent);

                    IsFetching = false;
                    return items;
                },

                OnCanLoadMore = () => HeadlinesItems.Count < QueryMatches && m_HeadNotes.Count == 10
            };

            activityInd.BindingContext = this;
            // IsFetching drives whether the spinner is shown.
            activityInd.SetBinding(ActivityIndicator.IsVisibleProperty, new Xamarin.Forms.Binding("IsFetching"));

            var behavior = new Xamarin.Forms.Extended.InfiniteScrollBehavior();
            behavior.BindingContext = this;
            // Binding IsLoadingMore to IsFetching stops the behavior from starting another load
            // while a page is still in flight.
            behavior.SetBinding(Xamarin.Forms.Extended.InfiniteScrollBehavior.IsLoadingMoreProperty, "IsFetching");

            lstHeadlines.Behaviors.Add(behavior);


            // The first page is loaded here. Later pages come through OnLoadMore.
            LoadHeadlinesInfinite(hitContent);
            // LoadHeadlinesInfinite is async void, so this line runs as soon as that method
            // reaches its first await, not after the first page has arrived.
            IsFetching = false;
        }

        /// <summary>
        /// Get-only, so the list's binding always points at this one collection; sorting clears and
        /// refills it instead of replacing it.
        /// </summary>
        public InfiniteScrollCollection<Models.Headnote> HeadlinesItems { get; }

        public bool IsFetching
        {
            get { return _isFetching; }
            set
            {
                _isFetching = value;
                OnPropertyChanged("IsFetching");
            }
        }
        public async void LoadHeadlinesInfinite(string hitContent)
        {
            // The hits handed over hold one headnote a record, as HitlistPage shows them; the
            // list's records (view "V") of the same first page are fetched in their place.
            m_HitContent = await FetchHitlistPage(1);
            ObservableCollection<Models.Headnote> filledBuckets = await FillPageBucketsInfinite(m_HitContent);
            HeadlinesItems.AddRange(filledBuckets);

            // The binding is set after the first page has been added, so the list first appears
            // with data in it.
            lstHeadlines.BindingContext = this;
            lstHeadlines.SetBinding(ListView.ItemsSourceProperty, "HeadlinesItems", mode: BindingMode.Default);

        }
        public async void LoadHeadlines(int pageNo)
        {
            FillPageBuckets(m_HitContent);
        }
        /// <summary>
        /// Fetches page one through ApiFetchArticlesPage and shows it with the two-field parser.
        /// </summary>
        public async void LoadHeadlines()
        {
            m_HitContent = await m_HMSysService.ApiFetchArticlesPage(1);
            FillPageBuckets(m_HitContent);
        }

        /// <summary>
        /// Parses the two-field record format. Records end with "-END_OF_RECORD-" and CRLF, fields
        /// are split on "-END_FIELD-", and the first field holds id, star rating and match count
        /// separated by colons. The result is bound directly as ItemsSource instead of going
        /// through HeadlinesItems.
        /// </summary>
        private async void FillPageBuckets(string hitResult)
        {
            string[] sep = { "-END_OF_RECORD-\r\n" };
            string[] sep2 = { "-END_FIELD-" };
            string[] sep3 = { ":" };
            int star = 0, matches = 0;

            string[] records = hitResult.Split(sep, StringSplitOptions.RemoveEmptyEntries);

            m_HeadNotes.Clear();

            for (int x = 0; x < records.Length; x++)
            {
                star = 0;
                matches = 0;
                string[] items = records[x].Split(sep2, StringSplitOptions.RemoveEmptyEntries);

                // Any record that does not have exactly two fields becomes a placeholder with id
                // "0" built from its first field, and it sets the match count to 1.
                if (items.Length == 2)
                {
                    string[] headnoteId = items[0].Split(sep3, StringSplitOptions.RemoveEmptyEntries);
                    // TryParse leaves 0 when the text is not a number. An id field with fewer than
                    // three colon-separated parts throws IndexOutOfRangeException.
                    int.TryParse(headnoteId[1].Trim(), out star);
                    int.TryParse(headnoteId[2].Trim(), out matches);
                    m_HeadNotes.Add(new Models.Headnote(headnoteId[0], items[1], matches, star));
                }
                else
                {
                    m_HeadNotes.Add(new Models.Headnote("0", items[0], 0, 0));
                    m_Matches = 1;
                }
            }

            this.lstHeadlines.ItemsSource = m_HeadNotes;
        }

        /// <summary>
        /// Parses one page of the list format, where each record has at least seven fields. The
        /// first field holds the headnote id, rating and document id separated by colons; the rest
        /// are headnote text, court, decision date, report text, citation and judge. It clears and
        /// refills m_HeadNotes and returns that same collection, so callers must add its items
        /// elsewhere before the next call clears it.
        /// </summary>
        private async Task<ObservableCollection<Models.Headnote>> FillPageBucketsInfinite(string hitResult)
        {

            string[] sep = { "-END_OF_RECORD-\r\n" };
            string[] sep2 = { "-END_FIELD-" };
            string[] sep3 = { ":" };
            int star = 0;

            string[] records = hitResult.Split(sep, StringSplitOptions.RemoveEmptyEntries);

            m_HeadNotes.Clear();

            for (int x = 0; x < records.Length; x++)
            {
                star = 0;
                string[] items = records[x].Split(sep2, StringSplitOptions.RemoveEmptyEntries);

                // Shorter records add nothing and only show a toast, so a page can yield fewer
                // than ten items.
                if (items.Length >= 7)
                {
                    string[] headnoteId = items[0].Split(sep3, StringSplitOptions.RemoveEmptyEntries);
                    string pageNo = headnoteId[0];
                    int.TryParse(headnoteId[1].Trim(), out star);
                    // Unlike the rating, the document id is parsed strictly. A value that is not
                    // numeric throws FormatException and ends the whole parse.
                    Int64 docId = Convert.ToInt64(headnoteId[2]);
                    Color bcolor = Xamarin.Essentials.ColorConverters.FromHex("#FFFFFF");
                    bool shareVisible = true;
                    bool favoriteVisible = false;
                    bool fullTextVisible = true;
                    bool showInList = true;
                    string court = items[2].Trim();
                    string dod = items[3].Trim();
                    string repIn = items[4].Replace("\r\n", "<p>");
                    var citation = items[5].Trim();
                    string judge = items[6].Trim();
                    string lfLine = "© JalvaNo Doc Id # " + docId.ToString();
                    // An empty or blank citation or report text hides that line in the item.
                    bool citationVisible = !string.IsNullOrWhiteSpace(citation);
                    bool reportLineVisible = !string.IsNullOrWhiteSpace(repIn);
                    // Running position over the whole hitlist. On page 3 the record at x = 0 is 1
                    // + 2 × 10 = 21. x also counts records that were skipped.
                    long pageCount = (x + 1) + ((m_CurrentPage - 1) * 10);
                    string pageCountStr = "Page " + pageCount.ToString();
                    // Must run before the initializer below, which reads the star flags this call
                    // sets for this record.
                    UpdateStarsVisibilityStatus(star);
                    m_HeadNotes.Add(new Models.Headnote
                    {
                        HeadnoteText = items[1],
                        HeadnoteId = pageNo,
                        LFDocId = docId,
                        StarRating = star,
                        BackgroundColor = bcolor,
                        ShareVisible = shareVisible,
                        FavoriteVisible = favoriteVisible,
                        FullTextVisible = fullTextVisible,
                        ShowInList = showInList,
                        Court = court,
                        Judge = judge,
                        DOD = dod,
                        ReportedIn = repIn,
                        Citation = citation,
                        JalvaNoDocIdLine = lfLine,
                        CitationVisible = citationVisible,
                        ReportLineVisible = reportLineVisible,
                        PageNumber = pageCountStr,
                        Star1 = GetStarYellowVisibility(1),
                        Star2 = GetStarYellowVisibility(2),
                        Star3 = GetStarYellowVisibility(3),
                        Star4 = GetStarYellowVisibility(4),
                        Star5 = GetStarYellowVisibility(5),
                        Star6 = GetStarYellowVisibility(6),
                        Star7 = GetStarYellowVisibility(7),
                        Star8 = GetStarYellowVisibility(8),
                        Star9 = GetStarYellowVisibility(9),
                        Star10 = GetStarYellowVisibility(10),
                        StarGray1 = GetStarGrayVisibility(1),
                        StarGray2 = GetStarGrayVisibility(2),
                        StarGray3 = GetStarGrayVisibility(3),
                        StarGray4 = GetStarGrayVisibility(4),
                        StarGray5 = GetStarGrayVisibility(5),
                        StarGray6 = GetStarGrayVisibility(6),
                        StarGray7 = GetStarGrayVisibility(7),
                        StarGray8 = GetStarGrayVisibility(8),
                        StarGray9 = GetStarGrayVisibility(9),
                        StarGray10 = GetStarGrayVisibility(10)
                    });
                }
                else
                {
                    // The toast goes through the platform's IMessage implementation, found with
                    // DependencyService.
                    DependencyService.Get<Services.IMessage>().LongAlert("Processing result. Please wait...");
                }
            }
            return m_HeadNotes;
        }

        /// <summary>
        /// Maps a rating to filled stars out of ten. 1 gives 1, 2 to 10 give 2, then each step of
        /// ten adds one up to 50, so 45 gives 6. 51 to 70 give 7, 71 to 90 give 8, 91 to 100 give
        /// 9, and anything above 100 gives 10. The filled slots are the first ones, so 45 shows
        /// stars 1 to 6 yellow and 7 to 10 gray. A zero or negative rating leaves all ten gray.
        /// </summary>
        private void UpdateStarsVisibilityStatus(int starRating)
        {
            int starYellow = 0;

            if (starRating > 0)
            {
                if (starRating == 1)
                {
                    starYellow = 1;
                }
                else if (starRating > 1 && starRating <= 10)
                {
                    starYellow = 2;
                }
                else if (starRating > 10 && starRating <= 20)
                {
                    starYellow = 3;
                }
                else if (starRating > 20 && starRating <= 30)
                {
                    starYellow = 4;
                }
                else if (starRating > 30 && starRating <= 40)
                {
                    starYellow = 5;
                }
                else if (starRating > 40 && starRating <= 50)
                {
                    starYellow = 6;
                }
                else if (starRating > 50 && starRating <= 70)
                {
                    starYellow = 7;
                }
                else if (starRating > 70 && starRating <= 90)
                {
                    starYellow = 8;
                }
                else if (starRating > 90 && starRating <= 100)
                {
                    starYellow = 9;
                }
                else if (starRating > 100)
                {
                    starYellow = 10;
                }
            }

            // Reset first, so a lower rating after a higher one leaves no yellow stars behind.
            for (int x = 0; x < m_ImgStars.Count; x++)
            {
                m_ImgStars[x] = false;
                m_ImgStarsGray[x] = true;
            }

            if (starRating > 0)
            {
                for (int x = 0; x < starYellow; x++)
                {
                    m_ImgStarsGray[x] = false;
                    m_ImgStars[x] = true;
                }
            }
            else
            {
                for (int x = 0; x < m_ImgStars.Count; x++)
                {
                    m_ImgStars[x] = false;
                    m_ImgStarsGray[x] = true;
                }
            }
        }

        /// <summary>
        /// starPos counts from 1 and must be 1 to 10. Any other value throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        private bool GetStarYellowVisibility(int starPos)
        {
            return m_ImgStars[starPos - 1];
        }

        private bool GetStarGrayVisibility(int starPos)
        {
            return m_ImgStarsGray[starPos - 1];
        }

        private void ImageButton_Clicked(object sender, EventArgs e)
        {
            var button = (ImageButton)sender;

            String strHeadlineId = button.ClassId;
        }

        /// <summary>
        /// Each headline label carries its id in ClassId, and the first item whose HeadlineId
        /// matches supplies the text and the document link. With no match both stay empty, and only
        /// the app name is shared.
        /// </summary>
        private async void TapGestureRecognizerShare_Tapped(object sender, EventArgs e)
        {
            var tapLabel = (Label)sender;
            var strHeadlineId = tapLabel.ClassId;
            string textShare = "";
            string docUrl = "";
            string strHl = "";

            foreach (var headline in HeadlinesItems.Where(h => h.HeadlineId.ToString() == strHeadlineId))
            {
                textShare = headline.HeadnoteText;
                docUrl = headline.DocURL;
                break;
            }

            HtmlDocument htmlDoc = new HtmlAgilityPack.HtmlDocument();
            // The headnote is HTML. Loading it and taking InnerText drops the tags, so the shared
            // message is plain text.
            htmlDoc.LoadHtml(textShare);
            strHl = htmlDoc.DocumentNode.InnerText;

            textShare = AppConstants.AppDisplayName + "\r\n" + strHl + "\r\n" + docUrl;

            await ShareText(textShare);
        }

        /// <summary>
        /// Opens the platform share sheet through Xamarin.Essentials with the given text.
        /// </summary>
        public async Task ShareText(string text)
        {

            await Share.RequestAsync(new Xamarin.Essentials.ShareTextRequest()
            {
                Text = text,
                Title = "Share Headline"
            });
        }

        private void lstHeadlines_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            var headnoteSel = (Models.Headnote)e.Item;
        }

        /// <summary>
        /// ClassId holds the document id as text. long.Parse throws if it is empty or not a number.
        /// </summary>
        private void TapGestureRecognizerFullText_Tapped(object sender, EventArgs e)
        {
            var tapLabel = (Label)sender;
            var lfDocIdStr = tapLabel.ClassId;
            var lfDocId = long.Parse(lfDocIdStr);

            // Saved for ApiShowDocument, which builds JudgmentPage from this field rather than
            // from an argument.
            m_LFDocId = lfDocId;
            DisplayFullText(lfDocId);
        }

        /// <summary>
        /// Gates the full text on the app mode reported by the server. Free mode shows the document
        /// at once. Paid mode needs a valid token and then a valid licence; failing either sends
        /// the user to the login or package page with the document link. A mode that is neither
        /// leaves the user on this page.
        /// </summary>
        private async void DisplayFullText(long lfDocId)
        {
            string token = "";
            // The document is requested as a Docid query on this text, so id 42 gives
            // "(BS42):Record".
            string strDocid = "(BS" + lfDocId.ToString() + "):Record";

            string docEncVerb = m_HMSysService.MakeEncryptedVerb(strDocid, m_PageNext, Models.LfQueryType.Docid, 0, 0, "R", "MEGADIG", 0, "F", "HMKAPIHD");
            m_DocumentUrl = m_HMLawService.GetJudgmentUrl(docEncVerb);

            // The busy state covers the mode, token and licence calls. Every branch falls through
            // to the end, where it is cleared.
            SetUIBusy(true);

            string mode;
            mode = await m_HMSysService.ApiGetAppMode();
            m_HMSysService.PersistAppMode(mode);

            if (mode == AppConstants.APPMODE_FREE)
            {
                ApiShowDocument(m_DocumentUrl);
            }
            else if (mode == AppConstants.APPMODE_PAID)
            {
                token = m_HMSysService.GetAuthenticationToken();
                bool result = await m_HMSysService.ApiVerifyToken(token);
                if (result == true)
                {
                    bool retLic = await m_HMSysService.ApiVerifyUserLicense(token);

                    if (retLic == true)
                    {
                        ApiShowDocument(m_DocumentUrl);
                    }
                    else
                    {
                        // The packages must be loaded before PackagePage is built, because it
                        // receives m_PackDetails.
                        await FetchPackageDetails();
                        await Navigation.PushAsync(new PackagePage(m_PackDetails, m_HMLawService, m_DocumentUrl));
                    }
                }
                else
                {
                    await Navigation.PushAsync(new LoginPage(m_HMLawService, m_DocumentUrl));
                }
            }
            SetUIBusy(false);
        }

        /// <summary>
        /// PushAsync is not awaited, so DisplayFullText clears its busy state while the page
        /// transition may still be running.
        /// </summary>
        private void ApiShowDocument(string docUrl)
        {
            Navigation.PushAsync(new JudgmentPage(docUrl, m_LFDocId, m_HMLawService));
        }
        /// <summary>
        /// Builds the encrypted request for one page from the current query, query type and sort.
        /// The service's error markers become alerts: "ERRORNET" for no connection and "ERROR" for
        /// a busy server. Either one returns an empty string, which callers treat as failure. On
        /// success the text is also kept in m_HitContent.
        /// </summary>
        public async Task<string> FetchHitlistPage(int pageNo)
        {
            string docEncVerb;
            string result = "";

            // Set here and cleared on every exit path, so the spinner and the scroll behavior
            // follow each request.
            IsFetching = true;
            docEncVerb = m_HMSysService.MakeEncryptedVerb(m_CplQuery, pageNo, m_QueryType, 0, 0, SortType, "MEGADIG", 0, "F", "FAPI", "V");

            result = await m_HMSysService.ApiFetchHitlistPage(docEncVerb);
            if (result.Equals("ERRORNET"))
            {
                IsFetching = false;
                await DisplayAlert("Headlines", "No Internet", "OK");
                return "";
            }

            if (result.Equals("ERROR"))
            {
                IsFetching = false;
                await DisplayAlert("Headlines", "Server is busy. Please try again.", "OK");
                return "";
            }

            m_HitContent = result;

            IsFetching = false;
            return m_HitContent;
        }

        /// <summary>
        /// The button's ClassId names the order it will switch to; "D" means switch to date. On
        /// success the list is replaced, ClassId is flipped and the label is updated. On failure
        /// only SortType is restored, and the list, button and label stay as they were.
        /// </summary>
        private async void toolbarSort_Clicked(object sender, EventArgs e)
        {
            var tb = (ToolbarItem)sender;
            // The refilled list is numbered from its first page.
            m_CurrentPage = 1;
            if (tb.ClassId == "D")
            {
                SortType = "D";
                // The new first page is fetched before the list is cleared, so the old items stay
                // visible while the request runs, and stay in their order if it fails.
                m_HitContent = await FetchHitlistPage(1);
                // FetchHitlistPage has already shown the alert, so only the sort setting is rolled
                // back here.
                if (m_HitContent == "")
                {
                    SortType = "R";
                    return;
                }
                var filledBuckets = await FillPageBucketsInfinite(m_HitContent);
                HeadlinesItems.Clear();
                HeadlinesItems.AddRange(filledBuckets);
                tb.ClassId = "R";
                toolbarSort.Text = "Sort By Relevance";
                lblMatches.Text = m_Matches.ToString() + " Headlines found, sorted by Date";
            }
            else
            {
                SortType = "R";
                m_HitContent = await FetchHitlistPage(1);
                if (m_HitContent == "")
                {
                    SortType = "D";
                    return;
                }
                var filledBuckets = await FillPageBucketsInfinite(m_HitContent);
                HeadlinesItems.Clear();
                HeadlinesItems.AddRange(filledBuckets);
                tb.ClassId = "D";
                toolbarSort.Text = "Sort By Date";
                lblMatches.Text = m_Matches.ToString() + " Headlines found, sorted by Relevancy";
            }
        }

        /// <summary>
        /// On platforms other than Android the home page is pushed first and this page is removed
        /// afterwards. On Android this page is popped, without waiting, before the home page is
        /// pushed.
        /// </summary>
        private async void toolbarHome_Clicked(object sender, EventArgs e)
        {
            if (Device.RuntimePlatform != "Android")
            {
                await Navigation.PushAsync(new HomePage(m_HMLawService), animated: true);
                Navigation.RemovePage(this);
            }
            else
            {
                Navigation.PopAsync(animated: true);
                await Navigation.PushAsync(new HomePage(m_HMLawService), animated: true);
            }
        }

        /// <summary>
        /// Drives the page's IsBusy and the same spinner that IsFetching is bound to.
        /// </summary>
        private void SetUIBusy(bool isDoingWork)
        {
            IsBusy = isDoingWork;
            activityInd.IsVisible = isDoingWork;
            activityInd.IsRunning = isDoingWork;
        }
        /// <summary>
        /// Fills m_PackDetails using the same record and field separators as the hitlist, each
        /// record being an id and a package name. On "ERRORNET" or "ERROR" it shows an alert and
        /// returns false, leaving the list as it was. A record without exactly two fields still
        /// adds Pack(0, "Unknown"), so every record yields one entry.
        /// </summary>
        private async Task<bool> FetchPackageDetails()
        {
            string result = "";
            string[] sep = { "-END_OF_RECORD-\r\n" };
            string[] sep2 = { "-END_FIELD-" };
            long packId = 0;
            string pack = "";
            activityInd.IsVisible = true;
            activityInd.IsRunning = true;
            result = await m_HMSysService.ApiFetchPackageDetails();

            if (result.Equals("ERRORNET"))
            {
                activityInd.IsVisible = false;
                activityInd.IsRunning = false;
                await DisplayAlert("Headlines", "No Internet", "OK");
                return false;
            }

            if (result.Equals("ERROR"))
            {
                activityInd.IsVisible = false;
                activityInd.IsRunning = false;
                await DisplayAlert("Headlines", "Server is busy. Please try again.", "OK");
                return false;
            }

            m_PackDetails.Clear();
            string[] records = result.Split(sep, StringSplitOptions.RemoveEmptyEntries);

            foreach (string record in records)
            {
                string[] items = record.Split(sep2, StringSplitOptions.RemoveEmptyEntries);

                if (items.Length == 2)
                {
                    // An id that does not parse becomes 0.
                    long.TryParse(items[0], out packId);
                    pack = items[1];
                    m_PackDetails.Add(new Models.Pack(packId, pack));
                }
                else
                {
                    m_PackDetails.Add(new Models.Pack(0, "Unknown"));
                }
            }

            activityInd.IsVisible = false;
            activityInd.IsRunning = false;
            return true;
        }

        /// <summary>
        /// Pops this page to return to the one beneath it.
        /// </summary>
        private async void ToolbarItemSearch_Clicked(object sender, EventArgs e)
        {
            await Navigation.PopAsync();
        }

        /// <summary>
        /// PopToRootAsync is not awaited, so the handler returns while navigation is still running.
        /// </summary>
        private void toolbarNews_Clicked(object sender, EventArgs e)
        {
            Navigation.PopToRootAsync();
        }
    }
}
