/*
 * Runs a login screen. It checks that both fields are filled, sends the credentials through the
 * system service, then creates and verifies a token and persists it. Afterwards it routes the user
 * by the return route set in the constructor. Each constructor casts the passed object to a
 * JalvaNoService and builds a new MDSystemService around it. A URL return first checks the user's
 * license and opens either the judgment page or a package page that FetchPackageDetails filled;
 * the other routes remove this page and may save a favourite or open a page built by the service.
 * Several service calls report failure through the strings ERRORNET and ERROR, and the callers
 * that check for them show alerts.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Net.Http;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using DorvoTix.Models;
using DorvoTix.Services;

using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DorvoTix
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LoginPage : ContentPage
    {
        /// <summary>
        /// Every constructor replaces this with an instance built around the passed service, so the
        /// initialiser's instance only lives until then.
        /// </summary>
        MDSystemService m_HMSysService = new MDSystemService();
        JalvaNoService m_HMLawService;
        IDictionary<string, object> m_AppProperties;
        /// <summary>
        /// Return target for the URL route. When it is left empty, btnLogin_Clicked rebuilds it
        /// from the id of the document being visited.
        /// </summary>
        String m_ReturnUrl = "";
        /// <summary>
        /// Decides where btnLogin_Clicked and btnNew_Clicked send the user. The single-argument
        /// constructor leaves it at default(ReturningLinkRoute).
        /// </summary>
        ReturningLinkRoute m_ReturnLinkType;
        /// <summary>
        /// Handed to PackagePage. The fetch methods fill it, or the list constructor takes it over
        /// from the caller.
        /// </summary>
        List<Pack> m_PackDetails = new List<Pack>();
        long m_LFDocId = 0;
        /// <summary>
        /// Only the headline constructor sets this. A value above zero makes a successful login on
        /// the fallback route save this headline as a favourite instead of opening a new page.
        /// </summary>
        long m_HeadlineId = 0;
        /// <summary>
        /// Holds the reply of ApiCreateToken, which may be an error string. After login it is
        /// passed again to ApiSaveFavorite.
        /// </summary>
        string m_Token = "";
        /// <summary>
        /// Result of ApiVerifyToken; the token is persisted and the login succeeds only when this
        /// is true.
        /// </summary>
        bool m_TokenValid = false;

        #region "CONSTRUCTOR"

        /// <summary>
        /// jalvaNo must be a JalvaNoService; any other type makes the cast throw
        /// InvalidCastException. After login the user is returned to the judgment at jUrl.
        /// </summary>
        public LoginPage(Object jalvaNo, String jUrl)
        {
            InitializeComponent();
            Title = AppConstants.AppDisplayName;
            m_HMLawService = (JalvaNoService)jalvaNo;
            // Built after the cast so that the system service wraps the same JalvaNoService
            // instance the page keeps.
            m_HMSysService = new MDSystemService(m_HMLawService);
            m_AppProperties = Application.Current.Properties;
            m_ReturnUrl = jUrl;
            // Passing a URL fixes the route to URL; the other constructors take the route from the
            // caller.
            m_ReturnLinkType = ReturningLinkRoute.URL;

        }

        /// <summary>
        /// No return URL is stored here, so on the URL route btnLogin_Clicked rebuilds it from the
        /// visiting document.
        /// </summary>
        public LoginPage(Object jalvaNo, ReturningLinkRoute returnLink)
        {
            InitializeComponent();
            Title = AppConstants.AppDisplayName;
            m_HMLawService = (JalvaNoService)jalvaNo;
            m_HMSysService = new MDSystemService(m_HMLawService);
            m_AppProperties = Application.Current.Properties;
            m_ReturnLinkType = returnLink;
        }

        /// <summary>
        /// The headline is marked as a favourite after login only when returnLink is none of URL,
        /// PACKAGE or HEADLINES.
        /// </summary>
        public LoginPage(Object jalvaNo, ReturningLinkRoute returnLink, long headlineId)
        {
            InitializeComponent();
            Title = AppConstants.AppDisplayName;
            m_HMLawService = (JalvaNoService)jalvaNo;
            m_HMSysService = new MDSystemService(m_HMLawService);
            m_AppProperties = Application.Current.Properties;
            m_ReturnLinkType = returnLink;
            m_HeadlineId = headlineId;
        }

        /// <summary>
        /// packDetails is kept by reference, and FetchPackageDetails refills the same list.
        /// </summary>
        public LoginPage(Object jalvaNo, ReturningLinkRoute returnLink, List<Pack> packDetails)
        {
            InitializeComponent();
            Title = AppConstants.AppDisplayName;
            m_HMLawService = (JalvaNoService)jalvaNo;
            m_HMSysService = new MDSystemService(m_HMLawService);
            m_AppProperties = Application.Current.Properties;
            m_PackDetails = packDetails;
            m_ReturnLinkType = returnLink;
        }

        /// <summary>
        /// Leaves the route at its default value and the return URL empty.
        /// </summary>
        public LoginPage(Object jalvaNo)
        {
            InitializeComponent();
            Title = AppConstants.AppDisplayName;
            m_HMLawService = (JalvaNoService)jalvaNo;
            m_HMSysService = new MDSystemService(m_HMLawService);
            m_AppProperties = Application.Current.Properties;

        }

        #endregion

        #region "PRIVATE METHODS"

        /// <summary>
        /// Sets the page-level busy flag and the spinner together. Only the forgot-password flow
        /// uses it; the other methods set the spinner directly.
        /// </summary>
        void SetUIBusy(bool isDoingWork)
        {
            //NOTE: this is the Page.IsBusy NOT the activityInd.IsBusy.
            this.IsBusy = isDoingWork;
            //Show/hide the spinner
            this.activityInd.IsVisible = isDoingWork;
            this.activityInd.IsRunning = isDoingWork;
        }

        /// <summary>
        /// Parses the same way as FetchPackageDetails but reads no cost field and appends without
        /// clearing the list first. A record that does not split into exactly two fields becomes
        /// Pack(0, "Unknown").
        /// </summary>
        async Task<bool> FetchPackageDetailsOld()
        {
            string strResult = "";
            string[] objListv;
            string[] objListv2;
            string[] sep = { "-END_OF_RECORD-\r\n" };
            string[] sep2 = { "-END_FIELD-" };
            long packId = 0;
            string packHeadlineTitle = "";
            activityInd.IsVisible = true;
            activityInd.IsRunning = true;
            strResult = await m_HMSysService.ApiFetchPackageDetails();
            if (strResult.Equals("ERRORNET"))
            {
                activityInd.IsVisible = false;
                activityInd.IsRunning = false;
                await DisplayAlert("Headlines", "No Internet", "OK");
                return false;
            }
            if (strResult.Equals("ERROR"))
            {
                activityInd.IsVisible = false;
                activityInd.IsRunning = false;
                await DisplayAlert("Headlines", "Server is busy. Please try again.", "OK");
                return false;
            }
            objListv = strResult.Split(sep, StringSplitOptions.RemoveEmptyEntries);
            foreach (string a in objListv)
            {
                objListv2 = a.Split(sep2, StringSplitOptions.RemoveEmptyEntries);
                if (objListv2.Length == 2)
                {
                    // An id that cannot be parsed leaves packId at 0, because TryParse writes 0 on
                    // failure.
                    long.TryParse(objListv2[0], out packId);
                    packHeadlineTitle = objListv2[1];
                    m_PackDetails.Add(new Pack(packId, packHeadlineTitle));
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

        /// <summary>
        /// Parses records of the form id-END_FIELD-title[-END_FIELD-cost]. For example,
        /// "12-END_FIELD-Tax-END_FIELD-499.5-END_OF_RECORD-\r\n" yields Pack(12, "Tax", 499.5).
        /// The list is refilled on each call, so a second call adds no duplicates.
        /// </summary>
        async Task<bool> FetchPackageDetails()
        {
            string strResult = "";
            string[] objListv;
            string[] objListv2;
            // A record only ends at this separator followed by CRLF; a record ending in a bare LF
            // stays joined to the next one.
            string[] sep = { "-END_OF_RECORD-\r\n" };
            string[] sep2 = { "-END_FIELD-" };
            long packId = 0;
            string packHeadlineTitle = "";
            double packCost = 0;
            // The spinner is shown for the request and hidden on all three exit paths, including
            // both error returns.
            activityInd.IsVisible = true;
            activityInd.IsRunning = true;
            strResult = await m_HMSysService.ApiFetchPackageDetails();
            // ERRORNET and ERROR are sentinel replies from the service; any other string is parsed
            // as record data.
            if (strResult.Equals("ERRORNET"))
            {
                activityInd.IsVisible = false;
                activityInd.IsRunning = false;
                await DisplayAlert("Headlines", "No Internet", "OK");
                return false;
            }
            if (strResult.Equals("ERROR"))
            {
                activityInd.IsVisible = false;
                activityInd.IsRunning = false;
                await DisplayAlert("Headlines", "Server is busy. Please try again.", "OK");
                return false;
            }
            m_PackDetails.Clear();
            // RemoveEmptyEntries drops the empty piece after the final separator, so a trailing
            // separator adds no record.
            objListv = strResult.Split(sep, StringSplitOptions.RemoveEmptyEntries);
            foreach (string a in objListv)
            {
                objListv2 = a.Split(sep2, StringSplitOptions.RemoveEmptyEntries);
                // Two fields give a pack with cost 0, three or more read the cost from the third
                // field, and any extra fields are ignored. For example, "7-END_FIELD-Civil" gives
                // Pack(7, "Civil", 0).
                if (objListv2.Length >= 2)
                {
                    long.TryParse(objListv2[0], out packId);
                    packHeadlineTitle = objListv2[1];
                    // Reset for each record so that a two-field record does not inherit the
                    // previous record's cost.
                    packCost = 0;
                    if (objListv2.Length > 2)
                    {
                        // The cost is parsed with the current culture, so which decimal separator
                        // is accepted depends on the device settings.
                        double.TryParse(objListv2[2], out packCost);
                    }
                    m_PackDetails.Add(new Pack(packId, packHeadlineTitle, packCost));
                }
                else
                {
                    // A record with fewer than two fields still adds one entry, so the list keeps
                    // one pack per record.
                    m_PackDetails.Add(new Pack(0, "Unknown"));
                }

            }
            activityInd.IsVisible = false;
            activityInd.IsRunning = false;
            return true;
        }
        #endregion
        #region "EVENT HANDLERS"
        void btnCancel_Clicked(object sender, EventArgs e)
        {
            Navigation.PopAsync();
        }
        /// <summary>
        /// The form check runs first. An invalid form skips the network call and leaves status
        /// false, so nothing below navigates.
        /// </summary>
        async void btnLogin_Clicked(object sender, EventArgs e)
        {
            bool status = false;
            activityInd.IsVisible = true;
            activityInd.IsRunning = true;
            if (CheckFormValidity())
            {
                status = await VerifyLoginCredential();
            }
            activityInd.IsVisible = false;
            activityInd.IsRunning = false;
            if (status)
            {
                // A jUrl passed to the constructor is kept; without one, the URL is rebuilt from
                // the document the user was visiting.
                if (string.IsNullOrEmpty(m_ReturnUrl))
                {
                    m_LFDocId = m_HMSysService.GetVisitingDocId();
                    // For a visiting document id of 42 the query becomes "(BS42):Record".
                    string query = "(BS" + m_LFDocId.ToString() + "):Record";
                    string verb = m_HMSysService.MakeEncryptedVerb(
                                query, 1,
                                LfQueryType.Docid, 0, 0, "R",
                                AppConstants.InternalDatabaseName, 0, "F", "HMKAPIMD");
                    m_ReturnUrl = m_HMLawService.GetJudgmentUrl(verb);
                }
                if (m_ReturnLinkType == ReturningLinkRoute.URL)
                {
                    // A user without a valid license goes to the package list instead of the
                    // judgment, and the return URL is passed on with them.
                    if (await VerifyUserLicense())
                    {
                        // The login page is popped before the next page is pushed, so going back
                        // from that page skips the login form.
                        Navigation.PopAsync();
                        await Navigation.PushAsync(new JudgmentPage(m_ReturnUrl, m_HMLawService));
                    }
                    else
                    {
                        // The fetch result is ignored. After a failure the alert has already been
                        // shown and PackagePage gets the list unchanged, because Clear only runs
                        // after the error checks.
                        await FetchPackageDetails();
                        Navigation.PopAsync();
                        await Navigation.PushAsync(new PackagePage(m_PackDetails, m_HMLawService, m_ReturnUrl));
                    }
                }
                else if (m_ReturnLinkType == ReturningLinkRoute.PACKAGE)
                {
                    // The new page is pushed first and this page is removed afterwards. The list
                    // passed on is the constructor's list, not a fresh fetch.
                    await Navigation.PushAsync(new PackagePage(m_PackDetails, m_HMLawService));
                    Navigation.RemovePage(this);
                }
                else if (m_ReturnLinkType == ReturningLinkRoute.HEADLINES)
                {
                    // The headlines route only removes this page, which reveals the page beneath
                    // it.
                    Navigation.RemovePage(this);
                }
                else
                {
                    Navigation.RemovePage(this);
                    if (m_HeadlineId > 0)
                    {
                        long xForFavorite = 0;
                        // The reply is the favourite's id; the toast is shown only when it was saved.
                        long.TryParse(await m_HMSysService.ApiSaveFavorite(m_HeadlineId, m_Token, AppConstants.AppSoulPushCourtName), out xForFavorite);
                        if (xForFavorite > 0)
                        {
                            DependencyService.Get<IMessage>().LongAlert("Marked as favorite");
                        }
                    }
                    else
                    {
                        // Without a headline id, the service builds the page to open from the
                        // route value.
                        await Navigation.PushAsync(m_HMSysService.CreateContentPage(m_ReturnLinkType));
                    }
                }

            }

        }

        /// <summary>
        /// The error text is set even when the form is valid but stays hidden then. Whitespace-only
        /// input counts as filled, because only null and empty strings are rejected.
        /// </summary>
        bool CheckFormValidity()
        {
            lblError.Text = "Please enter both userid and password and then try again. You may use Forgot Password option to re-generate password.";
            if (string.IsNullOrEmpty(txtEmail.Text) || string.IsNullOrEmpty(txtPassword.Text))
            {
                lblError.IsVisible = true;
                return false;
            }
            else
            {
                lblError.IsVisible = false;
                return true;
            }
        }

        /// <summary>
        /// Any edit hides both the error and the info label, so old messages vanish while the user
        /// types.
        /// </summary>
        void txtEmail_TextChanged(object sender, TextChangedEventArgs e)
        {
            string emailstring = txtEmail.Text.Trim();
            int lenEmailstring = emailstring.Length;
            lblError.IsVisible = false;
            lblInfo.IsVisible = false;
        }

        /// <summary>
        /// Checks the email with the server when the field loses focus. Any reply other than TRUE,
        /// including ERRORNET or ERROR, shows the not-registered message.
        /// </summary>
        async void txtEmail_Unfocused(object sender, FocusEventArgs e)
        {
            if (!string.IsNullOrWhiteSpace(txtEmail.Text))
            {
                imgWait.IsVisible = true;
                string validUserStatus = await m_HMSysService.ApiValidUser(txtEmail.Text);
                imgWait.IsVisible = false;
                lblInfo.IsVisible = true;
                if (validUserStatus == "TRUE")
                {
                    lblInfo.TextColor = Color.DeepSkyBlue;
                    lblInfo.Text = "Welcome existing JalvaNo user. Please enter the password below or use Forgot Password option to re-generate password.";
                }
                else
                {
                    lblInfo.TextColor = Color.Red;
                    lblInfo.Text = "Above email is not registered with JalvaNo. Please sign-up using Create JalvaNo Account option.";
                }
            }
        }
        #region "Verification"

        /// <summary>
        /// Three steps must succeed in order: the credential check, token creation and token
        /// verification. Only after all three is the token persisted. Network and server errors
        /// show an alert and return false without changing lblError.
        /// </summary>
        async Task<bool> VerifyLoginCredential()
        {
            bool loginValid = false;
            string resultStatus = "";
            activityInd.IsVisible = true;
            activityInd.IsRunning = true;
            resultStatus = await m_HMSysService.ApiVerifyLogin(txtEmail.Text, txtPassword.Text, DeviceInfo.Name);
            activityInd.IsVisible = false;
            activityInd.IsRunning = false;
            if (resultStatus.ToString().Equals("ERRORNET"))
            {
                await DisplayAlert("Headlines", "No Internet", "OK");
                return false;
            }
            if (resultStatus.ToString().Equals("ERROR"))
            {
                await DisplayAlert("Headlines", "Server is busy. Please try again.", "OK");
                return false;
            }
            // Any reply other than TRUE, ERRORNET or ERROR is treated as bad credentials.
            if (resultStatus == "TRUE")
            {
                activityInd.IsVisible = true;
                activityInd.IsRunning = true;
                m_Token = await m_HMSysService.ApiCreateToken(txtEmail.Text);
                activityInd.IsVisible = false;
                activityInd.IsRunning = false;
                if (m_Token.ToString().Equals("ERRORNET"))
                {
                    await DisplayAlert("Headlines", "No Internet", "OK");
                    return false;
                }
                if (m_Token.ToString().Equals("ERROR"))
                {
                    await DisplayAlert("Headlines", "Server is busy. Please try again.", "OK");
                    return false;
                }
                activityInd.IsVisible = true;
                activityInd.IsRunning = true;
                m_TokenValid = await m_HMSysService.ApiVerifyToken(m_Token);
                // A non-empty service provider id is saved against the trimmed email whether or
                // not the token verified, and the outcome of that save does not affect the login.
                String newSubscriberId = m_HMSysService.GetServiceProvider();
                if (newSubscriberId != "")
                {
                    await m_HMSysService.ApiSaveServiceProvider(newSubscriberId, txtEmail.Text.Trim());

                }
                activityInd.IsVisible = false;
                activityInd.IsRunning = false;
                // A token that fails verification returns false without showing any message.
                if (m_TokenValid)
                {
                    loginValid = true;
                    m_HMSysService.PersistAuthenticationToken(this.m_Token);
                }
            }
            else
            {
                loginValid = false;
                lblError.IsVisible = true;
                lblError.Text = "Invalid login credentials. Please try again.";
            }
            return loginValid;
        }

        /// <summary>
        /// Reads the token from the AuthToken application property rather than m_Token, so that
        /// entry must exist when this runs. btnLogin_Clicked calls it only after a successful
        /// login.
        /// </summary>
        async Task<bool> VerifyUserLicense()
        {
            activityInd.IsVisible = true;
            activityInd.IsRunning = true;
            bool result = await m_HMSysService.ApiVerifyUserLicense(m_AppProperties["AuthToken"].ToString());
            activityInd.IsVisible = false;
            activityInd.IsRunning = false;
            return result;
        }
        #endregion
        #region "new"
        /// <summary>
        /// Swaps this page for the registration page and passes on the return URL or the route. For
        /// the PACKAGE, HEADLINES and other routes the page is popped and nothing is pushed.
        /// </summary>
        void btnNew_Clicked(object sender, EventArgs e)
        {
            Navigation.PopAsync();
            if (m_ReturnLinkType == ReturningLinkRoute.URL)
            {
                Navigation.PushAsync(new RegisterPage(m_HMLawService, m_ReturnUrl), true);
            }
            else  if (m_ReturnLinkType == ReturningLinkRoute.FAVORITE || m_ReturnLinkType == ReturningLinkRoute.HOME)
            {
                Navigation.PushAsync(new RegisterPage(m_HMLawService, m_ReturnLinkType), true);
            }
        }
        #endregion
        #region Forgot Password
        /// <summary>
        /// The email is checked with ApiValidUser first, so a reset is only requested for a
        /// registered user. Any reply other than TRUE, network errors included, is reported as an
        /// invalid user name.
        /// </summary>
        async void btnForgot_Clicked(object sender, EventArgs e)
        {
            if (string.IsNullOrEmpty(txtEmail.Text))
            {
                lblError.Text = "Please enter email above and then try again.";
                lblError.IsVisible = true;
            }
            else
            {
                SetUIBusy(true);
                if (await m_HMSysService.ApiValidUser(txtEmail.Text) == "TRUE")
                {
                    string resetStatus = await m_HMSysService.ApiResetPassword(txtEmail.Text);
                    // The busy state is cleared on both branches before any message appears.
                    SetUIBusy(false);
                    if (resetStatus == "TRUE")
                    {
                        DependencyService.Get<IMessage>().ShortAlert("New password sent on SMS/Email");
                    }
                    else
                    {
                        DependencyService.Get<IMessage>().ShortAlert("Please try again!");
                    }
                }
                else
                {
                    SetUIBusy(false);
                    await DisplayAlert("Headlines", "User name is invalid or not registered.", "OK");
                }
            }
        }
        #endregion
        #endregion

    }
}
