/*
 * Shows the signed-in user's favorite headnotes in an infinitely scrolling list and handles the
 * actions on each row. The constructor wraps the passed law service in a system service and sets
 * up an InfiniteScrollCollection whose load-more callback fetches the next 20-row page. A one-shot
 * timer then checks the stored token and either sends the user to login or loads page 1.
 * FillPageBucketsInfinite parses each page's delimited text into Headnote rows, reusing the shared
 * m_HeadNotes buffer, whose size after the latest parse decides whether more pages are asked for.
 * Row taps share a headnote as plain text, remove a favorite, or open the full judgment after
 * checks of app mode, token and license.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Collections.ObjectModel;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.Extended;
using Xamarin.Essentials;

using HtmlAgilityPack;

using DorvoTix.Models;
using DorvoTix.Services;
using System.Runtime.CompilerServices;

namespace DorvoTix
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FavoritesPage : ContentPage

    {
        bool _isFetching;
        /// <summary>
        /// Raising the change notification matters because the footer, the activity indicator and
        /// the scroll behavior's IsLoadingMore are all bound to this property in the constructor.
        /// </summary>
        public bool IsFetching
        {
            get
            {
                return _isFetching;
            }

            set
            {
                _isFetching = value;
                OnPropertyChanged(nameof(IsFetching));
            }
        }


        /// <summary>
        /// Set to 1 whenever a parsed record is too short to be a full row.
        /// </summary>
        int m_Matches = 0;
        /// <summary>
        /// Last raw response, shared by the first load and load-more, and reparsed as it stands by
        /// LoadHeadlines(int).
        /// </summary>
        string m_HitContent = "";

        string m_SelectedCourt = "";
        int m_PageInit = 1;
        int m_TotalPages = 1;
        bool m_PageNextVisible = false;
        bool m_PagePreviousVisible = false;
        int m_PagePrevious = 1;
        int m_PageNext = 1;
        string m_VerbNext = "";
        string m_VerbPrev = "";
        /// <summary>
        /// Filled only after StartTimer has verified the token; every favorites fetch and delete
        /// sends it.
        /// </summary>
        string m_AuthToken = "";
        /// <summary>
        /// Reused buffer, cleared at the start of each parse, so its Count is the number of records
        /// in the latest page; OnCanLoadMore relies on that.
        /// </summary>
        ObservableCollection<Headnote> m_HeadNotes = new ObservableCollection<Headnote>();
        List<string> m_StarRating = new List<string>();

        /// <summary>
        /// Set by the full-text tap before DisplayFullText runs and read later by ApiShowDocument.
        /// </summary>
        long m_LFDocId = 0;
        int m_HeadNoteIndex = 0;

        string m_DocumentUrl = "";
        /// <summary>
        /// Filled by FetchPackageDetails and handed to PackagePage when the user has no license.
        /// </summary>
        List<Pack> m_PackDetails = new List<Pack>();

        MDSystemService m_HMSysService;
        JalvaNoService m_HMLawService;

        IDictionary<string, object> m_AppProperties;


        public InfiniteScrollCollection<Models.Headnote> HeadlinesItems { get; }

        public FavoritesPage(object jalvaNo)
        {
            InitializeComponent();
            // The cast throws InvalidCastException if the argument is any other type.
            m_HMLawService = (JalvaNoService)jalvaNo;
            m_HMSysService = new MDSystemService(m_HMLawService);
            m_AppProperties = Application.Current.Properties;

            // More pages are requested only while fewer than 200 rows are held and the last parsed
            // page had exactly 20 records, so a page of, say, 13 rows ends the scrolling.
            HeadlinesItems = new InfiniteScrollCollection<Headnote>
            {
                OnLoadMore = async () =>
                {
                    IsFetching = true;
                    // Integer division turns the held count into the next page: 40 rows gives
                    // 40/20 = 2, then page 3; after one unfavorite, 39 rows gives 1, so page 2 is
                    // fetched again.
                    int pageNo = HeadlinesItems.Count / 20;
                    pageNo++;

                    m_HitContent = await m_HMSysService.ApiFetchFavoritesPage(pageNo, m_AuthToken, AppConstants.AppSoulPushCourtName);

                    SetUIBusy(false);
                    IsFetching = false;

                    // On either error string an alert is shown and no rows are handed back to the
                    // collection.
                    if (m_HitContent.Equals("ERRORNET") == true) { await DisplayAlert("Headlines", "No Internet", "OK"); return null; }
                    if (m_HitContent.Equals("ERROR") == true) { await DisplayAlert("Headlines", "Server is busy. Please try again.", "OK"); return null; }

                    ObservableCollection<Headnote> l_HeadNotes = await FillPageBucketsInfinite(m_HitContent);

                    IsFetching = false;
                    // Each unfavorited row moves the later favorites one place up on the server's
                    // pages, so the page asked for may begin with rows already held; only the
                    // others are added.
                    return new ObservableCollection<Headnote>(l_HeadNotes.Where(h => !HeadlinesItems.Any(l_Held => l_Held.FavoriteId == h.FavoriteId)));
                },
                OnCanLoadMore = () => HeadlinesItems.Count < 200 && m_HeadNotes.Count == 20
            };

            // The footer and indicator bind to this page so their visibility follows IsFetching.
            gridFooter.BindingContext = this;
            activityInd.BindingContext = this;

            gridFooter.SetBinding(IsVisibleProperty, new Binding(nameof(IsFetching)));
            activityInd.SetBinding(IsVisibleProperty, new Binding(nameof(IsFetching)));

            var infiniteScrollBehavior = new InfiniteScrollBehavior();
            infiniteScrollBehavior.BindingContext = this;
            // The behavior's IsLoadingMore mirrors IsFetching, so it sees a load in progress until
            // the fetch ends.
            infiniteScrollBehavior.SetBinding(InfiniteScrollBehavior.IsLoadingMoreProperty, nameof(IsFetching));
            lstHeadlines.Behaviors.Add(infiniteScrollBehavior);

            // The token check and the first load are deferred to the timer instead of running
            // inside the constructor.
            StartTimer();
        }

        public void StartTimer()
        {
            // Fires once after one second; the work is marshalled to the main thread because it
            // shows alerts and navigates.
            Device.StartTimer(new TimeSpan(0, 0, 1), () =>
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    SetUIBusy(true);

                    string l_Token = m_HMSysService.GetAuthenticationToken();
                    bool l_TokenValid = await m_HMSysService.ApiVerifyToken(l_Token);
                    SetUIBusy(false);

                    if (l_TokenValid == true) { m_AuthToken = l_Token; }
                    else
                    {
                      // With an invalid token this page removes itself and opens login with the
                      // FAVORITE route.
                      Navigation.PopAsync();
                      await Navigation.PushAsync(new LoginPage(m_HMLawService, ReturningLinkRoute.FAVORITE));
                      return;
                    }

                    SetUIBusy(true);
                    // The footer shows before the first fetch; LoadHeadlinesInfinite is async void
                    // and is not awaited here.
                    IsFetching = true;
                    LoadHeadlinesInfinite();
                });

                return false; // runs again, or false to stop
            });
        }

        /// <summary>
        /// Loads page 1 and binds the list to HeadlinesItems only after that first page has been
        /// added.
        /// </summary>
        public async void  LoadHeadlinesInfinite()
        {


            m_HitContent = await m_HMSysService.ApiFetchFavoritesPage(1, m_AuthToken, AppConstants.AppSoulPushCourtName);

            SetUIBusy(false);
            IsFetching = false;

            if (m_HitContent.Equals("ERRORNET") == true) { await DisplayAlert("Headlines", "No Internet", "OK"); return; }
            if (m_HitContent.Equals("ERROR") == true) { await DisplayAlert("Headlines", "Server is busy. Please try again.", "OK"); return; }

            ObservableCollection<Headnote> l_HeadNotes = await FillPageBucketsInfinite(m_HitContent);

            // AddRange copies the rows out of the shared buffer, so the next parse clearing
            // m_HeadNotes does not empty the list.
            HeadlinesItems.AddRange(l_HeadNotes);

            lstHeadlines.BindingContext = this;
            lstHeadlines.SetBinding(ItemsView<Cell>.ItemsSourceProperty, nameof(HeadlinesItems));
        }

        /// <summary>
        /// Reparses the content already held in m_HitContent without fetching.
        /// </summary>
        public async void LoadHeadlines(int pageNo)
        {
            FillPageBuckets(m_HitContent);
        }

        /// <summary>
        /// Fetches article page 1 and parses it with the two-field format of FillPageBuckets.
        /// </summary>
        public async void LoadHeadlines()
        {
            m_HitContent = await m_HMSysService.ApiFetchArticlesPage(1);
            FillPageBuckets(m_HitContent);
        }

        /// <summary>
        /// Each record with exactly two fields has a header "a:b:c", giving kind a, record index b
        /// and id c. For example "X:5:900" becomes Headnote("X", text, 900, 5), and any number that
        /// fails TryParse stays 0. The list's ItemsSource is set directly to the buffer.
        /// </summary>
        private async void FillPageBuckets(string hitResult)
        {
            var separators = new string[] { AppConstants.EndOfRecord };
            var separatorsField = new string[] { AppConstants.EndOfField };
            var delimiters = new string[] { ":" };

            int l_RecordIndex;
            int l_Oid;

            string[] items = hitResult.Split(separators, StringSplitOptions.RemoveEmptyEntries);

            m_HeadNotes.Clear();

            for (int i = 0; i < items.Length; i++)
            {

                l_RecordIndex = 0;
                l_Oid = 0;

                string[] l_Fields = items[i].Split(separatorsField, StringSplitOptions.RemoveEmptyEntries);
                if (l_Fields.Length == 2)
                {
                    string[] l_Headers = l_Fields[0].Split(delimiters, StringSplitOptions.RemoveEmptyEntries);

                    int.TryParse(l_Headers.Length > 1 ? l_Headers[1].Trim() : "", out l_RecordIndex);
                    int.TryParse(l_Headers.Length > 2 ? l_Headers[2].Trim() : "", out l_Oid);

                    m_HeadNotes.Add(
                       new Headnote(l_Headers[0], l_Fields[1], l_Oid, l_RecordIndex)
                    );

                }
                else

                {
                    m_HeadNotes.Add(
                        new Headnote("0", l_Fields[0], 0, 0)
                     );
                    m_Matches = 1;
                }
            }

            

            lstHeadlines.ItemsSource = m_HeadNotes;
        }

        /// <summary>
        /// Returns the shared m_HeadNotes itself, so callers copy its rows before the next parse
        /// clears it.
        /// </summary>
        private async Task<ObservableCollection<Headnote>> FillPageBucketsInfinite(string hitResult)
        {
            var separators = new string[] { AppConstants.EndOfRecord };
            var separatorsField = new string[] { AppConstants.EndOfField };
            var delimiters = new string[] { ":" };

            int l_FavoriteId;
            int l_Oid;

            string[] items = hitResult.Split(separators, StringSplitOptions.RemoveEmptyEntries);

            m_HeadNotes.Clear();

            for (int i = 0; i < items.Length; i++)
            {

                l_FavoriteId = 0;
                l_Oid = 0;

                string[] l_Fields = items[i].Split(separatorsField, StringSplitOptions.RemoveEmptyEntries);
                // A full record carries at least six fields: headline id, document id, headnote
                // text, an unused fourth field, favorite id and publish date. A shorter record
                // becomes a plain row below.
                if (l_Fields.Length >= 6)
                {
                    // Convert throws FormatException on a non-numeric id, and the exception
                    // reaches the awaiting caller.
                    long l_HeadlineId = Convert.ToInt64(l_Fields[0]);
                    l_Oid = Convert.ToInt32(l_Fields[1]);
                    l_FavoriteId = Convert.ToInt32(l_Fields[4]);
                    string l_PublishDate = l_Fields[5].Trim();

                    // This white default is always replaced by one of the two stripe colors below.
                    Color l_BackColor = ColorConverters.FromHex("#FFFFFF");

                    bool l_ShareVisible = true;
                    bool l_FavoriteVisible = true;
                    bool l_FullTextVisible = true;
                    bool l_ShowInList = true;

                    // Stripes follow the index within the page: odd rows get the darker blue and
                    // even rows the lighter. Because full pages hold 20 rows, the pattern carries
                    // on unbroken from page to page.
                    if (i % 2 != 0) l_BackColor = ColorConverters.FromHex("#DDE8F9");
                    else l_BackColor = ColorConverters.FromHex("#F3F7FD");


                    m_HeadNotes.Add(
                       new Headnote
                       {
                           HeadnoteText = l_Fields[2],
                           HeadlineId = l_HeadlineId,
                           LFDocId = l_Oid,
                           BackgroundColor = l_BackColor,
                           ShareVisible = l_ShareVisible,
                           FavoriteVisible = l_FavoriteVisible,
                           FullTextVisible = l_FullTextVisible,
                           ShowInList = l_ShowInList,
                           DocURL = "",
                           FavoriteId = l_FavoriteId,
                           PublishDate = l_PublishDate
                       }
                    );

                }
                else

                {
                    // A record with fewer than six fields becomes a plain row that holds only its
                    // first field. This also marks the result as a single match.
                    m_HeadNotes.Add(
                        new Headnote("0", l_Fields[0], 0, 0)
                     );
                    m_Matches = 1;
                }
            }

            return m_HeadNotes;
        }

        void ImageButton_Clicked(object sender, EventArgs e)
        {
            var id = ((ImageButton)sender).ClassId;
        }

        /// <summary>
        /// The label's ClassId holds the headline id of its row.
        /// </summary>
        async void TapGestureRecognizerShare_Tapped(object sender, EventArgs e)
        {
            Label l_Label = (Label)sender;

            string l_Id = l_Label.ClassId;
            string l_Text = "";
            string l_LfDocMessage = "";

            // Only the first row with that headline id is used. If none matches, both strings stay
            // empty and only the app name is shared.
            foreach (Headnote hn in HeadlinesItems.Where((Headnote h) => h.HeadlineId.ToString() == l_Id))
            {
                l_Text = hn.HeadnoteText;
                l_LfDocMessage = "JalvaNo Doc Id # " + hn.LFDocId;

                break;
            }

            // The headnote text is HTML; InnerText keeps only its text content, without tags.
            var l_Doc = new HtmlDocument();
            l_Doc.LoadHtml(l_Text);

            var l_DecodedText = l_Doc.DocumentNode.InnerText;
            l_Text = AppConstants.AppDisplayName + " \r\n" + l_DecodedText + "\r\n" + l_LfDocMessage;

            await ShareText(l_Text);
        }

        public async Task ShareText(string text)
        {
            await Share.RequestAsync(new ShareTextRequest
            {
                Text = text,
                Title = "Share Headline"
            });
        }

        void lstHeadlines_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            Headnote hn = (Headnote)e.Item;


        }


        /// <summary>
        /// ClassId holds the document id; long.Parse throws if it is not numeric.
        /// </summary>
        void TapGestureRecognizerFullText_Tapped(object sender, EventArgs e)
        {
            Label l_Label = (Label)sender;
            long l_LfDocId = long.Parse(l_Label.ClassId);
            // Stored for ApiShowDocument, which opens JudgmentPage with it.
            m_LFDocId = l_LfDocId;

            DisplayFullText(l_LfDocId);
        }

        async void DisplayFullText(long lfDocId)
        {
            string l_Token = "";
            // Document 42, for example, gives "(BS42):Record", which is then encrypted into the
            // verb used to build the judgment URL.
            string l_VerbValue = "(BS" + lfDocId.ToString() + "):Record";
            string l_Verb = m_HMSysService.MakeEncryptedVerb(l_VerbValue, m_PageNext, LfQueryType.Docid, 0, 0, "R", AppConstants.InternalDatabaseName, 0, "F", "FAPI");
            m_DocumentUrl = m_HMLawService.GetJudgmentUrl(l_Verb);

            SetUIBusy(true);

            // The app mode is fetched on every tap and persisted before any branch runs.
            string l_AppModeValue = await m_HMSysService.ApiGetAppMode();
            m_HMSysService.PersistAppMode(l_AppModeValue);


            // Free mode opens the document directly. Paid mode needs a valid token and then a
            // license, and any other mode value opens nothing.
            if (l_AppModeValue == AppConstants.APPMODE_FREE)
            {
                ApiShowDocument(m_DocumentUrl);
            }
            else if (l_AppModeValue == AppConstants.APPMODE_PAID)
            {
                l_Token = m_HMSysService.GetAuthenticationToken();
                bool l_TokenValid = await m_HMSysService.ApiVerifyToken(l_Token);

                if (l_TokenValid == true)
                {
                    if (await m_HMSysService.ApiVerifyUserLicense(l_Token) == true)
                    {
                        ApiShowDocument(m_DocumentUrl);
                    }
                    else
                    {
                        // Without a license the pack list is loaded so PackagePage can offer packs
                        // for this document URL.
                        await FetchPackageDetails();

                        await Navigation.PushAsync(new PackagePage(m_PackDetails, m_HMLawService, m_DocumentUrl));
                    }
                }
                else
                {
                    // LoginPage receives the document URL so it can lead back to this document.
                    await Navigation.PushAsync(new LoginPage(m_HMLawService, m_DocumentUrl));
                }
            }

            // Busy is cleared only after the awaited navigation or check has finished.
            SetUIBusy(false);
        }

        private void ApiShowDocument(string docUrl)
        {
            // PushAsync is not awaited, so the caller continues straight away.
            Navigation.PushAsync(new JudgmentPage(docUrl, m_LFDocId, m_HMLawService));
        }

        /// <summary>
        /// Shows the activity indicator for the length of the token check.
        /// </summary>
        public async Task<bool> VerifyToken(string token)
        {
            activityInd.IsVisible = true;
            activityInd.IsRunning = true;

            bool l_Result = await m_HMSysService.ApiVerifyToken(token);

            activityInd.IsVisible = false;
            activityInd.IsRunning = false;

            return l_Result;
        }

        private void SetUIBusy(bool isDoingWork)
        {
            // Sets the page's own IsBusy as well as the indicator.
            IsBusy = isDoingWork;
            activityInd.IsVisible = isDoingWork;
            activityInd.IsRunning = isDoingWork;
        }

        /// <summary>
        /// The label's ClassId holds the favorite id of its row.
        /// </summary>
        async void TapGestureRecognizerUnfavorite_Tapped(object sender, EventArgs e)
        {
            Label l_Label = (Label)sender;
            string l_Id = l_Label.ClassId;
            long l_FavId = long.Parse(l_Id);
            long l_DeletedFavoriteId = 0;

            // A reply that is not a number leaves the id at 0, so nothing is removed and no
            // message shows.
            long.TryParse(await m_HMSysService.ApiDeleteFavorite(l_FavId, m_AuthToken, AppConstants.AppSoulPushCourtName), out l_DeletedFavoriteId);

            try
            {
                if (l_DeletedFavoriteId > 0)
                {
                    // The Where query enumerates HeadlinesItems lazily, so the loop must break
                    // right after Remove; going on would enumerate a modified collection and throw
                    // InvalidOperationException.
                    foreach (Headnote hn in HeadlinesItems.Where((Headnote h) => h.FavoriteId.ToString() == l_Id))
                    {
                        HeadlinesItems.Remove(hn);

                        break;
                    }

                    // The short alert comes from a platform implementation of IMessage resolved
                    // through DependencyService.
                    DependencyService.Get<IMessage>().ShortAlert("Favorite removed");
                }
            }
            catch (Exception) { }
        }




        async void toolbarHome_Clicked(object sender, EventArgs e)
        {
            // Off Android, HomePage is pushed first and this page is removed from the stack after
            // that; on Android this page is popped first, without waiting, and HomePage is then
            // pushed.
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

        /// <summary>
        /// Returns false after an alert on a network or server error and true once the pack list is
        /// rebuilt.
        /// </summary>
        private async Task<bool> FetchPackageDetails()
        {
            String l_HitContent = "";
            var seps = new string[] { AppConstants.EndOfRecord };
            var sepsField = new string[] { AppConstants.EndOfField };
            long l_PackId = 0;
            String l_PackName = "";

            activityInd.IsVisible = true;
            activityInd.IsRunning = true;

            l_HitContent = await m_HMSysService.ApiFetchPackageDetails();

            if (l_HitContent.Equals("ERRORNET") == true)
            {
                activityInd.IsVisible = false;
                activityInd.IsRunning = false;
                await DisplayAlert("Headlines", "No Internet", "OK"); return false;
            }

            if (l_HitContent.Equals("ERROR") == true)
            {
                activityInd.IsVisible = false;
                activityInd.IsRunning = false;
                await DisplayAlert("Headlines", "Server is busy. Please try again.", "OK"); return false;
            }

            // The list is cleared only after a good response, so on an error it keeps the packs
            // from before.
            m_PackDetails.Clear();
            String[] l_Items = l_HitContent.Split(seps, StringSplitOptions.RemoveEmptyEntries);

            foreach (String l_Item in l_Items)
            {
                String[] l_PackRecord = l_Item.Split(sepsField, StringSplitOptions.RemoveEmptyEntries);


                // A pack record starts with an id and a name. Any other shape is listed as pack 0
                // named "Unknown".
                if (l_PackRecord.Length >= 2)
                {
                    // An id that fails TryParse becomes 0 while the name is still used.
                    long.TryParse(l_PackRecord[0], out l_PackId);
                    l_PackName = l_PackRecord[1];

                    m_PackDetails.Add(new Pack(l_PackId, l_PackName));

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
}
