/*
 * Shows the publisher's contact details and lets the user register a local service provider once.
 * The constructor wraps the passed service in an MDSystemService and branches on whether a
 * provider is already stored. If one is stored, its code is shown read-only with a per-provider
 * image, and its name is fetched after a two-second one-shot timer. If none is stored, the entry
 * fields and Save button are shown. Saving checks the code with the server, sends it with the
 * user's mobile number, and only then stores it locally.
 */
using System;
using System.Net.Http;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;
using DorvoTix.Services;

namespace DorvoTix
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ServicePage : ContentPage
    {
        JalvaNoService m_HMLawService;
        MDSystemService  m_HMSysService;
        /// <summary>
        /// Holds the stored provider code, set only in the constructor's stored-provider branch;
        /// the empty string means none was loaded, which the dealer call handler checks.
        /// </summary>
        string m_ServiceProvider = "";

        public ServicePage(object jalvaNo)
        {
            InitializeComponent();
            // The argument must be a JalvaNoService; any other type makes this cast throw.
            m_HMLawService = (JalvaNoService)jalvaNo;
            m_HMSysService = new MDSystemService(m_HMLawService);

            Title = AppConstants.AppDisplayName; 
            txtAddress.Text = "Example Publishers Pvt. Ltd.\r\n12 Sample Road,\r\nSample City - 000 000\r\nPhone: +91 0000000000";
            txtWeb.Text = "Publisher.example";
            txtLFL.Text = "LegalSearch.example";
            txtBareAct.Text = "Statutes.example";
            txtBlog.Text = "LegalBlog.example";
            lblVersion.Text = "Ver " + AppConstants.AppVersion.ToString(); 

            if (m_HMSysService.ServiceProviderExists())
            {
                string sp = m_HMSysService.GetServiceProvider();
                m_ServiceProvider = sp;
                txtLocalService.Text = sp.Trim();
                txtLocalService.IsEnabled = false;
                btnSave.IsVisible = false;
                stackUserMobile.IsVisible = false;
                lblUserMobile.IsVisible =false; 
                stackDealerImage.IsVisible = true;
                // The image address is built from the trimmed provider code, and caching is off so
                // the image is requested again rather than served from cache.
                imgDealer.Source = new UriImageSource
                {
                    Uri = new Uri("https://www.legalsearch.example/megadigest/dealer/" + sp.Trim() + ".jpg"),
                    CachingEnabled = false 
                };
                imgDealer.Aspect = Aspect.Fill;
                imgDealer.HorizontalOptions = LayoutOptions.Center;
                imgDealer.VerticalOptions = LayoutOptions.Center;
                imgDealer.BackgroundColor = Color.Transparent;

                // The name lookup is deferred to the timer rather than awaited here, since a
                // constructor cannot await.
                StartTimer();
            }

            else
            {
                imgCallDealer.IsVisible = false;
                stackDealerImage.IsVisible = false;
                lblDealerName.IsVisible = false;
                btnSave.IsVisible = true;           
                stackUserMobile.IsVisible = true;
                lblUserMobile.IsVisible = true;
                txtLocalService.Margin = new Thickness(20, 0, 0, 0);

            }
        }

      
        
        public void StartTimer()
        {
            // Returning false makes the timer fire once, and the lookup is marshalled to the main
            // thread because it updates a label.
            Device.StartTimer(new TimeSpan(0, 0, 2), () =>
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    GetServiceProviderName();
                });
                return false;
            });
        }

        
        public async void  GetServiceProviderName()
        {
            // The label is filled whenever the awaited server call completes, possibly after the
            // page is already showing.
            lblDealerName.Text = await m_HMSysService.ApiGetServiceProviderName(m_ServiceProvider);
        }

        async void btnSave_Clicked(object sender, EventArgs e)
        {
           // Repeats the stored-provider check, so a press does nothing once a provider has been
           // stored.
           if (!m_HMSysService.ServiceProviderExists())
           {

                if (!String.IsNullOrEmpty(txtLocalService.Text.Trim()) && !String.IsNullOrEmpty(txtUserMobile.Text.Trim()))
                {
                    bool spValid = await m_HMSysService.ApiVerifyServiceProvider(txtLocalService.Text.Trim());
                    if (spValid)
                    {
                        // The ID is the country code followed by the mobile number, with each
                        // trimmed, so "+1" and "5550100" give "+15550100".
                        string spID = txtCC.Text.Trim() + txtUserMobile.Text.Trim();

                        bool ret = await m_HMSysService.ApiSaveServiceProviderInterim(txtLocalService.Text.Trim(), spID);
                        if (ret)
                        {
                            // Stored only after the server accepts the interim save, so the next
                            // time this page is built it takes the read-only branch.
                            m_HMSysService.PersistServiceProvider(txtLocalService.Text.Trim());
                            DependencyService.Get<IMessage>().ShortAlert("Service Provider Saved ");
                        }
                        else
                        {
                            DependencyService.Get<IMessage>().ShortAlert("Server is busy");
                        }
                        
                    }
                    else
                    {
                        DependencyService.Get<IMessage>().ShortAlert("Invalid service provider");

                    }

                }
                else
                {
                    DependencyService.Get<IMessage>().ShortAlert("Service provider or user mobile is blank");
                }
           }

        }

        async void TapGestureRecognizerWeb_Tapped(object sender, System.EventArgs e)
        {
            await Browser.OpenAsync("http://www.publisher.example", BrowserLaunchMode.SystemPreferred);
        }

        async void TapGestureRecognizerLFL_Tapped(object sender, System.EventArgs e)
        {
            await Browser.OpenAsync("https://www.legalsearch.example", BrowserLaunchMode.SystemPreferred);
        }

        async void TapGestureRecognizerBareAct_Tapped(object sender, System.EventArgs e)
        {
            await Browser.OpenAsync("http://www.statutes.example", BrowserLaunchMode.SystemPreferred);
        }

        async void TapGestureRecognizerBlog_Tapped(object sender, System.EventArgs e)
        {
            await Browser.OpenAsync("https://legalblog.example", BrowserLaunchMode.SystemPreferred);
        }

        async void TapGestureRecognizerLic_Tapped(object sender, System.EventArgs e)
        {
            await Browser.OpenAsync("https://www.legalsearch.example/termsapp.html", BrowserLaunchMode.SystemPreferred);
        }

        void imgCallDealer_Clicked(object sender, System.EventArgs e)
        {
            // Does nothing if the page opened without a stored provider, including after a
            // successful save on this same page.
            if (m_ServiceProvider != "")
            {
                m_HMSysService.PlacePhoneCall(m_ServiceProvider);
            }
        }

        void imgCallUs_Clicked(object sender, System.EventArgs e)
        {
            m_HMSysService.PlacePhoneCall("+910000000000");
        }

        async void imgWhatsapp_Clicked(object sender, System.EventArgs e)
        {

            string url = "https://wa.me/message/EXAMPLE000000";

            // Both branches open the same link in the system-preferred browser.
            if (Device.RuntimePlatform != "Android")
            {
 
                await Browser.OpenAsync(url, BrowserLaunchMode.SystemPreferred);
            }
            else
            {
                await Browser.OpenAsync(url, BrowserLaunchMode.SystemPreferred);
            }
        }


}

}
