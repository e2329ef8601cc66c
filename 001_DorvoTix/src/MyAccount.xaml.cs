/*
 * Shows the signed-in user's account page. Two seconds after construction it checks the stored
 * token once, then either fills the profile, subscription and discount labels from the service or
 * replaces itself with the login page. Tapping the cash-points row toggles a wallet ledger panel
 * and loads the ledger on the first open. The reply text is parsed into Headnote rows in the
 * shared m_HeadNotes collection and handed to the infinite-scroll list. IsFetching is the switch
 * that shows the footer and indicator and blocks further load requests. Deleting the account needs
 * two confirmations before the service call.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using DorvoTix.Models;
using DorvoTix.Services;
using Xamarin.Forms;
using Xamarin.Forms.Extended;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;
using System.Net.Mail;


namespace DorvoTix
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MyAccount : ContentPage
    {
        /// <summary>
        /// Built in the constructor from the injected JalvaNoService; every server call on this
        /// page goes through it.
        /// </summary>
        MDSystemService m_HMSysService;
        JalvaNoService m_HMLawService;
        /// <summary>
        /// Read only to build the cash-points label text in tapCashPoints_Tapped.
        /// </summary>
        long m_CashPoints = 0;
        bool m_CouponVerificationPending = true;
        string m_DiscountCardValidity = "";
        int m_Matches;
        /// <summary>
        /// Last raw ledger reply; each fetch overwrites it before FillPageBucketsInfinite parses
        /// it.
        /// </summary>
        string m_HitContent;
        bool _isFetching;

        /// <summary>
        /// Parsed ledger rows. FillPageBucketsInfinite clears, refills and returns this same
        /// instance, and its count decides whether a tap starts the first load.
        /// </summary>
        ObservableCollection<Headnote> m_HeadNotes;
        public InfiniteScrollCollection<Headnote> HeadlinesItems { get; }
        /// <summary>
        /// Raises OnPropertyChanged on every set, so the footer, indicator and scroll behavior
        /// bound in the constructor all follow it.
        /// </summary>
        public bool IsFetching
        {
            set
            {
                _isFetching = value;
                OnPropertyChanged(nameof(IsFetching));
            }
            get { return _isFetching; }
        }

        /// <summary>
        /// Expects the JalvaNoService passed by the calling page. The binding setup must follow
        /// InitializeComponent because gridFooter, activityInd and lstHeadlines come from the XAML.
        /// </summary>
        public MyAccount(Object jalvaNo)
        {
            InitializeComponent();
            Title = "My Account";
            m_HeadNotes = new ObservableCollection<Headnote>();

            // jalvaNo must be a JalvaNoService, otherwise this cast throws.
            m_HMLawService = (JalvaNoService)jalvaNo;
            m_HMSysService = new MDSystemService(m_HMLawService);


            // When the list nears its end, the behavior added below calls OnCanLoadMore and, if
            // that returns true, OnLoadMore. OnCanLoadMore allows a load only while the list is
            // empty and m_HeadNotes holds exactly one row.
            HeadlinesItems = new InfiniteScrollCollection<Headnote>
            {
                OnLoadMore = async () =>
                {
                    
                    // Marks loading so the bound behavior stops asking for more while this request
                    // runs.
                    IsFetching = true;
                    int pageSize = 20;
                    var pageNo = (HeadlinesItems.Count / pageSize)-0;
                    m_HitContent = await m_HMSysService.ApiFetchUserWalletLedger();

                    SetUIBusy(false);
                    IsFetching = false;
                    // The service signals failure with these exact marker strings; returning null
                    // adds no rows.
                    if(m_HitContent.Equals("ERRORNET"))
                    {
                        await DisplayAlert("Activator", "No Internet", "OK");
                        return null;
                    }
                    if (m_HitContent.Equals("ERROR"))
                    {
                        await DisplayAlert("Activator", "Server is busy. Please try again.", "OK");
                        return null;
                    }


                    var items = await FillPageBucketsInfinite(m_HitContent);
                    
                    IsFetching = false;
                    return items;
                },
                OnCanLoadMore = () => HeadlinesItems.Count < 1 && m_HeadNotes.Count==1
            };
            

            // Binding to this page's IsFetching keeps the footer and indicator visible only while
            // a fetch is marked in progress.
            gridFooter.BindingContext = this;
            activityInd.BindingContext = this;

            gridFooter.SetBinding(IsVisibleProperty, nameof(IsFetching));
            activityInd.SetBinding(IsVisibleProperty, nameof(IsFetching));

            var infiniteScrollBehavior = new InfiniteScrollBehavior();

            // To prevent the ListView from asking for more items, set IsLoadingMore to True
            // e.g. in response to a Command execution, or a Task running etc
            infiniteScrollBehavior.BindingContext = this;
            infiniteScrollBehavior.SetBinding(InfiniteScrollBehavior.IsLoadingMoreProperty, nameof(IsFetching));

            // Add the InfiniteScrollBehavior instance to the ListView
            // The behavior will hook into the ListView events
            lstHeadlines.Behaviors.Add(infiniteScrollBehavior);
            // Starts the one-shot login check, so the constructor itself does no server work.
            StartTimer();
        }

        /// <summary>
        /// Sets the page IsBusy flag, which tapCashPoints_Tapped checks to avoid starting a second
        /// ledger load, and drives the activity indicator directly.
        /// </summary>
        void SetUIBusy(bool isDoingWork)
        {
            IsBusy = isDoingWork;
            activityInd.IsVisible = isDoingWork;
            activityInd.IsRunning = isDoingWork;
        }


        public void StartTimer()
        {
            
            // Fires once after two seconds because the outer callback returns false. The check is
            // posted to the main thread because it updates labels and navigates.
            Device.StartTimer(new TimeSpan(0, 0, 2), () => {
                Device.BeginInvokeOnMainThread(() =>
                {
                    
                    CheckUserCurrentLoginDetails();

                    return;
                });
                return false;
            });
        }


        /// <summary>
        /// async void, so callers cannot await it, and exceptions from the service calls are not
        /// caught here.
        /// </summary>
        async void CheckUserCurrentLoginDetails()
        {


            Dictionary<string, string> currDetails = new Dictionary<string, string> ( StringComparer.CurrentCultureIgnoreCase);
            string lblDiscountValidityCtrl = "";

            SetUIBusy(true);

            // A failed token check sends the user to login; a valid one fills the profile between
            // two busy phases.
            string lfToken = m_HMSysService.GetAuthenticationToken();
            var bResult = await m_HMSysService.ApiVerifyToken(lfToken);
            SetUIBusy(false);

            if (bResult)
            {

                SetUIBusy(true);

                string sUserName = m_HMSysService.GetLoggedInUserName();
                string sFullName = m_HMSysService.GetLoggedInUserFullName();

                string loginMobile = "NA";
                string loginAddress = "";
                lblJalvaNo2.Text = sUserName;
                lblName2.Text = sFullName;
                lblMobile2.Text = "";
                lblDelAccount.IsVisible = true;


                // The reply is split on field markers: field 0 is the subscription, 1 the mobile,
                // 2 the address. Empty fields are dropped, so positions count only non-empty ones.
                // For example, "S1-END_FIELD-M1" gives subscription S1, mobile M1 and an empty
                // address.
                string[] retStr = (await m_HMSysService.ApiGetUserLicDetails(sUserName)).Split(new string[] { "-END_FIELD-" }, StringSplitOptions.RemoveEmptyEntries);


                // With a single field, the mobile stays "NA".
                if (retStr.Length > 1)  // If server response is blank means mobile number is not present in the profile. 
                {
                    loginMobile = retStr[1].Trim();
                    if (retStr.Length > 2) { loginAddress = retStr[2].Trim(); }
                }
                lblMobile2.Text = loginMobile.Trim();
                lblAdd2.Text = loginAddress;

                // The subscription row stays hidden unless field 0 has visible text.
                if (retStr.Length > 0 && !String.IsNullOrWhiteSpace(retStr[0].Trim()))
                {
                    lblSubs2.Text = retStr[0].Trim();
                    stackSubscription.IsVisible = true;
                }




                // Queried with the mobile value even when it is still "NA". A "TRUE" in slot 0
                // means slot 1 holds the validity text shown in the discount banner.
                string[] strMyDiscountStatus = await m_HMSysService.ApiVerifyReferralCoupon(loginMobile);
                if (strMyDiscountStatus[0] == "TRUE")
                {
                    lblDiscountValidityCtrl = strMyDiscountStatus[1];
                    lblDiscountInfo.Text = "Your mobile number (" + loginMobile + ") can be used as discount card till " + lblDiscountValidityCtrl ;
                    stackDiscount.IsVisible = true;
                }




                SetUIBusy(false);
            }
            else
            {
                // Pushing login first and then removing this page leaves no My Account entry on
                // the back stack.
                await Navigation.PushAsync(new LoginPage(m_HMLawService, ReturningLinkRoute.HOME));
                Navigation.RemovePage(this);
            }

        }

        /// <summary>
        /// Full load used by the first ledger tap. It clears the busy state set by the tap before
        /// checking the reply, so error alerts appear with the indicator already off.
        /// </summary>
        public async void LoadHeadlinesInfinite()
        {
            m_HitContent = await m_HMSysService.ApiFetchUserWalletLedger();

            SetUIBusy(false);
            IsFetching = false;
            if (m_HitContent.Equals("ERRORNET"))
            {
                await DisplayAlert("JalvaNo", "No Internet", "OK");
                return;
            }
            if (m_HitContent.Equals("ERROR"))
            {
                await DisplayAlert("JalvaNo", "Server is busy. Please try again.", "OK");
                return;
            }



            // items is m_HeadNotes itself, so its rows are added to HeadlinesItems. The ListView
            // binding is set only after a successful load.
            var items = await FillPageBucketsInfinite(m_HitContent);
                HeadlinesItems.AddRange(items);

                lstHeadlines.BindingContext = this;

                lstHeadlines.SetBinding(ListView.ItemsSourceProperty, nameof(HeadlinesItems));

        }

        private async Task<ObservableCollection<Headnote>> FillPageBucketsInfinite(string hitResult)
        {
            try
            {


                // Records end with "-END_OF_RECORD-\r\n" and fields are split on "-END_FIELD-".
                // Field 0 and field 1 are joined with a space for display, and field 2, when
                // present, must parse as a whole Int64 amount (zero when absent). For example,
                // fields "A", "B", "-50" give the text "A B" in red with amount -50.
                var strResults = hitResult.Split(new string[] { "-END_OF_RECORD-\r\n" }, StringSplitOptions.RemoveEmptyEntries);
                var strRowData = new string[] { "-END_FIELD-" };
                var strColData = new string[] { ":" };




                // Clearing first means each call returns only the rows of this reply.
                m_HeadNotes.Clear();



                for (int currentRow = 0; currentRow < strResults.Length; currentRow++)
                    {

                        var strCaseRowData = strResults[currentRow].Split(strRowData, StringSplitOptions.RemoveEmptyEntries);

                        // Two or more fields make a ledger row. A shorter record becomes a
                        // message-style Headnote built with zero amounts and sets m_Matches to 1.
                        if (strCaseRowData.Length >= 2)
                        {
                        Color txtCrDrColour, rowColourBack;

                            string dateTransactionDate = strCaseRowData[0].Trim() + " " + strCaseRowData[1].Trim();
                            // A non-integer amount throws FormatException, which the catch below
                            // rethrows to the caller.
                            Int64 amtTransaction = strCaseRowData.Length > 2 ? Convert.ToInt64(strCaseRowData[2].Trim()) : 0;

                            // Zero counts as a debit, because only positive amounts are green.
                            if (amtTransaction > 0)
                            {
                                txtCrDrColour = Color.DarkGreen;
                            }
                            else
                            {
                                txtCrDrColour = Color.Red;
                            }



                            // Odd and even record indexes get alternating backgrounds, and the
                            // index counts every record, including message records.
                            if (currentRow % 2 != 0)
                            {
                                rowColourBack = ColorConverters.FromHex("#DDE8F9");
                            }
                            else
                            {
                                rowColourBack = ColorConverters.FromHex("#F3F7FD");
                            }

                            bool shareVisibility = true;







                            // LFDocId carries the signed amount. Share, favourite and full-text
                            // controls are hidden for ledger rows.
                            m_HeadNotes.Add(new Headnote
                            {
                                HeadnoteText = dateTransactionDate,
                                LFDocId = amtTransaction,
                                BackgroundColor = rowColourBack,
                                AmountColor = txtCrDrColour,
                                ShareVisible = false,
                                FavoriteVisible = false,
                                FullTextVisible = false,
                                ShowInList = shareVisibility
                            });




                        }
                        else
                        {
                            string dateTransactionDate = "0";
                            Int64 amtTransaction = 0;
                            Int64 amtBalance = 0;
                            m_HeadNotes.Add(new Headnote(dateTransactionDate, strCaseRowData[0], amtTransaction, amtBalance));
                            m_Matches = 1;
                        }
                    }
                
                return m_HeadNotes;
            }
            catch (Exception z)
            {
                throw z;
            }
        }


        /// <summary>
        /// The first open with no rows and no busy state starts a load. Later taps only toggle the
        /// panel and the label suffix and reuse the loaded rows.
        /// </summary>
        private void tapCashPoints_Tapped(object sender, EventArgs e)
        {
            if (stackLedger.IsVisible == false)
            {
                if (m_HeadNotes.Count == 0 && IsBusy == false)
                {
                    SetUIBusy(true);
                    LoadHeadlinesInfinite();   // clears the busy state when the ledger reply arrives
                }
                stackLedger.IsVisible = true;
                lblCashPoints2.Text = m_CashPoints.ToString() + " (Close Details)";
            }
            else
            {
                stackLedger.IsVisible = false;
                lblCashPoints2.Text = m_CashPoints.ToString() + " (View Details)";
            }
        }

        /// <summary>
        /// Two confirmations guard the call. Only the exact reply "TRUE" logs out and moves to
        /// login; any other reply text is shown to the user as it is.
        /// </summary>
        private async void TapDeleteMyAccount_Tapped(object sender, EventArgs e)
        {
            var deleteResult = await DisplayAlert("My Account - Delete", "Are you sure you want to delete your JalvaNo account?", "Yes", "No");
            string strResult = "";

            if (deleteResult)
            {
                var confirmationResult = await DisplayAlert("My Account - Confirm Deletion", "Your account and associated data like favourites, bookmarks etc. will be deleted permanently. Proceed with deletion?", "Yes", "No");
                if (confirmationResult)
                {
                    strResult = await m_HMSysService.ApiDeleteLogin();
                    if (strResult == "TRUE")
                    {
                        m_HMSysService.LogOutUser();
                        await Navigation.PushAsync(new LoginPage(m_HMLawService, ReturningLinkRoute.HOME));
                        Navigation.RemovePage(this);
                    }
                    else
                    {
                        await DisplayAlert("My Account", strResult, "OK");
                    }
                }
            }
        }
    }
}
