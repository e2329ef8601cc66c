/*
 * Drives a sign-up page: the user enters email, name, mobile number, country code, state and
 * country, then confirms a one-time code sent to the mobile before the account is created and the
 * user is signed in. Leaving the email, mobile or code fields asks the server whether the value is
 * free, and two pending flags record whether each check has had a definite answer. Submit gets a
 * temporary registration id, sends the form against it, then shows the code-entry panel. Verify
 * checks the code, after which the account is created, a token is issued, checked and stored, and
 * the page is replaced by a document, package or route-specific page. Every server call returns a
 * string, and "ERRORNET" and "ERROR" are turned into alerts throughout.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using DorvoTix.Models;
using DorvoTix.Services;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DorvoTix
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RegisterPage : ContentPage
    {
        /// <summary>
        /// Replaced in every constructor by an instance built around the injected JalvaNoService.
        /// </summary>
        private readonly MDSystemService m_HMSysService = new MDSystemService();
        /// <summary>
        /// Document address opened after sign-in when the return route is URL.
        /// </summary>
        private string m_ReturnUrl = "";
        private readonly JalvaNoService m_HMLawService;
        /// <summary>
        /// Digits of the country code without "+", set from txtCC in UpdateTempRegistrationId and
        /// reused by ResendOtp.
        /// </summary>
        private string m_CountryCode = "91";
        /// <summary>
        /// Number of code replies the server may judge before Verify is withdrawn.
        /// </summary>
        long m_MAXTRY = 3;
        private IDictionary<string, object> m_AppProperties;
        /// <summary>
        /// Zero means no temporary registration id has been obtained; once set, it is kept across
        /// Submit presses so the same id is reused.
        /// </summary>
        long m_TempRegId = 0;
        long m_Otp = 0;
        /// <summary>
        /// m_VerifyCount counts server replies to code checks and is compared against m_MAXTRY.
        /// </summary>
        long m_ResendCount = 0, m_VerifyCount = 0;
        string m_MobileNum = "";
        /// <summary>
        /// Package list filled by FetchPackageDetails and handed to PackagePage when the user has
        /// no license.
        /// </summary>
        List<Pack> m_PackDetails = new List<Pack>();
        /// <summary>
        /// Decides where LoginNewUser navigates: URL opens m_ReturnUrl, and any other value is
        /// passed to CreateContentPage.
        /// </summary>
        ReturningLinkRoute m_ReturnLinkType;
        /// <summary>
        /// Both start true, become false once the server answers "TRUE" or "FALSE" for the value,
        /// and go back to true on every edit of that field.
        /// </summary>
        private bool m_EmailVerificationPending = true, m_MobileVerificationPending = true;
        //----------------------------------------------------------------------
        //Constructor
        //----------------------------------------------------------------------
        public RegisterPage(object jalvaNo, string jUrl)
        {
            // The three constructors differ only in the return route: a document URL, a given
            // route, or neither, in which case m_ReturnLinkType keeps the enum's zero value.
            InitializeComponent();
            // The cast throws if the argument is an object of another type.
            this.m_HMLawService = (JalvaNoService)jalvaNo;
            this.m_HMSysService = new MDSystemService(this.m_HMLawService);
            m_AppProperties = Application.Current.Properties;
            FillIndianStates();
            this.m_ReturnUrl = jUrl;
            this.m_ReturnLinkType = ReturningLinkRoute.URL;
        }
        //----------------------------------------------------------------------
        //Constructor
        //----------------------------------------------------------------------
        public RegisterPage(object jalvaNo, ReturningLinkRoute returnLink)
        {
            InitializeComponent();
            this.m_HMLawService = (JalvaNoService)jalvaNo;
            this.m_HMSysService = new MDSystemService(this.m_HMLawService);
            m_AppProperties = Application.Current.Properties;
            FillIndianStates();
            this.m_ReturnLinkType = returnLink;
        }
        //----------------------------------------------------------------------
        //Constructor
        //----------------------------------------------------------------------
        public RegisterPage(object jalvaNo)
        {
            InitializeComponent();
            this.m_HMLawService = (JalvaNoService)jalvaNo;
            this.m_HMSysService = new MDSystemService(this.m_HMLawService);
            m_AppProperties = Application.Current.Properties;
            FillIndianStates();
            this.m_ReturnUrl = "";
        }
        /// <summary>
        /// True while either the email or the mobile availability check has not yet had a definite
        /// server answer; Submit uses it to choose between checking and registering.
        /// </summary>
        private bool EmailMobileVerificationPending()
        {
            return(m_MobileVerificationPending || m_EmailVerificationPending);
        }
        //-------------------------------------------------------------------------
        // Fill Indian States
        //-------------------------------------------------------------------------
        void FillIndianStates()
        {
            // Adds the 36 states and territories in alphabetical order.
            pickerState.Items.Add("Andaman and Nicobar Islands");
            pickerState.Items.Add("Andhra Pradesh");
            pickerState.Items.Add("Arunachal Pradesh");
            pickerState.Items.Add("Assam");
            pickerState.Items.Add("Bihar");
            pickerState.Items.Add("Chandigarh");
            pickerState.Items.Add("Chhattisgarh");
            pickerState.Items.Add("Dadra and Nagar Haveli and Daman and Diu");
            pickerState.Items.Add("Delhi");
            pickerState.Items.Add("Goa");
            pickerState.Items.Add("Gujarat");
            pickerState.Items.Add("Haryana");
            pickerState.Items.Add("Himachal Pradesh");
            pickerState.Items.Add("Jammu and Kashmir");
            pickerState.Items.Add("Jharkhand");
            pickerState.Items.Add("Karnataka");
            pickerState.Items.Add("Kerala");
            pickerState.Items.Add("Ladakh");
            pickerState.Items.Add("Lakshadweep");
            pickerState.Items.Add("Madhya Pradesh");
            pickerState.Items.Add("Maharashtra");
            pickerState.Items.Add("Manipur");
            pickerState.Items.Add("Meghalaya");
            pickerState.Items.Add("Mizoram");
            pickerState.Items.Add("Nagaland");
            pickerState.Items.Add("Odisha");
            pickerState.Items.Add("Puducherry");
            pickerState.Items.Add("Punjab");
            pickerState.Items.Add("Rajasthan");
            pickerState.Items.Add("Sikkim");
            pickerState.Items.Add("Tamil Nadu");
            pickerState.Items.Add("Telangana");
            pickerState.Items.Add("Tripura");
            pickerState.Items.Add("Uttar Pradesh");
            pickerState.Items.Add("Uttarakhand");
            pickerState.Items.Add("West Bengal");
            // A blank first entry is inserted and selected so no state is preselected;
            // UpdateTempRegistrationId sends "NA" when it is still chosen.
            pickerState.Items.Insert(0, "");
            pickerState.SelectedIndex = 0;
        }
        //---------------------------------------------------------------------
        // Get TempRegId
        //---------------------------------------------------------------------
        private async Task<bool> GetTempRegistrationId()
        {
            // Any reply that is not a number, including the two error strings, fails TryParse
            // below and leaves m_TempRegId at 0, which stops btnSubmit_Clicked from sending the
            // form.
            string apiResult = await m_HMSysService.ApiGetTempRegId();  // get temperory reg id
            if (apiResult.Equals("ERRORNET"))
            {
                await DisplayAlert("Headlines", "No Internet" , "OK");
            }
            else if (apiResult.Equals("ERROR"))
            {
                await DisplayAlert("Headlines", "Server is busy. Please try again." , "OK");
            }

            long.TryParse(apiResult, out m_TempRegId);
            return true;
        }
        //---------------------------------------------------------------------
        //Cancel button clicked
        //---------------------------------------------------------------------
        private void btnCancel_Clicked(object sender, EventArgs e)
        {
            Navigation.PopAsync();
        }
        //---------------------------------------------------------------------
        //Submit button clicked
        //---------------------------------------------------------------------
        private async void btnSubmit_Clicked(object sender, EventArgs e)
        {

            // Page IsBusy and the indicator are set here and cleared at the end, covering the
            // awaited registration steps.
            SetUIBusy(true);


            // The form is only sent when no field error label is visible and both availability
            // checks have been answered.
            if (CheckFormValidity() == true)
            {
                if(EmailMobileVerificationPending() == false)
                {
                    // The id is requested only once; later presses reuse it.
                    if (m_TempRegId == 0)
                    {
                        await GetTempRegistrationId();
                    }
                    if (m_TempRegId != 0)
                    {
                        await UpdateTempRegistrationId();
                    }
                }
                else
                {
                    // Not awaited, so the page leaves its busy state before the checks reply; once
                    // both flags clear, the user presses Submit again to continue.
                    DoEmailMobileVerification();
                }
                 
            }

            SetUIBusy(false);

        }
        //-------------------------------------------------------------------
        // Check form validity
        //-------------------------------------------------------------------  
        private bool CheckFormValidity()
        {
            // Sets the generic message first so the name and mobile cases only need to show it.
            lblError.Text = "Please correct the form errors and then try again.";

            // The email label is also visible for the green existing-user welcome, so a known
            // email stops submission here with the user-name message. The first visible label in
            // the order email, name, mobile decides the message.
            if (lblErrorEmail.IsVisible == true) { lblError.IsVisible = true;lblError.Text = "User name already exists. Please try with a different user name."; return false;}
            if (lblErrorName.IsVisible == true) { lblError.IsVisible = true; return false;}
            if (lblErrorMobile.IsVisible == true) { lblError.IsVisible = true; return false;}
            lblError.IsVisible = false;
            return true;
        }
        //----------------------------------------------------------------------
        // Update Temp Registration Id
        //----------------------------------------------------------------------
        private async Task<bool> UpdateTempRegistrationId()
        {           
            string apiResult = "";
            string state = "";
            string country = "";
            // For "+91 " the "+" is removed giving "91 " here, and the trimmed "91" joined with
            // "9876543210" makes m_MobileNum "+919876543210"; m_CountryCode itself keeps any
            // surrounding spaces.
            m_CountryCode = txtCC.Text.Replace("+", "");
            m_MobileNum = "+" + m_CountryCode.Trim() + txtMobile.Text.Trim();
            // The blank first picker entry becomes "NA".
            if (pickerState.SelectedItem.ToString() == "")
            {
                state = "NA";
            }
            else
            {
                state = pickerState.SelectedItem.ToString();
            }
            // An empty country field defaults to "India".
            if (txtCountry.Text.Trim() == "")
            {
                country = "India";
            }
            else
            {
                country = txtCountry.Text.Trim();
            }
            apiResult = await m_HMSysService.ApiUpdateTempRegId(m_TempRegId,  txtEmail.Text, "",txtFullName.Text, "NA",m_MobileNum,m_CountryCode,0,txtFullName.Text, "NA", "NA", "NA",state,"NA",country);  // Update in TempRegistration table; the server makes the verification code
            if (apiResult.Equals("ERRORNET"))
            {
                await DisplayAlert("Headlines", "No Internet", "OK");
            }
            else if (apiResult.Equals("ERROR"))
            {
                await DisplayAlert("Headlines", "Server is busy. Please try again.", "OK");
            }
            // Only "TRUE" moves the page to the code-entry panel; any other reply leaves the form
            // in place after any alert.
            if (apiResult == "TRUE")
            {
                stackReg.IsVisible = false;
                lblHeading.Text = "Verify Mobile Number";
                lblVerify.Text = "Enter verification code received on your mobile number " + txtMobile.Text;
                stackVerify.IsVisible = true;
                btnSubmit.IsVisible = false;
                btnVerify.IsVisible = true;
                btnResend.IsVisible = true;
            }
            return true;
        }

        //-------------------------------------------------------------------
        //Resend button clicked
        //-------------------------------------------------------------------
        private void btnResend_Clicked(object sender, EventArgs e)
        {
            activityInd.IsEnabled = true;
            activityInd.IsEnabled = true;

            // ResendOtp is not awaited, so the indicator is switched back as soon as the request
            // starts rather than when it finishes.
            ResendOtp();
            activityInd.IsEnabled = false;
            activityInd.IsEnabled = false;
        }
        //-------------------------------------------------------------------
        //Resend Otp
        //-------------------------------------------------------------------
        private async void ResendOtp()
        {
            // Sends the id, number and country code saved by UpdateTempRegistrationId; only the
            // two error replies are acted on, and any other reply is ignored.
            string apiResult = await m_HMSysService.ApiResendOtp(m_TempRegId, m_MobileNum, m_CountryCode);
            if (apiResult.Equals("ERRORNET"))
            {
                await DisplayAlert("Headlines", "No Internet", "OK");
            }
            else if (apiResult.Equals("ERROR"))
            {
                await DisplayAlert("Headlines", "Server is busy. Please try again.", "OK");
            }
        }


        //-------------------------------------------------------------------
        // Verify Otp
        //-------------------------------------------------------------------
        private async void btnVerify_Clicked(object sender, EventArgs e)
        {
            if (IsBusy == true) { return; }   // the previous verification is still waiting for its reply
            SetUIBusy(true);
            // With m_MAXTRY at 3, after three judged replies this is 0 and pressing Verify does
            // nothing.
            if ((m_MAXTRY - m_VerifyCount) > 0)
            {
                await VerifyOtp();
            }
            SetUIBusy(false);
            // Hides the waiting image that VerifyOtp shows, including after its early returns on
            // errors.
            imgWaitOtp.IsVisible = false;
        }

        //----------------------------------------------------------------------
        // Verify OTP
        //----------------------------------------------------------------------
        private async Task VerifyOtp()
        {
            string apiResult = "";
            long remainingTry = 0;
            

            lblError.Text = "";
            // The label is cleared and shown so the outcome text below replaces any earlier
            // message.
            lblError.IsVisible = true;
            imgWaitOtp.IsVisible = true;
            apiResult = await m_HMSysService.ApiVerifyOtp(m_TempRegId, txtOtp.Text);

            if (apiResult.Equals("ERRORNET"))
            {
                await DisplayAlert("Headlines", "No Internet", "OK");
                // Network and server errors return before m_VerifyCount is increased, so they do
                // not use up an attempt.
                return;
            }
            else if (apiResult.Equals("ERROR"))
            {
                await DisplayAlert("Headlines", "Server is busy. Please try again.", "OK");
                return;
            }
            // Every other reply counts as an attempt, including success.
            m_VerifyCount++;
            remainingTry = (m_MAXTRY - m_VerifyCount);
            // "1" means the code matched; RegisterNewUser is started without being awaited. A
            // reply outside "1", "-1", "2" and "3" leaves the label empty.
            if (apiResult == "1")
            {
                RegisterNewUser();
            }
            else if (apiResult == "-1")
            {
                lblError.Text = "Your session has expired. Press Cancel and then try again.";
                btnVerify.IsVisible = false;
                btnResend.IsVisible = false;
            }
            else if (apiResult == "2")
            {
                // With 3 allowed, the first mismatch leaves 2, the second 1, and the third 0,
                // which shows the limit message and hides Verify and Resend.
                if (remainingTry > 0)
                {
                    lblError.Text = "Your verification code did not match. You have " + remainingTry + " more chance left to rertry. Enter the verification code and then press Verify button.";
                }
                else
                {
                    lblError.Text = "You are allowed to verify for maximum " + m_MAXTRY + " times. Press Cancel and then try again. ";
                    btnVerify.IsVisible = false;
                    btnResend.IsVisible = false;
                }
            }
            else if (apiResult == "3")
            {
                lblError.Text = "Your verification was not successful due to technical issues. Press Cancel and then try signing up again.";
                btnVerify.IsVisible = false;
                btnResend.IsVisible = false;
            }
        }
        //-----------------------------------------------------------------------
        // Register NewUser
        //-----------------------------------------------------------------------
        private async void RegisterNewUser()
        {
            string apiResult = "";

            SetUIBusy(true);
            // Sends the temporary id and the entered code again so the server can create the
            // account from the temporary record.
            apiResult = await m_HMSysService.ApiRegisterNewUser(m_TempRegId,txtOtp.Text);
            SetUIBusy(false);

            if (apiResult.Equals("ERRORNET"))
            {
                await DisplayAlert("Headlines", "No Internet", "OK");
            }
            else if (apiResult.Equals("ERROR"))
            {
                await DisplayAlert("Headlines", "Server is busy. Please try again.", "OK");
            }

            // "ERRORNET" and "ERROR" fall through to the final else, so after their alert the page
            // also shows the technical-issue message and hides Verify and Resend.
            if (apiResult == "SUCCESS")
            {
                stackVerify.IsVisible = false;
                btnCancel.IsVisible = false;
                btnResend.IsVisible = false;
                btnVerify.IsVisible = false;
                lblHeading.Text = "Congratulations! You are now a member.";
                imgCheck.IsVisible = true;
                // Started without being awaited; the page already shows the success heading while
                // sign-in runs.
                LoginNewUser();

            }
            else if (apiResult == "-1")
            {
                btnResend.IsVisible = false;
                btnVerify.IsVisible = false;
                lblError.Text = "User registration could not be completed due to technical issues. Press Cancel and then try signing up again.";
            }
            else if (apiResult == "-2")
            {
                btnResend.IsVisible = false;
                btnVerify.IsVisible = false;
                lblError.Text = "User registration could not be completed due to technical issues. Press Cancel and then try signing up again.";
            }
            else
            {
                btnResend.IsVisible = false;
                btnVerify.IsVisible = false;
                lblError.Text = "User registration could not be completed due to technical issues. Press Cancel and then try signing up again.";
            }
        }

        //-----------------------------------------------------------------------
        // Login new user
        //-----------------------------------------------------------------------
        private async void LoginNewUser()
        {
            SetUIBusy(true);
            // A token is requested for the registered email, then checked before it is stored.
            string token = await m_HMSysService.ApiCreateToken(txtEmail.Text);
            SetUIBusy(false);

            if (token.Equals("ERRORNET"))
            {
                await DisplayAlert("Headlines", "No Internet", "OK");
                return;
            }
            else if (token.Equals("ERROR"))
            {
                await DisplayAlert("Headlines", "Server is busy. Please try again.", "OK");
                return;
            }

            SetUIBusy(true);
            bool isValid = await m_HMSysService.ApiVerifyToken(token);
            SetUIBusy(false);
            // If the token does not check out nothing else happens, and the page stays on the
            // success state.
            if (isValid == true)
            {

                // Stored before VerifyUserLicense, which reads the token back through
                // GetAuthenticationToken.
                m_HMSysService.PersistAuthenticationToken(token);

                string sp = m_HMSysService.GetServiceProvider();
                // An empty provider string means there is nothing to save for this user.
                if(sp != "")
                {
                    await m_HMSysService.ApiSaveServiceProvider(sp, txtEmail.Text.Trim());
                }

                if (this.m_ReturnLinkType == ReturningLinkRoute.URL)
                {
                    imgCheck.IsVisible = true;
                    // With a license the requested document opens; without one the available
                    // packages are fetched and shown on PackagePage along with the URL.
                    bool gotLicense = await VerifyUserLicense();
                    if (gotLicense == true)
                    {
                        // This page is popped first so the next page replaces it on the stack
                        // instead of stacking on top of it.
                        Navigation.PopAsync();
                        ApiShowDocument(this.m_ReturnUrl);
                    }
                    else
                    {
                        await FetchPackageDetails();
                        Navigation.PopAsync();
                        await Navigation.PushAsync(new PackagePage(m_PackDetails, m_HMLawService,m_ReturnUrl));
                    }
                }
                else
                {
                    Navigation.PopAsync();
                    // CreateContentPage supplies the page for non-URL routes.
                    await Navigation.PushAsync(m_HMSysService.CreateContentPage(this.m_ReturnLinkType));
                }
            }
        }
        //-----------------------------------------------------------------
        //Verification User License
        //-----------------------------------------------------------------
        private async Task<bool> VerifyUserLicense()
        {
            activityInd.IsVisible = true; activityInd.IsRunning = true;
            // Reads the token stored by LoginNewUser and asks the server whether it carries a
            // license.
            bool gotLicense = await m_HMSysService.ApiVerifyUserLicense(m_HMSysService.GetAuthenticationToken());
            activityInd.IsVisible = false; activityInd.IsRunning = false;
            return (gotLicense);
        }
        //-----------------------------------------------------------------
        // Call API to Show Document
        //-----------------------------------------------------------------
        private void ApiShowDocument(string docUrl)
        {
            // Opens the document address on JudgmentPage, sharing the same JalvaNoService.
            Navigation.PushAsync(new JudgmentPage(docUrl, this.m_HMLawService));
        }
        //--------------------------------------------------------------
        //Fetch Package Details
        //--------------------------------------------------------------
        private async Task<bool> FetchPackageDetails()
        {
            string apiResult = "";
            // Records end with "-END_OF_RECORD-" plus CRLF and fields with "-END_FIELD-"; for
            // example "7-END_FIELD-Gold-END_OF_RECORD-\r\n9-END_FIELD-Silver-END_OF_RECORD-\r\n"
            // gives Pack(7, "Gold") and Pack(9, "Silver").
            string separatorRecord = "-END_OF_RECORD-\r\n";
            string separatorInfo = "-END_FIELD-";
            long packId = 0;
            string packageName = "";
            activityInd.IsVisible = true; activityInd.IsRunning = true;
            apiResult = await m_HMSysService.ApiFetchPackageDetails();
            if (apiResult.Equals("ERRORNET"))
            {
                activityInd.IsVisible = false; activityInd.IsRunning = false;
                await DisplayAlert("Headlines", "No Internet", "OK");
                // On either error the list is not cleared, so the caller still pushes PackagePage
                // with whatever m_PackDetails already holds.
                return false;
            }
            else if (apiResult.Equals("ERROR"))
            {
                activityInd.IsVisible = false; activityInd.IsRunning = false;
                await DisplayAlert("Headlines", "Server is busy. Please try again.", "OK");
                return false;
            }
            // Cleared so a repeated fetch does not append to the earlier list.
            m_PackDetails.Clear();
            string[] recordNew = apiResult.Split(new string[] { separatorRecord }, StringSplitOptions.RemoveEmptyEntries);
            foreach (string infoLinkNew in recordNew)
            {
                string[] info = infoLinkNew.Split(new string[] { separatorInfo }, StringSplitOptions.RemoveEmptyEntries);
                // A record that does not split into exactly two non-empty fields still adds a
                // Pack(0, "Unknown") entry, so the list keeps one entry per record.
                if (info.Length == 2)
                {
                    // A non-numeric id fails TryParse and gives 0.
                    long.TryParse(info[0], out packId);
                    packageName = info[1];
                    m_PackDetails.Add(new Pack(packId, packageName));
                }
                else
                {
                    m_PackDetails.Add(new Pack(0, "Unknown"));
                }
            }
            activityInd.IsVisible = false; activityInd.IsRunning = false;
            return true;
        }
        /////////-------fn end of FetchPackageDetails()------------///////////////////

        //---------------------------------------------------------------------
        //Set UI Busy
        //---------------------------------------------------------------------
        private void SetUIBusy(bool isDoingWork)
        {
            // Page IsBusy doubles as the guard that keeps btnVerify_Clicked from starting a second
            // check.
            this.IsBusy = isDoingWork;
            this.activityInd.IsVisible = isDoingWork;
            this.activityInd.IsRunning = isDoingWork;

        }
        //------------------------------------------------------------------
        //Validate Email
        //------------------------------------------------------------------
        private async void txtEmail_Unfocused(object sender, FocusEventArgs e)
        {
            string apiResult = "";
            // Format is checked locally first; an invalid address shows a red message and leaves
            // m_EmailVerificationPending true.
            if (IsValidEmail(txtEmail.Text) == false)
            {
                lblErrorEmail.TextColor = Color.Red;
                lblErrorEmail.Text = "Email is not valid. Please enter email in correct format.";
                lblErrorEmail.IsVisible = true;
                return;
            }
            if (txtEmail.Text.Trim().Length > 1)
            {
                imgWait.IsVisible = true;
                lblErrorEmail.IsVisible = false;
                // "FALSE" means the email is already registered: a green welcome is shown, but the
                // visible label still stops CheckFormValidity. "TRUE" means it is free; both
                // answers clear the pending flag, and any other reply leaves it set.
                apiResult = await m_HMSysService.ApiValidNewUser(txtEmail.Text);
                imgWait.IsVisible = false;
                if (apiResult == "FALSE")
                { 
                    lblErrorEmail.TextColor = Color.DarkGreen;
                    lblErrorEmail.Text = "Welcome existing JalvaNo user. You may use JalvaNo password to Login to your account. In case you have forgotten your password, use Forgot Password option to re-generate the password.";
                    lblErrorEmail.IsVisible = true;
                    m_EmailVerificationPending = false;
                }
                else if (apiResult == "TRUE")
                {
                    lblErrorEmail.IsVisible = false;
                    m_EmailVerificationPending = false;
                }
            }
            else
            {
                lblErrorEmail.Text = "Email is required.";
                lblErrorEmail.IsVisible = true;
            }
        }

        //------------------------------------------------------------------
        //Validate Mobile
        //------------------------------------------------------------------
        private async void txtMobile_Unfocused(object sender, FocusEventArgs e)
        {
            string apiResult = "";
            // Only an empty or all-space number is rejected here; the length and digits are not
            // checked.
            if (txtMobile.Text.Trim().Length >= 1)
            {
                imgWaitMobile.IsVisible = true;
                lblErrorMobile.IsVisible = false;
                // For "+91" or "91" the prefix becomes "+91", and with "9876543210" the server is
                // asked about "+919876543210"; the mobile text itself is sent untrimmed.
                string cc = txtCC.Text.Trim().Replace("+", "");
                cc = "+" + cc;
                apiResult = await m_HMSysService.ApiValidNewMobile(cc + txtMobile.Text);
                imgWaitMobile.IsVisible = false;    
                // "FALSE" means the number is taken; the visible label then stops
                // CheckFormValidity even though the pending flag is cleared.
                if (apiResult == "FALSE")
                {
                    lblErrorMobile.Text = "Mobile number is already registered. Please choose a different mobile no.";
                    lblErrorMobile.IsVisible = true;
                    m_MobileVerificationPending = false;
                }
                else if(apiResult == "TRUE")
                {
                    lblErrorMobile.IsVisible = false;
                    m_MobileVerificationPending = false;
                }
            }
            else
            {
                lblErrorMobile.Text = "Mobile number is invalid.";
                lblErrorMobile.IsVisible = true;
            }
        }
        private async void TapGestureRecognizerTerms_Tapped(object sender, EventArgs e)
        {
            // Opens the fixed terms page in the browser mode the platform prefers.
            await Browser.OpenAsync("https://www.legalreader.example/terms.html", BrowserLaunchMode.SystemPreferred);
        }

        private void chkTerms_CheckedChanged(object sender, CheckedChangedEventArgs e)
        {
            // Submit is enabled only while the terms box is checked.
            if (e.Value == true)
            {
                btnSubmit.IsEnabled = true;
            }
            else
            {
                btnSubmit.IsEnabled = false;
            }
        }

        private void txtFullName_Unfocused(object sender, FocusEventArgs e)
        {
            // The trimmed name must have at least three characters: "Al" is rejected and "Ali" is
            // accepted.
            if (txtFullName.Text.Trim().Length <= 2)
            {
                lblErrorName.Text = "Full name is required.";
                lblErrorName.IsVisible = true;
            }
            else
            {
                lblErrorName.IsVisible = false;
            }
        }

        private void pickerState_Unfocused(object sender, FocusEventArgs e)
        {

        }


        private bool IsValidEmail(string email)
        {
            // Null, empty and all-space input fails at once.
            if (string.IsNullOrWhiteSpace(email))
                return false;

            // Normalize the domain
            try
            {
                // Everything after the first "@" is passed to DomainMapper, which converts a
                // Unicode domain to its ASCII form through IdnMapping; the replacement times out
                // after 200 ms.
                email = Regex.Replace(email, @"(@)(.+)$", DomainMapper,
                                      RegexOptions.None, TimeSpan.FromMilliseconds(200));

                // Examines the domain part of the email and normalizes it.
                string DomainMapper(Match match)
                {
                    // Use IdnMapping class to convert Unicode domain names.
                    var idn = new IdnMapping();

                    // Pull out and process domain name (throws ArgumentException on invalid)
                    string domainName = idn.GetAscii(match.Groups[2].Value);

                    return match.Groups[1].Value + domainName;
                }
            }
            catch (RegexMatchTimeoutException e)
            {
                return false;
            }
            catch (ArgumentException e)
            {
                // IdnMapping.GetAscii throws ArgumentException for a domain it cannot convert,
                // which counts as invalid.
                return false;
            }

            try
            {
                return Regex.IsMatch(email,
                    @"^[^@\s]+@[^@\s]+\.[^@\s]+$",
                    RegexOptions.IgnoreCase, TimeSpan.FromMilliseconds(250));
            }
            catch (RegexMatchTimeoutException)
            {
                return false;
            }
        }
        //------------------------------------------------------------------
        //Validate CC
        //------------------------------------------------------------------
        private async void txtCC_Unfocused(object sender, FocusEventArgs e)
        {
            string apiResult = "";
            // Repeats the mobile availability check when the code changes, because the full number
            // depends on both fields; with an empty mobile field the server is asked about the
            // code alone.
            if (txtCC.Text.Trim().Length >= 1)
            {
                imgWaitMobile.IsVisible = true;
                lblErrorMobile.IsVisible = false;
                string cc = txtCC.Text.Trim().Replace("+", "");
                cc = "+" + cc;
                apiResult = await m_HMSysService.ApiValidNewMobile(cc + txtMobile.Text);
                imgWaitMobile.IsVisible = false;
                if (apiResult == "FALSE")
                {
                    lblErrorMobile.Text = "Mobile number is already registered. Please choose a different mobile no.";
                    lblErrorMobile.IsVisible = true;
                    m_MobileVerificationPending = false;
                }
                else if (apiResult == "TRUE")
                {
                    lblErrorMobile.IsVisible = false;
                    m_MobileVerificationPending = false;
                }
            }
            else
            {
                // An empty country code is reported through the mobile error label, which
                // CheckFormValidity then treats as a mobile error.
                lblErrorMobile.Text = "Country code is invalid.";
                lblErrorMobile.IsVisible = true;
            }
        }

        /// <summary>
        /// Runs the email check and then the mobile check one after the other, with the same
        /// messages and flag updates as the unfocus handlers but without the local email format
        /// check.
        /// </summary>
        private async void DoEmailMobileVerification()
        {
            string apiResult = "";
            if (txtEmail.Text.Trim().Length > 1)
            {
                imgWait.IsVisible = true;
                lblErrorEmail.IsVisible = false;
                apiResult = await m_HMSysService.ApiValidNewUser(txtEmail.Text);
                imgWait.IsVisible = false;
                if (apiResult == "FALSE")
                {
                    lblErrorEmail.TextColor = Color.DarkGreen;
                    lblErrorEmail.Text = "Welcome existing JalvaNo user. You may use JalvaNo password to Login to your account. In case you have forgotten your password, use Forgot Password option to re-generate the password.";
                    lblErrorEmail.IsVisible = true;
                    m_EmailVerificationPending = false;
                }
                else if (apiResult == "TRUE")
                {
                    lblErrorEmail.IsVisible = false;
                    m_EmailVerificationPending = false;

                }
            }
            else
            {
                lblErrorEmail.Text = "Email is required.";
                lblErrorEmail.IsVisible = true;
            }
            apiResult = "";
            // The mobile check runs only when both the number and the country code are non-empty.
            if ((txtMobile.Text.Trim().Length >= 1) && (txtCC.Text.Trim().Length >= 1))
            {
                imgWaitMobile.IsVisible = true;
                lblErrorMobile.IsVisible = false;
                string cc = txtCC.Text.Trim().Replace("+", "");
                cc = "+" + cc;
                apiResult = await m_HMSysService.ApiValidNewMobile(cc + txtMobile.Text);
                imgWaitMobile.IsVisible = false;
                if (apiResult == "FALSE")
                {
                    lblErrorMobile.Text = "Mobile number is already registered. Please choose a different mobile no.";
                    lblErrorMobile.IsVisible = true;
                    m_MobileVerificationPending = false;
                }
                else if (apiResult == "TRUE")
                {
                    lblErrorMobile.IsVisible = false;
                    m_MobileVerificationPending = false;
                }
            }
        }



        /// <summary>
        /// Any edit hides the old messages and marks the email as unchecked, so Submit runs the
        /// availability check again before registering.
        /// </summary>
        private void txtEmail_TextChanged(object sender, TextChangedEventArgs e)
        {
            lblErrorEmail.IsVisible = false;
            lblError.IsVisible = false;
            m_EmailVerificationPending = true;
        }

        /// <summary>
        /// Editing the country code or the mobile number marks the mobile as unchecked, because
        /// both make up the number sent to the server.
        /// </summary>
        private void txtCC_TextChanged(object sender, TextChangedEventArgs e)
        {
            lblErrorMobile.IsVisible = false;
            lblError.IsVisible = false;
            m_MobileVerificationPending = true;
        }

        private void txtMobile_TextChanged(object sender, TextChangedEventArgs e)
        {
            lblErrorMobile.IsVisible = false;
            lblError.IsVisible = false;
            m_MobileVerificationPending = true;
        }
    }
}
