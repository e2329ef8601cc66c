/*
 * Shows a list of frequent headlines, loaded 20 records per page from MDSystemService, and lets
 * the user share a headline or open its full document. The constructor builds an
 * InfiniteScrollCollection whose OnLoadMore fetches the next page, and a one-shot timer loads the
 * first page. Each raw response is a text blob of records and fields, split by
 * FillPageBucketsInfinite into Headnote objects in the shared m_HeadNotes buffer. Tapping full
 * text builds an encrypted verb and a document URL, then checks the app mode, token and license
 * before opening JudgmentPage, PackagePage or LoginPage.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.Extended;
using DorvoTix.Models;
using DorvoTix.Services;
using HtmlAgilityPack;

namespace DorvoTix
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FrequentPage : ContentPage
    {
        /// <summary>
        /// Backing field for IsFetching; the setter raises PropertyChanged so the footer, activity
        /// indicator and scroll behavior bound to it update.
        /// </summary>
        bool _isFetching;
        public bool IsFetching
        {
            get => _isFetching;
            set
            {
                _isFetching = value;
                OnPropertyChanged(nameof(IsFetching));
            }
        }

        /// <summary>
        /// Getter-only and assigned once in the constructor; the list's ItemsSource is bound to it
        /// by name after the first page loads.
        /// </summary>
        public InfiniteScrollCollection<Headnote> HeadlinesItems { get; }

        /// <summary>
        /// Holds the last raw response text; it is overwritten by each fetch and reparsed by
        /// LoadHeadlines(int).
        /// </summary>
        String m_HitContent;
        /// <summary>
        /// Sets the page's IsBusy and drives the activity indicator directly, beside its binding to
        /// IsFetching.
        /// </summary>
        private void SetUIBusy(bool isDoingWork)
        {
            IsBusy = isDoingWork;
            activityInd.IsVisible = isDoingWork;
            activityInd.IsRunning = isDoingWork;
        }

        private String m_SelectedCourt = "";
        private int m_PageInit = 1;
        private int m_TotalPages = 1;
        private int m_PagePrevious = 1;
        private int m_PageNext = 1;
        /// <summary>
        /// Set to 1 when a parsed record is shown as a message row instead of a headline.
        /// </summary>
        private int m_Matches;

        private bool m_PageNextVisible = false;
        private bool m_PagePreviousVisible = false;

        /// <summary>
        /// Parse buffer that every FillPageBuckets call clears and refills; FillPageBucketsInfinite
        /// returns this same instance.
        /// </summary>
        private ObservableCollection<Headnote> m_HeadNotes = new ObservableCollection<Headnote>();
        private List<String> m_StarRating = new List<string>();
        private List<Pack> m_PackDetails = new List<Pack>();

        private int m_HeadNoteIndex = 0;
        private String m_DocumentUrl = "";
        private String m_VerbNext = "";
        private String m_VerbPrev = "";
        private long m_LFDocId;

        private MDSystemService m_HMSysService;
        private JalvaNoService m_HMLawService;
        private IDictionary<string, object> m_AppProperties;

        public FrequentPage(object jalvaNo)
        {
            InitializeComponent();

            // The argument must be a JalvaNoService; any other type throws InvalidCastException at
            // this cast.
            m_HMLawService = (JalvaNoService)jalvaNo;
            m_HMSysService = new MDSystemService(m_HMLawService);

            m_AppProperties = Application.Current.Properties;

            HeadlinesItems = new InfiniteScrollCollection<Headnote>
            {
                OnLoadMore = async () =>
                {
                    IsFetching = true;
                    // Pages hold 20 items, so the next page number is the count divided by 20 plus
                    // one; with 40 items loaded, 40 / 20 = 2 and page 3 is requested.
                    int nextpageno = HeadlinesItems.Count / 20;
                    nextpageno = nextpageno + 1;

                    // ApiFetchFrequentPage reports failure with the sentinel strings "ERRORNET"
                    // and "ERROR" instead of throwing, so they are checked before parsing.
                    m_HitContent = await m_HMSysService.ApiFetchFrequentPage(nextpageno);

                    // Busy state is cleared before the error checks so the spinner stops even when
                    // an alert is shown.
                    SetUIBusy(false);
                    IsFetching = false;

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

                    var headlinesItems = await FillPageBucketsInfinite(m_HitContent);

                    IsFetching = false;
                    return headlinesItems;
                },
                OnCanLoadMore = () => HeadlinesItems.Count < 100 && m_HeadNotes.Count == 20

            };

            gridFooter.BindingContext = this; 
            activityInd.BindingContext = this;

            // The footer and the activity indicator are visible only while IsFetching is true.
            gridFooter.SetBinding(IsVisibleProperty, new Binding(nameof(IsFetching)));
            activityInd.SetBinding(IsVisibleProperty, new Binding(nameof(IsFetching)));

            var infiniteScrollBehavior = new InfiniteScrollBehavior();
            infiniteScrollBehavior.BindingContext = this;
            // Binding IsLoadingMore to IsFetching lets the behavior see that a load is already
            // running.
            infiniteScrollBehavior.SetBinding(InfiniteScrollBehavior.IsLoadingMoreProperty, nameof(IsFetching));
            lstHeadlines.Behaviors.Add(infiniteScrollBehavior);

            StartTimer();
        }

        public void StartTimer()
        {
            // One-shot timer: the callback returns false, so it fires once, one second after
            // construction, and the UI work is marshalled to the main thread.
            Device.StartTimer(new TimeSpan(0, 0, 1), () =>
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
        /// Loads page 1, appends it to HeadlinesItems and only then binds the list to
        /// HeadlinesItems, so later pages come through OnLoadMore.
        /// </summary>
        public async void LoadHeadlinesInfinite()
        {
            m_HitContent = await m_HMSysService.ApiFetchFrequentPage(1);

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

            var items = await FillPageBucketsInfinite(m_HitContent);
            HeadlinesItems.AddRange(items);
            lstHeadlines.BindingContext = this; 
            lstHeadlines.SetBinding(ItemsView<Cell>.ItemsSourceProperty, "HeadlinesItems");
        }


        /// <summary>
        /// Reparses the most recently fetched m_HitContent into the plain list.
        /// </summary>
        public async void LoadHeadlines(int pageNo)
        {
            FillPageBuckets(m_HitContent);
        }

        /// <summary>
        /// Fetches page 1 of the articles feed and shows it through FillPageBuckets, which sets
        /// ItemsSource directly.
        /// </summary>
        public async void LoadHeadlines()
        {
            m_HitContent = await m_HMSysService.ApiFetchArticlesPage(1);

            FillPageBuckets(m_HitContent);
        }



        /// <summary>
        /// Records end with "-END_OF_RECORD-\r\n" and fields with "-END_FIELD-"; a two-field record
        /// is a header plus note text, and the header splits on ":" into a label, headline id and
        /// document id.
        /// </summary>
        private async void FillPageBuckets(String hitResult)
        {
            String[] seps_record = { "-END_OF_RECORD-\r\n" };
            String[] seps_header = { "-END_FIELD-" };

            String[] hit_fields;
            String[] hit_header;
            String[] seps_header_field = { ":" };

            int headline_id = 0;
            int lf_doc_id = 0;

            hit_fields = hitResult.Split(seps_record, StringSplitOptions.RemoveEmptyEntries);

            m_HeadNotes.Clear();
            for (int h_idx = 0; h_idx < hit_fields.Length; h_idx++)
            {
                headline_id = 0;
                lf_doc_id = 0;
                hit_header = hit_fields[h_idx].Split(seps_header, StringSplitOptions.RemoveEmptyEntries);
                if (hit_header.Length == 2) //Headnote with header and note text -Success
                {
                    String[] head_info = hit_header[0].Split(seps_header_field, StringSplitOptions.RemoveEmptyEntries);
                    // Example: header "A:12:345" splits to ["A","12","345"], giving headline_id 12
                    // and lf_doc_id 345; a missing or non-numeric part parses as 0.
                    int.TryParse(head_info.Length > 1 ? head_info[1].Trim() : "", out headline_id);
                    int.TryParse(head_info.Length > 2 ? head_info[2].Trim() : "", out lf_doc_id);
                    m_HeadNotes.Add(new Headnote(head_info[0], hit_header[1], lf_doc_id, headline_id));
                }
                else //Search matches errors
                {
                    // Any record without exactly two fields becomes a message row with its first
                    // field as text and both ids 0.
                    m_HeadNotes.Add(new Headnote("0", hit_header[0], 0, 0));
                    m_Matches = 1;
                }
            }
            // Replaces ItemsSource with the buffer, which takes the place of any binding set
            // earlier.
            lstHeadlines.ItemsSource = m_HeadNotes;
        }



        /// <summary>
        /// Uses the same record and field separators as FillPageBuckets, but expects field 0
        /// headline id, field 1 document id, field 2 note text and field 4 frequency; field 3 is
        /// not read.
        /// </summary>
        private async Task<ObservableCollection<Headnote>> FillPageBucketsInfinite(String hitResult)
        {
            String[] seps_record = { "-END_OF_RECORD-\r\n" };
            String[] seps_header = { "-END_FIELD-" };

            String[] hit_fields;
            String[] hit_header;
            String[] seps_header_field = { ":" };

            long headline_id = 0;
            int lf_doc_id = 0;

            hit_fields = hitResult.Split(seps_record, StringSplitOptions.RemoveEmptyEntries);

            m_HeadNotes.Clear();
            for (int h_idx = 0; h_idx < hit_fields.Length; h_idx++)
            {
                headline_id = 0;
                lf_doc_id = 0;
                hit_header = hit_fields[h_idx].Split(seps_header, StringSplitOptions.RemoveEmptyEntries);
                // A record with at least five fields is treated as a result; anything shorter is
                // shown as a single message row and sets m_Matches.
                if (hit_header.Length >= 5) //Headnote with header and note text -Success
                {
                    // Convert.ToInt64 throws FormatException if field 0 is not numeric, unlike the
                    // TryParse used for the document id.
                    headline_id = Convert.ToInt64(hit_header[0]);
                    int.TryParse(hit_header[1].Trim(), out lf_doc_id);
                    // The frequency gets a leading space before display.
                    string freqNo = " " + hit_header[4].Trim();

                    var bgColor = (Color)ColorConverters.FromHex("#FFFFFF");
                    bool shareVisible = true;
                    bool favoriteVisible = false;
                    bool fullTxtVisible = true;
                    bool showList = true;

                    // Rows take alternating background colors by record index, so the initial
                    // white value is always replaced.
                    if (h_idx % 2 != 0)
                    {
                        bgColor = ColorConverters.FromHex("#DDE8F9");
                    }
                    else
                    {
                        bgColor = ColorConverters.FromHex("#F3F7FD");
                    }
                    m_HeadNotes.Add(new Headnote { HeadnoteText = hit_header[2], HeadlineId = headline_id, LFDocId = lf_doc_id, BackgroundColor = bgColor,
                        ShareVisible =shareVisible, FavoriteVisible=favoriteVisible, FullTextVisible=fullTxtVisible, ShowInList =showList, Frequency = freqNo});
                }
                else //Search matches errors
                {
                    m_HeadNotes.Add(new Headnote("0", hit_header[0], 0, 0));
                    m_Matches = 1;
                }
            }
            // The caller gets the shared buffer itself; the next parse clears it, so its items
            // must be copied out before then.
            return m_HeadNotes;
        }

        void ImageButton_Clicked(System.Object sender, System.EventArgs e)
        {
            String headline_id = ((ImageButton)sender).ClassId;
        }

        /// <summary>
        /// The tapped label's ClassId carries the headline id, matched against HeadlinesItems by
        /// string comparison of HeadlineId.
        /// </summary>
        private async void TapGestureRecognizerShare_Tapped(System.Object sender, System.EventArgs e)
        {
            Label lbl_headline_share = (Label)sender;

            string headline_id = lbl_headline_share.ClassId;
            string headnote_txt = "";
            string docidtemp = "";


            // Only the first match is used; with no match the shared text and document id stay
            // empty.
            foreach (Headnote h in HeadlinesItems.Where(h => h.HeadlineId.ToString() == headline_id))
            {
                headnote_txt = h.HeadnoteText;
                docidtemp = h.LFDocId.ToString();
                break;
            }

            HtmlAgilityPack.HtmlDocument htmlDoc = new HtmlAgilityPack.HtmlDocument();
            // Headnote text is HTML; HtmlAgilityPack's InnerText gives the plain text without tags
            // for sharing.
            htmlDoc.LoadHtml(headnote_txt);
            string htmlContent = htmlDoc.DocumentNode.InnerText;

            // Shared text is the app name, the plain headline text and a document id line,
            // separated by CRLF.
            headnote_txt = AppConstants.AppDisplayName + "\r\n" +
                            htmlContent + "\r\n" +
                            "JalvaNo Doc Id # " + docidtemp;

            await ShareText(headnote_txt);
        }

        /// <summary>
        /// Opens the platform share sheet through Xamarin.Essentials with the given text.
        /// </summary>
        public async Task ShareText(string text)
        {
            await Share.RequestAsync(new ShareTextRequest
            {
                Text = text,
                Title = "Share Headline"
            });
        }


        void lstHeadlines_ItemTapped(System.Object sender, Xamarin.Forms.ItemTappedEventArgs e)
        {
            var item = (Headnote)e.Item;
            if (item == null)
                return;
        }

        /// <summary>
        /// The label's ClassId carries the document id; a non-numeric or non-positive id opens
        /// nothing.
        /// </summary>
        private void TapGestureRecognizerFullText_Tapped(System.Object sender, System.EventArgs e)
        {
            Label lbl_headline_full = (Label)sender;

            string doc_id = lbl_headline_full.ClassId;
            long lf_docid = 0;

            long.TryParse(doc_id, out lf_docid);
            // Stored before the check so ApiShowDocument can pass it to JudgmentPage.
            m_LFDocId = lf_docid;
            if (lf_docid > 0)
            {
                DisplayFullText(lf_docid);
            }
        }

        private async void DisplayFullText(long lfDocId)
        {
            String docEncToken = "";
            // For document id 57 the plain verb is "(BS57):Record"; it is then encrypted with the
            // current m_PageNext and fixed query options.
            String temp_verb = "(BS" + lfDocId.ToString() + "):Record";
            m_VerbNext = m_HMSysService.MakeEncryptedVerb(temp_verb, m_PageNext,
            LfQueryType.Docid, 0, 0, "R", AppConstants.InternalDatabaseName, 0, "F", "HMKAPIHD");

            m_DocumentUrl= m_HMLawService.GetJudgmentUrl(m_VerbNext);

            SetUIBusy(true);

            // The app mode is fetched on every tap and persisted; a mode that is neither free nor
            // paid opens nothing.
            string appMode = await m_HMSysService.ApiGetAppMode();
            m_HMSysService.PersistAppMode(appMode);
            if (appMode == AppConstants.APPMODE_FREE)
            {
                ApiShowDocument(m_DocumentUrl);
            }
            else if (appMode == AppConstants.APPMODE_PAID)
            {
                //Verify token
                docEncToken = m_HMSysService.GetAuthenticationToken();
                // Paid mode: an invalid token sends the user to LoginPage with the document URL; a
                // valid token still needs a valid license.
                bool tokenStatus = await m_HMSysService.ApiVerifyToken(docEncToken);
                if (tokenStatus == true)
                {
                    bool licenseStatus = await m_HMSysService.ApiVerifyUserLicense(docEncToken);
                    if (licenseStatus == true)
                    {
                        ApiShowDocument(m_DocumentUrl);
                    }
                    else
                    {
                        //App is not paid - get registration link
                        await FetchPackageDetails();
                        await Navigation.PushAsync(new PackagePage(m_PackDetails, m_HMLawService, m_DocumentUrl));
                    }
                }
                else
                {
                    await Navigation.PushAsync(new LoginPage(m_HMLawService, m_DocumentUrl));
                }
            }

            // Runs after the awaited navigations; the ApiShowDocument pushes are not awaited.
            SetUIBusy(false);

        }

        /// <summary>
        /// Returns false after showing an alert on a network or server error. Each successful call
        /// refills m_PackDetails, so repeated taps show each package once.
        /// </summary>
        private async Task<bool> FetchPackageDetails()
        {
            String locationPackageDetails = "";
            String[] seps_record = { "-END_OF_RECORD-\r\n" };
            String[] seps_header = { "-END_FIELD-" };

            String[] rec_header;
            long package_id;
            String package_name;

            // The indicator is driven here directly, without changing IsBusy or IsFetching.
            activityInd.IsVisible = true;
            activityInd.IsRunning = true;

            locationPackageDetails = await m_HMSysService.ApiFetchPackageDetails();

            if (locationPackageDetails.Equals("ERRORNET"))
            {
                activityInd.IsVisible = false;
                activityInd.IsRunning = false;
                await DisplayAlert("Headlines", "No Internet", "OK");
                return false;

            }
            if (locationPackageDetails.Equals("ERROR"))
            {
                activityInd.IsVisible = false;
                activityInd.IsRunning = false;
                await DisplayAlert("Headlines", "Server is busy. Please try again.", "OK");
                return false;
            }

            // Cleared only after both error checks pass, so a failed call leaves the earlier
            // packages in place.
            m_PackDetails.Clear();
            String[] result_records = locationPackageDetails.Split(seps_record, StringSplitOptions.RemoveEmptyEntries);
            for (int r_idx = 0; r_idx < result_records.Length; r_idx++)
            {
                rec_header = result_records[r_idx].Split(seps_header, StringSplitOptions.RemoveEmptyEntries);
                if (rec_header.Length >= 2) //Package found
                {
                    // A non-numeric id field gives package id 0.
                    long.TryParse(rec_header[0], out package_id);
                    package_name = rec_header[1];
                    m_PackDetails.Add(new Pack(package_id, package_name));
                }
                else
                {
                    // A record with fewer than two fields is kept as a placeholder package with
                    // id 0.
                    m_PackDetails.Add(new Pack(0, "Unknown"));
                }
            }
            activityInd.IsVisible = false;
            activityInd.IsRunning = false;
            return true;
        }

        /// <summary>
        /// Opens the document with the last tapped document id; the parameterless overload omits
        /// that id.
        /// </summary>
        private void ApiShowDocument(String docUrl)
        {
            Navigation.PushAsync(new JudgmentPage(docUrl, m_LFDocId, m_HMLawService));
        }

        private void ApiShowDocument()
        {
            Navigation.PushAsync(new JudgmentPage(m_DocumentUrl, m_HMLawService));
        }

        /// <summary>
        /// Replaces this page with HomePage: other platforms push HomePage and then remove this
        /// page, while Android pops this page first without awaiting and then pushes HomePage.
        /// </summary>
        private async void toolbarHome_Clicked(object sender, EventArgs e)
        {
            if(Device.RuntimePlatform != "Android")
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
