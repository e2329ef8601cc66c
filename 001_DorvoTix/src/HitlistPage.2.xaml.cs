using System;
using System.Linq;
using Xamarin.Forms;
using System.Net.Http;
using Xamarin.Essentials;
using Xamarin.Forms.Xaml;

namespace DorvoTix
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HitlistPage : ContentPage
    {
        /// <summary>
        /// Always refers to this page. It is the binding source for the colour bindings.
        /// </summary>
        private HitlistPage MyPage;
        private ToolbarItem toolbarSort;
        private ToolbarItem toolRecent;
        private ToolbarItem toolHeadnote;
        private ToolbarItem toolCitation;
        private ToolbarItem toolNominal;
        private ToolbarItem toolbarReprints;
        private ToolbarItem toolbarPdfFolder;
        private ToolbarItem toolbarService;
        private ToolbarItem toolbarAboutLR;
        private ToolbarItem toolbarAccount;
        private ToolbarItem toolbarLogin;
        private Label lblMatches;
        private StackLayout metaInfo;
        private Image star1;
        private Image star2;
        private Image star3;
        private Image star4;
        private Image star5;
        private Image star6;
        private Image star7;
        private Image star8;
        private Image star9;
        private Image star10;
        private Image stargray1;
        private Image stargray2;
        private Image stargray3;
        private Image stargray4;
        private Image stargray5;
        private Image stargray6;
        private Image stargray7;
        private Image stargray8;
        private Image stargray9;
        private Image stargray10;
        private Label txtStarRating;
        private WebView hmCaroView;
        private ImageButton btnPrev;
        private Label txtFooter;
        private ImageButton btnNext;
        private Label lblRefine;
        private Grid gridRefine;
        private Label lblSws;
        private Frame framePrev;
        private Label lblPrevRefine;
        private Label lblNot;
        private ActivityIndicator activityInd;

        /// <summary>
        /// Builds the page in code. MyPage is set first because every "DarkColor" and
        /// "OutlineColor" binding below uses it as its source.
        /// </summary>
        private void InitializeComponent()
        {
            MyPage = this;

            // Toolbar
            ToolbarItem homeItem = new ToolbarItem { ClassId = "court", IconImageSource = "homeicon.png" };
            homeItem.Clicked += ToolbarItem_Clicked;
            ToolbarItems.Add(homeItem);

            ToolbarItem searchItem = new ToolbarItem { ClassId = "search", IconImageSource = "searchbar.png" };
            searchItem.Clicked += ToolbarItem_Clicked;
            ToolbarItems.Add(searchItem);

            toolbarSort = new ToolbarItem { ClassId = "D", Text = "Sort By Date" };
            toolbarSort.Clicked += toolbarSort_Clicked;
            ToolbarItems.Add(toolbarSort);

            toolRecent = AddSecondaryItem("Recent Cases", toolRecent_Clicked);
            toolHeadnote = AddSecondaryItem("Headnote Search", toolHeadnote_Clicked);
            toolCitation = AddSecondaryItem("Citation Search", toolCitation_Clicked);
            toolNominal = AddSecondaryItem("Nominal Search", toolNominal_Clicked);
            toolbarReprints = AddSecondaryItem("Reprints", toolbarReprints_Clicked);
            toolbarPdfFolder = AddSecondaryItem("View Downloaded PDF", toolbarPdfFolder_Clicked);
            toolbarService = AddSecondaryItem("Contact Us", toolbarService_Clicked);
            toolbarAboutLR = AddSecondaryItem("About SynoMex", toolbarAboutLR_Clicked);
            toolbarAccount = AddSecondaryItem("My Account", toolbarAccount_Clicked);
            toolbarLogin = AddSecondaryItem("", toolbarLogin_Clicked);

            Padding = Device.RuntimePlatform == Device.iOS ? new Thickness(0, 20, 0, 0) : new Thickness(0);

            RelativeLayout rootLayout = new RelativeLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };

            StackLayout mainStack = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                VerticalOptions = LayoutOptions.FillAndExpand
            };

            // Match count header
            lblMatches = new Label
            {
                TextColor = Color.White,
                FontFamily = "RobotoSlab",
                TextType = TextType.Html,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HorizontalTextAlignment = TextAlignment.Center,
                Padding = new Thickness(2),
                FontSize = 13
            };
            lblMatches.SetBinding(VisualElement.BackgroundColorProperty, new Binding("DarkColor", source: MyPage));
            mainStack.Children.Add(lblMatches);

            Frame contentFrame = new Frame
            {
                CornerRadius = 10,
                BorderColor = Color.LightGray,
                Margin = new Thickness(5),
                HasShadow = true,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Padding = new Thickness(0)
            };

            StackLayout contentStack = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };

            // Star rating and full text link
            metaInfo = new StackLayout
            {
                Margin = new Thickness(5, 5, 5, 0),
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };

            star1 = CreateStar("star.png", false);
            star2 = CreateStar("star.png", false);
            star3 = CreateStar("star.png", false);
            star4 = CreateStar("star.png", false);
            star5 = CreateStar("star.png", false);
            star6 = CreateStar("star.png", false);
            star7 = CreateStar("star.png", false);
            star8 = CreateStar("star.png", false);
            star9 = CreateStar("star.png", false);
            star10 = CreateStar("star.png", false);
            stargray1 = CreateStar("staroutline.png", true);
            stargray2 = CreateStar("staroutline.png", true);
            stargray3 = CreateStar("staroutline.png", true);
            stargray4 = CreateStar("staroutline.png", true);
            stargray5 = CreateStar("staroutline.png", true);
            stargray6 = CreateStar("staroutline.png", true);
            stargray7 = CreateStar("staroutline.png", true);
            stargray8 = CreateStar("staroutline.png", true);
            stargray9 = CreateStar("staroutline.png", true);
            stargray10 = CreateStar("staroutline.png", true);

            foreach (Image star in new[] { star1, star2, star3, star4, star5, star6, star7, star8, star9, star10,
                                           stargray1, stargray2, stargray3, stargray4, stargray5, stargray6, stargray7, stargray8, stargray9, stargray10 })
            {
                metaInfo.Children.Add(star);
            }

            StackLayout fullTextLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.EndAndExpand
            };
            fullTextLayout.Children.Add(new ImageButton
            {
                CornerRadius = 1,
                IsVisible = true,
                Source = "doc.png",
                HeightRequest = 16,
                WidthRequest = 16,
                Aspect = Aspect.AspectFit,
                HorizontalOptions = LayoutOptions.End
            });

            Label fullTextLabel = new Label
            {
                IsVisible = true,
                Text = "Full Text",
                FontSize = Device.GetNamedSize(NamedSize.Body, typeof(Label)),
                HorizontalOptions = LayoutOptions.End
            };
            TapGestureRecognizer fullTextTap = new TapGestureRecognizer();
            fullTextTap.Tapped += TapGestureRecognizerFullText_Tapped;
            fullTextLabel.GestureRecognizers.Add(fullTextTap);
            fullTextLayout.Children.Add(fullTextLabel);
            metaInfo.Children.Add(fullTextLayout);

            txtStarRating = new Label
            {
                TextColor = Color.Red,
                IsVisible = false,
                HorizontalOptions = LayoutOptions.EndAndExpand
            };
            metaInfo.Children.Add(txtStarRating);
            contentStack.Children.Add(metaInfo);

            // Result preview
            Grid previewGrid = new Grid
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            previewGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            previewGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

            hmCaroView = new WebView { Margin = new Thickness(5, 2, 5, 2) };
            previewGrid.Children.Add(hmCaroView, 0, 0);
            contentStack.Children.Add(previewGrid);

            // Paging
            StackLayout pagingLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Margin = new Thickness(0),
                HorizontalOptions = LayoutOptions.FillAndExpand
            };

            btnPrev = new ImageButton
            {
                Source = "previousdis.png",
                HeightRequest = 32,
                BackgroundColor = Color.Transparent,
                WidthRequest = 32,
                Aspect = Aspect.AspectFit,
                Margin = new Thickness(5, 2, 0, 2),
                HorizontalOptions = LayoutOptions.StartAndExpand,
                IsVisible = true
            };
            btnPrev.Clicked += btnPrev_Clicked;
            pagingLayout.Children.Add(btnPrev);

            Frame footerFrame = new Frame
            {
                CornerRadius = 10,
                BorderColor = Color.LightGray,
                VerticalOptions = LayoutOptions.Center,
                Padding = new Thickness(5)
            };

            txtFooter = new Label
            {
                TextType = TextType.Text,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            txtFooter.SetBinding(Label.TextColorProperty, new Binding("DarkColor", source: MyPage));
            TapGestureRecognizer footerTap = new TapGestureRecognizer();
            footerTap.Tapped += TapGestureRecognizer_Tapped;
            txtFooter.GestureRecognizers.Add(footerTap);
            footerFrame.Content = txtFooter;
            pagingLayout.Children.Add(footerFrame);

            btnNext = new ImageButton
            {
                Source = "nextdis.png",
                HeightRequest = 32,
                WidthRequest = 32,
                BackgroundColor = Color.Transparent,
                Aspect = Aspect.AspectFit,
                Margin = new Thickness(0, 2, 5, 2),
                HorizontalOptions = LayoutOptions.EndAndExpand,
                IsVisible = true
            };
            btnNext.Clicked += btnNext_Clicked;
            pagingLayout.Children.Add(btnNext);
            contentStack.Children.Add(pagingLayout);

            // Refine options
            lblRefine = new Label
            {
                HorizontalOptions = LayoutOptions.Center,
                Padding = new Thickness(5, 0, 5, 0),
                Text = "Refine Results",
                HorizontalTextAlignment = TextAlignment.Center
            };
            lblRefine.SetBinding(Label.TextColorProperty, new Binding("DarkColor", source: MyPage));
            contentStack.Children.Add(lblRefine);

            gridRefine = new Grid
            {
                HeightRequest = 45,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Start,
                Padding = new Thickness(0, 0, 0, 5)
            };
            gridRefine.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            gridRefine.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            gridRefine.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            gridRefine.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

            lblSws = CreateRefineLabel("SWS", "Search within Results");
            Frame swsFrame = CreateRefineFrame(lblSws, new Thickness(8, 5, 0, 3));
            gridRefine.Children.Add(swsFrame, 0, 0);

            lblPrevRefine = CreateRefineLabel("PREVIOUS", "Previous Results");
            framePrev = CreateRefineFrame(lblPrevRefine, new Thickness(3, 5, 0, 3));
            framePrev.IsVisible = false;
            gridRefine.Children.Add(framePrev, 1, 0);

            lblNot = CreateRefineLabel("NOT", "Eliminate from Results");
            Frame notFrame = CreateRefineFrame(lblNot, new Thickness(3, 5, 8, 5));
            gridRefine.Children.Add(notFrame, 2, 0);

            contentStack.Children.Add(gridRefine);
            contentFrame.Content = contentStack;
            mainStack.Children.Add(contentFrame);

            rootLayout.Children.Add(mainStack,
                widthConstraint: Constraint.RelativeToParent(parent => parent.Width),
                heightConstraint: Constraint.RelativeToParent(parent => parent.Height));

            // Busy indicator
            activityInd = new ActivityIndicator
            {
                Color = Color.Orange,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                IsVisible = false
            };
            rootLayout.Children.Add(activityInd,
                Constraint.RelativeToParent(parent => parent.Width * 0.425),
                Constraint.RelativeToParent(parent => parent.Height * 0.325));

            Content = rootLayout;
        }

        /// <summary>
        /// Adds an overflow-menu item with its click handler and returns it, so the caller can
        /// change its text or visibility later.
        /// </summary>
        private ToolbarItem AddSecondaryItem(string text, EventHandler clicked)
        {
            ToolbarItem item = new ToolbarItem { Order = ToolbarItemOrder.Secondary, Text = text };
            item.Clicked += clicked;
            ToolbarItems.Add(item);
            return item;
        }

        /// <summary>
        /// Ten filled stars start hidden and ten outline stars start visible, so an unrated result
        /// shows all outlines. A rating is shown by revealing filled stars in place of outlines.
        /// </summary>
        private static Image CreateStar(string source, bool isVisible)
        {
            return new Image
            {
                Source = source,
                HeightRequest = 16,
                WidthRequest = 16,
                Aspect = Aspect.AspectFit,
                IsVisible = isVisible,
                HorizontalOptions = LayoutOptions.Start
            };
        }

        /// <summary>
        /// The three refine labels share one tap handler. ClassId ("SWS", "PREVIOUS", "NOT") is the
        /// value the handler can use to tell which option was tapped.
        /// </summary>
        private Label CreateRefineLabel(string classId, string text)
        {
            Label label = new Label
            {
                ClassId = classId,
                Text = text,
                FontSize = Device.GetNamedSize(NamedSize.Caption, typeof(Label)),
                LineBreakMode = LineBreakMode.WordWrap,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
                TextColor = Color.White
            };
            // The background follows the page's DarkColor, and the white text is drawn over it.
            label.SetBinding(VisualElement.BackgroundColorProperty, new Binding("DarkColor", source: MyPage));
            TapGestureRecognizer tap = new TapGestureRecognizer();
            tap.Tapped += TapGestureRecognizerSearch_Tapped;
            label.GestureRecognizers.Add(tap);
            return label;
        }

        /// <summary>
        /// The border colour is bound to OutlineColor on the page, so frames change colour with the
        /// theme.
        /// </summary>
        private Frame CreateRefineFrame(View content, Thickness margin)
        {
            Frame frame = new Frame
            {
                CornerRadius = 2,
                Padding = new Thickness(2, 2, 2, 2),
                Margin = margin,
                Content = content
            };
            frame.SetBinding(Frame.BorderColorProperty, new Binding("OutlineColor", source: MyPage));
            return frame;
        }
    }

}
