/*
 * Shows a scrolling list of headlines that is filled page by page from m_HMSysService, and lets
 * the user share a headline or open its full text. A one-shot timer loads page 1. After that, the
 * list's infinite-scroll behavior asks OnLoadMore for further pages, and each page is parsed from
 * a delimited text reply into Headnote items. IsFetching is shared by the loader, the footer, the
 * activity indicator and the behavior, so one flag drives both the busy display and the block on
 * overlapping loads. Opening full text builds a document URL and then, depending on the app mode
 * and the user's token and license, shows the document or routes to a package or login page.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.Extended;
using Xamarin.Essentials;
using HtmlAgilityPack;
using DorvoTix.Models;
using DorvoTix.Services;

namespace DorvoTix
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LeadingPage : ContentPage
    {
        int m_Matches = 0;
        string m_HitContent;
        bool m_PageNextVisible = false;
        bool m_PagePreviousVisible = false;
        private bool _isFetching;
        int m_HeadNoteIndex = 0;
        long m_LFDocId = 0;
        MDSystemService m_HMSysService;
        JalvaNoService m_HMLawService;
        
        IDictionary<string, object> m_AppProperties;
        /// <summary>
        /// Raises PropertyChanged on every set, even when the value is unchanged, so the bindings
        /// set up in the constructor refresh each time.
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
        string m_SelectedCourt = "";
        int m_PageInit = 1;
        int m_TotalPages = 1;
        int m_PagePrevious = 1;
        int m_PageNext = 1;
        string m_VerbNext = "";
        string m_VerbPrev = "";
        /// <summary>
        /// Holds only the most recently parsed page: both parsers clear it first, and OnCanLoadMore
        /// reads its count to tell whether that page was full.
        /// </summary>
        ObservableCollection<Headnote> m_HeadNotes = new ObservableCollection<Headnote>();
        /// <summary>
        /// Becomes the list's items source once the first page arrives; OnLoadMore results are
        /// appended to it by the infinite-scroll collection.
        /// </summary>
        public InfiniteScrollCollection<Headnote> HeadlinesItems { get; }
        List<string> m_StarRating = new List<string>();
        /// <summary>
        /// Set by DisplayFullText and handed on to the document, package or login page.
        /// </summary>
        string m_DocumentUrl = "";
        List<DorvoTix.Models.Pack> m_PackDetails = new List<DorvoTix.Models.Pack>();
        public LeadingPage(Object jalvaNo)
        {
            InitializeComponent();
            // The argument must be a JalvaNoService or the cast throws InvalidCastException; the
            // same instance is shared with MDSystemService and with every page pushed from here.
            m_HMLawService = (JalvaNoService)jalvaNo;
            m_HMSysService = new MDSystemService(m_HMLawService);
            
            m_AppProperties = Xamarin.Forms.Application.Current.Properties;

            // OnCanLoadMore allows more pages while fewer than 100 items are loaded and the last
            // page came back with exactly 20 records, so at most five pages load and a short page
            // ends the scrolling.
            HeadlinesItems = new InfiniteScrollCollection<Headnote>
            {
                OnLoadMore = async () =>
                {
                    // load the next page
                    IsFetching = true;
                    // Pages hold 20 records, so the next page number follows from the loaded
                    // count: 40 items gives 40 / 20 = 2, then page 3. Loading stops after a short
                    // page, so the count stays a multiple of 20 here.
                    var pageNo = HeadlinesItems.Count / 20;
                    pageNo++;
                    m_HitContent = await m_HMSysService.ApiFetchLeadingPage(pageNo);
                    SetUIBusy(false);
                    IsFetching = false;
                    // The service reports failures as the sentinel strings ERRORNET and ERROR
                    // instead of content; each shows an alert and yields no items, and since
                    // IsFetching was cleared above, a later scroll can try again.
                    if (m_HitContent.Equals("ERRORNET")) {
                        await DisplayAlert("Headlines", "No Internet", "OK");
                        return null;
                    }
                    if (m_HitContent.Equals("ERROR")) {
                        await DisplayAlert("Headlines", "Server is busy. Please try again.", "OK");
                        return null;
                    }
                    ObservableCollection<Headnote> headNotesList = await FillPageBucketsInfinite(m_HitContent);
                    IsFetching = false;
                    return headNotesList;
                },
                OnCanLoadMore = () =>
                {
                    // return true if more items should be loaded
                    return (HeadlinesItems.Count < 100 && m_HeadNotes.Count == 20);
                }
            };
            
            gridFooter.BindingContext = this; // data binding to LeadingPage class
            activityInd.BindingContext = this;
            // Binding visibility and the behavior's IsLoadingMore to IsFetching shows the footer
            // spinner during a load and stops the behavior from starting a second load while one
            // is running.
            gridFooter.SetBinding(IsVisibleProperty, new Binding(nameof(IsFetching)));
            activityInd.SetBinding(IsVisibleProperty, new Binding(nameof(IsFetching)));
            
            // Adapter to support infinite scrolling for Xamarin ListView
            var behavior = new InfiniteScrollBehavior();
            behavior.BindingContext = this;
            behavior.SetBinding(InfiniteScrollBehavior.IsLoadingMoreProperty, nameof(IsFetching));
            lstHeadlines.Behaviors.Add(behavior);
            
            StartTimer();
            
        }
        public void StartTimer()
        {
            // Returning false from the callback makes the timer fire once, a second after
            // construction; the work is marshalled to the main thread because it touches bound UI
            // state.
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
        /// Loads page 1 and only then binds ItemsSource to HeadlinesItems, so the list stays
        /// unbound until the first page is parsed; on an error it alerts and leaves the list empty.
        /// </summary>
        public async void LoadHeadlinesInfinite()
        {
            m_HitContent = await m_HMSysService.ApiFetchLeadingPage(1);
            SetUIBusy(false);
            IsFetching = false;
            if (m_HitContent.Equals("ERRORNET"))
            {
                await DisplayAlert("Headlines", "No Internet", "OK");
                return;
            }
            if (m_HitContent.Equals("ERROR"))
            {
                await DisplayAlert("Headlines", "Server is busy. Please try again.", "OK");
                return;
            }
            ObservableCollection<Headnote> headNotesList = await FillPageBucketsInfinite(m_HitContent);
            HeadlinesItems.AddRange(headNotesList);
            
            lstHeadlines.BindingContext = this; // data binding to LeadingPage class
            lstHeadlines.SetBinding(Xamarin.Forms.ListView.ItemsSourceProperty, nameof(HeadlinesItems));
        }
        
        public async void LoadHeadlines(int pageNo)
        {
            FillPageBuckets(m_HitContent);
        }
        /// <summary>
        /// Fetches article page 1 through ApiFetchArticlesPage and parses it with the older-format
        /// parser, which assigns ItemsSource directly instead of binding it.
        /// </summary>
        public async void LoadHeadlines()
        {
            m_HitContent = await m_HMSysService.ApiFetchArticlesPage(1);
            FillPageBuckets(m_HitContent);
        }
        /// <summary>
        /// Parses the older format where field 0 itself holds three ':'-separated parts; a missing
        /// part leaves its number at 0.
        /// </summary>
        private async void FillPageBuckets(string hitResult)
        {
            // Records end with -END_OF_RECORD- plus CRLF, and fields are separated by -END_FIELD-;
            // empty pieces are dropped, so a trailing separator adds no record.
            string[] sep = { "-END_OF_RECORD-\r\n" };
            string[] sep2 = { "-END_FIELD-" };
            string[] sep3 = { ":" };
            int lfDocId = 0;
            int starRating = 0;
            string[] arr = hitResult.Split(sep, StringSplitOptions.RemoveEmptyEntries);
            m_HeadNotes.Clear();
            for (var i = 0; i < arr.Length; i++)
            {
                lfDocId = 0;
                starRating = 0;
                string[] arr2 = arr[i].Split(sep2, StringSplitOptions.RemoveEmptyEntries);
                if (arr2.Length == 2)
                {
                    string[] arr3 = arr2[0].Split(sep3, StringSplitOptions.RemoveEmptyEntries);
                    // TryParse sets its out value to 0 on failure, so a field 0 of "A:12" gives id
                    // 12 and rating 0, while "A:12:3" gives rating 3.
                    Int32.TryParse(arr3.Length > 1 ? arr3[1].Trim() : "", out lfDocId);
                    Int32.TryParse(arr3.Length > 2 ? arr3[2].Trim() : "", out starRating);

                    m_HeadNotes.Add(new Headnote(arr3[0], arr2[1], starRating, lfDocId));
                }
                else
                {
                    // Any record without exactly two fields becomes a placeholder Headnote that
                    // keeps only its first field.
                    m_HeadNotes.Add(new Headnote("0", arr2[0], 0, 0));
                    m_Matches = 1;
                }
            }
            lstHeadlines.ItemsSource = m_HeadNotes;
        }
        /// <summary>
        /// Parses one page for the infinite list and returns m_HeadNotes itself, so the returned
        /// collection is the same instance that the next call clears.
        /// </summary>
        private async Task<ObservableCollection<Headnote>> FillPageBucketsInfinite(string hitResult)
        {
            string[] sep = { "-END_OF_RECORD-\r\n" };
            string[] sep2 = { "-END_FIELD-" };
            string[] sep3 = { ":" };
            int lfDocId = 0;
            string[] arr = hitResult.Split(sep, StringSplitOptions.RemoveEmptyEntries);
            m_HeadNotes.Clear();
            for (var i = 0; i < arr.Length; i++)
            {
                lfDocId = 0;
                string[] arr2 = arr[i].Split(sep2, StringSplitOptions.RemoveEmptyEntries);
                if (arr2.Length >= 2)
                {
                    // Field 0 must be numeric, because Convert.ToInt64 throws FormatException
                    // otherwise and that ends the parse. Field 1 is parsed leniently and falls
                    // back to 0; field 2, the text, is optional.
                    long headlineId = Convert.ToInt64(arr2[0]);
                    Int32.TryParse(arr2[1].Trim(), out lfDocId);
                    Color backgroundColor = ColorConverters.FromHex ("#FFFFFF");
                    bool shareVisible = true;
                    bool favoriteVisible = false;
                    bool fullTextVisible = true;
                    bool showInList = true;
                    // i restarts at 0 on every page; with 20-record pages the even count keeps the
                    // alternating row colors unbroken across page boundaries.
                    if (i % 2 != 0)
                    {
                        backgroundColor = ColorConverters.FromHex ("#DDE8F9");
                    }
                    else
                    {
                        backgroundColor = ColorConverters.FromHex ("#F3F7FD");
                    }
                    m_HeadNotes.Add(new Headnote
                    {
                        HeadnoteText = arr2.Length > 2 ? arr2[2] : "",
                        HeadlineId = headlineId,
                        LFDocId = lfDocId,
                        BackgroundColor = backgroundColor,
                        ShareVisible = shareVisible,
                        FavoriteVisible = favoriteVisible,
                        FullTextVisible = fullTextVisible,
                        ShowInList = showInList
                    });
                }
                else
                {
                    // A record with fewer than two fields becomes a placeholder holding its only
                    // field as text.
                    m_HeadNotes.Add(new Headnote("0", arr2[0], 0, 0));
                    m_Matches = 1;
                }
            }
            
            return m_HeadNotes;
        }
        
        private void ImageButton_Clicked(object sender, EventArgs e)
        {
            ImageButton imageButton = (ImageButton)sender;
            string headlineId = imageButton.ClassId;
        }
        
        async void TapGestureRecognizerShare_Tapped(object sender, EventArgs e)
        {
            Label label = (Label)sender;
            string headlineId = (String)label.GetValue(Label.ClassIdProperty);
            string docHeadnote = "";
            string lfDocId = "";
            string htmlText = "";
            // Takes the first loaded item whose id text equals the label's ClassId; with no match,
            // the text and doc id stay empty and an empty body is shared.
            foreach (var hn in HeadlinesItems.Where( h => h.HeadlineId.ToString() == headlineId))
            {
                docHeadnote = hn.HeadnoteText;
                lfDocId = hn.LFDocId.ToString();
                break;
            }
            
            // InnerText strips the tags, so markup in the headnote is shared as plain text under
            // the app name, followed by the document id line.
            var txtHtml = new HtmlAgilityPack.HtmlDocument();
            txtHtml.LoadHtml(docHeadnote);
            htmlText = txtHtml.DocumentNode.InnerText;
            docHeadnote = AppConstants.AppDisplayName + " \r\n" +
                           htmlText + "\r\n" + "JalvaNo Doc Id # " + lfDocId;

            await ShareText(docHeadnote);
        }
        public async Task ShareText(string text)
        {
            await Share.RequestAsync(new ShareTextRequest {
                Text = text,
                Title = "Share Headline"
            });
        }
        void lstHeadlines_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            Headnote selectedItem = (Headnote)e.Item;
        }
        private void TapGestureRecognizerFullText_Tapped(object sender, EventArgs e)
        {
            Label label = (Label)sender;
            string lfDocId = (String)label.GetValue(Label.ClassIdProperty);
            Int64 lfId = 0;
            // A ClassId that is not a number leaves lfId at 0, and an id of 0 or less opens
            // nothing; m_LFDocId is stored first because ApiShowDocument(string) passes it to
            // JudgmentPage.
            Int64.TryParse(lfDocId, out lfId);
            m_LFDocId = lfId;
            if (lfId > 0)
            {
                DisplayFullText(lfId);
            }
        }
        private async void DisplayFullText(Int64 lfDocId)
        {
            var token = "";
            var query = "(BS" + lfDocId + "):Record";
            // MakeEncryptedVerb turns the record query and settings into a verb, and the law
            // service maps that verb to the document URL that every later branch reuses.
            var verb = m_HMSysService.MakeEncryptedVerb(query, m_PageNext, LfQueryType.Docid, 0, 0, "R", AppConstants.InternalDatabaseName, 0, "F", "HMKAPIHD");
            m_DocumentUrl = m_HMLawService.GetJudgmentUrl(verb);
            SetUIBusy(true);
            // The mode is re-read from the server on each open and persisted before it is used.
            var appMode = await m_HMSysService.ApiGetAppMode();
            m_HMSysService.PersistAppMode(appMode);
            // Free mode opens the document directly; paid mode requires a valid token and then a
            // valid license. Any other mode value shows nothing and just clears the busy state.
            if (appMode == AppConstants.APPMODE_FREE)
            {
                ApiShowDocument(m_DocumentUrl);
            }
            else if (appMode == AppConstants.APPMODE_PAID)
            {
                 token = m_HMSysService.GetAuthenticationToken();
                if (await m_HMSysService.ApiVerifyToken(token))
                {
                    if (await m_HMSysService.ApiVerifyUserLicense(token))
                    {
                        ApiShowDocument(m_DocumentUrl);
                    }
                    else
                    {
                        // The result is not checked, so a failed fetch still opens the package
                        // page.
                        await FetchPackageDetails();
                        await Navigation.PushAsync(new PackagePage(m_PackDetails, m_HMLawService, m_DocumentUrl));
                    }
                }
                else {/* token expired, pop up login page */ 
                    await Navigation.PushAsync( new LoginPage(m_HMLawService, m_DocumentUrl));
                }
           }
            SetUIBusy(false);
        }
        /// <summary>
        /// Fills m_PackDetails from the package reply, which uses the same record and field format;
        /// on either error sentinel it alerts and returns false, leaving the earlier list
        /// untouched.
        /// </summary>
        private async Task<bool> FetchPackageDetails()
        {
            var hit = "";
            string[] sep = { "-END_OF_RECORD-\r\n" };
            string[] sep2 = { "-END_FIELD-" };
            Int64 packId = 0;
            string packName = "";

            activityInd.IsVisible = true;
            activityInd.IsRunning = true;
            hit = await m_HMSysService.ApiFetchPackageDetails();
            if (hit.Equals("ERRORNET"))
            {
                activityInd.IsVisible = false;
                activityInd.IsRunning = false;
                await DisplayAlert("Headlines", "No Internet", "OK");
                return false;
            }
            if (hit.Equals("ERROR"))
            {
                activityInd.IsVisible = false;
                activityInd.IsRunning = false;
                await DisplayAlert("Headlines", "Server is busy. Please try again.", "OK");
                return false;
            }
            m_PackDetails.Clear();
            string[] fileContent = hit.Split(sep, StringSplitOptions.RemoveEmptyEntries);
            foreach (string fileLine in fileContent)
            {
                string[] arr = fileLine.Split(sep2, StringSplitOptions.RemoveEmptyEntries);
                if (arr.Length >= 2)
                {
                    // A non-numeric id leaves packId at 0, since TryParse writes 0 on failure; a
                    // record with one field becomes Pack 0 named Unknown, so the list keeps one
                    // entry per record.
                    Int64.TryParse(arr[0], out packId);
                    packName = arr[1];
                    m_PackDetails.Add(new Models.Pack(packId, packName));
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
        private void ApiShowDocument(String docUrl)
        {
            Navigation.PushAsync(new JudgmentPage(docUrl, m_LFDocId, m_HMLawService));
        }
        private void ApiShowDocument()
        {
            Navigation.PushAsync(new JudgmentPage(m_DocumentUrl, m_HMLawService));
        }
        /// <summary>
        /// IsBusy drives the page's platform busy indicator, and activityInd mirrors it.
        /// </summary>
        private void SetUIBusy(bool isDoingWork)
        {
            IsBusy = isDoingWork;
            activityInd.IsVisible = isDoingWork;
            activityInd.IsRunning = isDoingWork;
        }
        /// <summary>
        /// Replaces this page with a fresh HomePage. Off Android the new page is pushed first and
        /// this one removed, so the stack does not grow; on Android this page is popped before the
        /// push.
        /// </summary>
        private async void toolbarHome_Clicked(object sender, EventArgs e)
        {
            if (Device.RuntimePlatform != Device.Android) {
                await Navigation.PushAsync(new HomePage(m_HMLawService), true);
                Navigation.RemovePage(this);
            }
            else {
                // go home page already exists below
                Navigation.PopAsync(true);
                await Navigation.PushAsync(new HomePage(m_HMLawService), true);
                
            }
        }
    }
    
}
