using System;
using System.Linq;
using Xamarin.Forms;
using DorvoTix.Services;
using DorvoTix.Models;

namespace DorvoTix
{
    public partial class SearchPage : ContentPage
    {
        /// <summary>
        /// Tapping "All" selects it and clears every subject. Tapping any other subject toggles it,
        /// and "All" is then shown as selected only when no subject remains selected.
        /// </summary>
        void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            Label selLabel = sender as Label;

            if (selLabel.ClassId == "All")
            {
                lblAll.TextColor = m_ForeSel;
                lblAll.BackgroundColor = m_BackSel;
                DeselectOtherSubjects();

                return;
            }

            ToggleLabel(selLabel);

            if (SubjectFilterApplied)
            {
                lblAll.TextColor = m_ForeSelNot;
                lblAll.BackgroundColor = m_BackSelNot;
            }
            else
            {
                lblAll.TextColor = m_ForeSel;
                lblAll.BackgroundColor = m_BackSel;
            }
        }

        /// <summary>
        /// Works like the subject handler. The exception is that the user court and the state
        /// tribunal labels open a picker page instead of toggling when no court or tribunal has
        /// been chosen yet.
        /// </summary>
        void TapGestureRecognizerCourt_Tapped(object sender, EventArgs e)
        {
            Label selLabel = sender as Label;

            if (selLabel.ClassId == "All")
            {
                lblAllCourts.TextColor = m_ForeSel;
                lblAllCourts.BackgroundColor = m_BackSel;
                DeselectOtherCourts();
                return;
            }
            else if (selLabel.ClassId == "UserCourt" && SelectedCourt == "")
            {
                Navigation.PushAsync(new CourtsPage(m_HMLawService));
                return;
            }
            else if (selLabel.ClassId == "StateTrib" && SelectedTribunal == "")
            {
                Navigation.PushAsync(new TribunalPage(m_HMLawService));
                return;
            }

            ToggleLabel(selLabel);

            if (CourtFilterApplied)
            {
                lblAllCourts.TextColor = m_ForeSelNot;
                lblAllCourts.BackgroundColor = m_BackSelNot;
            }
            else
            {
                lblAllCourts.TextColor = m_ForeSel;
                lblAllCourts.BackgroundColor = m_BackSel;
            }
        }

