/*
 * Shows the results of a search one headnote at a time and pages through them, while the server
 * delivers them in batches of ten. A constructor parses the first batch into m_HeadNotes, sets up
 * the previous and next buttons, and shows page 1. Later moves either change the index within the
 * loaded batch or, when they cross a multiple of ten, fetch another batch through JalvaNoService
 * using a verb built by MDSystemService. m_PageInit is the shared cursor: CreatePageNavigators
 * derives button states and the neighbouring batch verbs from it, and SetHeadnoteText maps it to
 * an index in the batch. The layout is built in code by InitializeComponent.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using DorvoTix.Models;
using DorvoTix.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DorvoTix
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HitlistPage : ContentPage
    {
        #region Xamarin UI Fields
        /// <summary>
        /// Bindable so that controls built in InitializeComponent can bind to it through
        /// Binding("DarkColor", source: MyPage). These are the match header background, the footer
        /// and refine text colour, and the refine label backgrounds.
        /// </summary>
        public static readonly BindableProperty DarkColorProperty = BindableProperty.Create(nameof(DarkColor), typeof(Color), typeof(HitlistPage), default(Color));
        public static readonly BindableProperty LightColorProperty = BindableProperty.Create(nameof(LightColor), typeof(Color), typeof(HitlistPage), default(Color));
        /// <summary>
        /// Refine frames bind their border colour to this property in CreateRefineFrame.
        /// </summary>
        public static readonly BindableProperty OutlineColorProperty = BindableProperty.Create(nameof(OutlineColor), typeof(Color), typeof(HitlistPage), default(Color));
        public Color OutlineColor
        {
            get => (Color)GetValue(OutlineColorProperty);
            set => SetValue(OutlineColorProperty, value);
        }

        public Color DarkColor
        {
            get => (Color)GetValue(DarkColorProperty);
            set => SetValue(DarkColorProperty, value);
        }
        public Color LightColor
        {
            get => (Color)GetValue(LightColorProperty);
            set => SetValue(LightColorProperty, value);
        }
        #endregion

        #region Private Member Fields
        /// <summary>
        /// Query text passed into every verb built for this hitlist, whether for a first,
        /// neighbouring or jump-to batch.
        /// </summary>
        private string m_CplQuery;
        /// <summary>
        /// Raw text of the batch most recently loaded; it is replaced only after a successful
        /// fetch.
        /// </summary>
        private string m_HitContent;
        /// <summary>
        /// Total headnote count and, because each page shows one headnote, also the page count.
        /// FillPageBuckets sets it to 1 when a record lacks the field delimiter.
        /// </summary>
        private int m_Matches;

        /// <summary>
        /// One-based page number across the whole hitlist, not within the batch; for example, page
        /// 23 is the third headnote of batch 3.
        /// </summary>
        private int m_PageInit = 1;
        private int m_TotalPages = 1;
        
        private bool m_PageNextVisible;
        private bool m_PagePreviousVisible;
        /// <summary>
        /// Zero-based position (0 to 9) of the shown headnote inside m_HeadNotes, set by
        /// SetHeadnoteText.
        /// </summary>
        private int m_HeadNoteIndex;
        /// <summary>
        /// Server batch numbers of the pages on either side of m_PageInit, recomputed by
        /// CreatePageNavigators on every move.
        /// </summary>
        private int m_PagePrevious = 1;
        private int m_PageNext = 1;

        /// <summary>
        /// Verbs precomputed for the neighbouring batches; the buttons send them only when a move
        /// crosses a batch boundary.
        /// </summary>
        private string m_VerbNext = "";
        private string m_VerbPrev = "";
        private int m_SystemQueryNum;

        /// <summary>
        /// Parallel lists of ten filled and gray star images, in left-to-right order. DisplayStars
        /// lights entries 0 to n-1 in both lists.
        /// </summary>
        private List<Image> m_ImgStars = new List<Image>();
        private List<Image> m_ImgStarsGray = new List<Image>();
        /// <summary>
        /// The loaded batch of up to ten headnotes, cleared and refilled by FillPageBuckets.
        /// </summary>
        private List<Headnote> m_HeadNotes = new List<Headnote>();
        private List<string> m_StarRating = new List<string>();

        private string m_JudgmentUrl = "";
        private long m_LFDocId;

        private List<Pack> m_PackDetails = new List<Pack>();
        /// <summary>
        /// Verbs of earlier queries; each constructor seeds it with the verb for batch 1.
        /// </summary>
        private List<string> m_QueryHistory = new List<string>();
        // The query of each verb in m_QueryHistory, so a rerun pages on with its own query.
        private List<string> m_CplQueryHistory = new List<string>();
        private LfQueryType m_QueryType = LfQueryType.Main;

        /// <summary>
        /// The field initializer creates a service without arguments. Constructors use it for the
        /// first verb before replacing it with one built on the law service.
        /// </summary>
        private MDSystemService m_HMSysService = new MDSystemService();
        private JalvaNoService m_HMLawService;
        private IDictionary<string, object> m_AppProperties;
        /// <summary>
        /// Sort code passed into every verb. Constructors set "R", and the header text they write
        /// then says "sorted by Relevancy".
        /// </summary>
        private string _sortType = "R";
        private string m_SelectedCourt = "";
        #endregion

        public string SortType
        {
            get { return _sortType; }
            set { _sortType = value; }
        }
            
        /// <summary>
        /// Sets the page's IsBusy flag together with the activity indicator's visibility and
        /// spinning state.
        /// </summary>
        private void SetUIBusy(bool isDoingWork)
        {
            this.IsBusy = isDoingWork;
            activityInd.IsVisible = isDoingWork;
            activityInd.IsRunning = isDoingWork;
        }

        #region Constructors
        /// <summary>
        /// InitializeComponent has to run first, because every later step touches controls or lists
        /// that it creates.
        /// </summary>
        public HitlistPage(string cplQuery, string hitContent, int matches, object jalvaNo, LfQueryType queryType = LfQueryType.Main)
        {
            InitializeComponent();
            m_CplQuery = cplQuery;
            m_QueryType = queryType;
            m_HitContent = hitContent;
            m_Matches = matches;
            SortType = "R";
            lblMatches.Text = matches + " Headnotes found, sorted by Relevancy";
            if (Device.RuntimePlatform == Device.iOS)
                lblMatches.HorizontalOptions = LayoutOptions.CenterAndExpand;

            //*** LOAD THE FIRST ROUND QUERY URL INTO THE HISTORY *** //
            string verbFirst = m_HMSysService.MakeEncryptedVerb(m_CplQuery, 1, m_QueryType, 0, 0, "R", "MEGADIG", 0, "F", "FAPI");
            // This is the verb for batch 1 in relevancy order. It is built by the initializer's
            // MDSystemService, because the law-backed one is created just below.
            m_QueryHistory.Add(verbFirst);
            m_CplQueryHistory.Add(m_CplQuery);

            // The caller must pass a JalvaNoService. Any other type throws InvalidCastException
            // here.
            m_HMLawService = (JalvaNoService)jalvaNo;
            // All later verbs, from CreatePageNavigators and NavigateToPage, come from this
            // instance.
            m_HMSysService = new MDSystemService(m_HMLawService);
            m_AppProperties = Application.Current.Properties;

            // These values feed the bindings that InitializeComponent created against this page.
            DarkColor = AppConstants.TitleBarBackgroundColor;
            LightColor = Color.White;
            OutlineColor = AppConstants.BorderOutlineColor;
            Title = AppConstants.AppDisplayName;

            SetLoginStatus();
            SetCourtStatus();
            #region Initialize Stars Images
            // The order of these adds decides which image lights first, because DisplayStars
            // indexes both lists from 0.
            m_ImgStars.Add(star1);
            m_ImgStars.Add(star2);
            m_ImgStars.Add(star3);
            m_ImgStars.Add(star4);
            m_ImgStars.Add(star5);
            m_ImgStars.Add(star6);
            m_ImgStars.Add(star7);
            m_ImgStars.Add(star8);
            m_ImgStars.Add(star9);
            m_ImgStars.Add(star10);
            m_ImgStarsGray.Add(stargray1);
            m_ImgStarsGray.Add(stargray2);
            m_ImgStarsGray.Add(stargray3);
            m_ImgStarsGray.Add(stargray4);
            m_ImgStarsGray.Add(stargray5);
            m_ImgStarsGray.Add(stargray6);
            m_ImgStarsGray.Add(stargray7);
            m_ImgStarsGray.Add(stargray8);
            m_ImgStarsGray.Add(stargray9);
            m_ImgStarsGray.Add(stargray10);
            #endregion
            if (Device.RuntimePlatform == Device.Android)
                toolbarSort.IconImageSource = null;
            else if (Device.RuntimePlatform == Device.UWP)
                toolbarSort.IconImageSource = "sortdate.png";

            #region Platform Specific Options

            // On iOS the secondary menu is trimmed. The "List View" item is not held in a field,
            // so it stays.
            if (Device.RuntimePlatform == Device.iOS)
            {                 
                ToolbarItems.Remove(toolHeadnote);
                ToolbarItems.Remove(toolNominal);
                ToolbarItems.Remove(toolRecent);
                ToolbarItems.Remove(toolCitation);
                ToolbarItems.Remove(toolbarPdfFolder);
                ToolbarItems.Remove(toolbarReprints);
                ToolbarItems.Remove(toolbarAboutLR);
                ToolbarItems.Remove(toolbarService);
                ToolbarItems.Remove(toolbarAccount);
                ToolbarItems.Remove(toolbarLogin);
            }
            #endregion

            #region WebThread
            // The order is required. FillPageBuckets may reset m_Matches to 1 before
            // CreatePageNavigators reads it, and SetHeadnoteText indexes the batch that
            // FillPageBuckets filled.
            FillPageBuckets(hitContent);
            CreatePageNavigators();
            SetHeadnoteText(1);
            #endregion
        }

        /// <summary>
        /// Like the first constructor, but the query type stays Main from the field initializer. It
        /// does not set the colours, title, login or court status, so bound colours keep
        /// default(Color).
        /// </summary>
        public HitlistPage(string cplQuery, string hitContent, int matches, object jalvaNo, bool showRefine)
        {
            InitializeComponent();
            m_CplQuery = cplQuery;
            m_HitContent = hitContent;
            m_Matches = matches;
            SortType = "R";
            lblMatches.Text = matches + " Headnotes found, sorted by Relevancy";
            if (Device.RuntimePlatform == Device.iOS)
                lblMatches.HorizontalOptions = LayoutOptions.CenterAndExpand;

            //*** LOAD THE FIRST ROUND QUERY URL INTO THE HISTORY *** //
            string verbFirst = m_HMSysService.MakeEncryptedVerb(m_CplQuery, 1, LfQueryType.Main, 0, 0, "R", "MEGADIG", 0, "F", "FAPI");
            m_QueryHistory.Add(verbFirst);
            m_CplQueryHistory.Add(m_CplQuery);

            // Needs a JalvaNoService instance, as in the other constructor.
            m_HMLawService = (JalvaNoService)jalvaNo;
            m_HMSysService = new MDSystemService(m_HMLawService);
            m_AppProperties = Application.Current.Properties;
            #region Initialize Stars Images
            m_ImgStars.Add(star1);
            m_ImgStars.Add(star2);
            m_ImgStars.Add(star3);
            m_ImgStars.Add(star4);
            m_ImgStars.Add(star5);
            m_ImgStars.Add(star6);
            m_ImgStars.Add(star7);
            m_ImgStars.Add(star8);
            m_ImgStars.Add(star9);
            m_ImgStars.Add(star10);
            m_ImgStarsGray.Add(stargray1);
            m_ImgStarsGray.Add(stargray2);
            m_ImgStarsGray.Add(stargray3);
            m_ImgStarsGray.Add(stargray4);
            m_ImgStarsGray.Add(stargray5);
            m_ImgStarsGray.Add(stargray6);
            m_ImgStarsGray.Add(stargray7);
            m_ImgStarsGray.Add(stargray8);
            m_ImgStarsGray.Add(stargray9);
            m_ImgStarsGray.Add(stargray10);
            #endregion

            if (Device.RuntimePlatform == Device.Android)
                toolbarSort.IconImageSource = null;
            else if (Device.RuntimePlatform == Device.UWP)
                toolbarSort.IconImageSource = "sortdate.png";

            // IF searching from Nav Buttons or Reset Query, Hide Refine 
            if (showRefine == false)
            {
                // Hides both the caption and the three refine buttons.
                lblRefine.IsVisible = false;
                gridRefine.IsVisible = false;
            }

            #region Platform Specific Options

            if (Device.RuntimePlatform == Device.iOS)
            {
                ToolbarItems.Remove(toolHeadnote);
                ToolbarItems.Remove(toolNominal);
                ToolbarItems.Remove(toolRecent);
                ToolbarItems.Remove(toolCitation);
                ToolbarItems.Remove(toolbarPdfFolder);
                ToolbarItems.Remove(toolbarReprints);
                ToolbarItems.Remove(toolbarAboutLR);
                ToolbarItems.Remove(toolbarService);
                ToolbarItems.Remove(toolbarAccount);
                ToolbarItems.Remove(toolbarLogin);
            }
            #endregion

            #region WebThread
            FillPageBuckets(hitContent);
            CreatePageNavigators();
            SetHeadnoteText(1);
            #endregion
        }
        #endregion Constructors

        #region WebAPI Fetch Methods
        /// <summary>
        /// Fetches a batch for the given verb. On the "ERRORNET" or "ERROR" results it shows an
        /// alert and returns false, leaving m_HitContent and m_HeadNotes unchanged so the caller
        /// can stay on its current page. On success it refills the batch but does not redraw, so
        /// the caller must call CreatePageNavigators and SetHeadnoteText itself. It toggles the
        /// indicator directly, leaving IsBusy unchanged.
        /// </summary>
        public async Task<bool> ApiFetchHitlistPage(string verb)
        {
            activityInd.IsVisible = true;
            activityInd.IsRunning = true;

            var rslt = await m_HMLawService.GetApiResult(ApiServiceName.Hitlist, verb);

            if (rslt.Equals("ERRORNET"))
            {
                activityInd.IsVisible = false;
                activityInd.IsRunning = false;                
                await DisplayAlert("Headlines", "No Internet", "OK");
                return false;
            }
            if (rslt.Equals("ERROR"))
            {
                activityInd.IsVisible = false;
                activityInd.IsRunning = false;                
                await DisplayAlert("Headlines", "Server is busy. Please try again.", "OK");
                return false;
            }
            
            // Stored before parsing, so m_HitContent always holds the text behind m_HeadNotes.
            m_HitContent = rslt;
            activityInd.IsVisible = false;
            activityInd.IsRunning = false;            
            FillPageBuckets(m_HitContent);
            return true;
        }

        #endregion

        /// <summary>
        /// Parses a batch into m_HeadNotes. It contains no await, so it finishes before the
        /// caller's next line, which the constructors and ApiFetchHitlistPage rely on. Records are
        /// split on "-END_OF_RECORD-\r\n", and each record is split once more on "-END_FIELD-".
        /// </summary>
        private async void FillPageBuckets(string hitResult)
        {
            string[] hDelim = new string[] { "-END_OF_RECORD-\r\n" };
            string[] daDelim = new string[] { "-END_FIELD-" };
            string[] fiDelim = new string[] { ":" };
            int qHeadId; int qStarRating;
            // RemoveEmptyEntries drops the empty piece after the final record delimiter, so a
            // batch of ten records yields ten entries.
            var lhitList = hitResult.Split(hDelim, StringSplitOptions.RemoveEmptyEntries);
            m_HeadNotes.Clear();
            m_StarRating.Clear();
            for (int i = 0; i < lhitList.Length; ++i)
            {
                qHeadId = 0; qStarRating = 0;
                var ldataArray = lhitList[i].Split(daDelim, StringSplitOptions.RemoveEmptyEntries);
                // A two-part record is a colon-separated header followed by the HTML text. For
                // example, "A1:42:15-END_FIELD-<p>…" becomes a Headnote with "A1" as its first
                // argument, head id 42 and star rating 15.
                if (ldataArray.Length == 2)
                {
                    // The header needs at least three colon fields. A field that is not numeric
                    // leaves its TryParse result at 0.
                    var lfieldArray = ldataArray[0].Split(fiDelim, StringSplitOptions.RemoveEmptyEntries);
                    int.TryParse(lfieldArray[1].Trim(), out qHeadId);
                    int.TryParse(lfieldArray[2].Trim(), out qStarRating);
                    m_HeadNotes.Add(new Headnote(lfieldArray[0], ldataArray[1], qStarRating, qHeadId));
                }
                else
                {
                    // A record with one part, or with more than two parts, is shown whole (or its
                    // first part is shown) with a rating of 0. Setting m_Matches to 1 turns off
                    // paging for it.
                    m_HeadNotes.Add(new Headnote("0", ldataArray[0],0,0));
                    m_Matches = 1;
                }
            }

        }

        /// <summary>
        /// Recomputes the navigation state from m_PageInit and m_Matches. For example, with 25
        /// matches on page 10, both buttons are enabled, m_PagePrevious = ConvertToServerPage(9) =
        /// 1 and m_PageNext = ConvertToServerPage(11) = 2, and the footer reads "Go to 10 of 25".
        /// </summary>
        private void CreatePageNavigators()
        {
            // Each page shows one headnote, so the page count equals the match count.
            m_TotalPages = m_Matches;

            if (m_TotalPages > 1)
            {
                if (m_PageInit == 1)  //first page
                {
                    m_PagePreviousVisible = false;
                    btnPrev.Source = "previousdis.png";
                    btnPrev.IsEnabled = false;
                }
                else
                {
                    m_PagePreviousVisible = true;
                    btnPrev.Source = AppConstants.AppPreviousButton;
                    btnPrev.IsEnabled = true;
                }
                if (m_PageInit == m_TotalPages)  // last page
                {
                    m_PageNextVisible = false;
                    btnNext.Source = "nextdis.png";
                    btnNext.IsEnabled = false;
                }
                else
                {
                    m_PageNextVisible = true;
                    btnNext.Source = AppConstants.AppNextButton;
                    btnNext.IsEnabled = true;
                }
                //double and even number to get server page, since 10 pages will be server cached returned
                m_PagePrevious = ConvertToServerPage(m_PageInit - 1);
                m_PageNext = ConvertToServerPage(m_PageInit + 1);
                m_VerbNext = m_HMSysService.MakeEncryptedVerb(m_CplQuery, m_PageNext, m_QueryType, 0, 0, SortType, "MEGADIG", 0, "F", "FAPI");
                m_VerbPrev = m_HMSysService.MakeEncryptedVerb(m_CplQuery, m_PagePrevious, m_QueryType, 0, 0, SortType, "MEGADIG", 0, "F", "FAPI");

            }
            else
            {
                m_PagePreviousVisible = false;
                btnPrev.Source = "previousdis.png";
                btnPrev.IsEnabled = false;
                m_PageNextVisible = false;
                btnNext.Source = "nextdis.png";
                btnNext.IsEnabled = false;
            }
            // The footer is also the tap target for the go-to prompt.
            txtFooter.Text = "Go to " + m_PageInit.ToString() + " of " + m_Matches.ToString();

        }

        /// <summary>
        /// Maps a one-based page to its batch of ten: 1–10 map to 1, 11–20 map to 2. For example,
        /// 10 gives (20/10)-1 = 1, 11 gives 21/10 = 2, 9 gives 19/10 = 1, and 0 gives 0.
        /// </summary>
        private int ConvertToServerPage(int pageInit)
        {
            int sPage = 0;
            if ((pageInit % 10) == 0)  // evenly - 10,20,30...
            {
                sPage = ((pageInit + 10) / 10) - 1;
            }
            else
            {
                sPage = (pageInit + 10) / 10;
            }
            return sPage;
        }

        /// <summary>
        /// Shows the headnote for a one-based page from the loaded batch. Position 10 maps to index
        /// 9 and 23 maps to index 2, so the batch must already hold that page and contain at least
        /// headPos+1 entries.
        /// </summary>
        private void SetHeadnoteText(int pos)
        {
            int headPos = 0;
            string strHtml = "";
            if ((pos % 10) == 0)
                headPos = 9;
            else
                headPos = pos % 10 - 1;

            m_HeadNoteIndex = headPos;
            HtmlWebViewSource htmlSource = new HtmlWebViewSource();
            strHtml = m_HeadNotes[headPos].HeadnoteText;
            // UWP enlarges the text, but only where the HTML contains these exact font-size
            // strings.
            if (Device.RuntimePlatform == Device.UWP)
            {
                strHtml = strHtml.Replace("font-size: 12pt", "font-size: 18pt");
                strHtml = strHtml.Replace("font-size: 16pt", "font-size: 24pt");
            }

            htmlSource.Html = strHtml;
            hmCaroView.Source = htmlSource;
            DisplayStars(m_HeadNotes[headPos].StarRating);         
        }

        /// <summary>
        /// Turns a numeric rating into 0 to 10 lit stars. The rules are 1 gives 1 star, 2–10 give
        /// 2, then one more star per ten up to 50 gives 6, 51–70 give 7, 71–90 give 8, 91–100 give
        /// 9, and anything above 100 gives 10. For example, 35 gives 5.
        /// </summary>
        private void DisplayStars(int starRating)
        {
            int numstars = 0;

            if (starRating > 0) //This file has rating
            {
                if (starRating == 1)
                    numstars = 1;
                else if ((starRating > 1) && (starRating <= 10))
                    numstars = 2;
                else if ((starRating > 10) && (starRating <= 20))
                    numstars = 3;
                else if ((starRating > 20) && (starRating <= 30))
                    numstars = 4;
                else if ((starRating > 30) && (starRating <= 40))
                    numstars = 5;
                else if ((starRating > 40) && (starRating <= 50))
                    numstars = 6;
                else if ((starRating > 50) && (starRating <= 70))
                    numstars = 7;
                else if ((starRating > 70) && (starRating <= 90))
                    numstars = 8;
                else if ((starRating > 90) && (starRating <= 100))
                    numstars = 9;
                else if (starRating > 100)
                    numstars = 10;
            }

            // Reset to ten gray stars first, so a shorter rating never leaves earlier gold stars
            // lit.
            m_ImgStars.ForEach(s => s.IsVisible = false);
            m_ImgStarsGray.ForEach(s => s.IsVisible = true);
            if (starRating > 0)
            {
                txtStarRating.IsVisible = false;
                // Swaps the first numstars gray stars for gold ones, so ten stars stay visible
                // with the gold ones on the left.
                for (int i = 0; i < numstars; i++)
                {
                    m_ImgStarsGray[i].IsVisible = false;
                    m_ImgStars[i].IsVisible = true;
                }
            }
            else
            {
                // A zero or negative rating shows ten gray stars and clears the label.
                txtStarRating.Text = "";
                txtStarRating.IsVisible = false;
                for (int i = 0; i < m_ImgStars.Count; i++)
                {
                    m_ImgStars[i].IsVisible = false;
                }
            }
        }

        /// <summary>
        /// Moves back one page. The page number is decremented first, and a fetch happens only when
        /// the new page is a multiple of ten. For example, going from 11 to 10 sends m_VerbPrev,
        /// which was built for ConvertToServerPage(10) = batch 1.
        /// </summary>
        async private void btnPrev_Clicked(object sender, EventArgs e)
        {   
            bool fetched = false;
            if (!btnPrev.IsEnabled)
                return;
            m_PageInit -= 1;
            if (m_PageInit % 10 == 0)
                fetched = await ApiFetchHitlistPage(m_VerbPrev);
            else
                fetched = true;
            if (fetched)
            {
                CreatePageNavigators();
                SetHeadnoteText(m_PageInit);
            }
            else
                m_PageInit++;
         }

        /// <summary>
        /// Moves forward one page. The current page is tested before incrementing, so leaving page
        /// 10 sends m_VerbNext for batch 2. When the fetch fails, m_PageInit is never changed.
        /// </summary>
        async private void btnNext_Clicked(object sender, EventArgs e)
        {
            bool fetched = false;
            if (!btnNext.IsEnabled)
                return;
            if (m_PageInit % 10 == 0)
                fetched = await ApiFetchHitlistPage(m_VerbNext);
            else
                fetched = true;
            if (fetched)
            {
                m_PageInit += 1;
                CreatePageNavigators();
                SetHeadnoteText(m_PageInit);
            }
        }

        /// <summary>
        /// Prompts for a page number and jumps to it when it lies between 1 and m_Matches. Text
        /// that is not a number parses to 0 and triggers the alert. It returns true whether or not
        /// the user cancelled.
        /// </summary>
        private async Task<bool> DoGotoTask(string titleDlg, string prompt)
        {
            int gotoPage = 0;
            string gotoResult = await this.DisplayPromptAsync(titleDlg, prompt,
                                            "OK", "Cancel", null, -1,
                                            Keyboard.Numeric, "");

            if (!string.IsNullOrEmpty(gotoResult))
            {
                int.TryParse(gotoResult, out gotoPage);
                if ((gotoPage > 0) && (gotoPage <= m_Matches))
                {
                    NavigateToPage(gotoPage);
                }
                else
                {
                    await DisplayAlert("Headlines", "The requested page number was not valid. Please try again. ", "OK");
                }
            }
            return true;

        }

        /// <summary>
        /// Opens the go-to prompt when there is more than one match. On UWP the prompt runs through
        /// DoGotoTask on the main thread, and gotoResult stays empty so the handling below is
        /// skipped. Other platforms prompt and validate inline.
        /// </summary>
        async private void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            int gotoPage = 0;
            string gotoResult = "";
            if (m_Matches > 1)
            {
                if (Device.RuntimePlatform == Device.UWP)
                {
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        await DoGotoTask("Goto Page", "Enter page number between 1 and " + m_Matches.ToString());
                    });

                }
                else
                {
                    gotoResult = await this.DisplayPromptAsync("Goto Page", "Enter page number between 1 and " + m_Matches.ToString(),
                                                                                "OK", "Cancel", null, -1,
                                                                                Keyboard.Numeric, "");
                }
            }
            if (!string.IsNullOrEmpty(gotoResult))
            {
               
                int.TryParse(gotoResult, out gotoPage);
                if ((gotoPage > 0) && (gotoPage <= m_Matches))
                {
                    NavigateToPage(gotoPage);
                }
                else
                {
                    await DisplayAlert("Headlines", "The requested page number was not valid. Please try again. ", "OK");
                }
            }
        }

        /// <summary>
        /// Always fetches the batch holding the target page, even when it is already loaded, in the
        /// page's current sort. The page changes only if the fetch succeeds.
        /// </summary>
        private async void NavigateToPage(int gotoPage)
        {
            int sPage = 0; string verb = "";
            bool fetchResult = false;
            // A jump to page 23 requests batch 3, and SetHeadnoteText(23) then shows index 2 of
            // it.
            sPage = ConvertToServerPage(gotoPage); //server hitlist returns 10 pages of headnotes
            verb = m_HMSysService.MakeEncryptedVerb(m_CplQuery, sPage, m_QueryType, 0, 0, SortType, "MEGADIG", 0, "F", "FAPI");
            fetchResult = await ApiFetchHitlistPage(verb);
            if (fetchResult)
            {
                // Set only after the new batch is in m_HeadNotes, so the index lookup below refers
                // to it.
                m_PageInit = gotoPage;
                CreatePageNavigators();
                SetHeadnoteText(m_PageInit);
            }
        }

        /// <summary>
        /// Routes toolbar items by their ClassId. The sort item has its own handler, so it never
        /// arrives here.
        /// </summary>
        private async void ToolbarItem_Clicked(object sender, EventArgs e)
        {
            string toolCmd = ((ToolbarItem)sender).ClassId;
            switch (toolCmd)
            {
                case "court":
                    // Off Android, the home page is pushed before this page is removed, so the
                    // stack is never empty. On Android this page is popped without waiting and the
                    // home page is then pushed.
                    if (Device.RuntimePlatform != Device.Android)
                    {
                        await this.Navigation.PushAsync(new HomePage(m_HMLawService), true);
                        this.Navigation.RemovePage(this);
                    }
                    else
                    {
                        this.Navigation.PopAsync(true);
                        await this.Navigation.PushAsync(new HomePage(m_HMLawService), true);
                    }
                    break;
                case "search":
                    // Returns to the previous page on the stack.
                    await this.Navigation.PopAsync(true);
                    break;
                case "document":
                    DisplayFullText();
                    break;
                case "logout":
                    DisplayLogin();
                    break;
            }
        }

        /// <summary>
        /// Opens the judgment page for m_JudgmentUrl without awaiting the push.
        /// </summary>
        private void ApiGetJudgment()
        {
            this.Navigation.PushAsync(new JudgmentPage(m_JudgmentUrl, m_HMLawService));
        }


        /// <summary>
        /// Binding source for every colour binding; InitializeComponent sets it before creating any
        /// of them.
        /// </summary>
        private HitlistPage MyPage;
        /// <summary>
        /// Its ClassId is "D" and its text is "Sort By Date"; clicks go to toolbarSort_Clicked.
        /// </summary>
        private ToolbarItem toolbarSort;
        private ToolbarItem toolRecent;
        private ToolbarItem toolHeadnote;
        private ToolbarItem toolCitation;
        private ToolbarItem toolNominal;
        private ToolbarItem toolbarReprints;
        private ToolbarItem toolbarPdfFolder;
        private ToolbarItem toolbarService;
        private ToolbarItem toolbarAboutLR;
        private ToolbarItem toolbarAccount;
        private ToolbarItem toolbarLogin;
        private Label lblMatches;
        /// <summary>
        /// Row holding the twenty star images, the "Full Text" link and txtStarRating.
        /// </summary>
        private StackLayout metaInfo;
        private Image star1;
        private Image star2;
        private Image star3;
        private Image star4;
        private Image star5;
        private Image star6;
        private Image star7;
        private Image star8;
        private Image star9;
        private Image star10;
        private Image stargray1;
        private Image stargray2;
        private Image stargray3;
        private Image stargray4;
        private Image stargray5;
        private Image stargray6;
        private Image stargray7;
        private Image stargray8;
        private Image stargray9;
        private Image stargray10;
        /// <summary>
        /// Every DisplayStars path hides this label.
        /// </summary>
        private Label txtStarRating;
        /// <summary>
        /// Shows the current headnote's HTML, set by SetHeadnoteText.
        /// </summary>
        private WebView hmCaroView;
        private ImageButton btnPrev;
        /// <summary>
        /// Shows "Go to n of m"; tapping it opens the go-to prompt.
        /// </summary>
        private Label txtFooter;
        private ImageButton btnNext;
        private Label lblRefine;
        private Grid gridRefine;
        private Label lblSws;
        /// <summary>
        /// Holds the "Previous Results" refine label; it starts hidden.
        /// </summary>
        private Frame framePrev;
        private Label lblPrevRefine;
        private Label lblNot;
        /// <summary>
        /// Placed over the content at 42.5% of the width and 32.5% of the height, and hidden until
        /// a fetch starts.
        /// </summary>
        private ActivityIndicator activityInd;

        /// <summary>
        /// Builds the page in code. It creates the toolbar, a header, a framed column with the star
        /// row, the web view and the paging row, then the refine grid, with the activity indicator
        /// overlaid. It sets MyPage first because the bindings below use it. The ten gold stars
        /// start hidden and the ten gray ones visible, in the order the constructor adds them to
        /// the star lists.
        /// </summary>
        private void InitializeComponent()
        {
            MyPage = this;

            // Toolbar
            ToolbarItem homeItem = new ToolbarItem { ClassId = "court", IconImageSource = "homeicon.png" };
            homeItem.Clicked += ToolbarItem_Clicked;
            ToolbarItems.Add(homeItem);

            ToolbarItem searchItem = new ToolbarItem { ClassId = "search", IconImageSource = "searchbar.png" };
            searchItem.Clicked += ToolbarItem_Clicked;
            ToolbarItems.Add(searchItem);

            toolbarSort = new ToolbarItem { ClassId = "D", Text = "Sort By Date" };
            toolbarSort.Clicked += toolbarSort_Clicked;
            ToolbarItems.Add(toolbarSort);

            toolRecent = AddSecondaryItem("Recent Cases", toolRecent_Clicked);
            toolHeadnote = AddSecondaryItem("Headnote Search", toolHeadnote_Clicked);
            toolCitation = AddSecondaryItem("Citation Search", toolCitation_Clicked);
            toolNominal = AddSecondaryItem("Nominal Search", toolNominal_Clicked);
            toolbarReprints = AddSecondaryItem("Reprints", toolbarReprints_Clicked);
            toolbarPdfFolder = AddSecondaryItem("View Downloaded PDF", toolbarPdfFolder_Clicked);
            toolbarService = AddSecondaryItem("Contact Us", toolbarService_Clicked);
            toolbarAboutLR = AddSecondaryItem("About SynoMex", toolbarAboutLR_Clicked);
            toolbarAccount = AddSecondaryItem("My Account", toolbarAccount_Clicked);
            toolbarLogin = AddSecondaryItem("", toolbarLogin_Clicked);
            AddSecondaryItem("List View", toolListView_Clicked);

            Padding = Device.RuntimePlatform == Device.iOS ? new Thickness(0, 20, 0, 0) : new Thickness(0);

            RelativeLayout rootLayout = new RelativeLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };

            StackLayout mainStack = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                VerticalOptions = LayoutOptions.FillAndExpand
            };

            // Match count header
            lblMatches = new Label
            {
                TextColor = Color.White,
                FontFamily = "RobotoSlab",
                TextType = TextType.Html,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HorizontalTextAlignment = TextAlignment.Center,
                Padding = new Thickness(2),
                FontSize = 13
            };
            lblMatches.SetBinding(VisualElement.BackgroundColorProperty, new Binding("DarkColor", source: MyPage));
            mainStack.Children.Add(lblMatches);

            Frame contentFrame = new Frame
            {
                CornerRadius = 10,
                BorderColor = Color.LightGray,
                Margin = new Thickness(5),
                HasShadow = true,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Padding = new Thickness(0)
            };

            StackLayout contentStack = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };

            // Star rating and full text link
            metaInfo = new StackLayout
            {
                Margin = new Thickness(5, 5, 5, 0),
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };

            star1 = CreateStar("star.png", false);
            star2 = CreateStar("star.png", false);
            star3 = CreateStar("star.png", false);
            star4 = CreateStar("star.png", false);
            star5 = CreateStar("star.png", false);
            star6 = CreateStar("star.png", false);
            star7 = CreateStar("star.png", false);
            star8 = CreateStar("star.png", false);
            star9 = CreateStar("star.png", false);
            star10 = CreateStar("star.png", false);
            stargray1 = CreateStar("staroutline.png", true);
            stargray2 = CreateStar("staroutline.png", true);
            stargray3 = CreateStar("staroutline.png", true);
            stargray4 = CreateStar("staroutline.png", true);
            stargray5 = CreateStar("staroutline.png", true);
            stargray6 = CreateStar("staroutline.png", true);
            stargray7 = CreateStar("staroutline.png", true);
            stargray8 = CreateStar("staroutline.png", true);
            stargray9 = CreateStar("staroutline.png", true);
            stargray10 = CreateStar("staroutline.png", true);

            foreach (Image star in new[] { star1, star2, star3, star4, star5, star6, star7, star8, star9, star10,
                                           stargray1, stargray2, stargray3, stargray4, stargray5, stargray6, stargray7, stargray8, stargray9, stargray10 })
            {
                metaInfo.Children.Add(star);
            }

            StackLayout fullTextLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.EndAndExpand
            };
            fullTextLayout.Children.Add(new ImageButton
            {
                CornerRadius = 1,
                IsVisible = true,
                Source = "doc.png",
                HeightRequest = 16,
                WidthRequest = 16,
                Aspect = Aspect.AspectFit,
                HorizontalOptions = LayoutOptions.End
            });

            Label fullTextLabel = new Label
            {
                IsVisible = true,
                Text = "Full Text",
                FontSize = Device.GetNamedSize(NamedSize.Body, typeof(Label)),
                HorizontalOptions = LayoutOptions.End
            };
            TapGestureRecognizer fullTextTap = new TapGestureRecognizer();
            fullTextTap.Tapped += TapGestureRecognizerFullText_Tapped;
            fullTextLabel.GestureRecognizers.Add(fullTextTap);
            fullTextLayout.Children.Add(fullTextLabel);
            metaInfo.Children.Add(fullTextLayout);

            txtStarRating = new Label
            {
                TextColor = Color.Red,
                IsVisible = false,
                HorizontalOptions = LayoutOptions.EndAndExpand
            };
            metaInfo.Children.Add(txtStarRating);
            contentStack.Children.Add(metaInfo);

            // Result preview
            Grid previewGrid = new Grid
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            previewGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            previewGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

            hmCaroView = new WebView { Margin = new Thickness(5, 2, 5, 2) };
            previewGrid.Children.Add(hmCaroView, 0, 0);
            contentStack.Children.Add(previewGrid);

            // Paging
            StackLayout pagingLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Margin = new Thickness(0),
                HorizontalOptions = LayoutOptions.FillAndExpand
            };

            btnPrev = new ImageButton
            {
                Source = "previousdis.png",
                HeightRequest = 32,
                BackgroundColor = Color.Transparent,
                WidthRequest = 32,
                Aspect = Aspect.AspectFit,
                Margin = new Thickness(5, 2, 0, 2),
                HorizontalOptions = LayoutOptions.StartAndExpand,
                IsVisible = true
            };
            btnPrev.Clicked += btnPrev_Clicked;
            pagingLayout.Children.Add(btnPrev);

            Frame footerFrame = new Frame
            {
                CornerRadius = 10,
                BorderColor = Color.LightGray,
                VerticalOptions = LayoutOptions.Center,
                Padding = new Thickness(5)
            };

            txtFooter = new Label
            {
                TextType = TextType.Text,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            txtFooter.SetBinding(Label.TextColorProperty, new Binding("DarkColor", source: MyPage));
            TapGestureRecognizer footerTap = new TapGestureRecognizer();
            footerTap.Tapped += TapGestureRecognizer_Tapped;
            txtFooter.GestureRecognizers.Add(footerTap);
            footerFrame.Content = txtFooter;
            pagingLayout.Children.Add(footerFrame);

            btnNext = new ImageButton
            {
                Source = "nextdis.png",
                HeightRequest = 32,
                WidthRequest = 32,
                BackgroundColor = Color.Transparent,
                Aspect = Aspect.AspectFit,
                Margin = new Thickness(0, 2, 5, 2),
                HorizontalOptions = LayoutOptions.EndAndExpand,
                IsVisible = true
            };
            btnNext.Clicked += btnNext_Clicked;
            pagingLayout.Children.Add(btnNext);
            contentStack.Children.Add(pagingLayout);

            // Refine options
            lblRefine = new Label
            {
                HorizontalOptions = LayoutOptions.Center,
                Padding = new Thickness(5, 0, 5, 0),
                Text = "Refine Results",
                HorizontalTextAlignment = TextAlignment.Center
            };
            lblRefine.SetBinding(Label.TextColorProperty, new Binding("DarkColor", source: MyPage));
            contentStack.Children.Add(lblRefine);

            gridRefine = new Grid
            {
                HeightRequest = 45,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Start,
                Padding = new Thickness(0, 0, 0, 5)
            };
            gridRefine.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            gridRefine.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            gridRefine.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            gridRefine.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

            lblSws = CreateRefineLabel("SWS", "Search within Results");
            Frame swsFrame = CreateRefineFrame(lblSws, new Thickness(8, 5, 0, 3));
            gridRefine.Children.Add(swsFrame, 0, 0);

            lblPrevRefine = CreateRefineLabel("PREVIOUS", "Previous Results");
            framePrev = CreateRefineFrame(lblPrevRefine, new Thickness(3, 5, 0, 3));
            framePrev.IsVisible = false;
            gridRefine.Children.Add(framePrev, 1, 0);

            lblNot = CreateRefineLabel("NOT", "Eliminate from Results");
            Frame notFrame = CreateRefineFrame(lblNot, new Thickness(3, 5, 8, 5));
            gridRefine.Children.Add(notFrame, 2, 0);

            contentStack.Children.Add(gridRefine);
            contentFrame.Content = contentStack;
            mainStack.Children.Add(contentFrame);

            rootLayout.Children.Add(mainStack,
                widthConstraint: Constraint.RelativeToParent(parent => parent.Width),
                heightConstraint: Constraint.RelativeToParent(parent => parent.Height));

            // Busy indicator
            activityInd = new ActivityIndicator
            {
                Color = Color.Orange,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                IsVisible = false
            };
            rootLayout.Children.Add(activityInd,
                Constraint.RelativeToParent(parent => parent.Width * 0.425),
                Constraint.RelativeToParent(parent => parent.Height * 0.325));

            Content = rootLayout;
        }

        /// <summary>
        /// Adds an item to the secondary menu, wires its click handler and returns it so the caller
        /// can remove it later, as the iOS branch does.
        /// </summary>
        private ToolbarItem AddSecondaryItem(string text, EventHandler clicked)
        {
            ToolbarItem item = new ToolbarItem { Order = ToolbarItemOrder.Secondary, Text = text };
            item.Clicked += clicked;
            ToolbarItems.Add(item);
            return item;
        }

        /// <summary>
        /// Creates a 16×16 star image; visibility is set by the caller and later toggled by
        /// DisplayStars.
        /// </summary>
        private static Image CreateStar(string source, bool isVisible)
        {
            return new Image
            {
                Source = source,
                HeightRequest = 16,
                WidthRequest = 16,
                Aspect = Aspect.AspectFit,
                IsVisible = isVisible,
                HorizontalOptions = LayoutOptions.Start
            };
        }

        /// <summary>
        /// Creates a refine button label. All three labels share TapGestureRecognizerSearch_Tapped
        /// and differ only in ClassId and text. Each label's background follows DarkColor.
        /// </summary>
        private Label CreateRefineLabel(string classId, string text)
        {
            Label label = new Label
            {
                ClassId = classId,
                Text = text,
                FontSize = Device.GetNamedSize(NamedSize.Caption, typeof(Label)),
                LineBreakMode = LineBreakMode.WordWrap,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
                TextColor = Color.White
            };
            // Relies on MyPage having been assigned at the start of InitializeComponent.
            label.SetBinding(VisualElement.BackgroundColorProperty, new Binding("DarkColor", source: MyPage));
            TapGestureRecognizer tap = new TapGestureRecognizer();
            tap.Tapped += TapGestureRecognizerSearch_Tapped;
            label.GestureRecognizers.Add(tap);
            return label;
        }

        /// <summary>
        /// Wraps a refine label in a small frame whose border follows OutlineColor.
        /// </summary>
        private Frame CreateRefineFrame(View content, Thickness margin)
        {
            Frame frame = new Frame
            {
                CornerRadius = 2,
                Padding = new Thickness(2, 2, 2, 2),
                Margin = margin,
                Content = content
            };
            frame.SetBinding(Frame.BorderColorProperty, new Binding("OutlineColor", source: MyPage));
            return frame;
        }
    }

}
