/*
 * Loads the help web address into a web view on a page titled with the app name, showing a running
 * activity indicator while a navigation is in progress and hiding it afterwards.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DorvoTix
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class HelpPage : ContentPage
	{
		public HelpPage()
		{
			InitializeComponent();

			Title = AppConstants.AppDisplayName + " - Help";
			hmCaroView.Source = AppConstants.HELP_PAGE_URL;

		}

		void hmCaroView_Navigating(object sender, WebNavigatingEventArgs e)
		{
			activityInd.IsVisible = true;
			activityInd.IsRunning = true;
		}

		/// <summary>
		/// e.Result is not checked, so the indicator is cleared whether the load succeeded or
		/// failed.
		/// </summary>
		void hmCaroView_Navigated(object sender, WebNavigatedEventArgs e)
		{
			activityInd.IsRunning = false;
			activityInd.IsVisible = false;
		}

	}
}