        /// <summary>
        /// Whether a label is selected is held only in its colours. This check compares TextColor
        /// with Color.White, so m_ForeSel must be white for ToggleLabel to work.
        /// </summary>
        bool IsLabelSelected(Label testLbl)
        {
            if (testLbl.TextColor == Color.White)
                return true;

            return false;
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
        /// Marks all four subject labels as selected. This does not change "All".
        /// </summary>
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
        /// Clears all four court labels. The "All" courts label is set by the caller.
        /// </summary>
        void DeselectOtherCourts()
        {
            lblUserCourt.TextColor = m_ForeSelNot;
            lblSC.TextColor = m_ForeSelNot;
            lblNationalTribunal.TextColor = m_ForeSelNot;
            lblStateTribunal.TextColor = m_ForeSelNot;

            lblUserCourt.BackgroundColor = m_BackSelNot;
            lblSC.BackgroundColor = m_BackSelNot;
            lblNationalTribunal.BackgroundColor = m_BackSelNot;
            lblStateTribunal.BackgroundColor = m_BackSelNot;
        }

        /// <summary>
        /// True when at least one subject label, not counting "All", has the selected colour.
        /// </summary>
        bool SubjectFilterApplied
        {
            get
            {
                return (lblCriminal.TextColor == m_ForeSel || lblCivil.TextColor == m_ForeSel ||
                    lblService.TextColor == m_ForeSel || lblRent.TextColor == m_ForeSel);
            }
        }

        /// <summary>
        /// True when all four subject labels are selected, or when "All" is selected.
        /// </summary>
        bool SearchInAllSubjects
        {
            get
            {
                return ((lblCriminal.TextColor == m_ForeSel && lblCivil.TextColor == m_ForeSel &&
                    lblService.TextColor == m_ForeSel && lblRent.TextColor == m_ForeSel) ||
                    lblAll.TextColor == m_ForeSel);
            }
        }

        bool CourtFilterApplied
        {
            get
            {
                return (lblUserCourt.TextColor == m_ForeSel || lblSC.TextColor == m_ForeSel ||
                    lblStateTribunal.TextColor == m_ForeSel || lblNationalTribunal.TextColor == m_ForeSel);
            }
        }

        void ToolbarItem_Clicked_Help(object sender, EventArgs e)
        {
            Navigation.PushAsync(new HelpPage());
        }

        void toolBarCitation_Clicked(object sender, EventArgs e)
        {
            Navigation.PushAsync(new SearchCitation(m_SelectedCourt, m_HMLawService));
        }

        void toolBarNominal_Clicked(object sender, EventArgs e)
        {
            Navigation.PushAsync(new SearchNominal(m_SelectedCourt, m_HMLawService));
        }

        void menuChangeCourt_Clicked(object sender, EventArgs e)
        {
            Navigation.PushAsync(new CourtsPage(m_HMLawService));
        }
        
        void menuChangeTribunal_Clicked(object sender, EventArgs e)
        {
            Navigation.PushAsync(new TribunalPage(m_HMLawService));
        }

        async void toolbarAccount_Clicked(object sender, EventArgs e)
        {
            if (Device.RuntimePlatform != Device.Android)
            {
                await Navigation.PushAsync(new MyAccount(m_HMLawService));
            }
            else
            {
                await Navigation.PushAsync(new MyAccount(m_HMLawService));
            }
        }

        async void toolbarAboutLR_Clicked(object sender, EventArgs e)
        {
            if (Device.RuntimePlatform != Device.Android)
            {
                await Navigation.PushAsync(new About(m_HMLawService));
            }
            else
            {
                await Navigation.PushAsync(new About(m_HMLawService));
            }
        }

        async void toolRecent_Clicked(object sender, EventArgs e)
        {
            // Outside Android this page is also removed after popping to root, in case it is still
            // on the stack. On Android the pop to root is enough.
            if (Device.RuntimePlatform != Device.Android)
            {
                await Navigation.PopToRootAsync();
                Navigation.RemovePage(this);
            }
            else
            {
                await Navigation.PopToRootAsync();
            }
        }

        /// <summary>
        /// Rebuilds this search page with the current court. If an earlier SearchPage is on the
        /// stack, its SelectedCourt is updated before it is removed, so the stack is left holding
        /// only the fresh copy.
        /// </summary>
        async void toolHeadnote_Clicked(object sender, EventArgs e)
        {
            var pages = Navigation.NavigationStack.Where(p => p is SearchPage).ToList();
            // refresh page
            if (pages.Count > 0)
            {
                SearchPage oldPage = (SearchPage)pages[0];
                oldPage.SelectedCourt = m_SelectedCourt;

                if (Device.RuntimePlatform != Device.Android)
                {
                    // Outside Android the new page is pushed before the old ones are removed, so
                    // the stack is never empty while it is being rebuilt.
                    await Navigation.PushAsync(new SearchPage(m_SelectedCourt, m_HMLawService));
                    Navigation.RemovePage(oldPage);
                    Navigation.RemovePage(this);
                }
                else
                {
                    // On Android this page is popped first, without waiting for the pop to finish,
                    // and the new page is pushed afterwards. The order of pop, remove and push
                    // matters here.
                    Navigation.PopAsync();
                    Navigation.RemovePage(oldPage);
                    await Navigation.PushAsync(new SearchPage(m_SelectedCourt, m_HMLawService));
                }
            }
            // create a new page
            else
            {
                if (Device.RuntimePlatform != Device.Android)
                {
                    await Navigation.PushAsync(new SearchPage(m_SelectedCourt, m_HMLawService));
                    Navigation.RemovePage(this);
                }
                else
                {
                    // The pop is not awaited, so the push that follows can start while it is still
                    // running.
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
            if (m_HMSysService.IsUserAuthenticated() == true)
            {
                if (Device.RuntimePlatform != Device.Android)
                {
                    await Navigation.PushAsync(new ReprintPage(m_HMLawService));
                }
                else
                {
                    await Navigation.PushAsync(new ReprintPage(m_HMLawService));
                }
            }
            else
            {
                if (Device.RuntimePlatform != Device.Android)
                {
                    // Removing this page after pushing the login page keeps only one search page
                    // on the stack. LoginPage is given ReturningLinkRoute.HOME as its return
                    // route.
                    await Navigation.PushAsync(new LoginPage(m_HMLawService, ReturningLinkRoute.HOME));
                    Navigation.RemovePage(this);
                }
                else
                {
                    // On Android this page is popped first, then the login page is pushed in its
                    // place.
                    Navigation.PopAsync();
                    await Navigation.PushAsync(new LoginPage(m_HMLawService, ReturningLinkRoute.HOME));
                }
            }
        }

        /// <summary>
        /// Opening the file manager is only done on Android. On other platforms the tap does
        /// nothing.
        /// </summary>
        void toolbarPdfFolder_Clicked(object sender, EventArgs e)
        {
            switch (Device.RuntimePlatform)
            {
                case Device.Android:
                    DependencyService.Get<IOpenAppService>().LaunchFileManager();
                    break;
                default:
                    break;
            };
        }

        async void toolbarService_Clicked(object sender, EventArgs e)
        {
            if (Device.RuntimePlatform != Device.Android)
            {
                await Navigation.PushAsync(new ServicePage(m_HMLawService));
            }
            else
            {
                await Navigation.PushAsync(new ServicePage(m_HMLawService));
            }
        }

        async void toolbarLogin_Clicked(object sender, EventArgs e)
        {
            // The login state is read from the button's own caption, so the text set in
            // SetLoginStatus must match "Login" exactly.
            if (toolbarLogin.Text == "Login")
            {
                await Navigation.PushAsync(new LoginPage(m_HMLawService, ReturningLinkRoute.HOME));
                Navigation.RemovePage(this);
            }
            else
            {
                // After logging out, SetLoginStatus reads the token again and relabels the button
                // to "Login".
                m_HMSysService.LogOutUser();
                SetLoginStatus();
            }
        }

        void SetLoginStatus()
        {
            string authtoken = m_HMSysService.GetAuthenticationToken();
            string fullname = m_HMSysService.GetLoggedInUserFullName();

            if (!String.IsNullOrEmpty(authtoken))
            {
                //get service provider from auth token and set it within the application as well as the persister
                string serviceProvider = m_HMSysService.GetServiceProviderFromAuthToken();
                string persisterServiceProvider = m_HMSysService.GetServiceProvider();
                // The provider taken from the token is persisted only when it is non-empty and
                // differs from the stored one, which avoids writing the same value again.
                if (serviceProvider != "" && !serviceProvider.Equals(persisterServiceProvider))
                {
                    m_HMSysService.PersistServiceProvider(serviceProvider);
                }
                toolbarLogin.Text = "Log Out";
            }
            else
            {
                toolbarLogin.Text = "Login";
            }
        }

        //Get Court from Properties
        void SetCourtStatus()
        {
            if (Application.Current.Properties.ContainsKey("SelectedCourt"))
                m_SelectedCourt = Application.Current.Properties["SelectedCourt"].ToString();
            else
            {
                m_SelectedCourt = "";
            }
        }

    }
}
