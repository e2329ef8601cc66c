/*
 * Shows a list of headnotes fetched from the service, loading 20-row pages as the list scrolls,
 * and lets the user share a headnote or open its full text. The constructor builds an
 * infinite-scroll collection and its bindings, then starts a one-shot timer that loads page 1.
 * Each later page comes from OnLoadMore. Every response is plain text split into records and
 * fields, which become Headnote rows in the shared m_HeadNotes buffer. Opening full text builds an
 * encrypted document URL, then checks app mode, token and license to choose the judgment, package
 * or login page.
 */
using System;

using System.Collections.Generic;


using System.Collections.ObjectModel;

using System.Linq;

using HtmlAgilityPack;

using Xamarin.Essentials;

using Xamarin.Forms;

using Xamarin.Forms.Xaml;

using DorvoTix.Models;

using DorvoTix.Services;

using Xamarin.Forms.Extended;

using System.Threading.Tasks;

namespace DorvoTix

{
  [XamlCompilation(XamlCompilationOptions.Compile)]

    public partial class ImportantPage : ContentPage

    {

        private string m_SelectedCourt = "";

        private bool _isFetching;

        private int m_Matches = 0;

        private int m_PageInit = 1;

        private int m_TotalPages = 1;

        private int m_PagePrevious = 1;

        private int m_PageNext = 1;

        private string m_VerbNext = "";

        private string m_VerbPrev = "";

        /// <summary>
        /// Last raw response from the service. The sentinel values "ERRORNET" and "ERROR" mean a
        /// network or server failure; any other text is parsed as records.
        /// </summary>
        private string m_HitContent = "";

        private bool m_PageNextVisible = false;

        private bool m_PagePreviousVisible = false;

        /// <summary>
        /// Parse buffer refilled by both FillPageBuckets methods; FillPageBucketsInfinite returns
        /// this same instance, so its contents change on the next parse.
        /// </summary>
        private ObservableCollection<Headnote> m_HeadNotes = new ObservableCollection<Headnote>();

        private int m_HeadNoteIndex = 0;

        private List<string> m_StarRating = new List<string>();

        private string m_DocumentUrl = "";

        /// <summary>
        /// Set by the full-text tap before any navigation, and read later by
        /// ApiShowDocument(string) to pass the document id on.
        /// </summary>
        private long m_LFDocId = 0;

        private MDSystemService m_HMSysService;

        private JalvaNoService m_HMLawService;

        private IDictionary<string, object> m_AppProperties;

        /// <summary>
        /// Package list shown by PackagePage; refilled only when FetchPackageDetails succeeds.
        /// </summary>
        private List<Pack> m_PackDetails = new List<Pack>();

        /// <summary>
        /// Raising change notification updates the footer, the activity indicator and the scroll
        /// behavior's IsLoadingMore, which are all bound to this property in the constructor.
        /// </summary>
        public bool IsFetching

        {

            get => _isFetching;

            set

            {

                _isFetching = value;

                OnPropertyChanged(nameof(IsFetching));

            }

        }

        public InfiniteScrollCollection<Headnote> HeadlinesItems { get; }

        /// <summary>
        /// Sets the page's IsBusy and drives the indicator directly, apart from its IsFetching
        /// binding, so whichever is set last wins.
        /// </summary>
        private void SetUIBusy(bool isDoingWork)

        {

            IsBusy = isDoingWork;

            activityInd.IsVisible = isDoingWork;

            activityInd.IsRunning = isDoingWork;

        }

        /// <summary>
        /// The argument is cast to JalvaNoService, so any other type throws InvalidCastException
        /// here.
        /// </summary>
        public ImportantPage(Object jalvaNo)

