/*
 * Shows the app's about text, loaded from a remote service two seconds after the page is built.
 * The constructor wraps the service object it is given in a system service and schedules one
 * delayed fetch. The fetch marks the page busy and waits for the about text. It fills the heading,
 * body label and logo only when text comes back, then clears the busy state.
 */
using DorvoTix.Models;
using DorvoTix.Services;
using System;
using System.Collections.ObjectModel;
using System.Net.NetworkInformation;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Extended;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.Xaml;

namespace DorvoTix
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class About : ContentPage
    {
        private MDSystemService m_HMSysService;
        private JalvaNoService m_HMLawService;
        private long m_CashPoints;
        private int m_Matches = 0;
        private string m_HitContent;
        public InfiniteScrollCollection<Headnote> HeadlinesItems { get; }
        bool m_CouponVerificationPending = true;
        string m_DiscountCardValidity = "";
        private ObservableCollection<Headnote> m_HeadNotes = new ObservableCollection<Headnote>();
        private bool _isFetching;
        public bool IsFetching
        {
            get => _isFetching;
            set
            {
                _isFetching = value;
                OnPropertyChanged(nameof(IsFetching));
            }
        }

        /// <summary>
        /// jalvaNo must be a JalvaNoService, otherwise the cast throws InvalidCastException.
        /// </summary>
        public About(Object jalvaNo)
        {
            InitializeComponent();

            Title = "About";

            m_HMLawService = (JalvaNoService)jalvaNo;
            m_HMSysService = new MDSystemService(m_HMLawService);
            activityInd.BindingContext = this;

            activityInd.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsFetching"));
            new InfiniteScrollBehavior { BindingContext = this }.SetBinding(InfiniteScrollBehavior.IsLoadingMoreProperty, "IsFetching");
            StartTimer();
        }



        /// <summary>
        /// Keeps the page's IsBusy flag and the activity indicator's visibility and spinning in
        /// step, so callers switch all three with one call.
        /// </summary>
        private void SetUIBusy(bool isDoingWork)
        {
            IsBusy = isDoingWork;
            activityInd.IsVisible = isDoingWork;
            activityInd.IsRunning = isDoingWork;
        }

        public void StartTimer()
        {
            // Returning false from the callback stops the timer, so the about text is fetched
            // once, two seconds after this call.
            Device.StartTimer(TimeSpan.FromSeconds(2), () =>
            {
                // Runs the fetch on the main thread because it updates labels and the logo frame.
                Device.BeginInvokeOnMainThread(() =>
                {
                    FetchAppAbout();
                });

                return false;
            });

        }

        private async void FetchAppAbout()
        {
            SetUIBusy(true);

            String strAbout = await m_HMSysService.ApiGetAppAbout();
            // A null, empty or whitespace reply leaves the heading, text and logo as they were,
            // but the busy state is still cleared below.
            if (!String.IsNullOrWhiteSpace(strAbout))
            {
                lblHeading.Text = " About "+ AppConstants.AppDisplayName;
                lblJalvaNo2.Text = strAbout;
                fraLogo.IsVisible = true;
            }

            SetUIBusy(false);
        }
    }
}
