/*
 * A Xamarin.Forms page that shows a package web view and, about two seconds after construction,
 * decides whether to offer the purchase button. It checks the app mode, then token validity, then
 * license validity through the system service. Clicking the button either routes to login (when
 * its ClassId is "LOGIN") or builds a payment URL from the user name, package name and referral
 * coupon and opens a payment page. A coupon flow verifies a referral code, stores it and its
 * validity, and rebuilds the summary labels. The coupon flow, the summary staging and the payment
 * handlers all read m_PackDetails[0], m_CashPoints and m_ReferralCoupon.
 */
using System;
using System.Collections.Generic;
using DorvoTix.Services;
using DorvoTix.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DorvoTix
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PackagePage : ContentPage
    {
        /// <summary>
        /// Cast from the constructor's object argument; it supplies the package and payment URLs
        /// and is passed on to the login and payment pages.
        /// </summary>
        private JalvaNoService m_HMLawService;
        private List<Pack> m_PackDetails = new List<Pack>();
        private IDictionary<string, object> m_AppProperties;
        /// <summary>
        /// Set to HOME only by the two-argument constructor; the three-argument one leaves the enum
        /// default.
        /// </summary>
        private ReturningLinkRoute m_ReturnLink;
        /// <summary>
        /// Both constructors replace this default instance with one built from the law service.
        /// </summary>
        private MDSystemService m_HMSysService = new MDSystemService();
        /// <summary>
        /// Stays empty unless the three-argument constructor supplies a URL; it is forwarded
        /// unchanged to PaymentPage.
        /// </summary>
        private string m_DocumentUrl = "";

        /// <summary>
        /// Never changed here, so it stays 0 and the cash-points summary line remains hidden; it is
        /// still subtracted in both net-price calculations.
        /// </summary>
        private long m_CashPoints = 0;
        /// <summary>
        /// Set false after any attempt with a long-enough code and set back to true when the code
        /// is too short.
        /// </summary>
        private bool m_CouponVerificationPending = true;
        private string m_DiscountCardValidity = "";
        /// <summary>
        /// Sent as the coupon to GetPaymentVerb until a code verifies, at which point it is
        /// replaced with the entered text.
        /// </summary>
        private string m_ReferralCoupon = "NA";

        /// <summary>
        /// Keeps the page busy flag and the activity indicator's visibility and animation in step.
        /// </summary>
        private void SetUIBusy(bool isDoingWork)
        {
            this.IsBusy = isDoingWork;
            activityInd.IsVisible = isDoingWork;
            activityInd.IsRunning = isDoingWork;
        }

        /// <summary>
        /// One-shot timer: returning false stops it after the first tick, and the check is
        /// marshalled to the main thread because it updates controls.
        /// </summary>
        public void StartTimer()
        {
            Device.StartTimer(new TimeSpan(0, 0, 2), () =>
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    CheckUserCurrentPackageDetails();
                });
                return false;
            });
        }

        /// <summary>
        /// Runs three awaited checks in order (mode, token, license), each wrapped in busy on and
        /// off. Only the paid path with a valid token reads the validity days. Example: "45" gives
        /// 45, which is below 60, so the button shows; "90" hides it.
        /// </summary>
        private async void CheckUserCurrentPackageDetails()
        {
            int packYears = 0;

            SetUIBusy(true);
            // The fetched mode is persisted before any branching, whatever its value.
            string appMode = await m_HMSysService.ApiGetAppMode();
            m_HMSysService.PersistAppMode(appMode);
            SetUIBusy(false);

            // Mode strings other than free or paid fall through, leaving the button hidden as the
            // constructor set it.
            if (appMode == AppConstants.APPMODE_FREE)
            {
                btnYearly.IsVisible = false;
            }
            else if (appMode == AppConstants.APPMODE_PAID)
            {
                SetUIBusy(true);
                string _T = m_HMSysService.GetAuthenticationToken();
                bool isUserLoggedIn = await m_HMSysService.ApiVerifyToken(_T);
                SetUIBusy(false);

                if (isUserLoggedIn)
                {
                    SetUIBusy(true);
                    bool hasPurchasedPack = await m_HMSysService.ApiVerifyUserLicense(_T);

                    if (hasPurchasedPack)
                    {
                        string validityDays = await m_HMSysService.ApiFetchUserPackValidityDays();
                        // On a parse failure packYears stays 0, which is below 60, so the button
                        // is shown.
                        Int32.TryParse(validityDays, out packYears);
                        lblValidity.Text = "Your current pack is valid for " + packYears.ToString() + " days.";
                        lblValidity.IsVisible = true;
                        btnYearly.Text = "Proceed To Pay";
                        if (packYears < 60)
                        {
                            btnYearly.IsVisible = true;
                        }
                        else
                        {
                            btnYearly.IsVisible = false;
                        }
                    }
                    else
                    {
                        // With no purchased pack, the button is shown with its existing text.
                        btnYearly.IsVisible = true;
                    }
                    SetUIBusy(false);
                }
                else
                {
                    // This marker makes the click handler send the user to LoginPage instead of
                    // payment.
                    btnYearly.ClassId = "LOGIN";
                    btnYearly.IsVisible = true;
                    btnYearly.Text = "Proceed To Purchase";
                }
            }
        }


        /// <summary>
        /// Requires packDetails to have at least one element and jalvaNo to be a JalvaNoService,
        /// otherwise indexing or the cast throws. The button stays hidden until the timed check
        /// runs.
        /// </summary>
        public PackagePage(List<Pack> packDetails, Object jalvaNo)
        {

            InitializeComponent();

            this.Title = AppConstants.AppDisplayName;

            m_HMLawService = (JalvaNoService)jalvaNo;

            m_HMSysService = new MDSystemService(m_HMLawService);

            //Populate from data model        
            m_PackDetails = packDetails;

            var packsAllowed = new List<HtmlWebViewSource> { new HtmlWebViewSource(), new HtmlWebViewSource() };

            //Slot1
            packsAllowed[0].Html = m_PackDetails[0].Description;

            hmPack1.Source = (WebViewSource)m_HMLawService.GetPackageUrl();


            //Show options as per app mode
            btnYearly.IsVisible = false;


            m_ReturnLink = ReturningLinkRoute.HOME;

            StartTimer();

        }

        /// <summary>
        /// Same setup as the other constructor, but it keeps the document URL for the payment page
        /// and does not set m_ReturnLink.
        /// </summary>
        public PackagePage(List<Pack> packDetails, Object jalvaNo, string jURL)
        {

            InitializeComponent();

            this.Title = AppConstants.AppDisplayName;

            m_HMLawService = (JalvaNoService)jalvaNo;

            m_HMSysService = new MDSystemService(m_HMLawService);

            //Populate from data model        
            m_PackDetails = packDetails;

            m_DocumentUrl = jURL;

            var packsAllowed = new List<HtmlWebViewSource> { new HtmlWebViewSource(), new HtmlWebViewSource() };

            //Slot1
            packsAllowed[0].Html = m_PackDetails[0].Description;

            hmPack1.Source = (WebViewSource)m_HMLawService.GetPackageUrl();


            //Show options as per app mode
            btnYearly.IsVisible = false;

            StartTimer();

        }

        private async void btnYearly_Clicked(object sender, EventArgs e)
        {
            string paymentVerb = "";
            string paymentURL = "";
            string userName = "";

            if (btnYearly.ClassId == "LOGIN")
            {
                // Login is pushed first, then this page is removed, so going back skips it; the
                // pack list is handed over so login can return to a package page.
                await Navigation.PushAsync(new LoginPage(m_HMLawService, ReturningLinkRoute.PACKAGE, m_PackDetails));
                Navigation.RemovePage(this);
                return;
            }
            else
            {
                userName = m_HMSysService.GetLoggedInUserName();
                paymentVerb = m_HMSysService.GetPaymentVerb(userName, AppConstants.YearlyPackageName, m_ReferralCoupon);
                paymentURL = m_HMLawService.GetPaymentUrl(paymentVerb);
                
                // The order differs by platform: elsewhere the payment page is pushed and then
                // this page is removed, while on Android this page is popped before the push.
                if (Device.RuntimePlatform != Device.Android)
                {
                    await Navigation.PushAsync(new PaymentPage(paymentURL, m_HMLawService, m_DocumentUrl));
                    Navigation.RemovePage(this);
                }
                else
                { 
                    Navigation.PopAsync();
                    await Navigation.PushAsync(new PaymentPage(paymentURL, m_HMLawService, m_DocumentUrl));
                }

            }
        }

        private void btnMonthly_Clicked(object sender, EventArgs e)
        {
            string paymentVerb = "";
            string paymentURL = "";
            string userName = "";

            userName = m_HMSysService.GetLoggedInUserName();
            // Uses a literal package name rather than the constant used by the yearly button.
            paymentVerb = m_HMSysService.GetPaymentVerb(userName, "DorvoTixMONTHLY", m_ReferralCoupon);
            paymentURL = m_HMLawService.GetPaymentUrl(paymentVerb);
            Navigation.PushAsync(new PaymentPage(paymentURL, m_HMLawService, m_DocumentUrl));
        }

        private void btnApply_Clicked(object sender, EventArgs e)
        {
            ApplyCoupon();
        }

        private async void ApplyCoupon()
        {
            bool isCouponVerified = false;

            // A code counts only if it has at least 10 characters after trimming; shorter codes
            // skip the service call entirely.
            bool hasCoupon = (txtCoupon.Text.Trim().Length >= 10);

            if (hasCoupon)
            {
                imgWait.IsVisible = true;
                lblErrorCoupon.IsVisible = false;

                string[] cpnVerificationResult = await m_HMSysService.ApiVerifyReferralCoupon(txtCoupon.Text);

                // The result is read as [0] success flag, [1] validity text, [2] status; all three
                // must be present for this indexing.
                if (cpnVerificationResult[0] == "TRUE" && cpnVerificationResult[2] == "VALID")
                {
                    isCouponVerified = true;
                    m_DiscountCardValidity = cpnVerificationResult[1];
                    m_ReferralCoupon = txtCoupon.Text;
                }

                imgWait.IsVisible = false;
            }

            if (hasCoupon && isCouponVerified)
            {
                lblErrorCoupon.TextColor = Color.DarkGreen;
                lblErrorCoupon.Text = "Discount card applied successfully! Card still valid till " + m_DiscountCardValidity + ".";
                lblErrorCoupon.IsVisible = true;
                m_CouponVerificationPending = false;


                // Discount is the percentage of the rate, rounded to a whole number. Example: rate
                // 1000 at 10 percent gives 100, so net = 1000 - 0 - 100 = 900.
                double discountFromCage = Math.Round((m_PackDetails[0].ReferralCouponDiscountPercent / 100.00 * m_PackDetails[0].Rate),0);
                double netPriceUsingCC = m_PackDetails[0].Rate - m_CashPoints - discountFromCage;
                StagePaymentSummary(discountFromCage, netPriceUsingCC, false);

                // Hiding Apply stops the same discount from being staged twice.
                btnApply.IsVisible = false;

            }
            else
            {
                // Reached both for codes that are too short and for codes the service rejects.
                lblErrorCoupon.TextColor = Color.Red;
                lblErrorCoupon.Text = "Discount card is not valid.";
                lblErrorCoupon.IsVisible = true;
                m_CouponVerificationPending = false;
            }

            // For short codes this repeats the message but sets the pending flag back to true.
            if (!hasCoupon)
            {
                lblErrorCoupon.TextColor = Color.Red;
                lblErrorCoupon.Text = "Discount card is not valid.";
                lblErrorCoupon.IsVisible = true;
                m_CouponVerificationPending = true;
            }

        }       

        /// <summary>
        /// Reveals the coupon entry and summary and stages a zero-discount summary. Example: rate
        /// 1000 with 0 cash points gives a net of 1000.
        /// </summary>
        private void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            grid0.IsVisible = false;
            lblCoupon.IsVisible = false;
            stackCouponCode.IsVisible = true;
            stackPaymentSummary.IsVisible = true;
            long netPriceAfterUsingCC = m_PackDetails[0].Rate - m_CashPoints;
            StagePaymentSummary(0.00, netPriceAfterUsingCC, true);
        }

        private void txtCoupon_Unfocused(object sender, FocusEventArgs e)
        { 

        }
        private void txtCoupon_TextChanged(object sender, TextChangedEventArgs e)
        { 

        }

        /// <summary>
        /// Formats amounts to two decimals and relabels the button "Pay Now" without changing its
        /// ClassId. Zero-valued cash-point and discount lines are hidden.
        /// </summary>
        private void StagePaymentSummary(double discount, double netPrice, bool couponvisible)
        {
            lblProduct.Text = "Product: " + AppConstants.AppDisplayName;
            lblPrice.Text = "Price (₹): " + string.Format("{0:0.00}", m_PackDetails[0].Rate);
            lblCashPoints.Text = "Cash Points: " + string.Format("{0:0.00}", m_CashPoints);
            lblDiscount.Text = "Discount (₹): " + string.Format("{0:0.00}", discount);
            lblNetprice.Text = "You Pay (₹): " + string.Format("{0:0.00}", netPrice);
            btnYearly.Text = "Pay Now";

            if (m_CashPoints == 0)
            {
                lblCashPoints.IsVisible = false;
            }
            else
            {
                lblCashPoints.IsVisible = true;
            }

            if (discount==0)
            {
                lblDiscount.IsVisible = false;
            }
            else
            {
                lblDiscount.IsVisible = true;
            }
        }
    }
}