        {

            InitializeComponent();

            m_HMLawService = (JalvaNoService)jalvaNo;

            m_HMSysService = new MDSystemService(m_HMLawService);

            m_AppProperties = Xamarin.Forms.Application.Current.Properties;

            HeadlinesItems = new InfiniteScrollCollection<Headnote>

            {

                OnLoadMore = async () =>

                {

                    IsFetching = true;

                    // Derives the next page from the items already loaded: with 40 items, 40 / 20
                    // + 1 = 3.
                    int pageNo = (HeadlinesItems.Count / 20) + 1;

                    m_HitContent = await m_HMSysService.ApiFetchImportantPage(pageNo);

                    SetUIBusy(false);

                    IsFetching = false;

                    if (m_HitContent.Equals("ERRORNET"))

                    {

                        await DisplayAlert("Headlines", "No Internet", "OK");

                        return null;

                    }

                    else if (m_HitContent.Equals("ERROR"))

                    {

                        await DisplayAlert("Headlines", "Server is busy. Please try again.", "OK");

                        return null;

                    }

                    else

                    {

                        // A successful page is parsed into m_HeadNotes, and that buffer is
                        // returned for the collection to append.
                        var items = await FillPageBucketsInfinite(m_HitContent);

                        IsFetching = false;

                        return items;

                    }

                },

                OnCanLoadMore = () => HeadlinesItems.Count < 100 && m_HeadNotes.Count == 20

            };

            // The footer, indicator and scroll behavior each bind to this page, so the single
            // IsFetching flag controls all three.
            gridFooter.BindingContext = this;

            activityInd.BindingContext = this;

            gridFooter.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsFetching"));

            activityInd.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsFetching"));

            var infiniteScrollBehavior = new InfiniteScrollBehavior();

            infiniteScrollBehavior.BindingContext = this;

            infiniteScrollBehavior.SetBinding(InfiniteScrollBehavior.IsLoadingMoreProperty, "IsFetching");

            lstHeadlines.Behaviors.Add(infiniteScrollBehavior);

            StartTimer();

        }

        /// <summary>
        /// Returning false from the timer callback makes it fire only once, about one second after
        /// construction. The work is posted to the main thread because it touches UI elements.
        /// </summary>
        public void StartTimer()

        {

            Device.StartTimer(TimeSpan.FromSeconds(1), () =>

            {

                Device.BeginInvokeOnMainThread(() =>

                {

                    IsFetching = true;

                    SetUIBusy(true);

                    LoadHeadlinesInfinite();

                });

                return false;

            });

        }

        /// <summary>
        /// Loads page 1 and binds the list's ItemsSource to HeadlinesItems only after a successful
        /// parse. A failed first load leaves the list unbound and shows an alert.
        /// </summary>
        public async void LoadHeadlinesInfinite()

        {

            m_HitContent = await m_HMSysService.ApiFetchImportantPage(1);

            SetUIBusy(false);

            IsFetching = false;

            if (m_HitContent.Equals("ERRORNET"))

            {

                await DisplayAlert("Headlines", "No Internet", "OK");

            }

            else if (m_HitContent.Equals("ERROR"))

            {

                await DisplayAlert("Headlines", "Server is busy. Please try again.", "OK");

            }

            else

            {

                var items = await FillPageBucketsInfinite(m_HitContent);

                HeadlinesItems.AddRange(items);

                lstHeadlines.BindingContext = this;

                lstHeadlines.SetBinding(ListView.ItemsSourceProperty, "HeadlinesItems");

            }

        }

        /// <summary>
        /// Re-parses the stored m_HitContent without fetching anything.
        /// </summary>
        public async void LoadHeadlines(int pageNo)

        {

            FillPageBuckets(m_HitContent);

        }

        /// <summary>
        /// Uses the non-paged article endpoint and the two-field record format instead of the
        /// infinite-scroll path.
        /// </summary>
        public async void LoadHeadlines()

        {

            m_HitContent = await m_HMSysService.ApiFetchArticlesPage(1);

            FillPageBuckets(m_HitContent);

        }

        /// <summary>
        /// For the two-field format: field 0 holds colon-separated ids and field 1 the text. For
        /// example "7:12:345" with text "abc" becomes Headnote("7", "abc", 345, 12). Any record
        /// without exactly two fields becomes a plain row and sets m_Matches.
        /// </summary>
        private async void FillPageBuckets(string hitResult)

