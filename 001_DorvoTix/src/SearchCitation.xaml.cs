/*
 * A Xamarin.Forms page that looks up law reports by citation: journal name, year, an optional
 * volume and page. The journal box autocompletes against the in-memory m_Magazines list, which the
 * constructor fills from built-in text and LoadMagazineList can replace with a server list. A
 * search click checks the required fields, RunQuery builds an encrypted verb, and SearchApi first
 * asks for a hit count, then for the hit list, and opens HitlistPage. A search that finds hits is
 * saved to a history in Application.Current.Properties under "CitationHistory", shown newest
 * first. The toolbar handlers move to other pages, ordering the stack differently on Android and
 * other platforms.
 */
using HtmlAgilityPack;
using DorvoTix.Models;
using DorvoTix.Services;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace DorvoTix
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SearchCitation : ContentPage
    {
        /// <summary>
        /// Backed by OutlineColorProperty so it can take part in binding; the constructor sets it
        /// from AppConstants.BorderOutlineColor.
        /// </summary>
        public Color OutlineColor
        {
            get { return (Color)GetValue(OutlineColorProperty); }
            set { SetValue(OutlineColorProperty, value); }
        }

        /// <summary>
        /// Registered with default(Color); the constructor always overwrites it, so the default
        /// only shows before construction ends.
        /// </summary>
        public static readonly BindableProperty OutlineColorProperty =
            BindableProperty.Create("OutlineColor", typeof(Color), typeof(SearchCitation), default(Color));

        public Color DarkColor
        {
            get { return (Color)GetValue(DarkColorProperty); }
            set { SetValue(DarkColorProperty, value); }
        }

        public static readonly BindableProperty DarkColorProperty =
            BindableProperty.Create("DarkColor", typeof(Color), typeof(SearchCitation), default(Color));

        public Color LightColor
        {
            get { return (Color)GetValue(LightColorProperty); }
            set { SetValue(LightColorProperty, value); }
        }

        public static readonly BindableProperty LightColorProperty =
            BindableProperty.Create("LightColor", typeof(Color), typeof(SearchCitation), default(Color));

        /// <summary>
        /// Journal list searched by txtMagName_TextChanged; each InitializeMagazineList overload
        /// clears and refills it.
        /// </summary>
        private ObservableCollection<Magazine> m_Magazines = new ObservableCollection<Magazine>();
        /// <summary>
        /// Court handed on to SearchPage, SearchCitation and SearchNominal when the toolbar opens
        /// them.
        /// </summary>
        private string m_SelectedCourt = "";
        /// <summary>
        /// Raw stored history text, read once in the constructor when the "CitationHistory" key
        /// exists.
        /// </summary>
        private string m_QueryHistoryStr = "";
        /// <summary>
        /// History in oldest-first order; the last entry is the most recent search and is the one
        /// checked for duplicates.
        /// </summary>
        private ObservableCollection<QueryText> m_QueryHistory = new ObservableCollection<QueryText>();
        /// <summary>
        /// Newest-first copy bound to the queries list, rebuilt by GetQueryHistoryDesc after every
        /// change.
        /// </summary>
        private ObservableCollection<QueryText> m_QueryHistoryDesc = new ObservableCollection<QueryText>();
        private IDictionary<string, object> m_AppProperties;
        /// <summary>
        /// The instance made here is replaced in the constructor by one built around the law
        /// service.
        /// </summary>
        private MDSystemService m_HMSysService = new MDSystemService();
        private JalvaNoService m_HMLawService;
        /// <summary>
        /// The plain "]"-joined query, kept so HitlistPage can be given it alongside the hit
        /// content.
        /// </summary>
        private string m_CplQuery = "";
        /// <summary>
        /// Holds the magazine-list response in LoadMagazineList and the hit-list response in
        /// SearchApi.
        /// </summary>
        private string m_HitContent;
        private int m_Matches;
        /// <summary>
        /// jalvaNo must be a JalvaNoService, or the cast throws InvalidCastException.
        /// m_HMSysService is rebuilt around it before SetLoginStatus, which needs the service to
        /// read the login state.
        /// </summary>
        public SearchCitation(string courtName, Object jalvaNo)
        {
            InitializeComponent();
            InitializeMagazineList();
            m_HMLawService = (JalvaNoService)jalvaNo;
            m_HMSysService = new MDSystemService(m_HMLawService);
            m_SelectedCourt = courtName;
            m_AppProperties = Xamarin.Forms.Application.Current.Properties;
            SetLoginStatus();
            DarkColor = AppConstants.TitleBarBackgroundColor;
            LightColor = Color.White;
            OutlineColor = AppConstants.BorderOutlineColor;
            lblHeader1.Text = AppConstants.AppSearchHeader;


            // The header text depends on AppConstants.AppSoulPushCourtName, not on the courtName
            // argument; any value not listed gets the generic text built from AppSearchHeader.
            if (AppConstants.AppSoulPushCourtName == "SUPREME")
            {
                lblHeader2.Text = "Find Supreme Court cases from any Central or State Law Reporter";
                lblHeader3.Text = "";
                lblHeader3.IsVisible = false;
            }
            else if (AppConstants.AppSoulPushCourtName == "CIVIL" ||
                AppConstants.AppSoulPushCourtName == "CRIMINAL" || AppConstants.AppSoulPushCourtName == "SCT")
            {
                lblHeader2.Text = "Supreme Court and High Courts";
                lblHeader3.Text = "Find from any State or National Law Reporter";
                lblHeader3.IsVisible = true;
            }
            else if (AppConstants.AppSoulPushCourtName == "CORPORATE")
            {
                lblHeader2.Text = "Citations Relating to Corporate cases from 1950";
                lblHeader3.Text = "Any Journal";
                lblHeader3.IsVisible = true;
            }
            else if (AppConstants.AppSoulPushCourtName == "CONSUMER")
            {
                lblHeader2.Text = "Citations Relating to Consumer cases";
                lblHeader3.Text = "Any Journal";
                lblHeader3.IsVisible = true;
            }
            else if (AppConstants.AppSoulPushCourtName == "IPR")
            {
                lblHeader2.Text = "Citations Relating to Intellectual Property Rights";
                lblHeader3.Text = "Any Journal";
                lblHeader3.IsVisible = true;
            }
            else if (AppConstants.AppSoulPushCourtName == "GST")
            {
                lblHeader2.Text = "Citations Relating to Sales Tax, VAT & GST";
                lblHeader3.Text = "Any Journal";
                lblHeader3.IsVisible = true;
            }
            else
            {
                lblHeader2.Text = "Find " + AppConstants.AppSearchHeader + " cases from any Central or State Law Reporter";
                lblHeader3.Text = "";
                lblHeader3.IsVisible = false;
            }

            // On iOS these toolbar items are removed from the page; toolCitation is not among
            // them.
            if (Device.RuntimePlatform == "iOS")
            {
                this.ToolbarItems.Remove(toolHeadnote);
                this.ToolbarItems.Remove(toolRecent);
                this.ToolbarItems.Remove(toolNominal);
                this.ToolbarItems.Remove(toolbarPdfFolder);
                this.ToolbarItems.Remove(toolbarService);
                this.ToolbarItems.Remove(toolbarAboutLR);
                this.ToolbarItems.Remove(toolbarReprints);
                this.ToolbarItems.Remove(toolbarAccount);
                this.ToolbarItems.Remove(toolbarLogin);
            }
            btnSearch.Source = AppConstants.AppSearchButton;
            btnRefresh.Source = AppConstants.AppClearButton;

            // Only the key's presence is checked; the stored text is parsed into m_QueryHistory
            // and shown newest first.
            if (m_AppProperties.ContainsKey("CitationHistory"))
            {
                m_QueryHistoryStr = m_AppProperties["CitationHistory"].ToString();
                m_QueryHistory = m_HMSysService.ConvertQueryHistoryTextToList(m_QueryHistoryStr);
                queries.ItemsSource = GetQueryHistoryDesc();
                lblEmptyQuery.IsVisible = false;
            }
            else
                lblEmptyQuery.IsVisible = true;
        }

        /// <summary>
        /// Reverse yields a new sequence, so the bound collection is a fresh copy each call and
        /// ItemsSource has to be reassigned after each change to m_QueryHistory.
        /// </summary>
        private ObservableCollection<QueryText> GetQueryHistoryDesc()
        {
            m_QueryHistoryDesc = new ObservableCollection<QueryText>(m_QueryHistory.Reverse());
            return m_QueryHistoryDesc;
        }

        /// <summary>
        /// Builds a display text and a detail string from the trimmed fields. For journal "SCC",
        /// year "2010", volume "3", page "45", SearchText is "2010(3) SCC 45" and SearchDetails is
        /// "SCC]2010]3]45"; with no volume the text is "2010 SCC 45".
        /// </summary>
        private async Task SaveAppQueryHistory()
        {
            QueryText dupQueryText = new QueryText();

            bool doAdd = false;
            string r_DetailStr = txtMagName.Text.Trim() + "]" + txtYear.Text.Trim() + "]" + txtVol.Text.Trim() + "]" + txtPage.Text.Trim();
            string searchText = "";
            if (txtVol.Text != "")
            {
                searchText = txtYear.Text.Trim() + "(" + txtVol.Text.Trim() + ") " + txtMagName.Text.Trim() + " " +
                 txtPage.Text.Trim();
            }
            else
            {
                searchText = txtYear.Text.Trim() + " " + txtMagName.Text.Trim() + " " +
                   txtPage.Text.Trim();
            }

            QueryText q = new QueryText()
            {
                SearchText = searchText,
                SearchDetails = r_DetailStr
            };

            // Stored entries keep the text and details apart with "#EOC#"; whole entries are
            // joined with "#EOR#" in the append branch.
            string item = q.SearchText + "#EOC#" + q.SearchDetails;

            // With exactly 30 entries the oldest is dropped before the new one is added, and the
            // whole stored string is rebuilt from the list instead of appended to.
            if (m_QueryHistory.Count == 30)
            {
                // Only the most recent entry is compared, so repeating the last search adds
                // nothing, while a repeat of an older search is added again.
                doAdd = !dupQueryText.Equals(q, m_QueryHistory.Last());
                if (doAdd)
                {
                    m_QueryHistory.RemoveAt(0);
                    m_QueryHistory.Add(q);
                    queries.ItemsSource = GetQueryHistoryDesc();
                    m_AppProperties["CitationHistory"] = m_HMSysService.ConvertQueryHistoryListToString(m_QueryHistory);
                    lblEmptyQuery.IsVisible = false;
                }
            }
            else
            {
                // Below 30 entries with stored history, the new item is appended to the stored
                // string after "#EOR#" rather than reserialising the list.
                if (m_AppProperties.ContainsKey("CitationHistory"))
                {
                    doAdd = !dupQueryText.Equals(q, m_QueryHistory.Last());
                    if (doAdd)
                    {
                        m_QueryHistory.Add(q);

                        queries.ItemsSource = GetQueryHistoryDesc();
                        m_AppProperties["CitationHistory"] = m_AppProperties["CitationHistory"]?.ToString() + "#EOR#" + item;
                    }
                }
                else
                {
                    // First entry ever: the stored string is the item alone, with no leading
                    // separator.
                    m_AppProperties["CitationHistory"] = item;

                    m_QueryHistory.Add(q);
                    queries.ItemsSource = GetQueryHistoryDesc();
                    doAdd = true;
                }
                // Hidden in both branches, even when a duplicate meant nothing was added.
                lblEmptyQuery.IsVisible = false;
            }

            // Properties are written to storage only when an entry was added.
            if (doAdd)
                await Xamarin.Forms.Application.Current.SavePropertiesAsync();

        }

        /// <summary>
        /// Splits SearchDetails on "]" back into the four fields written by SaveAppQueryHistory, so
        /// each stored detail string must hold at least four parts.
        /// </summary>
        private void queries_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            string[] delim = { "]" };
            string[] arrDetails = ((DorvoTix.Models.QueryText)e.Item).SearchDetails.Split(delim, StringSplitOptions.None);
            txtMagName.Text = arrDetails[0];
            txtYear.Text = arrDetails[1];
            txtVol.Text = arrDetails[2];
            txtPage.Text = arrDetails[3];
            // Clearing the selection lets the same history row be tapped again.
            queries.SelectedItem = null;
            // Setting txtMagName.Text can show the autocomplete list through TextChanged, so it is
            // hidden after the fields are filled.
            magListView.IsVisible = false;
        }

        /// <summary>
        /// Runs once, three seconds after the call, because the callback returns false; the load is
        /// marshalled to the main thread since it touches the UI.
        /// </summary>
        public void StartTimer()
        {
            Device.StartTimer(TimeSpan.FromSeconds(3), () => {
                Device.BeginInvokeOnMainThread(() => {
                    SetUIBusy(true);
                    LoadMagazineList();
                });
                return false;
            });
        }
        private void SetUIBusy(bool isDoingWork)
        {
            IsBusy = isDoingWork;
            activityInd.IsVisible = isDoingWork;
            activityInd.IsRunning = isDoingWork;
        }
        /// <summary>
        /// async void, so a caller cannot await it or see its exceptions. The "ERRORNET" and
        /// "ERROR" replies stop the load and keep the current journal list; any other reply
        /// replaces it.
        /// </summary>
        public async void LoadMagazineList()
        {
            SetUIBusy(true);
            m_HitContent = await m_HMSysService.ApiFetchHeadlinesPage(1, "MAINAPP");

            // The busy indicator is cleared before any alert, so it is not left running on
            // failure.
            SetUIBusy(false);
            if (m_HitContent.Equals("ERRORNET"))
            {
                await DisplayAlert("Headlines", "No Internet", "OK");
                return;
            }
            else if (m_HitContent.Equals("ERROR"))
            {
                await DisplayAlert("Headlines", "Server is busy. Please try again.", "OK");
                return;
            }

            InitializeMagazineList(m_HitContent);
        }

        /// <summary>
        /// Records end with "-END_OF_RECORD-\r\n" and fields are split on "-END_FIELD-"; the first
        /// field is the id, or 0 if it is not an integer, and the second is the name. For example
        /// "12-END_FIELD-Some Journal-END_OF_RECORD-\r\n" gives id 12, name "Some Journal".
        /// </summary>
        private void InitializeMagazineList(string hitResult)
        {

            string[] recDelim = { "-END_OF_RECORD-\r\n" };
            string[] fldDelim = { "-END_FIELD-" };
            int magId = 0;
            string magName;
            string[] records = hitResult.Split(recDelim, StringSplitOptions.RemoveEmptyEntries);
            // The list is cleared before parsing, so a record with fewer than two non-empty fields
            // throws IndexOutOfRangeException and leaves only the records parsed before it.
            m_Magazines.Clear();
            for (int j = 0; j < records.Length; j++)
            {
                magId = 0;
                magName = "";
                string[] magArray = records[j].Split(fldDelim, StringSplitOptions.RemoveEmptyEntries);
                int.TryParse(magArray[0].Trim(), out magId);
                magName = magArray[1].Trim();
                m_Magazines.Add(new Magazine() { MagazineId = magId, MagazineName = magName });
            }
        }

        /// <summary>
        /// Same record format as the string overload, read from Magazine.GetMagazineInitData so the
        /// autocomplete works before any server list arrives.
        /// </summary>
        private void InitializeMagazineList()
        {
            Magazine mag = new Magazine();
            var magInitText = mag.GetMagazineInitData();
            string[] recDelim = { "-END_OF_RECORD-\r\n" };
            string[] fldDelim = { "-END_FIELD-" };
            int magId = 0;
            string magName;
            string[] records = magInitText.Split(recDelim, StringSplitOptions.RemoveEmptyEntries);
            m_Magazines.Clear();
            for (int j = 0; j < records.Length; j++)
            {
                magId = 0;
                magName = "";
                string[] magArray = records[j].Split(fldDelim, StringSplitOptions.RemoveEmptyEntries);
                int.TryParse(magArray[0].Trim(), out magId);
                magName = magArray[1].Trim();
                m_Magazines.Add(new Magazine() { MagazineId = magId, MagazineName = magName });
            }
        }

        private void txtMagName_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Suggestions start at three characters; shorter text hides the list.
            if (e.NewTextValue.Length >= 3)
            {
                magListView.IsVisible = true;
                magListView.BeginRefresh();
                try
                {
                    // Three or more spaces pass the length test, so whitespace-only input is
                    // caught here.
                    if (string.IsNullOrWhiteSpace(e.NewTextValue))
                        magListView.IsVisible = false;
                    else
                        magListView.ItemsSource = m_Magazines.Where(i => (i.MagazineName.ToLower().Contains(e.NewTextValue.ToLower())));
                }
                catch (Exception)
                {
                    magListView.IsVisible = false;
                }
                magListView.EndRefresh();
            }
            else
            {
                magListView.IsVisible = false;
            }
        }

        /// <summary>
        /// Setting the journal text fires TextChanged, which may show the list again, so it is
        /// hidden after the assignment.
        /// </summary>
        private void magListView_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            var item = (Magazine)e.Item;
            txtMagName.Text = item.MagazineName;
            magListView.IsVisible = false;
            ((ListView)sender).SelectedItem = null;
        }

        void ToolbarItem_Clicked_Help(System.Object sender, System.EventArgs e)
        {
            Navigation.PushAsync(new HelpPage());
        }

        async void ToolbarItem_Clicked(System.Object sender, System.EventArgs e)
        {
            await Navigation.PushAsync(new HomePage(m_HMLawService));
        }

        /// <summary>
        /// The query joins the untrimmed fields with "]", unlike the trimmed detail string saved in
        /// the history.
        /// </summary>
        protected async void RunQuery()
        {
            string verb = "";

            string queryStr = txtMagName.Text + "]" + txtYear.Text + "]" +
                txtVol.Text + "]" + txtPage.Text;

            verb = m_HMSysService.MakeEncryptedVerb(queryStr, 1, LfQueryType.Citation, 0, 0, "R", "MEGADIG", 0, "F", "FAPI");
            // The plain query is kept for HitlistPage; only the encrypted verb is sent to the
            // server.
            m_CplQuery = queryStr;

            await SearchApi(verb);
        }
        /// <summary>
        /// The Search service replies with the hit count as text; a reply that is not an integer
        /// parses to 0 and leads to the "Oops" alert. On hits, the same verb is sent to the Hitlist
        /// service for the list itself.
        /// </summary>
        public async Task SearchApi(string verb)
        {

            int hitsFound = 0;
            activityInd.IsVisible = true;
            activityInd.IsRunning = true;

            string result = await m_HMLawService.GetApiResult(ApiServiceName.Search, verb);
            if (result.Equals("ERRORNET"))
            {
                activityInd.IsVisible = false;
                activityInd.IsRunning = false;
                await DisplayAlert("Legal Reports", "No Internet", "OK");
                return;
            }
            else if (result.Equals("ERROR"))
            {
                activityInd.IsVisible = false;
                activityInd.IsRunning = false;
                await DisplayAlert("Legal Reports", "Server is busy. Please try again.", "OK");
                return;
            }

            int.TryParse(result, out hitsFound);
            activityInd.IsVisible = false;
            activityInd.IsRunning = false;
            // History is saved before the hit list is fetched, so the search is recorded even if
            // that second request fails.
            if (hitsFound > 0)
            {
                await SaveAppQueryHistory();
                result = await m_HMLawService.GetApiResult(ApiServiceName.Hitlist, verb);
                // The activity indicator is already hidden, so no busy state shows during this
                // second request.
                if (result.Equals("ERRORNET") || result.Equals("ERROR"))
                {
                    await DisplayAlert("Legal Reports", result.Equals("ERRORNET") ? "No Internet" : "Server is busy. Please try again.", "OK");
                    return;
                }

                m_Matches = hitsFound;
                m_HitContent = result;
                // The hit-list page asks for later batches with the citation query and its type.
                await Navigation.PushAsync(new HitlistPage(m_CplQuery, m_HitContent, m_Matches, m_HMLawService, LfQueryType.Citation), true);
            }
            else
            {
                await DisplayAlert("Legal Reports", "Oops! Please try again using different page, year or journal.", "OK");
            }
        }

        /// <summary>
        /// Volume is optional; journal, year and page are required. DisplayAlert is not awaited, so
        /// the handler returns while the alert shows.
        /// </summary>
        private void btnSearch_Clicked(object sender, EventArgs e)
        {
            if (string.IsNullOrEmpty(txtMagName.Text))
            {
                DisplayAlert("Legal Reports", "Journal name is required.", "OK");
                return;
            }

            if (txtYear.Text == "")
            {
                DisplayAlert("Legal Reports", "Year is required.", "OK");
                return;
            }

            if (txtPage.Text == "")
            {
                DisplayAlert("Legal Reports", "Page number is required.", "OK");
                return;
            }
            // RunQuery is async void, so the search runs without this handler waiting for it.
            RunQuery();
        }

        /// <summary>
        /// Clearing the journal box fires TextChanged, which hides the suggestion list.
        /// </summary>
        private void btnRefresh_Clicked(object sender, EventArgs e)
        {
            txtMagName.Text = "";
            txtVol.Text = "";
            txtYear.Text = "";
            txtPage.Text = "";
        }

        /// <summary>
        /// Removes this page from the navigation stack without a pop animation.
        /// </summary>
        private void btnCancel_Clicked(object sender, EventArgs e)
        {
            Navigation.RemovePage(this);
        }

        /// <summary>
        /// Pushes MyAccount with animation on every platform.
        /// </summary>
        async void toolbarAccount_Clicked(System.Object sender, System.EventArgs e)
        {
            if ((Device.RuntimePlatform != Device.Android))
            {
                await Navigation.PushAsync(new MyAccount(m_HMLawService), true);
            }
            else

            {
                await Navigation.PushAsync(new MyAccount(m_HMLawService), true);
            }



        }

        /// <summary>
        /// Pushes About with animation on every platform.
        /// </summary>
        async void toolbarAboutLR_Clicked(System.Object sender, System.EventArgs e)
        {
            if ((Device.RuntimePlatform != Device.Android))
            {
                await Navigation.PushAsync(new About(m_HMLawService), true);
            }
            else

            {
                await Navigation.PushAsync(new About(m_HMLawService), true);

            }


        }

        /// <summary>
        /// Returns to the root page of the navigation stack.
        /// </summary>
        async void toolRecent_Clicked(System.Object sender, System.EventArgs e)
        {
            if ((Device.RuntimePlatform != Device.Android))
            {
                await Navigation.PopToRootAsync();
                // On non-Android platforms this page is also removed explicitly after popping to
                // the root, if it is still on the stack.
                if (Navigation.NavigationStack.Contains(this))
                    Navigation.RemovePage(this);
            }
            else
            {
                // On Android only the pop to root is done.
                await Navigation.PopToRootAsync();
            }
        }

        /// <summary>
        /// Replaces the first SearchPage on the stack, if there is one, with a new SearchPage for
        /// the same court, after passing the court to the old page. On Android this page is popped
        /// first, with the pop not awaited, and the new page pushed last; elsewhere the new page is
        /// pushed first and the old pages removed after.
        /// </summary>
        async void toolHeadnote_Clicked(System.Object sender, System.EventArgs e)
        {
            var pages = Navigation.NavigationStack.Where(p => p is SearchPage).ToList();

            if (pages.Count > 0)
            {
                SearchPage oldPage = (SearchPage)pages[0];
                oldPage.SelectedCourt = m_SelectedCourt;

                if ((Device.RuntimePlatform != Device.Android))
                {
                    await Navigation.PushAsync(new SearchPage(m_SelectedCourt, m_HMLawService));
                    Navigation.RemovePage(oldPage);

                    Navigation.RemovePage(this);
                }
                else
                {
                    Navigation.PopAsync();
                    Navigation.RemovePage(oldPage);

                    await Navigation.PushAsync(new SearchPage(m_SelectedCourt, m_HMLawService));
                }
            }
            else
            {
                if ((Device.RuntimePlatform != Device.Android))
                {
                    await Navigation.PushAsync(new SearchPage(m_SelectedCourt, m_HMLawService));
                    Navigation.RemovePage(this);
                }
                else
                {
                    Navigation.PopAsync();
                    await Navigation.PushAsync(new SearchPage(m_SelectedCourt, m_HMLawService));
                }
            }
        }


        /// <summary>
        /// Pushes another citation search page on top of this one, with the same court and service.
        /// </summary>
        async void toolCitation_Clicked(System.Object sender, System.EventArgs e)
        {
            await Navigation.PushAsync(new SearchCitation(m_SelectedCourt, m_HMLawService));

        }

        /// <summary>
        /// Opens the nominal search page for the same court.
        /// </summary>
        async void toolNominal_Clicked(System.Object sender, System.EventArgs e)
        {
            await Navigation.PushAsync(new SearchNominal(m_SelectedCourt, m_HMLawService));

        }

        /// <summary>
        /// Signed-in users go to ReprintPage. Others go to LoginPage returning to HOME, with this
        /// page dropped, after the push outside Android and by a pop before it on Android.
        /// </summary>
        async void toolbarReprints_Clicked(System.Object sender, System.EventArgs e)
        {
            if (m_HMSysService.IsUserAuthenticated())
            {
                if ((Device.RuntimePlatform != Device.Android))
                {
                    await Navigation.PushAsync(new ReprintPage(m_HMLawService), true);
                }
                else
                {
                    await Navigation.PushAsync(new ReprintPage(m_HMLawService), true);

                }

            }
            else
            {
                if ((Device.RuntimePlatform != Device.Android))
                {
                    await Navigation.PushAsync(new LoginPage(m_HMLawService, ReturningLinkRoute.HOME));
                    Navigation.RemovePage(this);
                }
                else
                {
                    Navigation.PopAsync();
                    await Navigation.PushAsync(new LoginPage(m_HMLawService, ReturningLinkRoute.HOME));

                }

            }

        }

        /// <summary>
        /// Only Android opens the file manager, through the platform's IOpenAppService; elsewhere
        /// the click does nothing.
        /// </summary>
        void toolbarPdfFolder_Clicked(System.Object sender, System.EventArgs e)
        {
            if (Device.RuntimePlatform == Device.Android)
            {
                DependencyService.Get<IOpenAppService>().LaunchFileManager();
            }
        }

        /// <summary>
        /// Pushes ServicePage with animation on every platform.
        /// </summary>
        async void toolbarService_Clicked(System.Object sender, System.EventArgs e)
        {
            if ((Device.RuntimePlatform != Device.Android))
            {
                await Navigation.PushAsync(new ServicePage(m_HMLawService), true);
            }
            else

            {
                await Navigation.PushAsync(new ServicePage(m_HMLawService), true);

            }


        }

        /// <summary>
        /// The button text is the login state: "Login" opens LoginPage and drops this page, while
        /// any other text logs out and refreshes the label.
        /// </summary>
        async void toolbarLogin_Clicked(System.Object sender, System.EventArgs e)
        {
            if (toolbarLogin.Text == "Login")
            {
                await Navigation.PushAsync(new LoginPage(m_HMLawService, ReturningLinkRoute.HOME));
                Navigation.RemovePage(this);

            }
            else
            {
                m_HMSysService.LogOutUser();
                SetLoginStatus();
            }
        }



        /// <summary>
        /// A non-empty auth token means signed in. The provider stored on the device is replaced by
        /// the one in the token when the token names a provider and it differs.
        /// </summary>
        private void SetLoginStatus()
        {
            string authToken = m_HMSysService.GetAuthenticationToken();
            string userName = m_HMSysService.GetLoggedInUserFullName();
            if (!String.IsNullOrEmpty(authToken))
            {
                String providerInToken = m_HMSysService.GetServiceProviderFromAuthToken();
                String providerInMobile = m_HMSysService.GetServiceProvider();
                if (providerInToken != "" && !providerInToken.Equals(providerInMobile))
                {
                    m_HMSysService.PersistServiceProvider(providerInToken);
                }
                toolbarLogin.Text = "Log Out";
            }
            else
            {
                toolbarLogin.Text = "Login";
            }
        }

        /// <summary>
        /// Reads the court from the "SelectedCourt" application property, falling back to an empty
        /// string when the key is absent.
        /// </summary>
        private void SetCourtStatus()
        {

            if (Application.Current.Properties.ContainsKey("SelectedCourt"))
            {
                m_SelectedCourt = Application.Current.Properties["SelectedCourt"].ToString();
            }
            else
                m_SelectedCourt = "";
        }
    }
}
