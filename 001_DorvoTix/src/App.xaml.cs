#region USING_DIRECTIVES
using System;
using Xamarin.Forms;
using DorvoTix.Models;
using Essentials = Xamarin.Essentials;
#endregion

namespace DorvoTix
{
    /// <summary>
    /// This is initial xaml page and transition point to application.
    /// </summary>
    public partial class App : Application
	{
        /// <summary>
        /// main page
        /// </summary>
        protected static Headlines headlinesMainPage;

        /// <summary>
        /// Fire base token
        /// </summary>
        private static string FCMToken { get; set; }

        /// <summary>
        /// Platform Notification Service registration Handle
        /// </summary>
        public static string PNSHandle { get; private set; }

        private string m_Court;

        /// <summary>
        /// constructor
        /// </summary>
        public App()
		{
            m_Court = "";
			InitializeComponent();   

            // The handle saved in an earlier run, unless Firebase handed one on before the app started.
            if (PNSHandle == null && Properties.ContainsKey(AppConstants.KEY_PNSHANDLE))
            {
                PNSHandle = Properties[AppConstants.KEY_PNSHANDLE].ToString();
            }

            // The court chosen earlier is kept in the persisted Properties; without it the page
            // opens with an empty court.
            if(Xamarin.Forms.Application.Current.Properties.ContainsKey("SelectedCourt"))
            {
                // This static page must exist before AddMessage or OnResume use it.
                headlinesMainPage = new Headlines(Xamarin.Forms.Application.Current.Properties["SelectedCourt"].ToString());
                if (Device.RuntimePlatform == Device.UWP)
                {
                    MainPage = new NavigationPage(headlinesMainPage) { BarBackgroundColor = AppConstants.BorderOutlineColor };
                }
                else
                {
                    MainPage = new NavigationPage(headlinesMainPage) { BarBackgroundColor = AppConstants.TitleBarBackgroundColor };
                }
            }
            else
            {
                headlinesMainPage = new Headlines("");
                if (Device.RuntimePlatform == Device.UWP)
                {
                    MainPage = new NavigationPage(headlinesMainPage) { BarBackgroundColor = AppConstants.BorderOutlineColor };
                }
                else
                {
                    MainPage = new NavigationPage(headlinesMainPage) { BarBackgroundColor = AppConstants.TitleBarBackgroundColor };
                }
            }
		}

        /// <summary>
        /// Save Fire Base token
        /// </summary>
        /// <param name="token">token</param>
        public static void SaveFcmToken(string token)
        {
            FCMToken = token;
        }

        /// <summary>
        /// Save Platform Notification Service handle
        /// </summary>
        /// <param name="token">token</param>
        public static void SavePnsHandle(string token)
        {
            PNSHandle = token;

            // Firebase calls from its own thread, and may call before the app exists; the handle is
            // kept in Properties for later runs.
            if (Current != null)
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    Current.Properties[AppConstants.KEY_PNSHANDLE] = token;
                    Current.SavePropertiesAsync();
                });
            }
        }

        /// <summary>
        /// Add one more headlines when received notification.
        /// </summary>
        public static void AddMessage(string message, string headlineId, string lfdocid, string backColor, bool shareVisible, bool favVisible, bool fullTextVisible, string docUrl, string imageUrl)
        {
            // Push messages can arrive off the UI thread, so the headline list is changed only on
            // the main thread.
            Device.BeginInvokeOnMainThread(() =>
            {
                    int ilfdocid = 0;
                    // A missing or non-numeric id leaves 0, which is never treated as a full-text
                    // document.
                    int.TryParse(lfdocid, out ilfdocid);

                    int iHeadlineId = 0;
                    int.TryParse(headlineId, out iHeadlineId);

                    // For example, lfdocid "123" and docUrl "u" give "123-END_FIELD-u"; an
                    // unparsed id gives "0-END_FIELD-u".
                    var lfDocInfo = ilfdocid + "-END_FIELD-" + docUrl;

                    string sFullTextLabel = "";
                    // Positive ids are documents; other values are matched against the
                    // content-type constants, and anything unmatched keeps an empty label.
                    if (ilfdocid > 0) { sFullTextLabel = AppConstants.LABEL_FULLTEXT; }
                    else if (ilfdocid == AppConstants.CONTENT_ADVT) { sFullTextLabel = AppConstants.LABEL_ADVT; }
                    else if (ilfdocid == AppConstants.CONTENT_ARTICLE) { sFullTextLabel = AppConstants.LABEL_ARTICLE; }
                    else if (ilfdocid == AppConstants.CONTENT_BAREACT) { sFullTextLabel = AppConstants.LABEL_BAREACT; }

                    // Inserting at index 0 puts the newest headline at the top; the date is the
                    // device's local date when the message arrives, as day-month-year.
                    headlinesMainPage.HeadlinesItems.Insert(0, new Headnote() { HeadnoteText = message, HeadlineId = iHeadlineId, LFDocId = ilfdocid, LFDocInfo = lfDocInfo, ShareVisible = shareVisible, FavoriteVisible = favVisible, FullTextVisible = fullTextVisible, BackgroundColor = Essentials.ColorConverters.FromHex("#F6F1EB"), PublishDate = DateTime.Now.ToString("dd-MM-yyyy"), FullTextLabel = sFullTextLabel });
            });
        }

        #region Application Events
        /// <summary>
        /// App start event
        /// </summary>
        protected override void OnStart()
        {
        }

        /// <summary>
        /// App sleep event
        /// </summary>
        protected override void OnSleep()
        {
        }

        /// <summary>
        /// App resume event
        /// </summary>
        protected override void OnResume()
        {
            // The main page is the sender of the reminder check, so subscribers filtering on
            // Headlines receive it.
            MessagingCenter.Send<Headlines>(headlinesMainPage, "REMINDER_SUBSCRIPTION");
        }
        #endregion
    }
}