        {

            int headlineId;

            int lfDocId;

            string recordSeparator = "-END_OF_RECORD-\r\n";

            string[] stringSeparators = new string[] { recordSeparator };

            string fieldSeparator = "-END_FIELD-";

            string[] fieldSeparators = new string[] { fieldSeparator };

            // The record separator includes "\r\n", so records must end with CRLF to split. Empty
            // pieces are dropped.
            string[] records = hitResult.Split(stringSeparators, StringSplitOptions.RemoveEmptyEntries);

            string intSeparator = ":";

            string[] intSeparators = new string[] { intSeparator };

            m_HeadNotes.Clear();

            for (int headCount = 0; headCount < records.Length; headCount++)

            {

                headlineId = 0;

                lfDocId = 0;

                string[] fields = records[headCount].Split(fieldSeparators, StringSplitOptions.RemoveEmptyEntries);

                if (fields.Length == 2)

                {

                    string[] ids = fields[0].Split(intSeparators, StringSplitOptions.RemoveEmptyEntries);

                    // TryParse leaves the ids at 0 when the text is not numeric, or when the id
                    // segment has fewer than three ':' parts.
                    int.TryParse(ids.Length > 1 ? ids[1].Trim() : "", out headlineId);

                    int.TryParse(ids.Length > 2 ? ids[2].Trim() : "", out lfDocId);

                    m_HeadNotes.Add(new Headnote(ids[0], fields[1], lfDocId, headlineId));

                }

                else

                {

                    m_HeadNotes.Add(new Headnote("0", fields[0], 0, 0));

                    m_Matches = 1;

                }

            }

            // Assigns the buffer directly, replacing any binding to HeadlinesItems set by the
            // infinite path.
            lstHeadlines.ItemsSource = m_HeadNotes;

        }

        /// <summary>
        /// Each record is split on "-END_FIELD-". Field 0 is the headline id, 1 the document id, 2
        /// the HTML headnote and 4 the decision date; a record with fewer than 5 fields becomes a
        /// plain row. Convert.ToInt64 throws on a non-numeric headline id, unlike the TryParse used
        /// for the document id.
        /// </summary>
        private async Task<ObservableCollection<Headnote>> FillPageBucketsInfinite(string hitResult)

        {

            string fieldSeparator = "-END_FIELD-";

            string[] fieldSeparators = new string[] { fieldSeparator };

            string recordSeparator = "-END_OF_RECORD-\r\n";

            string[] stringSeparators = new string[] { recordSeparator };

            string intSeparator = ":";

            string[] intSeparators = new string[] { intSeparator };

            long headlineId;

            int lfDocId;

            string[] records = hitResult.Split(stringSeparators, StringSplitOptions.RemoveEmptyEntries);

            m_HeadNotes.Clear();

            for (int headCount = 0; headCount < records.Length; headCount++)

            {

                lfDocId = 0;

                string[] fields = records[headCount].Split(fieldSeparators, StringSplitOptions.RemoveEmptyEntries);

                if (fields.Length >= 5)

                {

                    headlineId = Convert.ToInt64(fields[0]);

                    int.TryParse(fields[1].Trim(), out lfDocId);

                    String decidedByText = "Decided : " + fields[4].Trim();

                    Color rowColor = ColorConverters.FromHex("#FFFFFF");

                    bool showShareImg = true;

                    bool showFavImg = false;

                    bool fullTextVisible = true;

                    bool ShowInList = true;

                    // Colors alternate by index within the current page: even rows get "#F3F7FD"
                    // and odd rows get "#DDE8F9". The "#FFFFFF" start value is always replaced.
                    if (headCount % 2 != 0)

                        rowColor = ColorConverters.FromHex("#DDE8F9");

                    else

                        rowColor = ColorConverters.FromHex("#F3F7FD");

                    m_HeadNotes.Add(

                        new Headnote

                        {

                            HeadnoteText = fields[2],

                            HeadlineId = headlineId,

                            LFDocId = lfDocId,

                            BackgroundColor = rowColor,

                            ShareVisible = showShareImg,

                            FavoriteVisible = showFavImg,

                            FullTextVisible = fullTextVisible,

                            ShowInList = ShowInList,

                            DODText = decidedByText,

                            DODTextVisible = true

                        }

                    );

                }

                else

                {

                    // A record with fewer than five fields, such as a plain server message, is
                    // shown as a row with ids 0. m_Matches records that this happened.
                    m_HeadNotes.Add(new Headnote("0", fields[0], 0, 0));

                    m_Matches = 1;

                }

            }

            return m_HeadNotes;

        }

