using System;
using System.Linq;
using System.Net.Http;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DorvoTix
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class Headlines : ContentPage
	{
		private Headline _currentHeadline;

		public Headlines()
		{
			InitializeComponent();

			LoadDataTemplate();

			// The filter text is set once, at construction, and is not refreshed when the page
			// appears again.
			lblFilterInfo.Text = GlobalData.FilterString;

			UpdateInfo();
		}

		/// <summary>
		/// Builds the toolbar commands and the card template. Every card shares the page's
		/// handlers, so each handler has to work out which headline was hit.
		/// </summary>
		private void LoadDataTemplate()
		{
			toolbarItemClose.Command = new Command(() => 
			{
				// Navigation is marshalled onto the UI thread, because a command can fire from a
				// context that is not the main thread.
				Device.BeginInvokeOnMainThread(async () => 
				{
					await Navigation.PopModalAsync();
				});
			});

			toolbarItemFilters.Command = new Command(() =>
			{
				Device.BeginInvokeOnMainThread(async () =>
				{
					// The tapped id is cleared before the filter page opens. Tap handlers that run
					// later look up whatever id is stored then.
					GlobalData.tappedHeadlineID = "";
					await Navigation.PushAsync(new GDiffPage());

								});
			});

			this.listView.ItemTemplate = new DataTemplate(() =>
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

				Label lbl1 = new Label()
				{
					TextType = TextType.Html,
					TextColor = Xamarin.Forms.Color.Black,
					HorizontalOptions = LayoutOptions.StartAndExpand,
					Margin = new Thickness(3),
					Padding = new Thickness(5),
				};

				lbl1.SetBinding(Label.TextProperty, new Binding("PublishDate"));
				lbl1.SetBinding(Label.FontSizeProperty, new Binding("SizeOfFont"));
				lbl1.LineBreakMode = LineBreakMode.WordWrap;

				Label lbl2 = new Label()
				{
					TextType = TextType.Html,
					TextColor = Xamarin.Forms.Color.Black,
					HorizontalOptions = LayoutOptions.EndAndExpand,
					Margin = new Thickness(3),
					Padding = new Thickness(5),
				};

				lbl2.SetBinding(Label.TextProperty, new Binding("DODText"));
				lbl2.SetBinding(Label.IsVisibleProperty, new Binding("DODTextVisible"));
				lbl2.SetBinding(Label.FontSizeProperty, new Binding("SizeOfFont"));
				lbl2.LineBreakMode = LineBreakMode.WordWrap;

				stackLayoutHeader.Children.Add(lbl1);
				stackLayoutHeader.Children.Add(lbl2);
				stackLayoutMain.Children.Add(stackLayoutHeader);

				Label lbl3 = new Label()
				{
					TextType = TextType.Html,
					TextColor = Xamarin.Forms.Color.Black,
					Padding = new Thickness(5),
				};

				// The headline id is carried in ClassId so the tapped view can be matched back to
				// its item.
				lbl3.SetBinding(Label.ClassIdProperty, new Binding("HeadlineId"));
				lbl3.SetBinding(Label.TextProperty, new Binding("HeadnoteText"));
				lbl3.SetBinding(Label.FontSizeProperty, new Binding("SizeOfFont"));

				lbl3.LineBreakMode = LineBreakMode.WordWrap;

				stackLayoutMain.Children.Add(lbl3);

				Grid footerCmd = new Grid()
				{
					RowSpacing = 2,
					ColumnSpacing = 5,
					Padding = new Thickness(2),
					Margin = new Thickness(0, 0, 0, 5)
				};

				// Every cell has a single footer row 24 units high, and the share label below
				// requests the same height.
				footerCmd.RowDefinitions.Add(new RowDefinition { Height = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("24") });

				// The columns come in pairs: an Auto column for a 16x16 icon, then a star column
				// for its label. The three star columns split the remaining width 1 : 1 : 1.18, so
				// the full-text label gets about 1.18 / 3.18 ≈ 37% of it.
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

				// ClassIdProperty is declared on Element, so binding it through Label works on an
				// ImageButton too. The click handler reads the headline id from here.
				imageButton.SetBinding(Label.ClassIdProperty, new Binding("HeadlineId"));
				imageButton.SetBinding(Label.IsVisibleProperty, new Binding("ShareVisible"));

				imageButton.Clicked += ImageButton_Clicked;

				footerCmd.Children.Add(imageButton, 0, 0);

				Label lbl4 = new Label()
				{
					Text = "Share",
				};

				lbl4.SetBinding(Label.FontSizeProperty, new Binding("SizeOfFont"));

				lbl4.SetBinding(Label.ClassIdProperty, new Binding("HeadlineId"));
				lbl4.SetBinding(Label.IsVisibleProperty, new Binding("ShareVisible"));

				TapGestureRecognizer tapGestureRecognizerShare = new TapGestureRecognizer();
				tapGestureRecognizerShare.Tapped += TapGestureRecognizerShare_Tapped;
				lbl4.GestureRecognizers.Add(tapGestureRecognizerShare);

				lbl4.HeightRequest = 24;
				footerCmd.Children.Add(lbl4, 1, 0);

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

				lblFavorite.SetBinding(Label.ClassIdProperty, new Binding("HeadlineId"));
                lblFavorite.SetBinding(Label.IsVisibleProperty, new Binding("FavoriteVisible"));

                lblFavorite.SetBinding(Label.FontSizeProperty, new Binding("SizeOfFont"));

                TapGestureRecognizer tapGestureRecognizerFavorite = new TapGestureRecognizer();
				tapGestureRecognizerFavorite.Tapped += TapGestureRecognizerFavorite_Tapped; ;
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

				lblDoc.SetBinding(Label.ClassIdProperty, new Binding("LFDocInfo"));
				lblDoc.SetBinding(Label.IsVisibleProperty, new Binding("FullTextVisible"));
				lblDoc.SetBinding(Label.TextProperty, new Binding("FullTextLabel"));
				lblDoc.SetBinding(Label.FontSizeProperty, new Binding("SizeOfFont"));

				TapGestureRecognizer tapGestureRecognizerFullText = new TapGestureRecognizer();
				tapGestureRecognizerFullText.Tapped += TapGestureRecognizerFullText_Tapped; ;
				lblDoc.GestureRecognizers.Add(tapGestureRecognizerFullText);

				footerCmd.Children.Add(lblDoc, 5, 0);
                
                stackLayoutMain.Children.Add(footerCmd);
				frame.Content = stackLayoutMain;
				stackLayout.Children.Add(frame);

				var viewCell = new ViewCell
				{
					View = stackLayout
				};

				return viewCell;
			});
		}

		/// <summary>
		/// The list is reloaded every time the page appears, including on return from the filter
		/// page or a modal detail page.
		/// </summary>
		protected override void OnAppearing()
		{
			base.OnAppearing();
			RefreshData();
		}

		/// <summary>
		/// Only the share icon finds its headline from the sender's bound ClassId. The handlers
		/// below use GlobalData.tappedHeadlineID instead.
		/// </summary>
		private void ImageButton_Clicked(object sender, EventArgs e)
		{
			var button = (ImageButton)sender;
			var nextHeadlineID = button.ClassId;
			// Indexing [0] throws when no headline in GlobalData.AllHeadlines has this id, for
			// example an empty or stale id. If the id appears more than once, the first match
			// wins.
			var nextHeadline = GlobalData.AllHeadlines.Where(item => item.HeadlineId == nextHeadlineID).ToList();
			_currentHeadline = nextHeadline[0];

			ShareHeadline();
		}

		/// <summary>
		/// These tap handlers ignore the sender. They rely on GlobalData.tappedHeadlineID already
		/// holding the id of the card that was hit; an empty id finds no match and makes [0] throw.
		/// </summary>
		private void TapGestureRecognizerFavorite_Tapped(object sender, EventArgs e)
		{
			var nextHeadlineID = GlobalData.tappedHeadlineID;
			var nextHeadline = GlobalData.AllHeadlines.Where(item => item.HeadlineId == nextHeadlineID).ToList();
			_currentHeadline = nextHeadline[0];

			AddHeadlineToFavorites();
		}

		private void TapGestureRecognizerShare_Tapped(object sender, EventArgs e)
		{
			var nextHeadlineID = GlobalData.tappedHeadlineID;
			var nextHeadline = GlobalData.AllHeadlines.Where(item => item.HeadlineId == nextHeadlineID).ToList();
			_currentHeadline = nextHeadline[0];
			ShareHeadline();
		}

		private void TapGestureRecognizerFullText_Tapped(object sender, EventArgs e)
		{
			var nextHeadlineID = GlobalData.tappedHeadlineID;
			var nextHeadline = GlobalData.AllHeadlines.Where(item => item.HeadlineId == nextHeadlineID).ToList();
			_currentHeadline = nextHeadline[0];

            // The full-text form gets the document info and the user details as plain query-string
            // values. The URL is stored in GlobalData.LFURL before the detail page is pushed.
            GlobalData.LFURL = "https://forms.example/publisher/FORM_ID/payment_receive_formsite_v2.html?1645547533648=&lfDocInfo=" + _currentHeadline.LFDocInfo + "&userID=" + Settings.TokenUserDetails;

            Device.BeginInvokeOnMainThread(async () => {
                // The detail page is opened modally, inside its own NavigationPage, so it has a
                // navigation bar of its own.
                await Navigation.PushModalAsync(new NavigationPage(new LFHeadlineDetail()));
            });
        }
	}
}
