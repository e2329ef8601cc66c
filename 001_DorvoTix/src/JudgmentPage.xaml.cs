/*
 * Shows one judgment in a web view and wraps it with a toolbar whose items depend on the platform
 * and on whether a document id was given. Both constructors build an MDSystemService from the
 * passed service before SetLoginStatus reads login state from it, and they read the selected court
 * from application properties. Each finished web navigation refreshes m_PrintCredits in paid mode.
 * The print handler either downloads the PDF or, with zero credits, refreshes the app mode and
 * sends the user to an alert, the package page or the login page. The remaining handlers move to
 * other pages and pass the same service and court along.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DorvoTix.Models;
using DorvoTix.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DorvoTix
{
    /// <summary>
    /// Judgment page Xamarin Page for displaying Judgment PDF Page.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class JudgmentPage : ContentPage
    {
        #region Members
        /// <summary>
        /// One-way bindable colour with a default of default(Color); each constructor sets it to
        /// AppConstants.TitleBarBackgroundColor, so that default is replaced while the page is
        /// still being built.
        /// </summary>
        public static readonly BindableProperty DarkColorProperty =
        BindableProperty.Create(nameof(DarkColor),
                           typeof(Color),
                           typeof(JudgmentPage), default(Color),
                           BindingMode.OneWay);
        public Color DarkColor
        {
            set { SetValue(DarkColorProperty, value); }
            get { return (Color)GetValue(DarkColorProperty); }
        }
        /// <summary>
        /// Built from m_HMLawService in each constructor; every login, credit, mode, licence and
        /// download call on this page goes through it.
        /// </summary>
        private Services.MDSystemService m_HMSysService;
        /// <summary>
        /// Received as object and cast, so any other type throws InvalidCastException in the
        /// constructor; the same instance is handed to every page opened from here.
        /// </summary>
        private Services.JalvaNoService m_HMLawService;
        /// <summary>
        /// Left at 0 by the constructor without an id, and hmCaroView_Navigated reads credits only
        /// when this is above 0.
        /// </summary>
        private long m_LFDocId;
        /// <summary>
        /// Stays 0 until hmCaroView_Navigated sets it; toolbarPrint_Clicked downloads only when it
        /// is above 0 and otherwise runs the mode and licence checks.
        /// </summary>
        private int m_PrintCredits;
        /// <summary>
        /// Passed on to PackagePage and LoginPage from the print flow.
        /// </summary>
        private string m_JudgmentUrl;
        /// <summary>
        /// Filled by FetchPackageDetails and handed to PackagePage as the list of packs to offer.
        /// </summary>
        private List<Pack> m_PackDetails;
        /// <summary>
        /// Read from application properties once per constructor and passed to every search page
        /// opened from here.
        /// </summary>
        private string m_SelectedCourt;
        #endregion

        #region Constructor
        /// <summary>
        /// Page for a URL with no document id: the credits label is hidden and the print item is
        /// removed on every platform.
        /// </summary>
        public JudgmentPage(string url, object jalvaNo)
        {
            InitializeComponent();
            m_HMLawService = (Services.JalvaNoService)jalvaNo;
            // Must run before SetLoginStatus below, which reads the token and service provider
            // through this service.
            m_HMSysService = new Services.MDSystemService(m_HMLawService);
            m_JudgmentUrl = "";
            m_PackDetails = new List<Pack>();
            m_SelectedCourt = "";
            DarkColor = AppConstants.TitleBarBackgroundColor;
            SetLoginStatus();
            SetCourtStatus();

            lblCredits.IsVisible = false;
            // On iOS the search, folder, service, about, account and login items are dropped, so
            // none of those shortcuts appear there.
            if (Device.RuntimePlatform == "iOS")
            {
                this.ToolbarItems.Remove(this.toolHeadnote);
                this.ToolbarItems.Remove(this.toolNominal);
                this.ToolbarItems.Remove(this.toolRecent);
                this.ToolbarItems.Remove(this.toolCitation);
                this.ToolbarItems.Remove(this.toolbarPdfFolder);
                this.ToolbarItems.Remove(this.toolbarService);
                this.ToolbarItems.Remove(this.toolbarAboutLR);
                this.ToolbarItems.Remove(this.toolbarAccount);
                this.ToolbarItems.Remove(this.toolbarLogin);
            }
            // Without a document id there is nothing to print, so the print item goes.
            this.ToolbarItems.Remove(this.toolbarPrint);
            // Remove on an item already taken off simply returns false, so the iOS case here does
            // no harm and UWP loses only the folder item.
            if (Device.RuntimePlatform == "iOS" || Device.RuntimePlatform == "UWP")
            {
                this.ToolbarItems.Remove(this.toolbarPdfFolder);

            }
            // Setting Source starts the load, which raises hmCaroView_Navigating and then
            // hmCaroView_Navigated.
            hmCaroView.Source = url;
            m_JudgmentUrl = url;

        }

        /// <summary>
        /// Page for a judgment with a document id: the credits label is shown and the print item is
        /// kept.
        /// </summary>
        public JudgmentPage(string url, long lfDocId, object jalvaNo)
        {
            InitializeComponent();
            DarkColor = AppConstants.TitleBarBackgroundColor;
            m_HMLawService = (Services.JalvaNoService)jalvaNo;
            m_HMSysService = new Services.MDSystemService(m_HMLawService);
            m_LFDocId = lfDocId;
            m_JudgmentUrl = "";
            m_PackDetails = new List<Pack>();
            m_SelectedCourt = "";

            // Its text is filled in by hmCaroView_Navigated once the page has loaded.
            lblCredits.IsVisible = true;
            SetLoginStatus();
            SetCourtStatus();

            if (Device.RuntimePlatform == "iOS")
            {
                lblCredits.HorizontalOptions = LayoutOptions.CenterAndExpand;
            }

            if (Device.RuntimePlatform == "iOS")
            {
                this.ToolbarItems.Remove(this.toolHeadnote);
                this.ToolbarItems.Remove(this.toolNominal);
                this.ToolbarItems.Remove(this.toolRecent);
                this.ToolbarItems.Remove(this.toolCitation);
                this.ToolbarItems.Remove(this.toolbarPdfFolder);
                this.ToolbarItems.Remove(this.toolbarService);
                this.ToolbarItems.Remove(this.toolbarAboutLR);
                this.ToolbarItems.Remove(this.toolbarService);
                this.ToolbarItems.Remove(this.toolbarAccount);
                this.ToolbarItems.Remove(this.toolbarLogin);
            }
            if (Device.RuntimePlatform == "iOS" || Device.RuntimePlatform == "UWP")
            {
                this.ToolbarItems.Remove(this.toolbarPdfFolder);
            }
            // UWP shows the print item as an icon; the other platforms clear the icon and show the
            // text label instead.
            if (Device.RuntimePlatform == "UWP")
            {
                this.toolbarPrint.IconImageSource = "printer64.png";
            }
            else {
                this.toolbarPrint.IconImageSource = null;
                this.toolbarPrint.Text = "Print PDF";
            }

            hmCaroView.Source = url;
            m_JudgmentUrl = url;

        }
        #endregion

        #region Internal Methods
        /// <summary>
        /// Shows the spinner for each web navigation; hmCaroView_Navigated hides it again.
        /// </summary>
        private void hmCaroView_Navigating(object sender, WebNavigatingEventArgs e)
        {
            this.activityInd.IsVisible = true;
            this.activityInd.IsRunning = true;
        }

        /// <summary>
        /// Runs after every web navigation, so credits are read again on each load. For example, in
        /// paid mode with document id 42 and a reply of "7", m_PrintCredits becomes 7 and the label
        /// reads "7 Print Credits Available"; a reply that is not a number leaves credits at 0.
        /// </summary>
        private async void hmCaroView_Navigated(object sender, WebNavigatedEventArgs e)
        {
            var mode = "";
            var credits = 0;
            this.activityInd.IsRunning = false;
            this.activityInd.IsVisible = false;

            // Uses the locally stored run mode, which toolbarPrint_Clicked refreshes from the
            // server through PersistAppMode.
            mode = m_HMSysService.GetAppRunMode();
            // Actual Service Invocation
            if (mode == AppConstants.APPMODE_PAID)
            {
                if (m_LFDocId > 0 && mode == AppConstants.APPMODE_PAID)
                {
                    Int32.TryParse(await m_HMSysService.ApiGetPrintCredits(m_HMSysService.GetLoggedInUserName()), out credits);
                    m_PrintCredits = credits;
                    lblCredits.Text = m_PrintCredits.ToString() + " Print Credits Available";
                }
            }
            else {
                // No PDF Print Service for Free App
                m_PrintCredits = 0;
                // In free mode the label is hidden only on iOS; on other platforms it keeps its
                // previous text.
                if (Device.RuntimePlatform == "iOS")
                {
                    this.lblCredits.IsVisible = false;
                }
            }
        }

        /// <summary>
        /// Called when toolbarhome clciked.
        /// </summary>
        /// <param name="sender">Caller object</param>
        /// <param name="e">Event data</param>
        private async void toolbarHome_Clicked(object sender, EventArgs e)
        {
            // On non-Android platforms Home is pushed first and this page removed afterwards, so
            // Home takes this page's place; on Android this page is popped before Home is pushed.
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
        /// Keeps IsBusy and the spinner in step, so callers need only one call to start or stop the
        /// busy state.
        /// </summary>
        private void SetUIBusy(bool isDoingWork)
        {
            this.IsBusy = isDoingWork;
            this.activityInd.IsVisible = isDoingWork;
            this.activityInd.IsRunning = isDoingWork;
        }

        /// <summary>
        /// With credits, it downloads the PDF for m_LFDocId. Without credits, it asks the server
        /// for the app mode: free mode shows a zero-credit alert; paid mode with an invalid token
        /// opens login; a valid token with a licence shows the alert; a valid token without a
        /// licence opens the package page. Any other mode only clears the busy state.
        /// </summary>
        private async void toolbarPrint_Clicked(object sender, EventArgs e)
        {
            var token = "";
            if (m_PrintCredits > 0)
            {
                SetUIBusy(true);
                // The download panel is visible only while the request is awaited.
                this.stackDownload.IsVisible = true;
                var result = await m_HMSysService.ApiDownloadPdf(m_LFDocId);
                this.stackDownload.IsVisible = false;
                SetUIBusy(false);
                // Only Android reports the outcome, and only the exact reply "TRUE" counts as
                // success; other platforms show no message.
                if (Device.RuntimePlatform == "Android")
                {
                    if (result == "TRUE")
                    {
                        DependencyService.Get<Services.IMessage>().LongAlert("Saving PDF to Download folder.");
                    }
                    else {
                        DependencyService.Get<Services.IMessage>().LongAlert("Download failed. Please try again.");
                    }
                }

            }
            else {
                SetUIBusy(true);
                var result = await m_HMSysService.ApiGetAppMode();
                // Stored before branching, so later reads of GetAppRunMode, such as in
                // hmCaroView_Navigated, see the refreshed mode.
                m_HMSysService.PersistAppMode(result);
                if (result == AppConstants.APPMODE_FREE)
                {
                    DependencyService.Get<Services.IMessage>().ShortAlert("Zero print credits available.");
                }
                else if (result == AppConstants.APPMODE_PAID)
                {
                    token = m_HMSysService.GetAuthenticationToken();
                    if (await m_HMSysService.ApiVerifyToken(token))
                    {
                        if (await m_HMSysService.ApiVerifyUserLicense(token))
                        {
                            DependencyService.Get<Services.IMessage>().ShortAlert("Zero print credits available.");
                        }
                        else {
                            // The package page opens only when the packs were fetched; after a
                            // failed fetch its error alert is all the user sees.
                            if (await FetchPackageDetails())
                            {
                                await Navigation.PushAsync(new PackagePage(m_PackDetails, m_HMLawService, m_JudgmentUrl));
                            }
                        }
                    }
                    else {
                        await Navigation.PushAsync(new LoginPage(m_HMLawService, m_JudgmentUrl));
                    }
                }
                // Reached on every path through the zero-credit branch, after any pushed page's
                // PushAsync has returned.
                SetUIBusy(false);
            }
        }

        /// <summary>
        /// Opens the file manager only on Android; elsewhere the click does nothing.
        /// </summary>
        private void toolbarPdfFolder_Clicked(object sender, EventArgs e)
        {
            if (Device.RuntimePlatform == "Android")
            {
                DependencyService.Get<IOpenAppService>().LaunchFileManager();
            }
        }

        /// <summary>
        /// Records are split on "-END_OF_RECORD-\r\n" and fields on "-END_FIELD-". For example,
        /// "3-END_FIELD-Silver-END_OF_RECORD-\r\n" gives Pack(3, "Silver"), and a record without
        /// exactly two fields gives Pack(0, "Unknown"). Packs are appended to m_PackDetails without
        /// clearing it first.
        /// </summary>
        private async Task<bool> FetchPackageDetailsOld()
        {
            var records = "";
            string[] sep = { "-END_OF_RECORD-\r\n" };
            string[] sep2 = { "-END_FIELD-" };
            long id = 0; string detail = "";
            this.activityInd.IsVisible = true;
            this.activityInd.IsRunning = true;
            records = await m_HMSysService.ApiFetchPackageDetails();
            // The replies "ERRORNET" and "ERROR" are checked before parsing; each one hides the
            // spinner, shows an alert and returns false.
            if (records.Equals("ERRORNET"))
            {
                this.activityInd.IsVisible = false;
                this.activityInd.IsRunning = false;
                await DisplayAlert("Headlines", "No Internet", "OK");
                return false;
            }
            if (records.Equals("ERROR"))
            {
                this.activityInd.IsVisible = false;
                this.activityInd.IsRunning = false;
                await DisplayAlert("Headlines", "Server is busy. Please try again.", "OK");
                return false;
            }
            var rows = records.Split(sep, StringSplitOptions.RemoveEmptyEntries);
            foreach (var r in rows)
            {
                var field = r.Split(sep2, StringSplitOptions.RemoveEmptyEntries);
                if (field.Length == 2)
                {
                    // If the id does not parse, TryParse sets it to 0 and the pack is still added.
                    Int64.TryParse(field[0], out id);
                    detail = field[1];
                    m_PackDetails.Add(new DorvoTix.Models.Pack(id, detail));
                }
                else {
                    m_PackDetails.Add(new DorvoTix.Models.Pack(0, "Unknown"));
                }

            }
            this.activityInd.IsVisible = false;
            this.activityInd.IsRunning = false;
            return true;
        }

        /// <summary>
        /// Same record format as FetchPackageDetailsOld, plus an optional third price field. For
        /// example, "5-END_FIELD-Gold-END_FIELD-99.5" gives Pack(5, "Gold", 99.5), and a missing or
        /// unparsable price becomes 0. A record with fewer than two fields still adds Pack(0,
        /// "Unknown"), so the count of rows is kept. Results replace what m_PackDetails held,
        /// so a repeated call lists the packs once.
        /// </summary>
        private async Task<bool> FetchPackageDetails()
        {
            var records = "";
            string[] sep = { "-END_OF_RECORD-\r\n" };
            string[] sep2 = { "-END_FIELD-" };
            long id = 0; string detail = "";
            double price = 0.0;

            this.activityInd.IsVisible = true;
            this.activityInd.IsRunning = true;
            records = await m_HMSysService.ApiFetchPackageDetails();
            // After either error reply the method returns before Clear, so packs from an earlier
            // successful fetch are kept.
            if (records.Equals("ERRORNET"))
            {
                this.activityInd.IsVisible = false;
                this.activityInd.IsRunning = false;
                await DisplayAlert("Headlines", "No Internet", "OK");
                return false;
            }
            if (records.Equals("ERROR"))
            {
                this.activityInd.IsVisible = false;
                this.activityInd.IsRunning = false;
                await DisplayAlert("Headlines", "Server is busy. Please try again.", "OK");
                return false;
            }
            m_PackDetails.Clear();
            // Empty pieces are dropped, so a trailing record separator does not add an extra
            // "Unknown" pack.
            var rows = records.Split(sep, StringSplitOptions.RemoveEmptyEntries);
            foreach (var r in rows)
            {
                var field = r.Split(sep2, StringSplitOptions.RemoveEmptyEntries);
                // Fields after the third are ignored.
                if (field.Length >= 2)
                {
                    Int64.TryParse(field[0], out id);
                    detail = field[1];
                    // With no third field, TryParse of "" fails and sets price to 0.
                    Double.TryParse(field.Length > 2 ? field[2] : "", out price);
                    m_PackDetails.Add(new DorvoTix.Models.Pack(id, detail, price));
                }
                else {
                    m_PackDetails.Add(new DorvoTix.Models.Pack(0, "Unknown"));
                }

            }
            this.activityInd.IsVisible = false;
            this.activityInd.IsRunning = false;
            return true;
        }

        /// <summary>
        /// Both branches push the same account page.
        /// </summary>
        private async void toolbarAccount_Clicked(object sender, EventArgs e)
        {
            if (Device.RuntimePlatform != "Android")
            {
                await Navigation.PushAsync(new MyAccount(m_HMLawService), true);
            }
            else
            {
                await Navigation.PushAsync(new MyAccount(m_HMLawService), true);
            }
        }

        /// <summary>
        /// Both branches push the same about page.
        /// </summary>
        private async void toolbarAboutLR_Clicked(object sender, EventArgs e)
        {
            if (Device.RuntimePlatform != "Android")
            {
                await Navigation.PushAsync(new About(m_HMLawService), true);
            }
            else
            {
                await Navigation.PushAsync(new About(m_HMLawService), true);
            }
        }

        /// <summary>
        /// Returns to the root page. On non-Android platforms this page is also removed from the
        /// stack explicitly, if it is still on it.
        /// </summary>
        private async void toolRecent_Clicked(object sender, EventArgs e)
        {
            if (Device.RuntimePlatform != "Android")
            {
                await Navigation.PopToRootAsync();
                // PopToRootAsync has already taken non-root pages off, so this check prevents
                // RemovePage being called for a page that is no longer on the stack.
                if (Navigation.NavigationStack.Contains(this))
                    Navigation.RemovePage(this);
            }
            else {
                await Navigation.PopToRootAsync();
            }
        }

        /// <summary>
        /// If a SearchPage is already on the stack, it gets the current court and is replaced by a
        /// new SearchPage with that court, and this page is removed too. Otherwise a new SearchPage
        /// simply takes this page's place.
        /// </summary>
        private async void toolHeadnote_Clicked(object sender, EventArgs e)
        {
            // The stack is ordered from root to top, so objList[0] is the SearchPage nearest the
            // root, and only that one is updated and removed.
            List<Page> objList = Navigation.NavigationStack.Where(p => p is SearchPage).ToList();
            if (objList.Count > 0)
            {
                SearchPage oldPage = (SearchPage)objList[0];
                oldPage.SelectedCourt = m_SelectedCourt;
                if (Device.RuntimePlatform != "Android")
                {
                    await Navigation.PushAsync(new SearchPage(m_SelectedCourt, m_HMLawService));
                    Navigation.RemovePage(oldPage);
                    Navigation.RemovePage(this);
                }
                else {
                    // On Android this page is popped first, then the old search page is removed,
                    // before the new one is pushed.
                    Navigation.PopAsync();
                    Navigation.RemovePage(oldPage);
                    await Navigation.PushAsync(new SearchPage(m_SelectedCourt, m_HMLawService));
                }
            }
            else {
                if (Device.RuntimePlatform != "Android")
                {
                    await Navigation.PushAsync(new SearchPage(m_SelectedCourt, m_HMLawService));
                    Navigation.RemovePage(this);
                }
                else {
                    Navigation.PopAsync();
                    await Navigation.PushAsync(new SearchPage(m_SelectedCourt, m_HMLawService));
                }
            }

        }

        /// <summary>
        /// Citation and nominal searches are pushed on top and keep this page beneath them.
        /// </summary>
        private async void toolCitation_Clicked(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new SearchCitation(m_SelectedCourt, m_HMLawService));
        }

        private async void toolNominal_Clicked(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new SearchNominal(m_SelectedCourt, m_HMLawService));
        }

        /// <summary>
        /// Signed-in users go to reprints on top of this page; otherwise LoginPage with the HOME
        /// route replaces this page.
        /// </summary>
        private async void toolbarReprints_Clicked(object sender, EventArgs e)
        {
            if (m_HMSysService.IsUserAuthenticated())
            {
                if (Device.RuntimePlatform != "Android")
                {
                    await Navigation.PushAsync(new ReprintPage(m_HMLawService), true);
                }
                else
                {
                    await Navigation.PushAsync(new ReprintPage(m_HMLawService), true);
                }
            }
            else {
                if (Device.RuntimePlatform != "Android")
                {
                    await Navigation.PushAsync(new LoginPage(m_HMLawService, Services.ReturningLinkRoute.HOME));
                    Navigation.RemovePage(this);
                }
                else
                {
                    Navigation.PopAsync();
                    await Navigation.PushAsync(new LoginPage(m_HMLawService, Services.ReturningLinkRoute.HOME));
                }
            }
        }

        private async void toolbarService_Clicked(object sender, EventArgs e)
        {
            if (Device.RuntimePlatform != "Android")
            {
                await Navigation.PushAsync(new ServicePage(m_HMLawService), true);
            }
            else
            {
                await Navigation.PushAsync(new ServicePage(m_HMLawService), true);
            }
        }

        private async void toolbarLogin_Clicked(object sender, EventArgs e)
        {
            // The button's current text decides the action, and SetLoginStatus sets that text from
            // the stored token.
            if (this.toolbarLogin.Text == "Login") {
                await Navigation.PushAsync(new LoginPage(m_HMLawService, Services.ReturningLinkRoute.HOME));
                Navigation.RemovePage(this);
            }
            else
            {
                // After logging out, the login state is read again so the button text follows
                // whatever token remains.
                m_HMSysService.LogOutUser();
                SetLoginStatus();
            }
        }

        /// <summary>
        /// A non-empty token means signed in. The provider decoded from the token is stored when it
        /// is non-empty and differs from the app's stored provider. An empty or null token sets the
        /// button to "Login".
        /// </summary>
        private void SetLoginStatus()
        {
            var token = m_HMSysService.GetAuthenticationToken();
            var fname = m_HMSysService.GetLoggedInUserFullName();
            if (!String.IsNullOrEmpty(token)) {
                var sp = m_HMSysService.GetServiceProviderFromAuthToken();
                var appSp = m_HMSysService.GetServiceProvider();
                if (sp != "" && !sp.Equals(appSp))
                {
                    m_HMSysService.PersistServiceProvider(sp);
                }
                this.toolbarLogin.Text = "Log Out";
            }
            else {
                this.toolbarLogin.Text = "Login";
            }
        }

        /// <summary>
        /// Read only from the constructors, so a court chosen later elsewhere reaches this page
        /// only when a new page is built. A missing key gives "".
        /// </summary>
        private void SetCourtStatus()
        {
            if (Application.Current.Properties.ContainsKey("SelectedCourt"))
            {
                m_SelectedCourt = Application.Current.Properties["SelectedCourt"].ToString();
            }
            else
            {
                m_SelectedCourt = "";
            }
        }
        #endregion
    }
}
