using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.Extended;

using HtmlAgilityPack;
using DorvoTix.Models;
using DorvoTix.Services;

namespace DorvoTix
{
    public partial class Headlines : ContentPage
    {
        /// <summary>
        /// Loads the package list from the service response. It returns false after showing an
        /// alert when the service answers "ERRORNET" or "ERROR", and true otherwise, even when the
        /// response holds no rows. The activity indicator is hidden on every return path.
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
            if (lStrRslt.ToString().Equals("ERRORNET")) //No internet
            {
                activityInd.IsVisible = false;
                activityInd.IsRunning = false;
                await DisplayAlert("Headlines", "No Internet", "OK");
                return false;
            }
            else if (lStrRslt.ToString().Equals("ERROR")) //Server Issue
            {
                activityInd.IsVisible = false;
                activityInd.IsRunning = false;
                await DisplayAlert("Headlines", "Server is busy. Please try again.", "OK");
                return false;
            }
            else
            {
                // Rows end with "-END_OF_RECORD-\r\n" including the CR/LF, so a response using
                // bare "\n" line endings is not split and arrives as a single row.
                // RemoveEmptyEntries drops the empty piece after the final terminator.
                lArrRows = lStrRslt.Split(lArrRowSep, StringSplitOptions.RemoveEmptyEntries);
                foreach (var lStrRow in lArrRows)
                {
                    // RemoveEmptyEntries also drops empty fields, so an empty id or name shifts
                    // the later fields left; a row with an empty name and a size yields the size
                    // as the name.
                    lArrRow = lStrRow.Split(lArrCellSep, StringSplitOptions.RemoveEmptyEntries);
                    // Rows with fewer than two fields are not skipped; each adds a placeholder
                    // pack with id 0 named "Unknown", so the pack count always equals the row
                    // count.
                    if (lArrRow.Length >= 2)
                    {
                        // A non-numeric id leaves the pack id at 0 with no error, the same id the
                        // "Unknown" placeholder uses.
                        long.TryParse(lArrRow[0], out lLngPackId);
                        lStrPackName = lArrRow[1].ToString();
                        double lDblPackSize = 0.0;
                        // The size field is optional; a missing or unparsable size stays 0.0. For
                        // example "12-END_FIELD-Basic-END_FIELD-3.5" gives id 12, name "Basic" and
                        // size 3.5.
                        if (lArrRow.Length > 2)
                        {
                            double.TryParse(lArrRow[2], out lDblPackSize);
                        }
                        // Packs are appended to m_PackDetails without clearing it, so each
                        // successful call adds the whole list again.
                        m_PackDetails.Add(new Pack(lLngPackId, lStrPackName, lDblPackSize));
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
        /// Older form of the package parser: it accepts only rows with exactly two fields, so a row
        /// carrying a third size field is stored as an "Unknown" pack with id 0.
        /// </summary>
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
            if (lStrRslt.ToString().Equals("ERRORNET")) //No internet
            {
                activityInd.IsVisible = false;
                activityInd.IsRunning = false;
                await DisplayAlert("Headlines", "No Internet", "OK");
                return false;
            }
            else if (lStrRslt.ToString().Equals("ERROR")) //Server Issue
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
                        lStrPackName = lArrRow[1].ToString();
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
        private void ApiShowDocument(string docUrl)
        {
            Navigation.PushAsync(new JudgmentPage(docUrl, m_LFDocId, m_HMLawService));
        }
        async void ToolbarItem_Clicked(object sender, EventArgs e)
        {
            m_SelectedCourt = AppConstants.AppFixedSelectedCourt;
            // Reuses the first SearchPage already on the stack so its state is kept, handing it
            // the fixed court before pushing it again.
            List<Page> oldPages = Navigation.NavigationStack.ToList().Where(p => p is SearchPage).ToList();
            if (oldPages.Count > 0)
            {
                SearchPage oldPage = (SearchPage)oldPages[0];
                oldPage.SelectedCourt = m_SelectedCourt;
                await Navigation.PushAsync(oldPage);
            }
            else
            {
                await Navigation.PushAsync(new SearchPage(m_SelectedCourt, m_HMLawService));
            }
        }
        async void ToolBarItemHome_Clicked(object sender, EventArgs e)
        {
            // On Android the current page is popped before the home page is pushed, so the stack
            // does not grow with each visit; other platforms push on top.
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
        
        async void TapGestureRecognizerFavorite_Tapped(object sender, EventArgs e)
        {
            string StrToken = "";
            var tappedLabel = (Label)sender;
            string lStrHeadLineId = tappedLabel.ClassId;
            // The label's ClassId carries the headline id; long.Parse throws if it is not numeric.
            long headlineId = long.Parse(lStrHeadLineId);
            SetUIBusy(true);
            StrToken = m_HMSysService.GetAuthenticationToken();
            // The stored token is checked with the server before saving. If it fails, the login
            // page opens with the FAVORITE route and the headline id, so the save can resume after
            // sign-in.
            var TokenRslt = await m_HMSysService.ApiVerifyToken(StrToken);
            SetUIBusy(false);
            if (TokenRslt)
            {
                long lFavId = 0;
                // The returned favourite id is parsed but not checked, so the confirmation toast
                // shows whatever the save returns.
                long.TryParse(await m_HMSysService.ApiSaveFavorite(headlineId,
                                                                  StrToken,
                                                                  AppConstants.AppSoulPushCourtName), out lFavId);
                DependencyService.Get<IMessage>().LongAlert("Marked as favorite");
            }
            else
            {
                await Navigation.PushAsync(new LoginPage(m_HMLawService, ReturningLinkRoute.FAVORITE, headlineId));
            }
        }

        void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            String lStrSubject = "";
            var subjectLabel = (Label)sender;
            if (subjectLabel.ClassId == "All")
            {
                lblAll.TextColor = m_ForeSel;
                lblAll.BackgroundColor = m_BackSel;
                DeselectOtherSubjects();
                // "NA" is the filter value meaning no subject restriction.
                m_SubjectFilter = "NA";
                LoadHeadlinesInfinite();
            }
            else
            {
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
                // When all four subjects are selected, or "All" is still highlighted, this falls
                // through to the unfiltered load rather than building a filter string.
                if (SearchInAllSubjects == false)
                {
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
                        // The Service label maps to the subject key "SCT", not its caption.
                        lStrSubject += "SCT ";
                    }
                    if (IsLabelSelected(lblRent))
                    {
                        lStrSubject += "Rent ";
                    }
                    // The filter is the selected subject keys joined with trailing spaces, e.g.
                    // Criminal and Rent give "Criminal Rent ".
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
        /// Selection state is read from the label text colour, so this and SearchInAllSubjects rely
        /// on the labels always being set to m_ForeSel or m_ForeSelNot and never to another colour.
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
        bool SearchInAllSubjects
        {
            get
            {
                // && binds tighter than ||, so this is true when all four subjects are selected or
                // when "All" is selected on its own.
                return (lblCriminal.TextColor == m_ForeSel &&
                    lblCivil.TextColor == m_ForeSel &&
                    lblService.TextColor == m_ForeSel &&
                    lblRent.TextColor == m_ForeSel ||
                    lblAll.TextColor == m_ForeSel);
            }
        }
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
        /// A label counts as selected only when its text is Color.White, so ToggleLabel agrees with
        /// the filter properties only while m_ForeSel is white.
        /// </summary>
        bool IsLabelSelected(Label testLbl)
        {
            if (testLbl.TextColor == Color.White)
            {
                return true;
            }
            return false;
        }
        void menuNormal_Clicked(object sender, EventArgs e)
        {
            // Font size is persisted as a string: "0", "15" or "25" for normal, medium and large.
            m_HMSysService.PersistFontSize("0");
            DependencyService.Get<IMessage>().LongAlert("Font size changed.");
            // Changing the font resets the subject filter to "All" and reloads the list
            // unfiltered.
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
        void btnSort_Clicked(object sender, EventArgs e)
        {
            SortDesc = !SortDesc;
            if (SortDesc)
            {
                // The icon shows the order the next tap switches to, so descending order shows the
                // ascending icon.
                btnSort.IconImageSource = "sortasc.png";
            }
            else
            {
                btnSort.IconImageSource = "sortdesc.png";
            }
            SetUIBusy(true);
            LoadHeadlinesInfinite();
        }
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
                    // "NA" marks a court filter slot as unused; the Supreme Court slot uses the
                    // key "Supreme" and the user slot the stored court name.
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
        bool CourtFilterApplied
        {
            get
            {
                return (lblUserCourt.TextColor == m_ForeSel ||                    
                    lblSC.TextColor == m_ForeSel);
            }
        }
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
                // Outside Android this page is removed after popping to root, so it is not left
                // behind on the stack.
                await Navigation.PopToRootAsync();
                Navigation.RemovePage(this);
            }
            else if (Device.RuntimePlatform == "Android")
            {
                await Navigation.PopToRootAsync();
            }
        }
        async void toolHeadnote_Clicked(object sender, System.EventArgs e)
        {
            List<Page> oldPages = Navigation.NavigationStack.ToList().Where(p => p is SearchPage).ToList();
            if (oldPages.Count > 0)
            {
                SearchPage oldPage = (SearchPage)oldPages[0];
                oldPage.SelectedCourt = m_SelectedCourt;
                // Outside Android the new SearchPage is pushed before the old pages are removed so
                // the stack never empties mid-change; on Android the current page is popped first.
                if (Device.RuntimePlatform != "Android")
                {
                    await Navigation.PushAsync(new SearchPage(m_SelectedCourt, m_HMLawService));
                    Navigation.RemovePage(oldPage);
                    Navigation.RemovePage(this);
                }
                else if (Device.RuntimePlatform == "Android")
                {
                    // PopAsync is not awaited here, so the pop and the RemovePage and PushAsync
                    // calls that follow can overlap.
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
                    Navigation.PopAsync();
                    await Navigation.PushAsync(new SearchPage(m_SelectedCourt, m_HMLawService));
                }
            }
        }
        async void toolCitation_Clicked(object sender, System.EventArgs e)
        {
            await Navigation.PushAsync(new SearchCitation(m_SelectedCourt, m_HMLawService));
        }
        async void toolNominal_Clicked(object sender, System.EventArgs e)
        {
            await Navigation.PushAsync(new SearchNominal(m_SelectedCourt, m_HMLawService));
        }
        async void toolbarReprints_Clicked(object sender, System.EventArgs e)
        {
            // Reprints require sign-in; without it the login page opens with the HOME route and
            // this page leaves the stack.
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
        async void toolbarLogin_Clicked(object sender, System.EventArgs e)
        {
            if (toolbarLogin.Text == "Login")
            {                
                await Navigation.PushAsync(new LoginPage(m_HMLawService, ReturningLinkRoute.HOME));
                // PushAsync completes once the login page is shown, not when sign-in ends, so this
                // usually still finds no token.
                SetLoginStatus();
            }
            else
            {
                m_HMSysService.LogOutUser();
                SetLoginStatus();
            }
        }
        /// <summary>
        /// When a token exists and it names a service provider that differs from the stored one,
        /// the stored provider is replaced by the token's value. An empty provider from the token
        /// leaves the stored one unchanged.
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
        void SetCourtStatus()
        {
            // An empty m_SelectedCourt means no court is chosen, and the court filter then opens
            // the court picker.
            if (Application.Current.Properties.ContainsKey("SelectedCourt") == true)
            {
                m_SelectedCourt = Application.Current.Properties["SelectedCourt"].ToString();
            }
            else
            {
                m_SelectedCourt = "";
            }

        }
    }
}
