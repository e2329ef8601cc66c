/*
 * The home screen of the app. It sets up its menu tiles, toolbar and extra grid from AppConstants
 * and the runtime platform, shows the login state in the title, and sends taps on image buttons,
 * labels and toolbar items to other pages or to the system service. The constructor casts its
 * argument to the shared service and wraps it in an MDSystemService. It also reads the selected
 * court once, and search pages receive that stored court. Login state is shown through
 * SetLoginStatus at construction and again after logout. The pricing label first downloads package
 * records into m_PackDetails and then hands that list to the package page.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using DorvoTix.Services;
using DorvoTix.Models;

namespace DorvoTix
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HomePage : ContentPage
    {
        /// <summary>
        /// Bindable backing stores for the three page colours. Each defaults to default(Color), and
        /// the constructor then overwrites all three with AppConstants values or white.
        /// </summary>
        public static readonly BindableProperty DarkColorProperty =
            BindableProperty.Create(
                propertyName: "DarkColor",
                returnType: typeof(Color),
                declaringType: typeof(HomePage),
                defaultValue: default(Color));

        public static readonly BindableProperty LightColorProperty =
            BindableProperty.Create(
                propertyName: "LightColor",
                returnType: typeof(Color),
                declaringType: typeof(HomePage),
                defaultValue: default(Color));

        public static readonly BindableProperty OutlineColorProperty =
            BindableProperty.Create(
                propertyName: "OutlineColor",
                returnType: typeof(Color),
                declaringType: typeof(HomePage),
                defaultValue: default(Color));

        /// <summary>
        /// Reads and writes go through OutlineColorProperty rather than a field, so changes pass
        /// through the bindable property system and raise change notifications for anything bound
        /// to them.
        /// </summary>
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
        /// Built in the constructor from m_HMLawService. It supplies login state, the selected
        /// court, the service provider, phone calls and the package download.
        /// </summary>
        MDSystemService m_HMSysService;
        /// <summary>
        /// Passed on unchanged to the pages pushed from here, except the help and settings pages,
        /// which take no arguments.
        /// </summary>
        JalvaNoService m_HMLawService;
        /// <summary>
        /// Read once at the end of the constructor and not refreshed later. Search, citation and
        /// nominal pages and any existing SearchPage receive this value.
        /// </summary>
        string m_SelectedCourt = "";
        /// <summary>
        /// The same list instance is cleared and refilled by FetchPackageDetails and then passed to
        /// PackagePage on each pricing tap.
        /// </summary>
        List<Pack> m_PackDetails = new List<Pack>();

        /// <summary>
        /// The argument must be an JalvaNoService, or the cast throws. SetLoginStatus needs
        /// m_HMSysService, so the service has to be created before that call.
        /// </summary>
        public HomePage(object jalvaNo)
        {
            // Must run before the rest of the constructor, which uses XAML-created elements such
            // as toolbarPdfFolder, the menu rows, gridExtra and imgHomePage.
            InitializeComponent();

            m_HMLawService = (JalvaNoService)jalvaNo;
            m_HMSysService = new MDSystemService(m_HMLawService);

            DarkColor = AppConstants.TitleBarBackgroundColor;
            LightColor = Color.White;
            OutlineColor = AppConstants.BorderOutlineColor;

            // Sets the login toolbar text and the page title from the stored authentication token,
            // and may persist a changed service provider.
            SetLoginStatus();

            // The PDF folder item is removed on iOS, and its handler only acts on Android.
            if (Device.RuntimePlatform == "iOS")
            {
                ToolbarItems.Remove(toolbarPdfFolder);
            }

            // The visible tiles depend on the court name. "SUPREME" shows the frequent, important
            // and leading rows and hides articles, bare acts, current topics and back-to-school.
            // "CIVIL", "CRIMINAL" and "SCT" hide the three rows and show articles, bare acts and
            // back-to-school. Any other name shows articles, current topics and back-to-school.
            if (AppConstants.AppSoulPushCourtName == "SUPREME")
            {
                mnuFrequentRow.IsVisible = true;
                mnuImportantRow.IsVisible = true;
                mnuLeadingRow.IsVisible = true;
                mnuArticle.IsVisible = false;
                mnuBareActs.IsVisible = false;
                mnuCurrentTopics.IsVisible = false;
                mnuBts.IsVisible = false;
            }
            else if(AppConstants.AppSoulPushCourtName == "CIVIL" ||
                AppConstants.AppSoulPushCourtName == "CRIMINAL" ||
                AppConstants.AppSoulPushCourtName == "SCT")
            {
                mnuFrequentRow.IsVisible = false;
                mnuImportantRow.IsVisible = false;
                mnuLeadingRow.IsVisible = false;

                mnuArticle.IsVisible = true;
                mnuCurrentTopics.IsVisible = false;
                mnuBareActs.IsVisible = true;
                mnuBts.IsVisible = true;
            }
            else
            {
                mnuFrequentRow.IsVisible = false;
                mnuImportantRow.IsVisible = false;
                mnuLeadingRow.IsVisible = false;

                mnuArticle.IsVisible = true;
                mnuCurrentTopics.IsVisible = true;
                mnuBareActs.IsVisible = false;
                mnuBts.IsVisible = true;
            }

            // Resets the shared IsFirstTimeExploring flag to true each time a home page is built.
            AppConstants.IsFirstTimeExploring = true;
            imgHomePage.Source = AppConstants.AppHomePageImage;

            // When the court grid is turned off, the court and tribunal frames are hidden and
            // their first two columns are set to width 0, so the remaining columns take that
            // space.
            if (!AppConstants.CourtGridVisible)
            {
                fraCourt.IsVisible = false;
                fraTribunal.IsVisible = false;
                gridExtra.ColumnDefinitions[0].Width = 0;
                gridExtra.ColumnDefinitions[1].Width = 0;
            }

            // On iOS the third column of gridExtra is also collapsed, independent of the court
            // grid setting.
            if (Device.RuntimePlatform == "iOS")
            {
                gridExtra.ColumnDefinitions[2].Width = 0;
            }

            // On iOS these toolbar items are removed, so their click handlers below can only be
            // reached on other platforms.
            if (Device.RuntimePlatform == "iOS")
            {
                ToolbarItems.Remove(toolRecent);
                ToolbarItems.Remove(toolHeadnote);
                ToolbarItems.Remove(toolCitation);
                ToolbarItems.Remove(toolNominal);
                ToolbarItems.Remove(toolbarPdfFolder);
                ToolbarItems.Remove(toolbarAboutLR);
            }

            // The advertisement image is fetched from a remote address with caching disabled, so
            // each new home page downloads it again rather than showing a stored copy.
            imgAdvt.Source = new UriImageSource
            {
                Uri = new Uri("https://www.publisher.example/megadigest/img/advt.jpg"),
                CachingEnabled = false,
            };

            // Read after SetLoginStatus, so this court value is the one used by every search
            // opened from this page instance.
            m_SelectedCourt = m_HMSysService.GetSelectedCourt();
        }

        /// <summary>
        /// Dispatches on the ClassId of the tapped ImageButton, and an unmatched ClassId does
        /// nothing. Setting Scale back to 1 undoes the shrink applied in ImageButton_Pressed.
        /// </summary>
        async void ImageButton_Clicked(object sender, EventArgs e)
        {
            ImageButton imgButton = (ImageButton)sender;
            imgButton.Scale = 1;

            string id = imgButton.ClassId;
            string URL = "";

            switch (id)
            {
                case "headlines":
                    // If a Headlines page is already on the stack, its login status is refreshed
                    // before returning to the root, so a login or logout made here shows there.
                    var detail = Navigation.NavigationStack.Where(p => p is Headlines).ToList();
                    if (detail.Count > 0)
                    {
                        Headlines oldPage = (Headlines)detail[0];
                        oldPage.SetLoginStatus();
                    }

                    // Outside Android this page is also removed after popping to the root, if it
                    // is still on the stack. On Android only the pop is done.
                    if (Device.RuntimePlatform != "Android")
                    {
                        await Navigation.PopToRootAsync();
                        if (Navigation.NavigationStack.Contains(this))
                            Navigation.RemovePage(this);
                    }
                    else
                    {
                        await Navigation.PopToRootAsync();
                    }

                    break;

                case "backvol":
                    // Replaces any existing SearchPage with a new one for the stored court.
                    // Outside Android, the new page is pushed first and then the old SearchPage
                    // and this page are removed. On Android, this page is popped, the old one is
                    // removed and the new one is pushed. For example, a stack of [Headlines,
                    // SearchPage, HomePage] ends as [Headlines, new SearchPage].
                    var SearchDetail = Navigation.NavigationStack.Where(p => p is SearchPage).ToList();
                    if (SearchDetail.Count > 0)
                    {
                        SearchPage oldPage = (SearchPage)SearchDetail[0];
                        // The old SearchPage is given the stored court before it is taken off the
                        // stack.
                        oldPage.SelectedCourt = m_SelectedCourt;

                        if (Device.RuntimePlatform != "Android")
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
                        // With no SearchPage on the stack, the new search page takes this page's
                        // place.
                        if (Device.RuntimePlatform != "Android")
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
                    break;

                case "articles":
                    // Articles, current topics and the publisher tile all open a JudgmentPage at a
                    // fixed web address.
                    URL = "https://blog.publisher.example/blog-right-sidebar/";
                    if (Device.RuntimePlatform != "Android")
                    {
                        await Navigation.PushAsync(new JudgmentPage(URL, m_HMLawService), true);
                    }
                    else
                    {
                        await Navigation.PushAsync(new JudgmentPage(URL, m_HMLawService), true);
                    }

                    break;

                case "bareacts":
                    if (Device.RuntimePlatform != "Android")
                    {
                        await Navigation.PushAsync(new BareActPage(m_HMLawService), true);
                    }
                    else
                    {
                        await Navigation.PushAsync(new BareActPage(m_HMLawService), true);
                    }

                    break;

                // The leading, important and frequent tiles are only made visible for the
                // "SUPREME" court name.
                case "leading":
                    await Navigation.PushAsync(new LeadingPage(m_HMLawService), true);

                    break;

                case "important":
                    await Navigation.PushAsync(new ImportantPage(m_HMLawService), true);

                    break;

                case "frequent":
                    await Navigation.PushAsync(new FrequentPage(m_HMLawService), true);

                    break;

                case "totaldigest":
                    if (Device.RuntimePlatform != "Android")
                    {
                        await Navigation.PushAsync(new TotalDigestPage(m_HMLawService), true);
                    }
                    else
                    {
                        await Navigation.PushAsync(new TotalDigestPage(m_HMLawService), true);
                    }
                    break;

                case "backtoschool":
                    if (Device.RuntimePlatform != "Android")
                    {
                        await Navigation.PushAsync(new BTSPage(m_HMLawService), true);
                    }
                    else
                    {
                        await Navigation.PushAsync(new BTSPage(m_HMLawService), true);
                    }
                    break;

                case "favorites":
                    if (Device.RuntimePlatform != "Android")
                    {
                        await Navigation.PushAsync(new FavoritesPage(m_HMLawService), true);
                    }
                    else
                    {
                        await Navigation.PushAsync(new FavoritesPage(m_HMLawService), true);
                    }
                    break;

                case "currenttopics":
                    URL = "https://blog.publisher.example/current-topics";
                    if (Device.RuntimePlatform != "Android")
                    {
                        await Navigation.PushAsync(new JudgmentPage(URL, m_HMLawService), true);
                    }
                    else
                    {
                        await Navigation.PushAsync(new JudgmentPage(URL, m_HMLawService), true);
                    }

                    break;

                case "megadigest":
                    // Android gets a package identifier and iOS a store link. On any other
                    // platform URL stays "" when passed to Launch.
                    if (Device.RuntimePlatform == "Android")
                    {
                        URL = "com.example.megadigest";
                    }
                    else if (Device.RuntimePlatform == "iOS")
                    {
                        URL = "https://apps.apple.com/us/app/mega-digest-of-indian-law/idAPP_STORE_ID";
                    }

                    // Resolved through DependencyService, so each platform supplies its own
                    // implementation of Launch and LaunchFileManager.
                    IOpenAppService appOpen = DependencyService.Get<IOpenAppService>();
                    if (Device.RuntimePlatform != "Android")
                    {
                        appOpen.Launch(URL);
                    }
                    else
                    {
                        appOpen.Launch(URL);
                    }

                    break;

                case "citationsearch":
                    // Citation and nominal search both start from the court read in the
                    // constructor.
                    await Navigation.PushAsync(new SearchCitation(m_SelectedCourt, m_HMLawService));
                    break;

                case "nominalsearch":
                    await Navigation.PushAsync(new SearchNominal(m_SelectedCourt, m_HMLawService));
                    break;

                case "jalvano":
                    URL = "https://www.publisher.example/";
                    if (Device.RuntimePlatform != "Android")
                    {
                        await Navigation.PushAsync(new JudgmentPage(URL, m_HMLawService), true);
                    }
                    else
                    {
                        await Navigation.PushAsync(new JudgmentPage(URL, m_HMLawService), true);
                    }
                    break;
            }
        }

        /// <summary>
        /// Shrinks the button as press feedback. Clicked or a scroll of scrView sets it back to
        /// full size.
        /// </summary>
        void ImageButton_Pressed(object sender, EventArgs e)
        {
            ImageButton imgButton = (ImageButton)sender;
            imgButton.Scale = 0.8;
        }

        void ImageButton_Released(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// A press that turns into a scroll may never raise Clicked, so every tile in gridMenu is
        /// reset to full size here. The cast requires each child of gridMenu to be an ImageButton,
        /// or it throws InvalidCastException.
        /// </summary>
        void scrView_Scrolled(object sender, ScrolledEventArgs e)
        {
            foreach (var item in gridMenu.Children)
            {
                ImageButton imgButton = (ImageButton)item;
                imgButton.Scale = 1;
            }
        }

        async void imgWhatsapp_Clicked(object sender, EventArgs e)
        {
            // Builds a chat link that prefills the message text with the app display name and
            // opens it in the system browser.
            string URL = "https://wa.me/910000000000?text=" + AppConstants.AppDisplayName;
            if (Device.RuntimePlatform != "Android")
            {
                await Browser.OpenAsync(URL, BrowserLaunchMode.SystemPreferred);
            }
            else
            {
                await Browser.OpenAsync(URL, BrowserLaunchMode.SystemPreferred);
            }
        }

        async void TapGestureRecognizerExtra_Tapped(object sender, EventArgs e)
        {
            // Dispatches on the ClassId of the tapped label. "Purchase" and any unlisted ClassId
            // do nothing.
            var selLabel = sender as Label;
            if (selLabel.ClassId == "Pricing")
            {
                // The result of the fetch is not checked. After an error alert, the package page
                // still opens with the list as it was before the fetch.
                await FetchPackageDetails();
                await Navigation.PushAsync(new PackagePage(m_PackDetails, m_HMLawService));
            }
            else if (selLabel.ClassId == "Court")
            {
                await Navigation.PushAsync(new CourtsPage(m_HMLawService));
            }
            else if (selLabel.ClassId == "Tribunal")
            {
                await Navigation.PushAsync(new TribunalPage(m_HMLawService));
            }
            else if (selLabel.ClassId == "Purchase")
            {
            }
            else if (selLabel.ClassId == "Help")
            {
                await Navigation.PushAsync(new HelpPage());
            }
            else if (selLabel.ClassId == "Service")
            {
                // An empty stored service provider falls back to the fixed helpline number.
                // Otherwise the stored provider value is dialled.
                string strServiceProvider = m_HMSysService.GetServiceProvider();
                if (strServiceProvider == "")
                {
                    m_HMSysService.PlacePhoneCall("+910000000001");
                }
                else
                {
                    m_HMSysService.PlacePhoneCall(strServiceProvider);
                }
            }
            else if (selLabel.ClassId == "Helpline")
            {
                m_HMSysService.PlacePhoneCall("+910000000001");
            }
        }

        // *** Place a telephone call ***
        public void PlacePhoneCall(string number)
        {
            try
            {
                // Any exception from the dialer is caught and dropped, so a failed call leaves the
                // page unchanged and shows no message.
                PhoneDialer.Open(number);
            }
            catch (ArgumentNullException anEx)
            {
                // Number was null or white space
            }
            catch (FeatureNotSupportedException ex)
            {
                // Phone Dialer is not supported on this device.
            }
            catch (Exception ex)
            {
                // Other error has occurred.
            }
        }

        /// <summary>
        /// Downloads the package list and refills m_PackDetails with its records. The body is split
        /// into records on "-END_OF_RECORD-\r\n" and each record into fields on "-END_FIELD-";
        /// empty pieces are dropped at both levels. The list is cleared once a reply arrives, so
        /// each visit shows each package once. Returns false only for the two error replies.
        /// </summary>
        private async Task<bool> FetchPackageDetails()
        {
            string strJsonData = "";

            string[] separator = { "-END_OF_RECORD-\r\n" };
            string[] separator1 = { "-END_FIELD-" };

            long lPackId = 0;
            string strPackName = "";
            double dCost = 0;

            // The activity indicator stays visible for the download and is hidden again on each of
            // the three return paths.
            activityInd.IsVisible = true;
            activityInd.IsRunning = true;
            strJsonData = await m_HMSysService.ApiFetchPackageDetails();
            // The service returns "ERRORNET" or "ERROR" as whole-body sentinels. Both leave
            // m_PackDetails untouched because the Clear below has not yet run.
            if (strJsonData.Equals("ERRORNET"))
            {
                activityInd.IsVisible = false;
                activityInd.IsRunning = false;
                await DisplayAlert("Headlines", "No Internet", "OK");
                return false;
            }
            if (strJsonData.Equals("ERROR"))
            {
                activityInd.IsVisible = false;
                activityInd.IsRunning = false;
                await DisplayAlert("Headlines", "Server is busy. Please try again.", "OK");
                return false;
            }

            m_PackDetails.Clear();
            string[] records = strJsonData.Split(separator, StringSplitOptions.RemoveEmptyEntries);
            foreach (string record in records)
            {
                string[] fields = record.Split(separator1, StringSplitOptions.RemoveEmptyEntries);

                // A record with fewer than three fields still adds a Pack(0, "Unknown") entry, so
                // the package page shows one row per record. Fields after the third are ignored.
                if (fields.Length >= 3)
                {
                    // TryParse sets the out value to 0 when parsing fails, so a bad id or cost
                    // becomes 0 rather than keeping the previous record's value. For example,
                    // "12-END_FIELD-Gold-END_FIELD-499.5" gives Pack(12, "Gold", 499.5), while
                    // "x-END_FIELD-Gold-END_FIELD-y" gives Pack(0, "Gold", 0).
                    long.TryParse(fields[0], out lPackId);

                    strPackName = fields[1];

                    double.TryParse(fields[2], out dCost);

                    m_PackDetails.Add(new Pack(lPackId, strPackName, dCost));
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

        async void toolbarAccount_Clicked(object sender, EventArgs e)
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

        async void toolbarSettings_Clicked(object sender, EventArgs e)
        {
            // The settings page is the only toolbar target created without the shared service.
            await Navigation.PushAsync(new SettingsPage(), true);
        }

        async void toolbarAboutLR_Clicked(object sender, EventArgs e)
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
        /// Does the same stack handling as the "headlines" tile but does not refresh an existing
        /// Headlines page.
        /// </summary>
        async void toolRecent_Clicked(object sender, EventArgs e)
        {
            if (Device.RuntimePlatform != "Android")
            {
                await Navigation.PopToRootAsync();
                if (Navigation.NavigationStack.Contains(this))
                    Navigation.RemovePage(this);
            }
            else
            {
                await Navigation.PopToRootAsync();
            }
        }

        /// <summary>
        /// Uses the same replacement steps as the "backvol" tile, so the stack ends with a single
        /// SearchPage for the stored court.
        /// </summary>
        async void toolHeadnote_Clicked(object sender, EventArgs e)
        {
            var detail = Navigation.NavigationStack.Where(p => p is SearchPage).ToList();
            if (detail.Count > 0)
            {
                SearchPage oldPage = (SearchPage)detail[0];
                oldPage.SelectedCourt = m_SelectedCourt;

                if (Device.RuntimePlatform != "Android")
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
                if (Device.RuntimePlatform != "Android")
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

        async void toolCitation_Clicked(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new SearchCitation(m_SelectedCourt, m_HMLawService));
        }

        async void toolNominal_Clicked(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new SearchNominal(m_SelectedCourt, m_HMLawService));
        }

        async void toolbarReprints_Clicked(object sender, EventArgs e)
        {
            // Reprints open only for an authenticated user. Otherwise a LoginPage that returns to
            // the home route takes this page's place on the stack.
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
            else
            {
                if (Device.RuntimePlatform != "Android")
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

        async void toolbarArticles_Clicked(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new ArticlesPage(m_HMLawService), true);
        }

        void toolbarPdfFolder_Clicked(object sender, EventArgs e)
        {
            // Acts only on Android. On iOS the item has already been removed from the toolbar.
            if (Device.RuntimePlatform == "Android")
            {
                IOpenAppService appOpen = DependencyService.Get<IOpenAppService>();
                appOpen.LaunchFileManager();
            }
        }

        async void toolbarService_Clicked(object sender, EventArgs e)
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

        async void toolbarLogin_Clicked(object sender, EventArgs e)
        {
            // The toolbar text set by SetLoginStatus acts as the login state. "Login" replaces
            // this page with a LoginPage. Any other text logs out and refreshes the toolbar text
            // and title in place.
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
        /// A non-empty token means logged in. The provider decoded from the token is persisted only
        /// when it is non-empty and differs from the stored one. For example, stored "A" with token
        /// provider "B" saves "B", while a token provider of "" keeps "A". The title then greets
        /// the stored full name.
        /// </summary>
        void SetLoginStatus()
        {
            string strAuthToken = m_HMSysService.GetAuthenticationToken();
            string strLoggedInUserFullName = m_HMSysService.GetLoggedInUserFullName();

            if (!string.IsNullOrEmpty(strAuthToken))
            {
                string strProvider = m_HMSysService.GetServiceProviderFromAuthToken();
                string strOldProvider = m_HMSysService.GetServiceProvider();
                if (strProvider != "" && !strProvider.Equals(strOldProvider))
                {
                    m_HMSysService.PersistServiceProvider(strProvider);
                }

                toolbarLogin.Text = "Log Out";
                Title = "Hi! " + strLoggedInUserFullName;
            }
            else
            {
                toolbarLogin.Text = "Login";
                Title = "Please Login";
            }
        }
    }
}