        /// <summary>
        /// Reads the button's ClassId and does nothing more with it.
        /// </summary>
        private void ImageButton_Clicked(object sender, EventArgs e)

        {

            var btn = sender as ImageButton;

            string headlineId = btn.ClassId;

        }

        /// <summary>
        /// The label's ClassId holds a headline id, matched as a string against each loaded item's
        /// HeadlineId. The first match supplies the text and document id. With no match, both stay
        /// empty and the shared message has only the app name and labels.
        /// </summary>
        private async void TapGestureRecognizerShare_Tapped(System.Object sender, System.EventArgs e)

        {

            var lblSender = (Label)sender;

            var headId = lblSender.ClassId;

            string txtToShare = "";

            string lfDocId = "";

            string htmlText;

            foreach (var headline in from h in HeadlinesItems where h.HeadlineId.ToString() == headId select h)

            {

                txtToShare = headline.HeadnoteText;

                lfDocId = headline.LFDocId.ToString();

                break;

            }

            HtmlDocument doc = new HtmlDocument();

            // HtmlAgilityPack parses the headnote markup, and InnerText keeps only the text
            // content, so tags are not shared.
            doc.LoadHtml(txtToShare);

            htmlText = doc.DocumentNode.InnerText;

            txtToShare = AppConstants.AppDisplayName + " \r\n" + htmlText + "\r\nLaw Finder Doc Id # " + lfDocId;

            await ShareText(txtToShare);

        }

        /// <summary>
        /// Opens the platform share sheet through Xamarin.Essentials with the given text.
        /// </summary>
        public async Task ShareText(string text)

        {

            var message = new ShareTextRequest

            {

                Text = text,

                Title = "Share Headline"

            };

            await Share.RequestAsync(message);

        }

        void lstHeadlines_ItemTapped(System.Object sender, Xamarin.Forms.ItemTappedEventArgs e)

        {

            var item = (Headnote)e.Item;

        }

        /// <summary>
        /// A ClassId that is not numeric parses to 0, and a zero or negative id opens nothing.
        /// m_LFDocId is still overwritten before the check.
        /// </summary>
        private void TapGestureRecognizerFullText_Tapped(System.Object sender, System.EventArgs e)

        {

            var lblSender = (Label)sender;

            var docId = lblSender.ClassId;

            long lfDocId = 0;

            long.TryParse(docId, out lfDocId);

            m_LFDocId = lfDocId;

            if (lfDocId > 0)

                DisplayFullText(lfDocId);

        }

        /// <summary>
        /// Builds the query "(BS&lt;id&gt;):Record", encrypts it with the service and turns it into
        /// a judgment URL, then chooses the page from the app mode. Free mode opens the document.
        /// Paid mode needs a verified token and then a license; without a license it shows
        /// packages, and with an invalid token it opens the login page. The URL is passed along in
        /// every case so the document can open afterwards. Any other mode opens nothing.
        /// </summary>
        private async void DisplayFullText(long lfDocId)

        {

            string encryptedVerb;

            string searchToken = "";

            string query = "(BS" + lfDocId.ToString() + "):Record";

            string certId = "YOUR_CERT_ID";

            // m_PageNext is passed as is and is not changed anywhere in this class.
            encryptedVerb = m_HMSysService.MakeEncryptedVerb(query, m_PageNext, LfQueryType.Docid, 0, 0,

            "R", AppConstants.InternalDatabaseName, 0, "F", certId);

            m_DocumentUrl = m_HMLawService.GetJudgmentUrl(encryptedVerb);

            SetUIBusy(true);

            string appMode = await m_HMSysService.ApiGetAppMode();

            // The mode is stored before branching, so the stored value matches the latest server
            // answer.
            m_HMSysService.PersistAppMode(appMode);

            if (appMode == AppConstants.APPMODE_FREE)

            {

                ApiShowDocument(m_DocumentUrl);

            }

            else if (appMode == AppConstants.APPMODE_PAID)

            {

                searchToken = m_HMSysService.GetAuthenticationToken();

                if (await m_HMSysService.ApiVerifyToken(searchToken))

                {

                    bool hasLic = await m_HMSysService.ApiVerifyUserLicense(searchToken);

                    if (hasLic)

                    {

                        ApiShowDocument(m_DocumentUrl);

                    }

                    else

                    {

                        // The success result is ignored. If the fetch fails, PackagePage still
                        // opens with whatever m_PackDetails held from an earlier call.
                        await FetchPackageDetails();

                        await Navigation.PushAsync(new PackagePage(m_PackDetails, m_HMLawService, m_DocumentUrl));

                    }

                }

                else

                {

                    await Navigation.PushAsync(new LoginPage(m_HMLawService, m_DocumentUrl));

                }

            }

            // Runs only after the awaited navigation or alerts finish, so the indicator stays on
            // for the whole check.
            SetUIBusy(false);

        }

