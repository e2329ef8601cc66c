/*
 * Shows a paged list of headline records fetched as delimited text from the service. The user can
 * narrow the list by subject or court through toggled labels, and can open full text, share, save
 * favourites or go to other pages from each row or the toolbar. The constructor builds the layout
 * in code and wires an InfiniteScrollCollection whose OnLoadMore picks the subject, court or plain
 * fetch. It also schedules a first load after three seconds and a version check after thirty. Each
 * reply is an error marker or records that FillPageBucketsInfinite parses into m_HeadNotes on the
 * main thread. Filter state lives in the label text colours, which the Applied properties read
 * back.
 */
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

        /// <summary>
        /// Colour used for the selected background and the unselected text. The filter labels' text
        /// colour and the two "All" labels' background are bound to it. The constructor copies it
        /// into m_BackSel and m_ForeSelNot.
        /// </summary>
        public static readonly BindableProperty DarkColorProperty =
            BindableProperty.Create("DarkColor", typeof(Color), typeof(Headlines), Color.Black);

        /// <summary>
        /// Colour used for the selected text and the unselected background. The constructor sets it
        /// to white, which IsLabelSelected also tests for directly, so the two agree only while
        /// this stays white.
        /// </summary>
        public static readonly BindableProperty LightColorProperty =
            BindableProperty.Create("LightColor", typeof(Color), typeof(Headlines), Color.White);

        /// <summary>
        /// Each filter Frame built in InitializeComponent binds its border colour to this property.
        /// </summary>
        public static readonly BindableProperty OutlineColorProperty =
            BindableProperty.Create("OutlineColor", typeof(Color), typeof(Headlines), Color.Gray);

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

        /// <summary>
        /// Court part of the court filter: SelectedCourt while lblUserCourt is on, otherwise "NA".
        /// It is set only in TapGestureRecognizerCourt_Tapped and read by both court-filtered
        /// fetches.
        /// </summary>
        private string m_FilterUserCourt = "";
        /// <summary>
        /// Set to "Supreme" while the "Supreme Court" label is on and "NA" otherwise, then passed
        /// as the second court argument of the court-filtered fetch.
        /// </summary>
        private string m_FilterSC = "";

        /// <summary>
        /// The setter also writes the court name into lblUserCourt, so it can run only after
        /// InitializeComponent has created that label. Writes made directly to m_SelectedCourt
        /// leave the label text as it was.
        /// </summary>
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
        /// <summary>
        /// Raises PropertyChanged so the footer grid, the activity indicator, the "Loading..."
        /// label and the scroll behavior's IsLoadingMore, which are all bound to it, follow each
        /// fetch.
        /// </summary>
        public bool IsFetching
        {
            get { return _isFetching; }
            set
            {
                _isFetching = value;
                OnPropertyChanged(nameof(IsFetching));
            }
        }




        /// <summary>
        /// Sets the page's IsBusy and the activity indicator together. Callers set it to true
        /// before an awaited service call and to false once the reply arrives.
        /// </summary>
        private void SetUIBusy(bool isDoingWork)
        {
            this.IsBusy = isDoingWork;
            this.activityInd.IsVisible = isDoingWork;
            this.activityInd.IsRunning = isDoingWork;
        }

        private int m_Matches;
        /// <summary>
        /// Raw reply of the most recent fetch. Every load method and OnLoadMore overwrite it, so it
        /// holds only the last page's text.
        /// </summary>
        private string m_HitContent = "";
        private string m_SelectedCourt = "";
        private int m_PageInit = 1;
        private int m_TotalPages = 1;
        private int m_PagePrevious = 1;
        private int m_PageNext = 1;
        /// <summary>
        /// "NA" means no subject filter. Otherwise it holds the selected subject words, each
        /// followed by a space, for example "Criminal Rent ".
        /// </summary>
        private string m_SubjectFilter = "NA";
        private bool m_PageNextVisible;
        private bool m_PagePreviousVisible;
        private string m_VerbNext = "";
        private string m_VerbPrev = "";
        /// <summary>
        /// Id of the last tapped full-text row. ApiShowDocument and DisplayFullText read this
        /// field, not their own parameters, for the id.
        /// </summary>
        private long m_LFDocId = 0;
        /// <summary>
        /// Holds only the page parsed most recently, because each parse clears it first.
        /// OnCanLoadMore uses its count to decide whether another page exists.
        /// </summary>
        private ObservableCollection<Headnote> m_HeadNotes = new ObservableCollection<Headnote>();
        private int m_HeadNoteIndex;
        private List<string> m_StarRating = new List<string>();
        /// <summary>
        /// Starts as the URL from the tapped row. DisplayFullText then replaces it with the
        /// judgment URL built from the encrypted query.
        /// </summary>
        private string m_DocumentUrl = "";

        /// <summary>
        /// Application.Current.Properties, read here for "ReminderDateSub". The stored value is
        /// cast straight to DateTime.
        /// </summary>
        private IDictionary<string, object> m_AppProperties;
        /// <summary>
        /// Refilled by FetchPackageDetails and handed to PackagePage when the user chooses to renew
        /// or buy.
        /// </summary>
        private List<Pack> m_PackDetails = new List<Pack>();
        private double m_UserFontSize = 16;
        /// <summary>
        /// This first instance serves only the CalculateFontSize call in the constructor. It is
        /// then replaced by an instance built around m_HMLawService, which the rest of the page
        /// uses.
        /// </summary>
        private MDSystemService m_HMSysService = new MDSystemService();
        private JalvaNoService m_HMLawService = new JalvaNoService();
        /// <summary>
        /// Toggled by the sort button and passed to every headline fetch.
        /// </summary>
        private bool SortDesc { get; set; }
        /// <summary>
        /// The four colours are copied once from LightColor and DarkColor in the constructor. Later
        /// changes to those bindable properties do not reach these fields.
        /// </summary>
        private Color m_ForeSel;
        private Color m_BackSel;
        private Color m_ForeSelNot;
        private Color m_BackSelNot;

        /// <summary>
        /// Bound as the ListView's ItemsSource. It grows one page at a time through OnLoadMore and
        /// is cleared and refilled by the three page-1 loaders.
        /// </summary>
        public InfiniteScrollCollection<Headnote> HeadlinesItems { get; }
        /// <summary>
        /// An empty court makes lblUserCourt show a prompt, and tapping that label then opens
        /// CourtsPage.
        /// </summary>
        public Headlines(string court = "")
        {
            // Must run first, because the SelectedCourt setter and all the wiring below use
            // controls it creates.
            InitializeComponent();
            this.SelectedCourt = court;

            if (SelectedCourt == "")
            {
                lblUserCourt.Text = "Select Court";
            }
            this.DarkColor = AppConstants.TitleBarBackgroundColor;
            this.LightColor = Color.White;

            this.OutlineColor = AppConstants.BorderOutlineColor;

            // Selected state is light text on a dark background, and unselected state is the
            // reverse.
            m_ForeSel = this.LightColor;
            m_BackSel = this.DarkColor;
            m_ForeSelNot = this.DarkColor;
            m_BackSelNot = this.LightColor;
            SortDesc = false;


            gridSubject.IsVisible = AppConstants.SubjectGridVisible;
            gridCourt.IsVisible = AppConstants.CourtGridVisible;

            // Font size is computed with the first service instance, before it is replaced on the
            // next line.
            m_UserFontSize = m_HMSysService.CalculateFontSize();
            m_HMSysService = new DorvoTix.Services.MDSystemService(m_HMLawService);
            m_AppProperties = Xamarin.Forms.Application.Current.Properties;


            // SetCourtStatus then replaces m_SelectedCourt with the stored "SelectedCourt"
            // property, or "" when it is absent. It writes the field, so lblUserCourt keeps the
            // text set above while later court filtering reads the stored value.
            SetLoginStatus();
            SetCourtStatus();

            HeadlinesItems = new InfiniteScrollCollection<Headnote>
            {
                OnLoadMore = async () =>
                {
                    IsFetching = true;
                    // The next page number assumes twenty records per page. For example, 40 loaded
                    // items give 40 / 20 = 2, plus one, so page 3 is requested.
                    int pageNo = HeadlinesItems.Count / 20;
                    pageNo++;
                    // The subject filter wins over the court filter when both are on. Both are
                    // read from the label colours at the moment the page loads.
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

                    // Busy state is cleared before the reply is checked, so any alert appears
                    // without the spinner behind it.
                    SetUIBusy(false);
                    IsFetching = false;

                    // An error marker shows an alert and returns null instead of a list.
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

                    // Parses the page into m_HeadNotes and hands that collection back for the
                    // scroll collection to append.
                    var list = await FillPageBucketsInfinite(m_HitContent);

                    IsFetching = false;

                    return list;
                },
                OnCanLoadMore = () => HeadlinesItems.Count < 200 && m_HeadNotes.Count == 20
            };



            // These elements take the page as binding context, so their IsVisible bindings follow
            // IsFetching.
            gridFooter.BindingContext = this;
            activityInd.BindingContext = this;
            gridFooter.SetBinding(IsVisibleProperty, nameof(IsFetching));
            activityInd.SetBinding(IsVisibleProperty, nameof(IsFetching));

            // The behavior's IsLoadingMore is tied to the same IsFetching flag that OnLoadMore
            // sets.
            var behavior = new InfiniteScrollBehavior();
            behavior.BindingContext = this;
            behavior.SetBinding(InfiniteScrollBehavior.IsLoadingMoreProperty, nameof(IsFetching));
            this.lstHeadlines.Behaviors.Add(behavior);



            // InitializeComponent adds every toolbar item. On iOS the search, navigation and
            // account items are removed; elsewhere the three font-size items are removed.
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


            // Handles "REMINDER_SUBSCRIPTION" messages sent with a Headlines sender. It runs the
            // same reminder-date test as the end of LoadHeadlinesInfinite.
            Xamarin.Forms.MessagingCenter.Subscribe<Headlines>(this, "REMINDER_SUBSCRIPTION", (e) =>
            {
                bool launch = false;
                DateTime reminderDateSub = new DateTime(2000, 1, 1);
                // A missing key counts as due, so the initial date value is only a placeholder.
                if (m_AppProperties.ContainsKey("ReminderDateSub"))
                {
                    reminderDateSub = (DateTime)m_AppProperties["ReminderDateSub"];
                    // Due when the stored date is today or earlier; for example, a date stored for
                    // yesterday triggers the fetch.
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
            // One-shot timer: returning false stops it after the first tick, three seconds after
            // construction.
            Device.StartTimer(new TimeSpan(0, 0, 3), () =>
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    IsFetching = true;
                    SetUIBusy(true);
                    // LoadHeadlinesInfinite is async void and returns at its first await, so the
                    // SetUIBusy(false) below runs before the reply arrives. The loader clears busy
                    // again itself once the reply is in.
                    LoadHeadlinesInfinite();
                    SetUIBusy(false);
                });
                // True = Repeat again, False = Stop the timer
                return false;
            });
        }
        //  ---------------------------------------------
        public void StartTimerVersion()
        {
            // One-shot check thirty seconds after construction.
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

            // Only Android and iOS get a store URL; on other platforms updateUrl stays "".
            if (Device.RuntimePlatform == "Android")
            {
                updateUrl = AppConstants.PlayStoreUrl;
            }
            else if (Device.RuntimePlatform == "iOS")
            {
                updateUrl = AppConstants.AppStoreUrl;
            }

            // A reply that is not a number, such as "ERROR", leaves latestAppVersion at 0, so no
            // prompt appears. A reply of "42" against an AppVersion of 41 does show the prompt.
            long.TryParse(await m_HMSysService.ApiGetAppVersion(), out latestAppVersion);
            string msg = $"You are using an outdated version of {AppConstants.AppDisplayName}. Please update your app.";

            if (latestAppVersion > AppConstants.AppVersion)
            {
                if (await DisplayAlert("Update", msg, "Update Now", "Later"))
                {
                    // Opens updateUrl through the platform IOpenAppService resolved from
                    // DependencyService.
                    var appOpen = DependencyService.Get<Services.IOpenAppService>();
                    appOpen.LaunchPlayStore(updateUrl);
                }
            }
        }

        //  ---------------------------------------------
        public async void LoadHeadlinesInfinite()
        {
            m_HitContent = await this.m_HMSysService.ApiFetchHeadlinesPage(1, AppConstants.AppSoulPushCourtName, SortDesc);

            // Clears busy before the error checks so an alert is not shown over the spinner.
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

            var list = await FillPageBucketsInfinite(m_HitContent);

            // The returned list is m_HeadNotes itself, which the next parse clears, so its items
            // are copied into HeadlinesItems here.
            HeadlinesItems.Clear();
            HeadlinesItems.AddRange(list);

            // Refresh ListView with latest data from datatsource
            if (Device.RuntimePlatform == "iOS")
            {
                lstHeadlines.ItemsSource = null;
            }
            // The binding is set again on each load with the page as context, so the list shows
            // HeadlinesItems even after FillPageBuckets has assigned another source.
            lstHeadlines.BindingContext = this;
            lstHeadlines.SetBinding(ItemsView<Cell>.ItemsSourceProperty, nameof(HeadlinesItems));

            // Reached only after a page loaded without an error marker. The due test matches the
            // MessagingCenter handler in the constructor.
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
            // -7001 is the fallback when the reply is not a number ("ERROR", "ERRORNET" or text);
            // it falls outside every range in DoReminderAction, so no reminder appears.
            int daysLeft = -7001;

            // With no logged-in user name, nothing is fetched, and DoReminderAction does not run.
            if (!string.IsNullOrWhiteSpace(m_HMSysService.GetLoggedInUserName()))
            {
                SetUIBusy(true);
                var result = await m_HMSysService.ApiFetchUserPackValidityDays2();
                SetUIBusy(false);
                // A numeric reply such as "5" replaces the fallback. Any other reply keeps -7001.
                if (int.TryParse(result, out int parsedDays))
                {
                    daysLeft = parsedDays;
                }

                DoReminderAction(daysLeft);
            }
        }

        //  ----------------------------------------------
        private async void DoReminderAction(int daysLeft)
        {
            // Called first for every daysLeft value, the -7001 fallback included, before any
            // prompt appears.
            m_HMSysService.PersistReminderSubscription();

            // The ranges are 0 for a dialog, 1 to 7 for a toast, -3 to -1 for a dialog, and -15 to
            // -4 for a toast; anything else shows nothing. For example, -5 gives the "has ended"
            // toast and 8 shows nothing.
            if (daysLeft == 0)
            {
                if (await DisplayAlert("Renew Subscription", $"Your {AppConstants.AppDisplayName} subscription ends today.", "Renew Now", "Later"))
                {
                    // PackagePage opens only if the package list loaded. On an error marker,
                    // FetchPackageDetails has already shown its own alert.
                    if (await FetchPackageDetails())
                    {
                        await Navigation.PushAsync(new PackagePage(m_PackDetails, m_HMLawService));
                    }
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
                    if (await FetchPackageDetails())
                    {
                        await Navigation.PushAsync(new PackagePage(m_PackDetails, m_HMLawService));
                    }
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

            // The subject tap handler sets no busy state before calling this, so these lines only
            // reset it.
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
            SetUIBusy(true);
            m_HitContent = await this.m_HMSysService.ApiFetchHeadlinesPageCourtFilter(1, AppConstants.AppSoulPushCourtName, m_FilterUserCourt, m_FilterSC, SortDesc);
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
            // Fetches page 1 unfiltered and hands the raw text to FillPageBuckets, which reads an
            // older record layout.
            m_HitContent = await this.m_HMSysService.ApiFetchHeadlinesPage(1, AppConstants.AppSoulPushCourtName, SortDesc);

            FillPageBuckets(m_HitContent);
        }

        //  ----------------------------------------------
        private async void FillPageBuckets(string hitResult)
        {
            // RemoveEmptyEntries drops the empty piece after the last record marker, so a trailing
            // marker adds no record.
            var result = hitResult.Split(new string[] { "-END_OF_RECORD-\r\n" }, StringSplitOptions.RemoveEmptyEntries);

            //----------------------------------
            // Remove old headlines Items
            m_HeadNotes.Clear();
            //----------------------------------
            for (int i = 0; i < result.Length; i++)
            {
                int matches = 0;
                int docId = 0;
                string[] recordParts = result[i].Split(new string[] { "-END_FIELD-" }, StringSplitOptions.RemoveEmptyEntries);
                // Exactly two fields means header plus body. Any other count takes the else branch
                // below.
                if (recordParts.Length == 2)
                {
                    string[] headerParts = recordParts[0].Split(new string[] { ":" }, StringSplitOptions.RemoveEmptyEntries);
                    // headerParts[1] and headerParts[2] are indexed without a length check, so a header with fewer
                    // than three colon-separated parts throws here.
                    int.TryParse(headerParts[1].Trim(), out matches);
                    int.TryParse(headerParts[2].Trim(), out docId);
                    //------------------------------
                    this.m_HeadNotes.Add(new Headnote(headerParts[0], recordParts[1], docId, matches));
                    //------------------------------
                }
                else
                {
                    //------------------------------
                    this.m_HeadNotes.Add(new Headnote("0", recordParts[0], 0, 0));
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
            // The label's ClassId is bound to the row's HeadlineId. Convert.ToInt64 throws if the
            // text is not numeric.
            Label lbl = (Label)sender;
            Int64 headlineId = Convert.ToInt64(lbl.ClassId);
            string headNote = "";

            // Takes the first matching item only. With no match, headNote stays "" and the shared
            // text is just the app name line.
            var headNotes = from h in HeadlinesItems where h.HeadlineId == headlineId select h;

            foreach (var item in headNotes)
            {
                headNote = item.HeadnoteText;

                if (item.LFDocId > 0)
                {
                    // A positive document id is appended on its own line, so the shared text names
                    // the document.
                    headNote = headNote + "\r\n" + "JalvaNo Doc Id # " + item.LFDocId.ToString();
                }
                break;
            }

            // HtmlAgilityPack parses the headnote HTML, and InnerText keeps only the text between
            // the tags.
            HtmlDocument htmlDoc = new HtmlDocument();
            htmlDoc.LoadHtml(headNote);
            var noHtml = htmlDoc.DocumentNode.InnerText;

            headNote = AppConstants.AppDisplayName + " \r\n" + noHtml; ;
            await ShareText(headNote);
        }

        /// <summary>
        /// Opens the platform share sheet through Xamarin.Essentials with the given text and title.
        /// </summary>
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

        /// <summary>
        /// The label's ClassId holds LFDocInfo, built as "id-END_FIELD-url". For example,
        /// "456-END_FIELD-NA" splits into "456" and "NA".
        /// </summary>
        private async void TapGestureRecognizerFullText_Tapped(object sender, EventArgs e)
        {
            Label lbl = (Label)sender;
            string docIdUrl = lbl.ClassId;
            long docId = 0;
            string docUrl = "";
            // StringSplitOptions.None keeps an empty URL part, so "0-END_FIELD-" still gives two
            // pieces.
            string[] temp = docIdUrl.Split(new string[] { "-END_FIELD-" }, StringSplitOptions.None);

            // A non-numeric id part leaves docId at 0, which then goes down the browser branch
            // unless 0 matches one of the content constants.
            long.TryParse(temp[0], out docId);
            m_LFDocId = docId;
            docUrl = temp[1];
            m_DocumentUrl = docUrl;

            // Positive ids are checked first, so the content constants matter only for zero or
            // negative ids. Any other value is opened as a link in the system browser.
            if (docId > 0)
            {
                DisplayFullText(docId);
            }
            else if (docId == AppConstants.CONTENT_BAREACT || docId == AppConstants.CONTENT_ARTICLE || docId == AppConstants.CONTENT_ADVT)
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

            // The query, the current m_PageNext, the Docid query type, the database name and the
            // free-request flag are combined into one token by the service.
            string qToken = m_HMSysService.MakeEncryptedVerb(query, m_PageNext,
                LfQueryType.Docid,
                0, 0, "R", AppConstants.InternalDatabaseName,
                0, "F", "YOUR_API_KEY", headlinePageFreeRequest);

            m_DocumentUrl = m_HMLawService.GetJudgmentUrl(qToken);
            SetUIBusy(true);

            // The mode is fetched on each open and stored through PersistAppMode. A mode that is
            // neither free nor paid opens nothing and only clears busy.
            string mode = await m_HMSysService.ApiGetAppMode();
            m_HMSysService.PersistAppMode(mode);

            if (mode == AppConstants.APPMODE_FREE)
            {
                ApiShowDocument(m_DocumentUrl);
            }
            else if (mode == AppConstants.APPMODE_PAID)
            {
                // With the free-request flag set, paid mode opens the document without any token
                // or licence check.
                if (headlinePageFreeRequest == true)
                {
                    ApiShowDocument(m_DocumentUrl);
                    SetUIBusy(false);
                    return;
                }

                authToken = m_HMSysService.GetAuthenticationToken();

                // A valid token with a licence opens the document, and a valid token without one
                // leads to PackagePage with the URL. A rejected token leads to LoginPage with the
                // URL.
                if (await m_HMSysService.ApiVerifyToken(authToken))
                {
                    if (await m_HMSysService.ApiVerifyUserLicense(authToken))
                    {
                        ApiShowDocument(m_DocumentUrl);
                    }
                    else
                    {
                        if (await FetchPackageDetails())
                        {
                            await Navigation.PushAsync(new PackagePage(m_PackDetails, m_HMLawService, m_DocumentUrl));
                        }
                    }
                }
                else
                {
                    await Navigation.PushAsync(new LoginPage(m_HMLawService, m_DocumentUrl));
                }
            }

            SetUIBusy(false);
        }


        /// <summary>
        /// Rebuilds m_PackDetails from records of "id-END_FIELD-name[-END_FIELD-size]". For
        /// example, "7-END_FIELD-Annual-END_FIELD-1.5" becomes Pack(7, "Annual", 1.5). It returns
        /// false only for the two error markers; an empty reply returns true with an empty list.
        /// </summary>
        private async Task<Boolean> FetchPackageDetails()
        {
            String lStrRslt = "";
            String[] lArrRows, lArrRow;
            String[] lArrRowSep = new String[] { "-END_OF_RECORD-\r\n" };
            String[] lArrCellSep = new String[] { "-END_FIELD-" };
            long lLngPackId;
            String lStrPackName;

            activityInd.IsVisible = true;
            activityInd.IsRunning = true;
            lStrRslt = await m_HMSysService.ApiFetchPackageDetails();
            if (lStrRslt.Equals("ERRORNET")) //No internet
            {
                activityInd.IsVisible = false;
                activityInd.IsRunning = false;
                await DisplayAlert("Headlines", "No Internet", "OK");
                return false;
            }
            else if (lStrRslt.Equals("ERROR")) //Server Issue
            {
                activityInd.IsVisible = false;
                activityInd.IsRunning = false;
                await DisplayAlert("Headlines", "Server is busy. Please try again.", "OK");
                return false;
            }
            else
            {
                // The list is cleared before parsing, so a second fetch does not duplicate
                // packages.
                m_PackDetails.Clear();
                lArrRows = lStrRslt.Split(lArrRowSep, StringSplitOptions.RemoveEmptyEntries);
                foreach (var lStrRow in lArrRows)
                {
                    lArrRow = lStrRow.Split(lArrCellSep, StringSplitOptions.RemoveEmptyEntries);
                    if (lArrRow.Length >= 2)
                    {
                        // A non-numeric id leaves the pack id at 0 instead of failing.
                        long.TryParse(lArrRow[0], out lLngPackId);
                        lStrPackName = lArrRow[1];
                        double lDblPackSize = 0.0;
                        if (lArrRow.Length > 2)
                        {
                            // double.TryParse here uses the current culture, so the decimal
                            // separator in the size must match the device's culture, or the size
                            // stays 0.0.
                            double.TryParse(lArrRow[2], out lDblPackSize);
                        }
                        m_PackDetails.Add(new Pack(lLngPackId, lStrPackName, lDblPackSize));
                    }
                    else
                    {
                        // A row with fewer than two fields is still added, as Pack(0, "Unknown").
                        m_PackDetails.Add(new Pack(0, "Unknown"));
                    }
                }
            }
            activityInd.IsVisible = false;
            activityInd.IsRunning = false;
            return true;
        }
        private async Task<Boolean> FetchPackageDetailsOld()
        {
            String lStrRslt = "";
            String[] lArrRows, lArrRow;
            String[] lArrRowSep = new String[] { "-END_OF_RECORD-\r\n" };
            String[] lArrCellSep = new String[] { "-END_FIELD-" };
            long lLngPackId;
            String lStrPackName;

            activityInd.IsVisible = true;
            activityInd.IsRunning = true;
            lStrRslt = await m_HMSysService.ApiFetchPackageDetails();
            if (lStrRslt.Equals("ERRORNET")) //No internet
            {
                activityInd.IsVisible = false;
                activityInd.IsRunning = false;
                await DisplayAlert("Headlines", "No Internet", "OK");
                return false;
            }
            else if (lStrRslt.Equals("ERROR")) //Server Issue
            {
                activityInd.IsVisible = false;
                activityInd.IsRunning = false;
                await DisplayAlert("Headlines", "Server is busy. Please try again.", "OK");
                return false;
            }
            else
            {
                lArrRows = lStrRslt.Split(lArrRowSep, StringSplitOptions.RemoveEmptyEntries);
                foreach (var lStrRow in lArrRows)
                {
                    lArrRow = lStrRow.Split(lArrCellSep, StringSplitOptions.RemoveEmptyEntries);
                    if (lArrRow.Length == 2)
                    {
                        long.TryParse(lArrRow[0], out lLngPackId);
                        lStrPackName = lArrRow[1];
                        m_PackDetails.Add(new Pack(lLngPackId, lStrPackName));
                    }
                    else
                    {
                        m_PackDetails.Add(new Pack(0, "Unknown"));
                    }
                }
            }
            activityInd.IsVisible = false;
            activityInd.IsRunning = false;
            return true;
        }
        /// <summary>
        /// Passes m_LFDocId rather than an id taken from docUrl, so callers set that field first.
        /// The push is not awaited.
        /// </summary>
        private void ApiShowDocument(string docUrl)
        {
            Navigation.PushAsync(new JudgmentPage(docUrl, m_LFDocId, m_HMLawService));
        }
        async void ToolbarItem_Clicked(object sender, EventArgs e)
        {
            // This replaces the stored court, so later court filtering uses the fixed court while
            // lblUserCourt keeps its old text.
            m_SelectedCourt = AppConstants.AppFixedSelectedCourt;
            // Reuses the first SearchPage already on the stack so its state is kept, handing it
            // the fixed court and taking it off the stack before pushing it again on top.
            List<Page> oldPages = Navigation.NavigationStack.ToList().Where(p => p is SearchPage).ToList();
            if (oldPages.Count > 0)
            {
                SearchPage oldPage = (SearchPage)oldPages[0];
                oldPage.SelectedCourt = m_SelectedCourt;
                Navigation.RemovePage(oldPage);
                await Navigation.PushAsync(oldPage);
            }
            else
            {
                await Navigation.PushAsync(new SearchPage(m_SelectedCourt, m_HMLawService));
            }
        }
        async void ToolBarItemHome_Clicked(object sender, EventArgs e)
        {
            // On Android this page is popped before HomePage is pushed; on other platforms
            // HomePage goes on top of it.
            if (Device.RuntimePlatform == "Android")
            {
                await Navigation.PopAsync(true);
                await Navigation.PushAsync(new HomePage(m_HMLawService), true);
            }
            else if (Device.RuntimePlatform != "Android")
            {
                await Navigation.PushAsync(new HomePage(m_HMLawService), true);
            }
        }
        
        /// <summary>
        /// The token is checked with the server before saving. If the check fails, LoginPage opens
        /// with the FAVORITE route and the headline id.
        /// </summary>
        async void TapGestureRecognizerFavorite_Tapped(object sender, EventArgs e)
        {
            string StrToken = "";
            var tappedLabel = (Label)sender;
            string lStrHeadLineId = tappedLabel.ClassId;
            // The label's ClassId is the bound HeadlineId, and long.Parse throws if it is not
            // numeric.
            long headlineId = long.Parse(lStrHeadLineId);
            SetUIBusy(true);
            StrToken = m_HMSysService.GetAuthenticationToken();
            var TokenRslt = await m_HMSysService.ApiVerifyToken(StrToken);
            SetUIBusy(false);
            if (TokenRslt)
            {
                long lFavId = 0;
                // The save returns the favourite's id; "0", "ERROR" or "ERRORNET" mean it was not
                // saved, and then no confirmation is shown.
                long.TryParse(await m_HMSysService.ApiSaveFavorite(headlineId,
                                                                  StrToken,
                                                                  AppConstants.AppSoulPushCourtName), out lFavId);
                if (lFavId > 0)
                {
                    DependencyService.Get<IMessage>().LongAlert("Marked as favorite");
                }
            }
            else
            {
                await Navigation.PushAsync(new LoginPage(m_HMLawService, ReturningLinkRoute.FAVORITE, headlineId));
            }
        }

        /// <summary>
        /// Subject tap. "All" clears the four subjects and loads unfiltered. Any other tap toggles
        /// its label and then sets lblAll to selected only when no subject is on. If not every
        /// subject counts as chosen, it loads with a subject string, otherwise unfiltered.
        /// </summary>
        void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            String lStrSubject = "";
            var subjectLabel = (Label)sender;
            if (subjectLabel.ClassId == "All")
            {
                lblAll.TextColor = m_ForeSel;
                lblAll.BackgroundColor = m_BackSel;
                DeselectOtherSubjects();
                m_SubjectFilter = "NA";
                LoadHeadlinesInfinite();
            }
            else
            {
                // Toggling first means the checks below see the state after this tap.
                ToggleLabel(subjectLabel);

                if (SubjectFilterApplied == true)
                {
                    lblAll.TextColor = m_ForeSelNot;
                    lblAll.BackgroundColor = m_BackSelNot;
                }
                else
                {
                    lblAll.TextColor = m_ForeSel;
                    lblAll.BackgroundColor = m_BackSel;
                }
                // SearchInAllSubjects is true when all four subjects are on or when lblAll is
                // selected. For example, turning off the last subject reselects lblAll and falls
                // through to the unfiltered load.
                if (SearchInAllSubjects == false)
                {
                    // Words are added in a fixed order whatever the tap order. Civil and Rent on
                    // gives "Civil Rent ", and the Service label contributes "SCT".
                    if (IsLabelSelected(lblCriminal))
                    {
                        lStrSubject += "Criminal ";
                    }
                    if (IsLabelSelected(lblCivil))
                    {
                        lStrSubject += "Civil ";
                    }
                    if (IsLabelSelected(lblService))
                    {
                        lStrSubject += "SCT ";
                    }
                    if (IsLabelSelected(lblRent))
                    {
                        lStrSubject += "Rent ";
                    }
                    m_SubjectFilter = lStrSubject;
                    LoadHeadlinesInfiniteFiltered();
                    return;
                }
                m_SubjectFilter = "NA";
                LoadHeadlinesInfinite();
            }
        }
        void SelectOtherSubjects()
        {
            lblCriminal.TextColor = m_ForeSel;
            lblCivil.TextColor = m_ForeSel;
            lblService.TextColor = m_ForeSel;
            lblRent.TextColor = m_ForeSel;
            lblCriminal.BackgroundColor = m_BackSel;
            lblCivil.BackgroundColor = m_BackSel;
            lblService.BackgroundColor = m_BackSel;
            lblRent.BackgroundColor = m_BackSel;
        }
        /// <summary>
        /// Sets the four subject labels to the unselected colours. lblAll is left for the caller to
        /// set.
        /// </summary>
        void DeselectOtherSubjects()
        {
            lblCriminal.TextColor = m_ForeSelNot;
            lblCivil.TextColor = m_ForeSelNot;
            lblService.TextColor = m_ForeSelNot;
            lblRent.TextColor = m_ForeSelNot;
            lblCriminal.BackgroundColor = m_BackSelNot;
            lblCivil.BackgroundColor = m_BackSelNot;
            lblService.BackgroundColor = m_BackSelNot;
            lblRent.BackgroundColor = m_BackSelNot;
        }
        /// <summary>
        /// True when any of the four subject labels has the selected text colour.
        /// </summary>
        bool SubjectFilterApplied
        {
            get
            {
                return (lblCriminal.TextColor == m_ForeSel ||
                    lblCivil.TextColor == m_ForeSel ||
                    lblService.TextColor == m_ForeSel ||
                    lblRent.TextColor == m_ForeSel);
            }
        }
        /// <summary>
        /// Because &amp;&amp; binds tighter than ||, this reads as (all four on) || (All on).
        /// </summary>
        bool SearchInAllSubjects
        {
            get
            {
                return (lblCriminal.TextColor == m_ForeSel &&
                    lblCivil.TextColor == m_ForeSel &&
                    lblService.TextColor == m_ForeSel &&
                    lblRent.TextColor == m_ForeSel ||
                    lblAll.TextColor == m_ForeSel);
            }
        }
        /// <summary>
        /// Flips one label between the selected and unselected colour pairs, using IsLabelSelected
        /// to read the current state.
        /// </summary>
        void ToggleLabel(Label tstLabel)
        {
            if (IsLabelSelected(tstLabel))
            {
                tstLabel.TextColor = m_ForeSelNot;
                tstLabel.BackgroundColor = m_BackSelNot;
            }
            else
            {
                tstLabel.TextColor = m_ForeSel;
                tstLabel.BackgroundColor = m_BackSel;
            }
        }
        /// <summary>
        /// Compares against Color.White, which matches m_ForeSel only because the constructor sets
        /// LightColor to white.
        /// </summary>
        bool IsLabelSelected(Label testLbl)
        {
            if (testLbl.TextColor == Color.White)
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Each font menu stores its size code, resets the subject filter to All, and reloads page
        /// 1. The reload is needed because each row's SizeOfFont is read when the page is parsed.
        /// </summary>
        void menuNormal_Clicked(object sender, EventArgs e)
        {
            m_HMSysService.PersistFontSize("0");
            DependencyService.Get<IMessage>().LongAlert("Font size changed.");
            lblAll.TextColor = m_ForeSel;
            lblAll.BackgroundColor = m_BackSel;
            DeselectOtherSubjects();
            m_SubjectFilter = "NA";
            LoadHeadlinesInfinite();
        }
        void menuMedium_Clicked(object sender, EventArgs e)
        {
            m_HMSysService.PersistFontSize("15");
            DependencyService.Get<IMessage>().LongAlert("Font size changed.");
            lblAll.TextColor = m_ForeSel;
            lblAll.BackgroundColor = m_BackSel;
            DeselectOtherSubjects();
            m_SubjectFilter = "NA";
            LoadHeadlinesInfinite();
        }
        void menuLarge_Clicked(object sender, EventArgs e)
        {
            m_HMSysService.PersistFontSize("25");
            DependencyService.Get<IMessage>().LongAlert("Font size changed.");
            lblAll.TextColor = m_ForeSel;
            lblAll.BackgroundColor = m_BackSel;
            DeselectOtherSubjects();
            m_SubjectFilter = "NA";
            LoadHeadlinesInfinite();
        }
        /// <summary>
        /// Flips the order, swaps the icon between the two images, and reloads page 1 with the new
        /// order. The filter labels are left unchanged.
        /// </summary>
        void btnSort_Clicked(object sender, EventArgs e)
        {
            SortDesc = !SortDesc;
            if (SortDesc)
            {
                btnSort.IconImageSource = "sortasc.png";
            }
            else
            {
                btnSort.IconImageSource = "sortdesc.png";
            }
            SetUIBusy(true);
            LoadHeadlinesInfinite();
        }
        /// <summary>
        /// Court tap. "All" clears both courts and loads unfiltered, and the user-court label with
        /// no court chosen opens CourtsPage. Any other tap toggles the label and then builds the
        /// court filter, or reverts to All Courts when neither court is on.
        /// </summary>
        void TapGestureRecognizerCourt_Tapped(object sender, EventArgs e)
        {
            var tappedLabel = sender as Label;
            if (tappedLabel.ClassId == "All")
            {
                lblAllCourts.TextColor = m_ForeSel;
                lblAllCourts.BackgroundColor = m_BackSel;
                DeselectOtherCourts();
                LoadHeadlinesInfinite();
            }
            else if (tappedLabel.ClassId == "UserCourt" && SelectedCourt == "")
            {
                Navigation.PushAsync(new CourtsPage(m_HMLawService), true);
            }
            else
            {
                ToggleLabel(tappedLabel);
                if (CourtFilterApplied == true)
                {
                    lblAllCourts.TextColor = m_ForeSelNot;
                    lblAllCourts.BackgroundColor = m_BackSelNot;
                    // Example: only the "Supreme Court" label on gives m_FilterSC "Supreme" and
                    // m_FilterUserCourt "NA".
                    if (lblSC.TextColor == m_ForeSel)
                    {
                        m_FilterSC = "Supreme";
                    }
                    else
                    {
                        m_FilterSC = "NA";
                    }
                    if (lblUserCourt.TextColor == m_ForeSel)
                    {
                        // Reads the SelectedCourt getter, which returns m_SelectedCourt as last
                        // written, possibly by SetCourtStatus or the search toolbar item.
                        m_FilterUserCourt = SelectedCourt;
                    }
                    else
                    {
                        m_FilterUserCourt = "NA";
                    }
                    LoadHeadlinesInfiniteCourtFiltered();
                }
                else
                {
                    lblAllCourts.TextColor = m_ForeSel;
                    lblAllCourts.BackgroundColor = m_BackSel;
                    LoadHeadlinesInfinite();
                }
            }
            return;
        }
        /// <summary>
        /// True when either court label has the selected text colour. lblAllCourts is not part of
        /// this test.
        /// </summary>
        bool CourtFilterApplied
        {
            get
            {
                return (lblUserCourt.TextColor == m_ForeSel ||                    
                    lblSC.TextColor == m_ForeSel);
            }
        }
        /// <summary>
        /// Sets both court labels to the unselected colours. lblAllCourts is left for the caller to
        /// set.
        /// </summary>
        void DeselectOtherCourts()
        {
            lblUserCourt.TextColor = m_ForeSelNot;
            lblSC.TextColor = m_ForeSelNot;
            lblUserCourt.BackgroundColor = m_BackSelNot;
            lblSC.BackgroundColor = m_BackSelNot;
        }
        async void toolbarAccount_Clicked(object sender, System.EventArgs e)
        {
            if (Device.RuntimePlatform != "Android")
            {
                await Navigation.PushAsync(new MyAccount(m_HMLawService), true);
            }
            else if (Device.RuntimePlatform == "Android")
            {
                await Navigation.PushAsync(new MyAccount(m_HMLawService), true);
            }
        }
        async void toolbarAboutLR_Clicked(object sender, System.EventArgs e)
        {
            if (Device.RuntimePlatform != "Android")
            {
                await Navigation.PushAsync(new About(m_HMLawService), true);
            }
            else if (Device.RuntimePlatform == "Android")
            {
                await Navigation.PushAsync(new About(m_HMLawService), true);
            }
        }
        async void toolRecent_Clicked(object sender, System.EventArgs e)
        {
            if (Device.RuntimePlatform != "Android")
            {
                // Outside Android this page is also removed after popping to root, if it is still
                // on the stack and not its root.
                await Navigation.PopToRootAsync();
                if (Navigation.NavigationStack.Contains(this) && Navigation.NavigationStack[0] != this)
                    Navigation.RemovePage(this);
            }
            else if (Device.RuntimePlatform == "Android")
            {
                await Navigation.PopToRootAsync();
            }
        }
        /// <summary>
        /// Replaces any SearchPage on the stack, and this page, with a new SearchPage for
        /// m_SelectedCourt. Outside Android the new page is pushed first and the old ones are
        /// removed after it.
        /// </summary>
        async void toolHeadnote_Clicked(object sender, System.EventArgs e)
        {
            List<Page> oldPages = Navigation.NavigationStack.ToList().Where(p => p is SearchPage).ToList();
            if (oldPages.Count > 0)
            {
                SearchPage oldPage = (SearchPage)oldPages[0];
                oldPage.SelectedCourt = m_SelectedCourt;
                if (Device.RuntimePlatform != "Android")
                {
                    await Navigation.PushAsync(new SearchPage(m_SelectedCourt, m_HMLawService));
                    Navigation.RemovePage(oldPage);
                    Navigation.RemovePage(this);
                }
                else if (Device.RuntimePlatform == "Android")
                {
                    // On Android this page is popped first, without awaiting, and the older
                    // SearchPage is removed before the new one is pushed.
                    Navigation.PopAsync();
                    Navigation.RemovePage(oldPage);
                    await Navigation.PushAsync(new SearchPage(m_SelectedCourt, m_HMLawService));
                }
            }
            else
            {
                if (Device.RuntimePlatform != "Android")
                {
                    await Navigation.PushAsync(new SearchPage(m_SelectedCourt, m_HMLawService));
                    Navigation.RemovePage(this);
                }
                else if (Device.RuntimePlatform == "Android")
                {
                    // With no earlier SearchPage, only this page is popped before the push.
                    Navigation.PopAsync();
                    await Navigation.PushAsync(new SearchPage(m_SelectedCourt, m_HMLawService));
                }
            }
        }
        /// <summary>
        /// Citation search opens for the current m_SelectedCourt, with this page kept on the stack.
        /// </summary>
        async void toolCitation_Clicked(object sender, System.EventArgs e)
        {
            await Navigation.PushAsync(new SearchCitation(m_SelectedCourt, m_HMLawService));
        }
        async void toolNominal_Clicked(object sender, System.EventArgs e)
        {
            await Navigation.PushAsync(new SearchNominal(m_SelectedCourt, m_HMLawService));
        }
        /// <summary>
        /// Uses the locally stored login state rather than a server token check. A user who is not
        /// logged in gets LoginPage with the HOME route, and this page leaves the stack.
        /// </summary>
        async void toolbarReprints_Clicked(object sender, System.EventArgs e)
        {
            Boolean lAuth = m_HMSysService.IsUserAuthenticated();
            if (lAuth == true)
            {
                if (Device.RuntimePlatform != "Android")
                {
                    await Navigation.PushAsync(new ReprintPage(m_HMLawService), true);
                }
                else if (Device.RuntimePlatform == "Android")
                {
                    await Navigation.PushAsync(new ReprintPage(m_HMLawService), true);
                }
            }
            else
            {
                if (Device.RuntimePlatform != "Android")
                {
                    await Navigation.PushAsync(new LoginPage(m_HMLawService, ReturningLinkRoute.HOME));
                    Navigation.RemovePage(this);
                }
                else if (Device.RuntimePlatform == "Android")
                {
                    Navigation.PopAsync();
                    await Navigation.PushAsync(new LoginPage(m_HMLawService, ReturningLinkRoute.HOME));
                }
            }
        }
        /// <summary>
        /// Opens the file manager only on Android, so the item does nothing on other platforms.
        /// </summary>
        void toolbarPdfFolder_Clicked(object sender, EventArgs e)
        {
            if (Device.RuntimePlatform == Device.Android)
            {
                DependencyService.Get<IOpenAppService>().LaunchFileManager();
            }
        }
        async void toolbarService_Clicked(object sender, System.EventArgs e)
        {
            if (Device.RuntimePlatform != "Android")
            {
                await Navigation.PushAsync(new ServicePage(m_HMLawService), true);
            }
            else if (Device.RuntimePlatform == "Android")
            {
                await Navigation.PushAsync(new ServicePage(m_HMLawService), true);
            }
        }
        /// <summary>
        /// The toolbar text decides the action. "Login" opens LoginPage with the HOME route, and
        /// any other text logs out. Both paths then refresh the item's text from the stored token.
        /// </summary>
        async void toolbarLogin_Clicked(object sender, System.EventArgs e)
        {
            if (toolbarLogin.Text == "Login")
            {                
                await Navigation.PushAsync(new LoginPage(m_HMLawService, ReturningLinkRoute.HOME));
                SetLoginStatus();
            }
            else
            {
                m_HMSysService.LogOutUser();
                SetLoginStatus();
            }
        }
        /// <summary>
        /// A non-empty stored token shows "Log Out". It also copies the service provider named in
        /// the token into storage when that name is non-empty and differs from the stored one.
        /// </summary>
        public void SetLoginStatus()
        {
            String lStrToken = "", lStrUserFullName = "", lStrSP, lStrSPFromToken;
            lStrToken = m_HMSysService.GetAuthenticationToken();
            lStrUserFullName = m_HMSysService.GetLoggedInUserFullName();
            if (!string.IsNullOrEmpty(lStrToken))
            {
                lStrSPFromToken = m_HMSysService.GetServiceProviderFromAuthToken();
                lStrSP = m_HMSysService.GetServiceProvider();
                if (lStrSPFromToken != "")
                {
                    if (!lStrSPFromToken.Equals(lStrSP))
                    {
                        m_HMSysService.PersistServiceProvider(lStrSPFromToken);
                    }
                }
                toolbarLogin.Text = "Log Out";
            }
            else
            {
                toolbarLogin.Text = "Login";
            }
        }
        /// <summary>
        /// Reads the stored "SelectedCourt" property into the field, or "" when the key is absent.
        /// It does not update lblUserCourt.
        /// </summary>
        void SetCourtStatus()
        {
            if (Application.Current.Properties.ContainsKey("SelectedCourt") == true)
            {
                m_SelectedCourt = Application.Current.Properties["SelectedCourt"].ToString();
            }
            else
            {
                m_SelectedCourt = "";
            }

        }

        #region Layout
        Headlines MyPage;
        /// <summary>
        /// Kept as a field so btnSort_Clicked can swap its icon.
        /// </summary>
        ToolbarItem btnSort;
        ToolbarItem menuNormal;
        ToolbarItem menuMedium;
        ToolbarItem menuLarge;
        ToolbarItem toolHeadnote;
        ToolbarItem toolCitation;
        ToolbarItem toolNominal;
        ToolbarItem toolbarReprints;
        ToolbarItem toolbarPdfFolder;
        ToolbarItem toolbarService;
        ToolbarItem toolbarAboutLR;
        ToolbarItem toolbarAccount;
        ToolbarItem toolbarLogin;
        Grid gridSubject;
        Label lblCriminal;
        Label lblCivil;
        Label lblService;
        Label lblRent;
        Label lblAll;
        Grid gridCourt;
        Label lblUserCourt;
        Label lblSC;
        Label lblAllCourts;
        ListView lstHeadlines;
        Grid gridFooter;
        ActivityIndicator activityInd;

        /// <summary>
        /// Builds the page in code. It adds three primary and twelve secondary toolbar items, a
        /// five-column subject row and a three-column court row. Each filter label sits in a Frame
        /// bound to OutlineColor. Unselected labels take DarkColor text on white, and the two "All"
        /// labels start selected. The headline ListView recycles cells and has a footer whose
        /// height triggers set it to 30 when visible and 0 when hidden. An activity indicator sits
        /// at 42.5% of the width and 32.5% of the height.
        /// </summary>
        private void InitializeComponent()
        {
            MyPage = this;
            Title = "Recent Cases";
            Padding = Device.RuntimePlatform == Device.iOS ? new Thickness(0, 20, 0, 0) : new Thickness(0, 0, 0, 0);

            // toolbar
            var toolSearch = new ToolbarItem { IconImageSource = ImageSource.FromFile("searchbar.png") };
            toolSearch.Clicked += ToolbarItem_Clicked;
            ToolbarItems.Add(toolSearch);

            var toolHome = new ToolbarItem { IconImageSource = ImageSource.FromFile("homeicon.png") };
            toolHome.Clicked += ToolBarItemHome_Clicked;
            ToolbarItems.Add(toolHome);

            btnSort = new ToolbarItem { IconImageSource = ImageSource.FromFile("sortdesc.png") };
            btnSort.Clicked += btnSort_Clicked;
            ToolbarItems.Add(btnSort);

            ToolbarItem SecondaryItem(string text, EventHandler clicked)
            {
                var item = new ToolbarItem { Order = ToolbarItemOrder.Secondary, Text = text };
                item.Clicked += clicked;
                ToolbarItems.Add(item);
                return item;
            }

            menuNormal = SecondaryItem("Default Font Size", menuNormal_Clicked);
            menuMedium = SecondaryItem("Big Font Size", menuMedium_Clicked);
            menuLarge = SecondaryItem("Bigger Font Size", menuLarge_Clicked);
            toolHeadnote = SecondaryItem("Headnote Search", toolHeadnote_Clicked);
            toolCitation = SecondaryItem("Citation Search", toolCitation_Clicked);
            toolNominal = SecondaryItem("Nominal Search", toolNominal_Clicked);
            toolbarReprints = SecondaryItem("Reprints", toolbarReprints_Clicked);
            toolbarPdfFolder = SecondaryItem("View Downloaded PDF", toolbarPdfFolder_Clicked);
            toolbarService = SecondaryItem("Contact Us", toolbarService_Clicked);
            toolbarAboutLR = SecondaryItem("About Brightline Press", toolbarAboutLR_Clicked);
            toolbarAccount = SecondaryItem("My Account", toolbarAccount_Clicked);
            toolbarLogin = SecondaryItem("", toolbarLogin_Clicked);

            double captionSize = Device.GetNamedSize(NamedSize.Caption, typeof(Label));

            Frame FilterFrame(Label label, Thickness margin, int column, EventHandler tapped)
            {
                var frame = new Frame { CornerRadius = 2, Padding = new Thickness(2, 2, 2, 2), Margin = margin, Content = label };
                frame.SetBinding(Frame.BorderColorProperty, new Binding("OutlineColor", source: this));
                Grid.SetRow(frame, 0);
                Grid.SetColumn(frame, column);
                var tap = new TapGestureRecognizer();
                tap.Tapped += tapped;
                label.GestureRecognizers.Add(tap);
                return frame;
            }

            // subject filters
            gridSubject = new Grid { MinimumHeightRequest = 40, HorizontalOptions = LayoutOptions.Center, VerticalOptions = LayoutOptions.Start };
            gridSubject.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            for (int col = 0; col < 5; col++)
                gridSubject.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

            lblCriminal = new Label { ClassId = "Criminal", HorizontalTextAlignment = TextAlignment.Center, VerticalTextAlignment = TextAlignment.Center, Text = "Criminal", HeightRequest = 32, WidthRequest = 60, FontSize = captionSize, BackgroundColor = Color.White };
            lblCriminal.SetBinding(Label.TextColorProperty, new Binding("DarkColor", source: this));
            gridSubject.Children.Add(FilterFrame(lblCriminal, new Thickness(8, 5, 0, 3), 0, TapGestureRecognizer_Tapped));

            lblCivil = new Label { ClassId = "Civil", HorizontalTextAlignment = TextAlignment.Center, VerticalTextAlignment = TextAlignment.Center, Text = "Civil", HeightRequest = 32, WidthRequest = 70, FontSize = captionSize, BackgroundColor = Color.White };
            lblCivil.SetBinding(Label.TextColorProperty, new Binding("DarkColor", source: this));
            gridSubject.Children.Add(FilterFrame(lblCivil, new Thickness(3, 5, 0, 3), 1, TapGestureRecognizer_Tapped));

            lblService = new Label { ClassId = "Service", HorizontalTextAlignment = TextAlignment.Center, VerticalTextAlignment = TextAlignment.Center, Text = "Service", HeightRequest = 32, WidthRequest = 70, FontSize = captionSize, BackgroundColor = Color.White };
            lblService.SetBinding(Label.TextColorProperty, new Binding("DarkColor", source: this));
            gridSubject.Children.Add(FilterFrame(lblService, new Thickness(3, 5, 0, 3), 2, TapGestureRecognizer_Tapped));

            lblRent = new Label { ClassId = "Rent", HorizontalTextAlignment = TextAlignment.Center, VerticalTextAlignment = TextAlignment.Center, Text = "Rent", FontSize = captionSize, BackgroundColor = Color.White };
            lblRent.SetBinding(Label.TextColorProperty, new Binding("DarkColor", source: this));
            gridSubject.Children.Add(FilterFrame(lblRent, new Thickness(3, 5, 0, 3), 3, TapGestureRecognizer_Tapped));

            lblAll = new Label { ClassId = "All", HorizontalTextAlignment = TextAlignment.Center, VerticalTextAlignment = TextAlignment.Center, Text = "All", HeightRequest = 32, WidthRequest = 70, FontSize = captionSize, TextColor = Color.White };
            lblAll.SetBinding(VisualElement.BackgroundColorProperty, new Binding("DarkColor", source: this));
            var frameAll = FilterFrame(lblAll, new Thickness(3, 5, 8, 3), 4, TapGestureRecognizer_Tapped);
            frameAll.HorizontalOptions = LayoutOptions.Center;
            gridSubject.Children.Add(frameAll);

            // court filters
            gridCourt = new Grid { MinimumHeightRequest = 100, HorizontalOptions = LayoutOptions.Center, VerticalOptions = LayoutOptions.Start, Padding = new Thickness(0, 0, 0, 0) };
            gridCourt.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            for (int col = 0; col < 3; col++)
                gridCourt.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

            lblUserCourt = new Label { ClassId = "UserCourt", Text = "", HeightRequest = 32, LineBreakMode = LineBreakMode.WordWrap, HorizontalTextAlignment = TextAlignment.Center, VerticalTextAlignment = TextAlignment.Center, FontSize = captionSize, BackgroundColor = Color.White };
            lblUserCourt.SetBinding(Label.TextColorProperty, new Binding("DarkColor", source: this));
            gridCourt.Children.Add(FilterFrame(lblUserCourt, new Thickness(8, 3, 0, 3), 0, TapGestureRecognizerCourt_Tapped));

            lblSC = new Label { ClassId = "SC", Text = "Supreme Court", HeightRequest = 32, LineBreakMode = LineBreakMode.WordWrap, HorizontalTextAlignment = TextAlignment.Center, VerticalTextAlignment = TextAlignment.Center, FontSize = captionSize, BackgroundColor = Color.White };
            lblSC.SetBinding(Label.TextColorProperty, new Binding("DarkColor", source: this));
            gridCourt.Children.Add(FilterFrame(lblSC, new Thickness(8, 3, 0, 3), 1, TapGestureRecognizerCourt_Tapped));

            lblAllCourts = new Label { ClassId = "All", Text = "All Courts", HeightRequest = 32, LineBreakMode = LineBreakMode.WordWrap, HorizontalTextAlignment = TextAlignment.Center, VerticalTextAlignment = TextAlignment.Center, FontSize = captionSize, TextColor = Color.White };
            lblAllCourts.SetBinding(VisualElement.BackgroundColorProperty, new Binding("DarkColor", source: this));
            gridCourt.Children.Add(FilterFrame(lblAllCourts, new Thickness(8, 3, 8, 3), 2, TapGestureRecognizerCourt_Tapped));

            // headline list
            lstHeadlines = new ListView(ListViewCachingStrategy.RecycleElement) { HasUnevenRows = true };
            lstHeadlines.ItemTapped += lstHeadlines_ItemTapped;
            lstHeadlines.ItemTemplate = new DataTemplate(new HeadlineTemplate { root = this }.LoadDataTemplate);

            gridFooter = new Grid { Padding = new Thickness(6) };
            var hiddenTrigger = new Trigger(typeof(Grid)) { Property = VisualElement.IsVisibleProperty, Value = false };
            hiddenTrigger.Setters.Add(new Setter { Property = VisualElement.HeightRequestProperty, Value = 0d });
            gridFooter.Triggers.Add(hiddenTrigger);
            var shownTrigger = new Trigger(typeof(Grid)) { Property = VisualElement.IsVisibleProperty, Value = true };
            shownTrigger.Setters.Add(new Setter { Property = VisualElement.HeightRequestProperty, Value = 30d });
            gridFooter.Triggers.Add(shownTrigger);

            var lblLoading = new Label { Text = "Loading...", TextColor = Color.DeepPink, FontSize = 20, FontAttributes = FontAttributes.Bold, VerticalOptions = LayoutOptions.Center, HorizontalOptions = LayoutOptions.Center };
            lblLoading.SetBinding(VisualElement.IsVisibleProperty, "IsFetching");
            gridFooter.Children.Add(lblLoading);
            lstHeadlines.Footer = gridFooter;

            var stack = new StackLayout { Orientation = StackOrientation.Vertical, VerticalOptions = LayoutOptions.FillAndExpand };
            stack.Children.Add(gridSubject);
            stack.Children.Add(gridCourt);
            stack.Children.Add(lstHeadlines);

            activityInd = new ActivityIndicator { Color = Color.Orange, VerticalOptions = LayoutOptions.CenterAndExpand, HorizontalOptions = LayoutOptions.CenterAndExpand };

            var layout = new RelativeLayout { HorizontalOptions = LayoutOptions.FillAndExpand, VerticalOptions = LayoutOptions.FillAndExpand };
            layout.Children.Add(stack,
                widthConstraint: Constraint.RelativeToParent(parent => parent.Width),
                heightConstraint: Constraint.RelativeToParent(parent => parent.Height));
            layout.Children.Add(activityInd,
                Constraint.RelativeToParent(parent => parent.Width * 0.425),
                Constraint.RelativeToParent(parent => parent.Height * 0.325));

            Content = layout;
        }
        #endregion

        /// <summary>
        /// Parses one reply into m_HeadNotes and returns that same collection. Records with at
        /// least nine fields become full Headnote rows, and shorter ones become plain-text rows.
        /// </summary>
        public async Task<ObservableCollection<Headnote>> FillPageBucketsInfinite(string hitResult)
        {

            // Parsing runs on the main thread: m_HeadNotes is read there (OnCanLoadMore and the
            // lists that copy it), so it must not be cleared and filled from a worker thread.
            await Device.InvokeOnMainThreadAsync(() => {
                

                    string[] stringSeparators = new string[] { "-END_OF_RECORD-\r\n" };

                    string[] stringField = new string[] { "-END_FIELD-" };

                    string[] stringSeparator = new string[] { ":" };

                    // RemoveEmptyEntries drops the empty piece after the final marker. For
                    // example, "A-END_OF_RECORD-\r\nB-END_OF_RECORD-\r\n" gives ["A", "B"].
                    string[] arrayResultList = hitResult.Split(stringSeparators, StringSplitOptions.RemoveEmptyEntries);

                    // The collection is cleared on every call, so it holds only the most recently
                    // parsed page. OnCanLoadMore relies on that when it checks for exactly
                    // 20.
                    m_HeadNotes.Clear();


                    for (int i = 0; i < arrayResultList.Length; i++)
                    {


                        // Fields: 0 "headlineId:lfDocId", 1 headnote HTML, 3 colour, 4-7 share,
                        // favourite, full text and show flags, 8 publish date; optional: 9 link URL
                        // ("NA" for a judgment), 11 decided-on text, 12 its visibility.
                        string[] fieldList = arrayResultList[i].Split(stringField, StringSplitOptions.RemoveEmptyEntries);

                        // Empty fields are dropped by RemoveEmptyEntries, which shifts every later
                        // index. Fewer than nine remaining fields send the record to the
                        // plain-text branch.
                        if (fieldList.Length >= 9)
                        {


                            // "12:456" gives headlineId 12 and lfDocId 456. Convert.ToInt64 throws
                            // if either part is missing or not numeric.
                            string[] stringSeq = fieldList[0].Split(stringSeparator, StringSplitOptions.RemoveEmptyEntries);

                            long headlineId = Convert.ToInt64(stringSeq[0]);
                            long lfDocId = Convert.ToInt64(stringSeq[1]);


                            // Field 3 is a hex colour such as "#FFFFFF". White is replaced further
                            // down by alternating tints.
                            Xamarin.Forms.Color color = ColorConverters.FromHex(fieldList[3].Trim());


                            // Convert.ToBoolean accepts "True" or "False" in any letter case and
                            // throws on any other text.
                            bool shareVisible = Convert.ToBoolean(fieldList[4].Trim());
                            bool favoriteVisible = Convert.ToBoolean(fieldList[5].Trim());
                            bool fullTextVisible = Convert.ToBoolean(fieldList[6].Trim());
                            bool showInList = Convert.ToBoolean(fieldList[7].Trim());
                            string publishDate = fieldList[8].Trim();

                            // Id and link URL (field 9; "NA" for a judgment) are joined with the same
                            // field marker the server uses, so the full-text tap can split LFDocInfo
                            // back into the id and the URL it opens, as for a pushed headline.
                            string lfInfo = lfDocId.ToString()+"-END_FIELD-"+(fieldList.Length > 9 ? fieldList[9].Trim() : "NA");



                        // The decided-on text is optional. It shows only when field 12 is present
                        // and parses as true.
                        string dodText = fieldList.Length > 11 ? fieldList[11].Trim() : "";
                        bool dodVisible = fieldList.Length > 12 && Convert.ToBoolean(fieldList[12].Trim());


                        // Computed per record, so a font-size change reaches rows only when they
                        // are parsed again.
                        double fnt = m_HMSysService.CalculateFontSize();

                            string fullTextLabel = "";
                            // Positive ids get the full-text label, zero or negative ids get the
                            // label of the content constant they match, and any other id keeps "".
                            // This is the same split the full-text tap uses to choose how to open
                            // the row.
                            if(lfDocId> 0)
                            {
                                fullTextLabel = AppConstants.LABEL_FULLTEXT;
                            } else if(lfDocId == AppConstants.CONTENT_ADVT)
                            {
                                fullTextLabel = AppConstants.LABEL_ADVT;
                            } else if(lfDocId == AppConstants.CONTENT_ARTICLE)
                            {
                                fullTextLabel = AppConstants.LABEL_ARTICLE;
                            } else if(lfDocId == AppConstants.CONTENT_BAREACT)
                            {
                                fullTextLabel = AppConstants.LABEL_BAREACT;
                            } else if (lfDocId == AppConstants.CONTENT_WHATSAPP)
                            {
                                fullTextLabel = AppConstants.LABEL_WHATSAPP;
                            } else if (lfDocId == AppConstants.CONTENT_INSTALL)
                            {
                                fullTextLabel = AppConstants.LABEL_INSTALL;
                            } else if (lfDocId == AppConstants.CONTENT_OPENLINK)
                            {
                                fullTextLabel = AppConstants.LABEL_OPENLINK;
                            } else if (lfDocId == AppConstants.CONTENT_READMORE)
                            {
                                fullTextLabel = AppConstants.LABEL_READMORE;
                            }else if (lfDocId == AppConstants.CONTENT_ORDERNOW)
                            {
                                fullTextLabel = AppConstants.LABEL_ORDERNOW;
                            }else if (lfDocId == AppConstants.CONTENT_BUYNOW)
                            {
                                fullTextLabel = AppConstants.LABEL_BUYNOW;
                            }


                            // Only an exact trimmed "#FFFFFF" is replaced. Odd indexes get
                            // "#DDE8F9" and even ones "#F3F7FD", so i = 0 gives the lighter tint.
                            // With twenty records a page, each new page starts on an even index
                            // and the stripes continue unbroken.
                            if(fieldList[3].Trim()=="#FFFFFF")
                            {
                                
                                if((i%2)!=0)
                                {
                                    color = ColorConverters.FromHex("#DDE8F9");
                                }else
                                {
                                    color = ColorConverters.FromHex("#F3F7FD");
                                }

                            }

                            // HeadnoteText keeps the raw HTML, which the Html-type label in the
                            // row template renders.
                            m_HeadNotes.Add(new Headnote()
                            {

                                HeadnoteText = fieldList[1],
                                HeadlineId = headlineId,
                                LFDocId = lfDocId,
                                LFDocInfo = lfInfo,
                                BackgroundColor = color,
                                ShareVisible = shareVisible,
                                FavoriteVisible = favoriteVisible,
                                FullTextVisible = fullTextVisible,
                                ShowInList = showInList,
                                PublishDate = publishDate,
                                FullTextLabel = fullTextLabel,
                                SizeOfFont = fnt,
                                DODText = dodText,
                                DODTextVisible = dodVisible
                            });


                        } else
                        {

                            // A short record keeps only its first field, through the same
                            // four-argument constructor that FillPageBuckets uses.
                            this.m_HeadNotes.Add(new Headnote("0", fieldList[0], 0,0));

                            m_Matches = 1;


                        }

                    }


                });


                // Returns the shared m_HeadNotes instance, which the next call clears. Callers
                // copy its items, as LoadHeadlinesInfinite does with AddRange.
                return m_HeadNotes;


        }

        /// <summary>
        /// The list-item template of lstHeadlines. Its handlers are those of the page it serves.
        /// </summary>
        private class HeadlineTemplate
        {
            /// <summary>
            /// The page whose handlers each row's taps are attached to. It is set in the
            /// initializer in InitializeComponent, before the DataTemplate calls LoadDataTemplate.
            /// </summary>
            public Headlines root;

            /// <summary>
            /// Called by the DataTemplate for each new cell. The bindings below resolve against the
            /// row's Headnote once the ListView sets it as the cell's binding context.
            /// </summary>
            public object LoadDataTemplate()
            {
				StackLayout stackLayout = new StackLayout()
				{
					Orientation = StackOrientation.Vertical,
					HorizontalOptions = LayoutOptions.FillAndExpand,
					VerticalOptions = LayoutOptions.FillAndExpand
				};

				Frame frame = new Frame()
				{
					CornerRadius = 2,
					BorderColor = Xamarin.Forms.Color.White,
					Margin = new Thickness(1),
					HasShadow = false,
					VerticalOptions = LayoutOptions.FillAndExpand,
					HorizontalOptions = LayoutOptions.FillAndExpand,
					Padding = new Thickness(0)
				};

				// The row background follows the parsed colour, including the alternating tints
				// that replace white.
				frame.SetBinding(Frame.BackgroundColorProperty, new Binding("BackgroundColor"));

				StackLayout stackLayoutMain = new StackLayout()
				{
					Orientation = StackOrientation.Vertical,
					HorizontalOptions = LayoutOptions.FillAndExpand,
					VerticalOptions = LayoutOptions.FillAndExpand
				};

				StackLayout stackLayoutHeader = new StackLayout()
				{
					Orientation = StackOrientation.Horizontal,
					HorizontalOptions = LayoutOptions.FillAndExpand,
					VerticalOptions = LayoutOptions.FillAndExpand
				};

				// Html text type lets the date carry markup, and its size follows the row's
				// SizeOfFont.
				Label lblDate = new Label()
				{
					TextType = TextType.Html,
					TextColor = Xamarin.Forms.Color.Black,
					HorizontalOptions = LayoutOptions.StartAndExpand,
					Margin = new Thickness(3),
					Padding = new Thickness(5),
				};

				lblDate.SetBinding(Label.TextProperty, new Binding("PublishDate"));
				lblDate.SetBinding(Label.FontSizeProperty, new Binding("SizeOfFont"));
				lblDate.LineBreakMode = LineBreakMode.WordWrap;

				Label lblDecidedOn = new Label()
				{
					TextType = TextType.Html,
					TextColor = Xamarin.Forms.Color.Black,
					HorizontalOptions = LayoutOptions.EndAndExpand,
					Margin = new Thickness(3),
					Padding = new Thickness(5),
				};

				// The decided-on label stays hidden unless the record supplied a true visibility
				// field.
				lblDecidedOn.SetBinding(Label.TextProperty, new Binding("DODText"));
				lblDecidedOn.SetBinding(Label.IsVisibleProperty, new Binding("DODTextVisible"));
				lblDecidedOn.SetBinding(Label.FontSizeProperty, new Binding("SizeOfFont"));
				lblDecidedOn.LineBreakMode = LineBreakMode.WordWrap;

				stackLayoutHeader.Children.Add(lblDate);
				stackLayoutHeader.Children.Add(lblDecidedOn);
				stackLayoutMain.Children.Add(stackLayoutHeader);

				Label lblHeadnote = new Label()
				{
					TextType = TextType.Html,
					TextColor = Xamarin.Forms.Color.Black,
					Padding = new Thickness(5),
				};

				// ClassId carries the headline id, in the same way as on the Share and Favorite
				// labels.
				lblHeadnote.SetBinding(Label.ClassIdProperty, new Binding("HeadlineId"));
				lblHeadnote.SetBinding(Label.TextProperty, new Binding("HeadnoteText"));
				lblHeadnote.SetBinding(Label.FontSizeProperty, new Binding("SizeOfFont"));

				lblHeadnote.LineBreakMode = LineBreakMode.WordWrap;

				stackLayoutMain.Children.Add(lblHeadnote);

				Grid footerCmd = new Grid()
				{
					RowSpacing = 2,
					ColumnSpacing = 5,
					Padding = new Thickness(2),
					Margin = new Thickness(0, 0, 0, 5)
				};

				// One fixed 24-unit row. Columns alternate Auto for the icons and star widths for
				// the labels, and the last label gets 1.18 shares so the full-text caption has
				// more room.
				footerCmd.RowDefinitions.Add(new RowDefinition { Height = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("24") });

				footerCmd.ColumnDefinitions.Add(new ColumnDefinition { Width = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("Auto") });
				footerCmd.ColumnDefinitions.Add(new ColumnDefinition { Width = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("*") });
				footerCmd.ColumnDefinitions.Add(new ColumnDefinition { Width = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("Auto") });
				footerCmd.ColumnDefinitions.Add(new ColumnDefinition { Width = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("*") });
				footerCmd.ColumnDefinitions.Add(new ColumnDefinition { Width = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("Auto") });
				footerCmd.ColumnDefinitions.Add(new ColumnDefinition { Width = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("1.18*") });

				ImageButton imageButton = new ImageButton()
				{
					BackgroundColor = Color.Transparent,
					CornerRadius = 1,
					Source = "share.png",
					HeightRequest = 16,
					WidthRequest = 16,
					Aspect = Aspect.AspectFit
				};

				// The icon and the label both hide with ShareVisible. Sharing runs from the
				// label's tap, which reads its ClassId as the headline id.
				imageButton.SetBinding(Label.ClassIdProperty, new Binding("HeadlineId"));
				imageButton.SetBinding(Label.IsVisibleProperty, new Binding("ShareVisible"));

				imageButton.Clicked += root.ImageButton_Clicked;

				footerCmd.Children.Add(imageButton, 0, 0);

				Label lblShare = new Label()
				{
					Text = "Share",
				};

				lblShare.SetBinding(Label.FontSizeProperty, new Binding("SizeOfFont"));

				// TapGestureRecognizerShare_Tapped looks this id up in HeadlinesItems, so the row
				// must still be in that collection.
				lblShare.SetBinding(Label.ClassIdProperty, new Binding("HeadlineId"));
				lblShare.SetBinding(Label.IsVisibleProperty, new Binding("ShareVisible"));

				TapGestureRecognizer tapGestureRecognizerShare = new TapGestureRecognizer();
				tapGestureRecognizerShare.Tapped += root.TapGestureRecognizerShare_Tapped;
				lblShare.GestureRecognizers.Add(tapGestureRecognizerShare);

				lblShare.HeightRequest = 24;
				footerCmd.Children.Add(lblShare, 1, 0);

				ImageButton imageButtonFavorites = new ImageButton()
				{
					BackgroundColor = Color.Transparent,
					CornerRadius = 1,
					Source = "heart.png",
					HeightRequest = 16,
					WidthRequest = 16,
					Aspect = Aspect.AspectFit
                };

				imageButtonFavorites.SetBinding(Label.IsVisibleProperty, new Binding("FavoriteVisible"));

				footerCmd.Children.Add(imageButtonFavorites, 2, 0);

				Label lblFavorite = new Label()
				{
                    Text = "Favorite"
				};

				// The favourite handler parses this ClassId with long.Parse.
				lblFavorite.SetBinding(Label.ClassIdProperty, new Binding("HeadlineId"));
                lblFavorite.SetBinding(Label.IsVisibleProperty, new Binding("FavoriteVisible"));

                lblFavorite.SetBinding(Label.FontSizeProperty, new Binding("SizeOfFont"));

                TapGestureRecognizer tapGestureRecognizerFavorite = new TapGestureRecognizer();
				tapGestureRecognizerFavorite.Tapped += root.TapGestureRecognizerFavorite_Tapped; ;
				lblFavorite.GestureRecognizers.Add(tapGestureRecognizerFavorite);

				footerCmd.Children.Add(lblFavorite, 3, 0);

                ImageButton imageButtonLFDoc = new ImageButton()
                {
                    CornerRadius = 1,
                    BackgroundColor = Color.Transparent,
					Source = "doc.png",
					HeightRequest = 16,
					WidthRequest = 16,
					Aspect = Aspect.AspectFit,
					HorizontalOptions = LayoutOptions.Start					
                };

				imageButtonLFDoc.SetBinding(ImageButton.IsVisibleProperty, new Binding("FullTextVisible"));

				footerCmd.Children.Add(imageButtonLFDoc, 4, 0);

				Label lblDoc = new Label()
				{
					HorizontalOptions = LayoutOptions.StartAndExpand,
					Padding = new Thickness(0, 0, 0, 5)
				};

				// ClassId gets LFDocInfo, "id-END_FIELD-url", which the full-text handler splits
				// back into the id and the URL. The caption comes from FullTextLabel.
				lblDoc.SetBinding(Label.ClassIdProperty, new Binding("LFDocInfo"));
				lblDoc.SetBinding(Label.IsVisibleProperty, new Binding("FullTextVisible"));
				lblDoc.SetBinding(Label.TextProperty, new Binding("FullTextLabel"));
				lblDoc.SetBinding(Label.FontSizeProperty, new Binding("SizeOfFont"));

				TapGestureRecognizer tapGestureRecognizerFullText = new TapGestureRecognizer();
				tapGestureRecognizerFullText.Tapped += root.TapGestureRecognizerFullText_Tapped; ;
				lblDoc.GestureRecognizers.Add(tapGestureRecognizerFullText);

				footerCmd.Children.Add(lblDoc, 5, 0);
                
                stackLayoutMain.Children.Add(footerCmd);
				frame.Content = stackLayoutMain;
				stackLayout.Children.Add(frame);

				// The list uses RecycleElement, so cells are reused for other rows. Every per-row
				// value therefore has to come from a binding, as above, rather than be set once
				// here.
				var viewCell = new ViewCell
				{
					View = stackLayout
				};

				return viewCell;
            }
        }
    }



}
