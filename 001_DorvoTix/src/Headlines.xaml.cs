using HtmlAgilityPack;
using DorvoTix.Models;
using DorvoTix.Services;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Extended;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace DorvoTix
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Headlines : ContentPage
    {

        public static readonly BindableProperty DarkColorProperty =
            BindableProperty.Create("DarkColor", typeof(Color), typeof(SlideMenu), Color.Black);

        public static readonly BindableProperty LightColorProperty =
            BindableProperty.Create("LightColor", typeof(Color), typeof(SlideMenu), Color.White);

        public static readonly BindableProperty OutlineColorProperty =
            BindableProperty.Create("OutlineColor", typeof(Color), typeof(LawBrief), Color.Gray);

        public Color OutlineColor
        {
            get { return (Color)GetValue(OutlineColorProperty); }
            set { SetValue(OutlineColorProperty, value); }
        }

        public Color DarkColor
        {
            get { return (Color)GetValue(DarkColorProperty); }
            set { SetValue(DarkColorProperty, value); }
        }

        public Color LightColor
        {
            get { return (Color)GetValue(LightColorProperty); }
            set { SetValue(LightColorProperty, value); }
        }

        private string m_FilterUserCourt = "";
        private string m_FilterSC = "";

        public string SelectedCourt
        {
            get
            {
                return m_SelectedCourt;
            }

            set
            {
                m_SelectedCourt = value;
                this.lblUserCourt.Text = m_SelectedCourt;
            }
        }

        private bool _isFetching;
        public bool IsFetching
        {
            get { return _isFetching; }
            set
            {
                _isFetching = value;
                OnPropertyChanged(nameof(IsFetching));
            }
        }




        private void SetUIBusy(bool isDoingWork)
        {
            this.IsBusy = isDoingWork;
            this.activityInd.IsVisible = isDoingWork;
            this.activityInd.IsRunning = isDoingWork;
        }

        private int m_Matches;
        private string m_HitContent = "";
        private string m_SelectedCourt = "";
        private int m_PageInit = 1;
        private int m_TotalPages = 1;
        private int m_PagePrevious = 1;
        private int m_PageNext = 1;
        private string m_SubjectFilter = "NA";
        private bool m_PageNextVisible;
        private bool m_PagePreviousVisible;
        private string m_VerbNext = "";
        private string m_VerbPrev = "";
        private long m_LFDocId = 0;
        private ObservableCollection<Headnote> m_HeadNotes = new ObservableCollection<Headnote>();
        private int m_HeadNoteIndex;
        private List<string> m_StarRating = new List<string>();
        private string m_DocumentUrl = "";

        private IDictionary<string, object> m_AppProperties;
        private List<Pack> m_PackDetails = new List<Pack>();
        private double m_UserFontSize = 16;
        private MDSystemService m_HMSysService = new MDSystemService();
        private JalvaNoService m_HMLawService = new JalvaNoService();
        private bool SortDesc { get; set; }

        public InfiniteScrollCollection<Headnote> HeadlinesItems { get; }
        public Headlines(string court = "")
        {
            InitializeComponent();
            this.SelectedCourt = court;

            if (SelectedCourt == "")
            {
                lblUserCourt.Text = "Select Court";
            }
            this.DarkColor = AppConstants.TitleBarBackgroundColor;
            this.LightColor = Color.White;

            this.OutlineColor = AppConstants.BorderOutlineColor;

            m_ForeSel = this.LightColor;
            m_BackSel = this.DarkColor;
            m_ForeSelNot = this.DarkColor;
            m_BackSelNot = this.LightColor;
            SortDesc = false;


            gridSubject.IsVisible = AppConstants.SubjectGridVisible;
            gridCourt.IsVisible = AppConstants.CourtGridVisible;

            m_UserFontSize = m_HMSysService.CalculateFontSize();
            m_HMSysService = new DorvoTix.Services.MDSystemService(m_HMLawService);
            m_AppProperties = Xamarin.Forms.Application.Current.Properties;


            SetLoginStatus();
            SetCourtStatus();

            HeadlinesItems = new InfiniteScrollCollection<Headnote>
            {
                OnLoadMore = async () =>
                {
                    IsFetching = true;
                    // Each page is assumed to hold 20 headlines, so the next page number is the
                    // item count divided by 20 plus one. Example: 40 loaded items give page 3. A
                    // short last page still rounds down, so 45 items would ask for page 3 again.
                    int pageNo = HeadlinesItems.Count / 20;
                    pageNo++;
                    // Subject filter is checked before court filter, so if both are set the
                    // subject filter alone decides which endpoint is called.
                    if (SubjectFilterApplied)
                    {
                        m_HitContent = await this.m_HMSysService.ApiFetchHeadlinesPageSubjectFilter(pageNo, AppConstants.AppSoulPushCourtName, m_SubjectFilter, SortDesc);
                    }
                    else if (CourtFilterApplied)
                    {
                        m_HitContent = await this.m_HMSysService.ApiFetchHeadlinesPageCourtFilter(pageNo, AppConstants.AppSoulPushCourtName, m_FilterUserCourt, m_FilterSC, SortDesc);
                    }
                    else
                    {
                        m_HitContent = await this.m_HMSysService.ApiFetchHeadlinesPage(pageNo, AppConstants.AppSoulPushCourtName, SortDesc);
                    }

                    // Busy and fetching flags are cleared before the error checks, so the spinner
                    // and footer hide even when an alert is shown and nothing is loaded.
                    SetUIBusy(false);
                    IsFetching = false;

                    // The service signals failure with sentinel strings instead of exceptions;
                    // these two checks must run before parsing, or the sentinel would be parsed as
                    // headline records.
                    if (m_HitContent.ToString().Equals("ERRORNET"))
                    {
                        await DisplayAlert("Headlines", "No Internet", "OK");
                        // Returning null from OnLoadMore adds nothing to the collection; the alert
                        // is the only feedback the user gets.
                        return null;
                    }

                    if (m_HitContent.ToString().Equals("ERROR"))
                    {
                        await DisplayAlert("Headlines", "Server is busy. Please try again.", "OK");
                        return null;
                    }

                    var list = await FillPageBucketsInfinite(m_HitContent);

                    IsFetching = false;

                    return list;
                },
                OnCanLoadMore = () => HeadlinesItems.Count < 200 && m_HeadNotes.Count == 20
            };



            gridFooter.BindingContext = this;
            activityInd.BindingContext = this;
            // The footer and spinner visibility follow IsFetching through bindings, which is why
            // IsFetching raises OnPropertyChanged on every set.
            gridFooter.SetBinding(IsVisibleProperty, nameof(IsFetching));
            activityInd.SetBinding(IsVisibleProperty, nameof(IsFetching));

            var behavior = new InfiniteScrollBehavior();
            behavior.BindingContext = this;
            // The scroll behavior reads IsFetching as its loading flag, so it will not request
            // another page while one is still in flight.
            behavior.SetBinding(InfiniteScrollBehavior.IsLoadingMoreProperty, nameof(IsFetching));
            this.lstHeadlines.Behaviors.Add(behavior);



            // iOS and Android keep different toolbar sets: iOS keeps only the font-size menu
            // items, and Android drops them and keeps the rest.
            if (Xamarin.Forms.Device.RuntimePlatform == "iOS")
            {
                ToolbarItems.Remove(toolHeadnote);
                ToolbarItems.Remove(toolCitation);
                ToolbarItems.Remove(toolNominal);
                ToolbarItems.Remove(toolbarPdfFolder);
                ToolbarItems.Remove(toolbarService);
                ToolbarItems.Remove(toolbarAboutLR);
                ToolbarItems.Remove(toolbarReprints);

                ToolbarItems.Remove(toolbarAccount);
                ToolbarItems.Remove(toolbarLogin);
            }
            else
            {
                ToolbarItems.Remove(menuNormal);
                ToolbarItems.Remove(menuMedium);
                ToolbarItems.Remove(menuLarge);
            }


            // The message carries no payload; the handler applies the same once-per-day reminder
            // gate used after the first load.
            Xamarin.Forms.MessagingCenter.Subscribe<Headlines>(this, "REMINDER_SUBSCRIPTION", (e) =>
            {
                bool launch = false;
                // The fallback date is overwritten whenever the key exists, and a missing key
                // triggers the check directly, so it is never compared.
                DateTime reminderDateSub = new DateTime(2000, 1, 1);
                if (m_AppProperties.ContainsKey("ReminderDateSub"))
                {
                    reminderDateSub = (DateTime)m_AppProperties["ReminderDateSub"];
                    // The comparison uses dates only, so a stored reminder date of today or
                    // earlier triggers the check again, and a future date suppresses it.
                    if (reminderDateSub.Date <= DateTime.Now.Date)
                    {
                        launch = true;
                    }
                }
                else
                {
                    launch = true;
                }

                if (launch == false)
                {
                }
                else
                {
                    FetchSubscriptionValidityDays();
                }
            });



            // Load the first page of headlines shortly after the page is created.
            StartTimer();

            // Compare current app version with the published one; offer an update if newer.
            StartTimerVersion();
        }

        //  ---------------------------------------------
        public void StartTimer()
        {
            // One-shot timer: the callback returns false, so the first page loads once, 3 seconds
            // after construction. The work is marshalled to the main thread because it touches UI.
            Device.StartTimer(new TimeSpan(0, 0, 3), () =>
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    IsFetching = true;
                    SetUIBusy(true);
                    LoadHeadlinesInfinite();
                    // LoadHeadlinesInfinite is async void and is not awaited, so this runs right
                    // away and hides the spinner before the fetch finishes; the loader clears the
                    // flags again when it completes.
                    SetUIBusy(false);
                });
                // True = Repeat again, False = Stop the timer
                return false;
            });
        }
        //  ---------------------------------------------
        public void StartTimerVersion()
        {
            // One-shot version check 30 seconds after the page is created, so the update prompt
            // does not compete with the first load.
            Device.StartTimer(new TimeSpan(0, 0, 30), () =>
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    CheckAppVersion();
                });
                // True = Repeat again, False = Stop the timer
                return false;
            });
        }

        //  ---------------------------------------------
        private async void CheckAppVersion()
        {
            long latestAppVersion = 0;
            string updateUrl = "";

            // On any platform other than Android or iOS, the update URL stays empty.
            if (Device.RuntimePlatform == "Android")
            {
                updateUrl = AppConstants.PlayStoreUrl;
            }
            else if (Device.RuntimePlatform == "iOS")
            {
                updateUrl = AppConstants.AppStoreUrl;
            }

            // If parsing fails, latestAppVersion stays 0, which can never exceed the current
            // version, so no prompt appears.
            long.TryParse(await m_HMSysService.ApiGetAppVersion(), out latestAppVersion);
            string msg = $"You are using an outdated version of {AppConstants.AppDisplayName}. Please update your app.";

            if (latestAppVersion > AppConstants.AppVersion)
            {
                if (await DisplayAlert("Update", msg, "Update Now", "Later"))
                {
                    var lt = DependencyService.Get<Services.IOpenAppService>();
                    lt.LaunchPlayStore(updateUrl);
                }
            }
        }

        //  ---------------------------------------------
        public async void LoadHeadlinesInfinite()
        {
            m_HitContent = await this.m_HMSysService.ApiFetchHeadlinesPage(1, AppConstants.AppSoulPushCourtName, SortDesc);

            SetUIBusy(false);
            IsFetching = false;

            if (m_HitContent.ToString().Equals("ERRORNET"))
            {
                await DisplayAlert("Headlines", "No Internet", "OK");
                return;
            }

            if (m_HitContent.ToString().Equals("ERROR"))
            {
                await DisplayAlert("Headlines", "Server is busy. Please try again.", "OK");
                return;
            }

            var list = await FillPageBucketsInfinite(m_HitContent);

            // The list is cleared and refilled, replacing the content, so reloading page 1 does
            // not append duplicates.
            HeadlinesItems.Clear();
            HeadlinesItems.AddRange(list);

            // Refresh ListView with latest data from datatsource
            if (Device.RuntimePlatform == "iOS")
            {
                lstHeadlines.ItemsSource = null;
            }
            lstHeadlines.BindingContext = this;
            lstHeadlines.SetBinding(ItemsView<Cell>.ItemsSourceProperty, nameof(HeadlinesItems));

            bool launch = false;
            DateTime reminderDateSub = new DateTime(2000, 1, 1);
            if (m_AppProperties.ContainsKey("ReminderDateSub"))
            {
                reminderDateSub = (DateTime)m_AppProperties["ReminderDateSub"];
                if (reminderDateSub.Date <= DateTime.Now.Date)
                {
                    launch = true;
                }
            }
            else
            {
                launch = true;
            }

            if (launch == false)
            {
            }
            else
            {
                FetchSubscriptionValidityDays();
            }
        }

        //  ---------------------------------------------
        private async void FetchSubscriptionValidityDays()
        {
            // -7001 is the fallback when the call returns "ERROR" or the result does not parse as
            // an int; it falls outside every range in DoReminderAction, so no reminder appears.
            int daysLeft = -7001;

            // The validity check runs only for a logged-in user; otherwise nothing is persisted
            // and the reminder is tried again next time.
            if (!string.IsNullOrWhiteSpace(m_HMSysService.GetLoggedInUserName()))
            {
                SetUIBusy(true);
                var result = await m_HMSysService.ApiFetchUserPackValidityDays2();
                SetUIBusy(false);
                if (result != "ERROR")
                {
                    int.TryParse(result, out daysLeft);
                }

                DoReminderAction(daysLeft);
            }
        }

        //  ----------------------------------------------
        private async void DoReminderAction(int daysLeft)
        {
            // The reminder state is persisted before any prompt, whatever daysLeft is, including
            // the no-action cases.
            m_HMSysService.PersistReminderSubscription();

            // Ranges by daysLeft: 0 gives a modal renew prompt; 1 to 7 a toast; -1 to -3 a modal
            // "ended" prompt; -4 to -15 a toast; anything else, including -7001, nothing.
            if (daysLeft == 0)
            {
                if (await DisplayAlert("Renew Subscription", $"Your {AppConstants.AppDisplayName} subscription ends today.", "Renew Now", "Later"))
                {
                    await FetchPackageDetails();
                    await Navigation.PushAsync(new PackagePage(m_PackDetails, m_HMLawService));
                }
            }
            else if (daysLeft > 0 && daysLeft <= 7)
            {
                DependencyService.Get<IMessage>()
                    .LongAlert("Your subscription ends in " + daysLeft.ToString() + " days. Please renew.");
            }
            else if (daysLeft >= -3 && daysLeft < 0)
            {
                if (await DisplayAlert("Renew Subscription", $"Your {AppConstants.AppDisplayName} subscription has ended.", "Renew Now", "Later"))
                {
                    await FetchPackageDetails();
                    await Navigation.PushAsync(new PackagePage(m_PackDetails, m_HMLawService));
                }
            }
            else if (daysLeft >= -15 && daysLeft < -3)
            {
                DependencyService.Get<IMessage>()
                    .LongAlert("Your subscription has ended. Please renew your subscription.");
            }
            else
            {
            }
        }

        //  ----------------------------------------------
        public async void LoadHeadlinesInfiniteFiltered()
        {
            m_HitContent = await this.m_HMSysService.ApiFetchHeadlinesPageSubjectFilter(1, AppConstants.AppSoulPushCourtName, m_SubjectFilter, SortDesc);

            SetUIBusy(false);
            IsFetching = false;

            if (m_HitContent.ToString().Equals("ERRORNET"))
            {
                await DisplayAlert("Headlines", "No Internet", "OK");
                return;
            }

            if (m_HitContent.ToString().Equals("ERROR"))
            {
                await DisplayAlert("Headlines", "Server is busy. Please try again.", "OK");
                return;
            }

            var list = await FillPageBucketsInfinite(m_HitContent);

            HeadlinesItems.Clear();
            HeadlinesItems.AddRange(list);

            // Refresh ListView with latest data from datatsource
            if (Device.RuntimePlatform == "iOS")
            {
                lstHeadlines.ItemsSource = null;
            }
            lstHeadlines.BindingContext = this;
            lstHeadlines.SetBinding(ItemsView<Cell>.ItemsSourceProperty, nameof(HeadlinesItems));
        }

        //  ----------------------------------------------
        public async void LoadHeadlinesInfiniteCourtFiltered()
        {
            // Unlike the subject-filtered loader, this one sets the busy state itself before
            // fetching.
            SetUIBusy(true);
            m_HitContent = await this.m_HMSysService.ApiFetchHeadlinesPageCourtFilter(1, AppConstants.AppSoulPushCourtName, m_FilterUserCourt, m_FilterSC, SortDesc);
            SetUIBusy(false);
            IsFetching = false;

            if (m_HitContent.ToString().Equals("ERRORNET"))
            {
                await DisplayAlert("Headlines", "No Internet", "OK");
                return;
            }

            if (m_HitContent.ToString().Equals("ERROR"))
            {
                await DisplayAlert("Headlines", "Server is busy. Please try again.", "OK");
                return;
            }

            var list = await FillPageBucketsInfinite(m_HitContent);

            HeadlinesItems.Clear();
            HeadlinesItems.AddRange(list);

            // Refresh ListView with latest data from datatsource
            if (Device.RuntimePlatform == "iOS")
            {
                lstHeadlines.ItemsSource = null;
            }
            lstHeadlines.BindingContext = this;
            lstHeadlines.SetBinding(ItemsView<Cell>.ItemsSourceProperty, nameof(HeadlinesItems));
        }

        //  ----------------------------------------------
        public async void LoadHeadlines(int pageNo)
        {
            FillPageBuckets(m_HitContent);
        }

        //  ----------------------------------------------
        public async void LoadHeadlines()
        {
            m_HitContent = await this.m_HMSysService.ApiFetchHeadlinesPage(1, AppConstants.AppSoulPushCourtName, SortDesc);

            FillPageBuckets(m_HitContent);
        }

        //  ----------------------------------------------
        private async void FillPageBuckets(string hitResult)
        {
            // Records are separated by "-END_OF_RECORD-" followed by CRLF; a record using a bare
            // LF separator would not split.
            var result = hitResult.Split(new string[] { "-END_OF_RECORD-\r\n" }, StringSplitOptions.RemoveEmptyEntries);

            //----------------------------------
            // Remove old headlines Items
            m_HeadNotes.Clear();
            //----------------------------------
            for (int i = 0; i < result.Length; i++)
            {
                int matches = 0;
                int docId = 0;
                // A well-formed record is a header and a body split by "-END_FIELD-"; the header
                // is colon-separated as id:matches:docId.
                string[] res = result[i].Split(new string[] { "-END_FIELD-" }, StringSplitOptions.RemoveEmptyEntries);
                if (res.Length == 2)
                {
                    string[] r1 = res[0].Split(new string[] { ":" }, StringSplitOptions.RemoveEmptyEntries);
                    // r1[1] and r1[2] are indexed without a length check, so a header with fewer
                    // than three colon-separated parts throws here.
                    int.TryParse(r1[1].Trim(), out matches);
                    int.TryParse(r1[2].Trim(), out docId);
                    //------------------------------
                    this.m_HeadNotes.Add(new Headnote(r1[0], res[1], docId, matches));
                    //------------------------------
                }
                else
                {
                    //------------------------------
                    this.m_HeadNotes.Add(new Headnote("0", res[0], 0, 0));
                    //------------------------------
                    this.m_Matches = 1;
                }
            }
            this.lstHeadlines.ItemsSource = m_HeadNotes;
        }

        private void ImageButton_Clicked(object sender, EventArgs e)
        {
            switch (((ImageButton)sender).ClassId)
            {
                case "JUDG":
                    break;
                case "CORAM":
                    break;
                case "HEADNOTE":
                    break;
                case "SUBLEGIS":
                    break;
            }
        }

        private async void TapGestureRecognizerShare_Tapped(object sender, EventArgs e)
        {
            Label lbl = (Label)sender;
            // The label's ClassId holds the headline id; Convert.ToInt64 throws if it is not
            // numeric.
            Int64 headlineId = Convert.ToInt64(lbl.ClassId);
            string headNote = "";

            var headNotes = from h in HeadlinesItems where h.HeadlineId == headlineId select h;

            foreach (var item in headNotes)
            {
                headNote = item.HeadnoteText;

                if (item.LFDocId > 0)
                {
                    headNote = headNote + "\r\n" + "JalvaNo Doc Id # " + item.LFDocId.ToString();
                }
                // Only the first headline with a matching id is shared.
                break;
            }

            // The headnote text is HTML; only its inner text is shared.
            HtmlDocument htmlDoc = new HtmlDocument();
            htmlDoc.LoadHtml(headNote);
            var noHtml = htmlDoc.DocumentNode.InnerText;

            headNote = AppConstants.AppDisplayName + " \r\n" + noHtml; ;
            await ShareText(headNote);
        }

        public async System.Threading.Tasks.Task ShareText(string text)
        {
            await Share.RequestAsync(new ShareTextRequest
            {
                Text = text,
                Title = "Share Headline"
            });
        }

        private void lstHeadlines_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            var tappedhl = ((Headnote)e.Item);
        }

        private async void TapGestureRecognizerFullText_Tapped(object sender, EventArgs e)
        {
            Label lbl = (Label)sender;
            string docIdUrl = lbl.ClassId;
            long docId = 0;
            string docUrl = "";
            // ClassId holds "docId-END_FIELD-url"; with no separator temp[1] does not exist and
            // this throws.
            string[] temp = docIdUrl.Split(new string[] { "-END_FIELD-" }, StringSplitOptions.None);

            long.TryParse(temp[0], out docId);
            m_LFDocId = docId;
            docUrl = temp[1];
            m_DocumentUrl = docUrl;

            // Positive ids open the full text in the app; -501, -502 and -503 show the url as a
            // document; any other value opens the url in the system browser.
            if (docId > 0)
            {
                DisplayFullText(docId);
            }
            else if (docId == -501 || docId == -502 || docId == -503)
            {
                ApiShowDocument(m_DocumentUrl);
            }
            else
            {
                await Browser.OpenAsync(m_DocumentUrl, BrowserLaunchMode.SystemPreferred);
            }
        }

        //--------------------------------------------     
        private async void DisplayFullText(long lfDocId)
        {
            string authToken = "";
            // Web Based Headline of Home Page free download and view
            bool headlinePageFreeRequest = false;
            //---------------------------
            m_HMSysService.PersistVisitingDocId(m_LFDocId.ToString());
            //---------------------------
            if (AppConstants.AppSoulPushCourtName == "SUPREME" ||
              AppConstants.AppSoulPushCourtName == "CIVIL" ||
              AppConstants.AppSoulPushCourtName == "CRIMINAL" ||
              AppConstants.AppSoulPushCourtName == "SCT")
            {
                // Free request web based headline page
                headlinePageFreeRequest = true;
            }
            else
            {
                // Free request web based headline page
                // Allowing Headlines to view full text
                // Added on 5-3-2020
                headlinePageFreeRequest = true;
            }

            // Go To Digital Judgement Page
            string query = @"(BS" + lfDocId.ToString() + "):Record";

            string qToken = m_HMSysService.MakeEncryptedVerb(query, m_PageNext,
                LfQueryType.Docid,
                0, 0, "R", AppConstants.InternalDatabaseName,
                0, "F", "YOUR_API_KEY", headlinePageFreeRequest);

            m_DocumentUrl = m_HMLawService.GetJudgmentUrl(qToken);
            SetUIBusy(true);

            string mode = await m_HMSysService.ApiGetAppMode();
            m_HMSysService.PersistAppMode(mode);

            if (mode == AppConstants.APPMODE_FREE)
            {
                ApiShowDocument(m_DocumentUrl);
            }
            else if (mode == AppConstants.APPMODE_PAID)
            {
                // Because headlinePageFreeRequest is always true, paid mode shows the document
                // here and the token and license checks below are never reached.
                if (headlinePageFreeRequest == true)
                {
                    ApiShowDocument(m_DocumentUrl);
                    SetUIBusy(false);
                    return;
                }

                // The token is verified before the license; a failed token sends the user to
                // login, and a missing license sends them to the package page, with the document
                // url passed along in both cases.
                authToken = m_HMSysService.GetAuthenticationToken();

                if (await m_HMSysService.ApiVerifyToken(authToken))
                {
                    if (await m_HMSysService.ApiVerifyUserLicense(authToken))
                    {
                        ApiShowDocument(m_DocumentUrl);
                    }
                    else
                    {
                        await FetchPackageDetails();
                        await Navigation.PushAsync(new PackagePage(m_PackDetails, m_HMLawService, m_DocumentUrl));
                    }
                }
                else
                {
                    await Navigation.PushAsync(new LoginPage(m_HMLawService, m_DocumentUrl));
                }
            }

            // Also reached when the mode is neither free nor paid, in which case nothing is shown.
            SetUIBusy(false);
        }

    }



}