        /// <summary>
        /// Refills m_PackDetails, so each call lists the packages once. A
        /// record with fewer than two fields becomes the entry (0, "Unknown").
        /// </summary>
        private async Task<bool> FetchPackageDetails()

        {

            string hitResult = "";

            string recordSeparator = "-END_OF_RECORD-\r\n";

            string[] stringSeparators = new string[] { recordSeparator };

            string fieldSeparator = "-END_FIELD-";

            string[] fieldSeparators = new string[] { fieldSeparator };

            long prodId = 0;

            string prodName = "";

            // Drives the indicator directly and not through SetUIBusy, so the page's IsBusy is not
            // changed here.
            activityInd.IsVisible = true;

            activityInd.IsRunning = true;

            hitResult = await m_HMSysService.ApiFetchPackageDetails();

            if (hitResult.Equals("ERRORNET"))

            {

                activityInd.IsVisible = false;

                activityInd.IsRunning = false;

                await DisplayAlert("Headlines", "No Internet", "OK");

                return false;

            }

            else if (hitResult.Equals("ERROR"))

            {

                activityInd.IsVisible = false;

                activityInd.IsRunning = false;

                await DisplayAlert("Headlines", "Server is busy. Please try again.", "OK");

                return false;

            }

            else

            {

                // Clearing happens only on success, so an error keeps the previous list.
                m_PackDetails.Clear();
                string[] records = hitResult.Split(stringSeparators, StringSplitOptions.RemoveEmptyEntries);

                for (int pr = 0; pr < records.Length; pr++)

                {

                    string[] fields = records[pr].Split(fieldSeparators, StringSplitOptions.RemoveEmptyEntries);

                    if (fields.Length >= 2)

                    {

                        // A non-numeric id makes TryParse set prodId to 0, and the pack is still
                        // added with its name.
                        long.TryParse(fields[0], out prodId);

                        prodName = fields[1];

                        m_PackDetails.Add(new Pack(prodId, prodName));

                    }

                    else

                    {

                        m_PackDetails.Add(new Pack(0, "Unknown"));

                    }

                }

                activityInd.IsVisible = false;

                activityInd.IsRunning = false;

                return true;

            }

        }

        /// <summary>
        /// Passes the document id from the last full-text tap along with the URL; the push is not
        /// awaited.
        /// </summary>
        private void ApiShowDocument(string docUrl)

        {

            Navigation.PushAsync(new JudgmentPage(docUrl, m_LFDocId, m_HMLawService));

        }

        /// <summary>
        /// Opens m_DocumentUrl without a document id.
        /// </summary>
        private void ApiShowDocument()

        {

            Navigation.PushAsync(new JudgmentPage(m_DocumentUrl, m_HMLawService));

        }

        /// <summary>
        /// On platforms other than Android, HomePage is pushed first and then this page is removed,
        /// so Back does not return here. On Android this page is popped first, without waiting, and
        /// then HomePage is pushed.
        /// </summary>
        async void toolbarHome_Clicked(System.Object sender, System.EventArgs e)

        {

            if (Device.RuntimePlatform != "Android")

            {

                await Navigation.PushAsync(new HomePage(m_HMLawService), true);

                Navigation.RemovePage(this);

            }

            else

            {

                Navigation.PopAsync(true);

                await Navigation.PushAsync(new HomePage(m_HMLawService), true);

            }

        }

    }

}
