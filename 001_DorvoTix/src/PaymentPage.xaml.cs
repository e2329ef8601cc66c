/*
 * Shows a payment page in a web view and, after each navigation, reads the page's body HTML to
 * look for "Transaction Successful", revealing a button when found. With a return URL the button
 * opens JudgmentPage with that URL and the shared service, then drops this page; without one the
 * button is relabelled and only drops this page.
 */
using System;
using DorvoTix.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DorvoTix
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PaymentPage : ContentPage
    {

        private JalvaNoService m_HMLawService;
        private MDSystemService m_HMSysService = new MDSystemService();
        /// <summary>
        /// An empty string means no return URL was given and selects the home-bound path in both
        /// handlers.
        /// </summary>
        private string m_ReturnUrl = "";
        public PaymentPage(string url, object jalvaNo)
        {
            InitializeComponent();
            // Throws InvalidCastException if the object is not a JalvaNoService.
            m_HMLawService = (JalvaNoService)jalvaNo;
            m_HMSysService = new MDSystemService(m_HMLawService);
            hmCaroView.Source = url;
        }
        public PaymentPage(string url, object jalvaNo, string returnURL)
        {
            InitializeComponent();
            m_HMLawService = (JalvaNoService)jalvaNo;
            m_HMSysService = new MDSystemService(m_HMLawService);
            hmCaroView.Source = url;
            m_ReturnUrl = returnURL;
        }

        private async void hmCaroView_Navigated(object sender, WebNavigatedEventArgs e)
        {
            // Runs after every navigation, so the check repeats on each page the payment flow
            // loads.
            var results = await hmCaroView.EvaluateJavaScriptAsync("document.body.innerHTML");

            if (results != null)
            {
                if (results.IndexOf("Transaction Successful") > 0)
                {
                    // With a return URL the button keeps its XAML label.
                    if(m_ReturnUrl == "")
                    {
                        btnSuccess.Text = "Back To Home";
                    }
                    btnSuccess.IsVisible = true;
                }
            }
        }

        private async void btnSuccess_Clicked(object sender, EventArgs e)
        {
            if(m_ReturnUrl != "")
            {
                // Pushing before removing keeps the payment page off the back stack once the next
                // page shows.
                await Navigation.PushAsync(new JudgmentPage(m_ReturnUrl, m_HMLawService));
                Navigation.RemovePage(this);
            }
            else
            {
                Navigation.RemovePage(this);
            }
        }
    }
}
