/*
 * Shows courts as image buttons and returns the chosen one to the pages beneath it. A tap saves
 * the button's ClassId in application properties, copies it to the first SearchPage, SearchNominal
 * and Headlines found in the navigation stack, and then pops this page. Pressing a button shrinks
 * it, and the tap or any scroll restores its size.
 */
using System;
using System.Linq;

using DorvoTix.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DorvoTix
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CourtsPage : ContentPage
    {
		/// <summary>
		/// The one-argument constructor replaces this default instance with one built from the
		/// passed service.
		/// </summary>
		MDSystemService m_HMSysService = new MDSystemService();
		JalvaNoService m_HMLawService;
        string m_SelectedCourt = "";

        public CourtsPage()
        {
            InitializeComponent();
        }

        public CourtsPage(object jalvaNo)
        {
            InitializeComponent();

            // The cast throws InvalidCastException unless the argument is a JalvaNoService.
            m_HMLawService = (JalvaNoService)jalvaNo;
            m_HMSysService = new MDSystemService(m_HMLawService);
        }

        private async void ImageButton_Clicked(object sender, EventArgs e)
        {
            var cImageButton = (ImageButton)sender;
            // Undoes the shrink applied in ImageButton_Pressed.
            cImageButton.Scale = 1.0;

            m_SelectedCourt = cImageButton.ClassId;

            // While the flag is set, Company and Consumer taps save nothing and leave the page
            // open.
            if (AppConstants.TribunalLabelVisible && (m_SelectedCourt == "Company" || m_SelectedCourt == "Consumer"))
            {
                return;
            }

            Application.Current.Properties["SelectedCourt"] = m_SelectedCourt;
            await Application.Current.SavePropertiesAsync();

			// Only the first page of each type in the stack receives the selection.
			var cSearchPages = Navigation.NavigationStack.Where(p => p is SearchPage).ToList();
			var cSearchPagesNominal = Navigation.NavigationStack.Where(p => p is SearchNominal).ToList();
			var cHeadlinePages = Navigation.NavigationStack.Where(p => p is Headlines).ToList();
            if (cSearchPages.Count > 0)
                ((SearchPage)cSearchPages[0]).SelectedCourt = m_SelectedCourt;

            if (cSearchPagesNominal.Count > 0)
                ((SearchNominal)cSearchPagesNominal[0]).SelectedCourt = m_SelectedCourt;

            if (cHeadlinePages.Count > 0)
                ((Headlines)cHeadlinePages[0]).SelectedCourt = m_SelectedCourt;

            await Navigation.PopAsync();
        }

        void ImageButton_Pressed(object sender, EventArgs e)
        {
            ((ImageButton)sender).Scale = 0.8;
        }

        void ImageButton_Released(object sender, EventArgs e)
        {
        }

        void scrView_Scrolled(object sender, ScrolledEventArgs e)
        {
            // Every child is cast to ImageButton, so any other child type would throw here.
            foreach (View nChild in gridCourts.Children)
            {
                ((ImageButton)nChild).Scale = 1.0;
            }
        }
    }
}
