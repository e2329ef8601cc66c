/*
 * Shows a paged list of reprint records that the service returns as delimited text, and lets the
 * user share an entry or open its full document. The constructor sets up an infinite-scroll
 * collection whose load callback asks for the next page. It also starts a one-shot timer that does
 * the first fetch on the main thread. Both paths parse the text with FillPageBucketsInfinite,
 * which refills the shared m_HeadNotes buffer. IsFetching drives the footer, activity indicator
 * and scroll behavior through bindings. Opening a document builds a verb and checks the app mode;
 * in paid mode it verifies the token and license before choosing the judgment, package or login
 * page.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;
using Xamarin.Forms.Extended;
using System.Collections.ObjectModel;
using HtmlAgilityPack;
using System.Threading.Tasks;
using DorvoTix.Services;
using DorvoTix.Models;

namespace DorvoTix
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ReprintPage : ContentPage
    {
        private string m_SelectedCourt = "";

        private bool _isFetching;
        /// <summary>
        /// Raises PropertyChanged on every set, so the footer, indicator and scroll behavior bound
        /// to it update together.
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

        private int m_PageInit = 1;
        private int m_TotalPages = 1;
        private int m_PagePrevious = 1;
        private int m_PageNext = 1;
        private int m_Matches = 0;
        private string m_VerbNext = "";
        private string m_VerbPrev = "";
        /// <summary>
        /// Scratch buffer that each parse clears and refills and then returns as-is; its Count
        /// after the latest parse is what OnCanLoadMore checks.
        /// </summary>
        private ObservableCollection<Headnote> m_HeadNotes = new ObservableCollection<Headnote>();
        private List<string> m_StarRating = new List<string>();
        /// <summary>
        /// Last raw response text, shared by the initial load and the scroll loads.
        /// </summary>
        private string m_HitContent = "";
        private bool m_PageNextVisible = false;
        private bool m_PagePreviousVisible = false;
        private string m_DocumentUrl = "";
        private long m_LFDocId = 0;

        private List<Pack> m_PackDetails = new List<Pack>();
        private string m_JudgmentUrl = "";
        private int m_HeadNoteIndex = 0;
        private MDSystemService m_HMSysService;
        private JalvaNoService m_HMLawService;
        private IDictionary<string, object> m_AppProperties;

        /// <summary>
        /// The argument is cast to JalvaNoService, so any other type throws InvalidCastException
        /// here.
        /// </summary>
        public ReprintPage(object jalvaNo)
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

                    // The next page number comes from items already shown at 20 per page, using
                    // integer division: 40 items gives 40/20 = 2, then page 3; 35 items gives 1,
                    // then page 2.
                    int page = HeadlinesItems.Count / 20;
                    page++;

                    m_HitContent = await m_HMSysService.ApiFetchReprintsPage(page);

                    SetUIBusy(false);
                    IsFetching = false;

                    // The service signals failure with the sentinel strings "ERRORNET" and "ERROR"
                    // instead of record text, so these are checked before parsing.
                    if (m_HitContent.Equals("ERRORNET"))
                    {
                        await DisplayAlert("Headlines", "No Internet", "OK");
                        return null;
                    }

                    if (m_HitContent.Equals("ERROR"))
                    {
                        await DisplayAlert("Headlines", "Server is busy. Please try again.", "OK");
                        return null;
                    }

                    var Data = await FillPageBucketsInfinite(m_HitContent);
                    IsFetching = false;
                    return Data;
                },
                OnCanLoadMore = () =>
                {
                    // Loading stops at 200 items, which is ten pages of 20, or as soon as the
                    // latest parse produced other than exactly 20 records, since a short page
                    // means the list has ended.
                    return HeadlinesItems.Count < 200 && m_HeadNotes.Count == 20;
                }
            };

            // The footer, indicator and scroll behavior all bind to this page's IsFetching, so one
            // property shows the loading state and tells the behavior a load is in progress.
            gridFooter.BindingContext = this;
            activityInd.BindingContext = this;
            gridFooter.SetBinding(IsVisibleProperty, new Binding("IsFetching"));
            activityInd.SetBinding(IsVisibleProperty, new Binding("IsFetching"));
            var scrollBehavior = new InfiniteScrollBehavior();
            scrollBehavior.BindingContext = this;
            scrollBehavior.SetBinding(InfiniteScrollBehavior.IsLoadingMoreProperty, "IsFetching");
            lstHeadlines.Behaviors.Add(scrollBehavior);

            StartTimer();
        }

        public void StartTimer()
        {
            // Fires once after one second and then runs the first fetch.
            Device.StartTimer(new TimeSpan(0, 0, 1), () =>
            {
                // Timer callbacks may run off the UI thread; the busy state and list updates are
                // pushed to the main thread.
                Device.BeginInvokeOnMainThread(() =>
                {
                    IsFetching = true;
                    SetUIBusy(true);
                    LoadHeadlinesInfinite();
                });
                return false; // True = Repeat again, False = Stop the timer
            });
        }

        public async void LoadHeadlinesInfinite()
        {
            // The first page is requested without a page number; later pages come through
            // OnLoadMore.
            m_HitContent = await m_HMSysService.ApiFetchReprintsPage();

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

            var Data = await FillPageBucketsInfinite(m_HitContent);

            HeadlinesItems.AddRange(Data);

            // The list is bound to HeadlinesItems only after the first page has been added.
            lstHeadlines.BindingContext = this;
            lstHeadlines.SetBinding(ItemsView<Cell>.ItemsSourceProperty, "HeadlinesItems");
        }

        public async void LoadHeadlines(int pageNo)
        {
            FillPageBuckets(m_HitContent);
        }

        public async void LoadHeadlines()
        {
            m_HitContent = await m_HMSysService.ApiFetchArticlesPage();

            FillPageBuckets(m_HitContent);

        }

        private async void FillPageBuckets(string hitResult)
        {
            var sepParts = new string[] { ":" };
            int part1, part2;

            // Records end with the marker followed by CRLF, and empty pieces are dropped, so
            // trailing separators add no blank records.
            var listRecords = hitResult.Split(new string[] { "-END_OF_RECORD-\r\n" }, StringSplitOptions.RemoveEmptyEntries);

            m_HeadNotes.Clear();

            for (int i = 0; i < listRecords.Length; i++)
            {
                part1 = 0;
                part2 = 0;

                var lstFields = listRecords[i].Split(new string[] { "-END_FIELD-" }, StringSplitOptions.RemoveEmptyEntries);

                // Two fields means a colon-separated header plus body; missing or unparsable
                // numbers of the header stay 0 from TryParse.
                if (lstFields.Length == 2)
                {
                    var lstParts = lstFields[0].Split(sepParts, StringSplitOptions.RemoveEmptyEntries);

                    int.TryParse(lstParts.Length > 1 ? lstParts[1].Trim() : "", out part1);
                    int.TryParse(lstParts.Length > 2 ? lstParts[2].Trim() : "", out part2);

                    // The header's second number goes into the constructor before the first: a
                    // header "A:5:9" yields Headnote("A", body, 9, 5).
                    m_HeadNotes.Add(new Headnote(lstParts[0], lstFields[1], part2, part1));
                }
                else
                {
                    // Any record that is not exactly two fields becomes an id "0" entry holding
                    // its first field, and m_Matches is set to 1.
                    m_HeadNotes.Add(new Headnote("0", lstFields[0], 0, 0));
                    m_Matches = 1;
                }
            }

            // Assigns the list source directly, replacing whatever it was bound to.
            lstHeadlines.ItemsSource = m_HeadNotes;
        }

        private async Task<ObservableCollection<Headnote>> FillPageBucketsInfinite(string hitResult)
        {
            var listRecords = hitResult.Split(new string[] { "-END_OF_RECORD-\r\n" }, StringSplitOptions.RemoveEmptyEntries);

            m_HeadNotes.Clear();

            for (int i = 0; i < listRecords.Length; i++)
            {
                var lstFields = listRecords[i].Split(new string[] { "-END_FIELD-" }, StringSplitOptions.RemoveEmptyEntries);

                // Fields are read by position: 0 headline id, 1 document id, 2 label text, 4
                // publish date, so a result needs at least five fields; Convert.ToInt64 throws on
                // non-numeric ids.
                if (lstFields.Length >= 5)
                {
                    long headlineId = Convert.ToInt64(lstFields[0]);
                    long lfDocID = Convert.ToInt64(lstFields[1]);
                    Color bColor;
                    string pubDate = lstFields[4].Trim();

                    bool bShareVisible, bFavVisible, bFullTextVisible, bShowInList;

                    bShareVisible = false;
                    bFavVisible = false;
                    bFullTextVisible = true;
                    bShowInList = true;

                    // Rows alternate shades by record index: even indexes, including 0, get the
                    // lighter color and odd ones the darker.
                    if (i % 2 != 0)
                    {
                        bColor = ColorConverters.FromHex("#DDE8F9");
                    }
                    else
                    {
                        bColor = ColorConverters.FromHex("#F3F7FD");
                    }

                    m_HeadNotes.Add(new Headnote
                    {
                        HeadnoteText = "JalvaNo Doc Id " + lstFields[2],
                        HeadlineId = headlineId,
                        LFDocId = lfDocID,
                        BackgroundColor = bColor,
                        ShareVisible = bShareVisible,
                        FavoriteVisible = bFavVisible,
                        FullTextVisible = bFullTextVisible,
                        ShowInList = bShowInList,
                        PublishDate = pubDate
                    });
                }
                else
                {
                    m_HeadNotes.Add(new Headnote("0", lstFields[0], 0, 0));
                    m_Matches = 1;
                }
            }

            return m_HeadNotes;
        }

        private void ImageButton_Clicked(object sender, EventArgs e)
        {
            var btn = (ImageButton)sender;
            var headlineID = btn.ClassId;
        }

        private async void TapGestureRecognizerShare_Tapped(object sender, EventArgs e)
        {
            var label = (Label)sender;
            var headlineID = label.ClassId;

            var text = "";
            var docUrl = "";

            // Takes the first item whose HeadlineId, as a string, equals the label's ClassId; with
            // no match, text and URL stay empty.
            foreach (var h in HeadlinesItems.Where(h => h.HeadlineId.ToString() == headlineID))
            {
                text = h.HeadnoteText;
                docUrl = h.DocURL;
                break;
            }

            // The headline text may hold HTML, so HtmlAgilityPack parses it and InnerText keeps
            // only the visible text for sharing.
            HtmlDocument htmlDoc = new HtmlDocument();
            htmlDoc.LoadHtml(text);

            string plainText = htmlDoc.DocumentNode.InnerText;

            // Shared text puts the app name, the plain headline and the document URL on separate
            // lines.
            text = AppConstants.AppDisplayName + "\r\n" + plainText + "\r\n" + docUrl;

            await ShareText(text);
        }

        public async Task ShareText(string text)
        {
            await Share.RequestAsync(new ShareTextRequest
            {
                Text = text,
                Title = "Share Headline"
            });
        }

        private void lstHeadlines_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            var item = (Headnote)e.Item;
        }

        private void TapGestureRecognizerFullText_Tapped(object sender, EventArgs e)
        {
            var label = (Label)sender;

            // ClassId carries the document id; long.Parse throws if it is not numeric.
            var lfDocId = long.Parse(label.ClassId);

            // Kept in a field so ApiShowDocument can pass it to JudgmentPage.
            m_LFDocId = lfDocId;

            DisplayFullText(lfDocId);
        }

        private async void DisplayFullText(long lfDocId)
        {
            var token = "";
            // The query value wraps the id, so id 42 gives "(BS42):Record".
            string fieldvalue = "(BS" + lfDocId.ToString() + "):Record";
            // m_PageNext is passed as the page argument and stays 1 in this class.
            string verb = m_HMSysService.MakeEncryptedVerb(fieldvalue, m_PageNext,
                                                            LfQueryType.Docid, 0, 0, "R",
                                                           AppConstants.InternalDatabaseName, 0, "F", "FAPI");

            m_DocumentUrl = m_HMLawService.GetJudgmentUrl(verb);

            SetUIBusy(true);

            // The mode is fetched and saved before branching; a mode that is neither free nor paid
            // navigates nowhere, and only the busy state is cleared.
            var appMode = await m_HMSysService.ApiGetAppMode();
            m_HMSysService.PersistAppMode(appMode);

            if (appMode == AppConstants.APPMODE_FREE)
            {
                ApiShowDocument(m_DocumentUrl);
            }
            else if (appMode == AppConstants.APPMODE_PAID)
            {
                token = m_HMSysService.GetAuthenticationToken();

                // The token is checked first and the license second: a failed token leads to
                // login, and a valid token without a license leads to the package list.
                if (await m_HMSysService.ApiVerifyToken(token))
                {
                    if (await m_HMSysService.ApiVerifyUserLicense(token))
                    {
                        ApiShowDocument(m_DocumentUrl);
                    }
                    else
                    {
                        // The bool result is not checked, so if the fetch fails, PackagePage gets
                        // m_PackDetails as it stood before.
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

        private void ApiShowDocument(string docUrl)
        {
            Navigation.PushAsync(new JudgmentPage(docUrl, m_LFDocId, m_HMLawService));
        }

        private async Task<bool> FetchPackageDetails()
        {
            string listPacks = "";
            var sep = new string[] { "-END_OF_RECORD-\r\n" };
            var sep2 = new string[] { "-END_FIELD-" };
            long packId = 0;
            string packDesc = "";

            // Shows the indicator directly, and hides it again on each exit path below.
            activityInd.IsVisible = true;
            activityInd.IsRunning = true;

            listPacks = await m_HMSysService.ApiFetchPackageDetails();

            if (listPacks.Equals("ERRORNET"))
            {
                activityInd.IsVisible = false;
                activityInd.IsRunning = false;
                await DisplayAlert("Headlines", "No Internet", "OK");
                return false;
            }

            if (listPacks.Equals("ERROR"))
            {
                activityInd.IsVisible = false;
                activityInd.IsRunning = false;
                await DisplayAlert("Headlines", "Server is busy. Please try again.", "OK");
                return false;
            }

            // The old pack list is cleared only after both error checks pass.
            m_PackDetails.Clear();
            var lstPacks = listPacks.Split(sep, StringSplitOptions.RemoveEmptyEntries);

            foreach (var pack in lstPacks)
            {
                var lstFields = pack.Split(sep2, StringSplitOptions.RemoveEmptyEntries);

                if (lstFields.Length >= 2)
                {
                    // If the id does not parse, TryParse sets packId to 0, so the pack is added
                    // with id 0.
                    Int64.TryParse(lstFields[0], out packId);
                    packDesc = lstFields[1];
                    m_PackDetails.Add(new Pack(packId, packDesc));
                }
                else
                {
                    // Records with fewer than two fields still add a placeholder pack, so the pack
                    // count matches the record count.
                    m_PackDetails.Add(new Pack(0, "Unknown"));
                }
            }

            activityInd.IsVisible = false;
            activityInd.IsRunning = false;

            return true;
        }

        private void SetUIBusy(bool isDoingWork)
        {
            // Sets the page's own IsBusy flag along with the activity indicator.
            IsBusy = isDoingWork;
            activityInd.IsVisible = isDoingWork;
            activityInd.IsRunning = isDoingWork;
        }

        private async void toolbarHome_Clicked(object sender, EventArgs e)
        {
            // Outside Android, HomePage is pushed first and this page is then removed from the
            // stack; on Android this page is popped before HomePage is pushed.
            if (Device.RuntimePlatform != Device.Android)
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
