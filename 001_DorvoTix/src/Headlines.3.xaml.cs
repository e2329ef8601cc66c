using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

using SharedCode;
using ServiceLibrary;
using Rg.Plugins.Popup.Services;
using DorvoTix.NotePages;
using DorvoTix.Click;

namespace DorvoTix
{

    public partial class Headlines : ContentPage
    {
        #region Layout
        Headlines MyPage;
        ToolbarItem btnSort;
        ToolbarItem menuNormal;
        ToolbarItem menuMedium;
        ToolbarItem menuLarge;
        ToolbarItem toolHeadnote;
        ToolbarItem toolCitation;
        ToolbarItem toolNominal;
        ToolbarItem toolbarReprints;
        ToolbarItem toolbarPdfFolder;
        ToolbarItem toolbarService;
        ToolbarItem toolbarAboutLR;
        ToolbarItem toolbarAccount;
        ToolbarItem toolbarLogin;
        Grid gridSubject;
        Label lblCriminal;
        Label lblCivil;
        Label lblService;
        Label lblRent;
        Label lblAll;
        Grid gridCourt;
        Label lblUserCourt;
        Label lblSC;
        Label lblAllCourts;
        ListView lstHeadlines;
        Grid gridFooter;
        ActivityIndicator activityInd;

        /// <summary>
        /// Builds the whole page in code. The two "All" filters start out inverted (white text on
        /// DarkColor) so they show as selected at launch. The other filter labels take their text
        /// colour from the page's DarkColor. The top padding of 20 is added on iOS only, so the
        /// content starts below the status bar. The list footer's triggers give it a height of 0
        /// while hidden and 30 while shown, so a hidden footer leaves no blank strip under the
        /// list. The activity indicator is placed at 42.5% of the width and 32.5% of the height
        /// rather than at a true centre. On a 400 by 800 layout, for example, that puts it at 170,
        /// 260.
        /// </summary>
        private void InitializeComponent()
        {
            MyPage = this;
            Title = "Recent Cases";
            Padding = Device.RuntimePlatform == Device.iOS ? new Thickness(0, 20, 0, 0) : new Thickness(0, 0, 0, 0);

            // toolbar
            var toolSearch = new ToolbarItem { IconImageSource = ImageSource.FromFile("searchbar.png") };
            toolSearch.Clicked += ToolbarItem_Clicked;
            ToolbarItems.Add(toolSearch);

            var toolHome = new ToolbarItem { IconImageSource = ImageSource.FromFile("homeicon.png") };
            toolHome.Clicked += ToolBarItemHome_Clicked;
            ToolbarItems.Add(toolHome);

            btnSort = new ToolbarItem { IconImageSource = ImageSource.FromFile("sortdesc.png") };
            btnSort.Clicked += btnSort_Clicked;
            ToolbarItems.Add(btnSort);

            ToolbarItem SecondaryItem(string text, EventHandler clicked)
            {
                var item = new ToolbarItem { Order = ToolbarItemOrder.Secondary, Text = text };
                item.Clicked += clicked;
                ToolbarItems.Add(item);
                return item;
            }

            menuNormal = SecondaryItem("Default Font Size", menuNormal_Clicked);
            menuMedium = SecondaryItem("Big Font Size", menuMedium_Clicked);
            menuLarge = SecondaryItem("Bigger Font Size", menuLarge_Clicked);
            toolHeadnote = SecondaryItem("Headnote Search", toolHeadnote_Clicked);
            toolCitation = SecondaryItem("Citation Search", toolCitation_Clicked);
            toolNominal = SecondaryItem("Nominal Search", toolNominal_Clicked);
            toolbarReprints = SecondaryItem("Reprints", toolbarReprints_Clicked);
            toolbarPdfFolder = SecondaryItem("View Downloaded PDF", toolbarPdfFolder_Clicked);
            toolbarService = SecondaryItem("Contact Us", toolbarService_Clicked);
            toolbarAboutLR = SecondaryItem("About Brightline Press", toolbarAboutLR_Clicked);
            toolbarAccount = SecondaryItem("My Account", toolbarAccount_Clicked);
            toolbarLogin = SecondaryItem("", toolbarLogin_Clicked);

            double captionSize = Device.GetNamedSize(NamedSize.Caption, typeof(Label));

            Frame FilterFrame(Label label, Thickness margin, int column, EventHandler tapped)
            {
                var frame = new Frame { CornerRadius = 2, Padding = new Thickness(2, 2, 2, 2), Margin = margin, Content = label };
                frame.SetBinding(Frame.BorderColorProperty, new Binding("OutlineColor", source: this));
                Grid.SetRow(frame, 0);
                Grid.SetColumn(frame, column);
                var tap = new TapGestureRecognizer();
                tap.Tapped += tapped;
                label.GestureRecognizers.Add(tap);
                return frame;
            }

            // subject filters
            gridSubject = new Grid { MinimumHeightRequest = 40, HorizontalOptions = LayoutOptions.Center, VerticalOptions = LayoutOptions.Start };
            gridSubject.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            for (int col = 0; col < 5; col++)
                gridSubject.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

            lblCriminal = new Label { ClassId = "Criminal", HorizontalTextAlignment = TextAlignment.Center, VerticalTextAlignment = TextAlignment.Center, Text = "Criminal", HeightRequest = 32, WidthRequest = 60, FontSize = captionSize, BackgroundColor = Color.White };
            lblCriminal.SetBinding(Label.TextColorProperty, new Binding("DarkColor", source: this));
            gridSubject.Children.Add(FilterFrame(lblCriminal, new Thickness(8, 5, 0, 3), 0, TapGestureRecognizer_Tapped));

            lblCivil = new Label { ClassId = "Civil", HorizontalTextAlignment = TextAlignment.Center, VerticalTextAlignment = TextAlignment.Center, Text = "Civil", HeightRequest = 32, WidthRequest = 70, FontSize = captionSize, BackgroundColor = Color.White };
            lblCivil.SetBinding(Label.TextColorProperty, new Binding("DarkColor", source: this));
            gridSubject.Children.Add(FilterFrame(lblCivil, new Thickness(3, 5, 0, 3), 1, TapGestureRecognizer_Tapped));

            lblService = new Label { ClassId = "Service", HorizontalTextAlignment = TextAlignment.Center, VerticalTextAlignment = TextAlignment.Center, Text = "Service", HeightRequest = 32, WidthRequest = 70, FontSize = captionSize, BackgroundColor = Color.White };
            lblService.SetBinding(Label.TextColorProperty, new Binding("DarkColor", source: this));
            gridSubject.Children.Add(FilterFrame(lblService, new Thickness(3, 5, 0, 3), 2, TapGestureRecognizer_Tapped));

            lblRent = new Label { ClassId = "Rent", HorizontalTextAlignment = TextAlignment.Center, VerticalTextAlignment = TextAlignment.Center, Text = "Rent", FontSize = captionSize, BackgroundColor = Color.White };
            lblRent.SetBinding(Label.TextColorProperty, new Binding("DarkColor", source: this));
            gridSubject.Children.Add(FilterFrame(lblRent, new Thickness(3, 5, 0, 3), 3, TapGestureRecognizer_Tapped));

            lblAll = new Label { ClassId = "All", HorizontalTextAlignment = TextAlignment.Center, VerticalTextAlignment = TextAlignment.Center, Text = "All", HeightRequest = 32, WidthRequest = 70, FontSize = captionSize, TextColor = Color.White };
            lblAll.SetBinding(VisualElement.BackgroundColorProperty, new Binding("DarkColor", source: this));
            var frameAll = FilterFrame(lblAll, new Thickness(3, 5, 8, 3), 4, TapGestureRecognizer_Tapped);
            frameAll.HorizontalOptions = LayoutOptions.Center;
            gridSubject.Children.Add(frameAll);

            // court filters
            gridCourt = new Grid { MinimumHeightRequest = 100, HorizontalOptions = LayoutOptions.Center, VerticalOptions = LayoutOptions.Start, Padding = new Thickness(0, 0, 0, 0) };
            gridCourt.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            for (int col = 0; col < 3; col++)
                gridCourt.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

            lblUserCourt = new Label { ClassId = "UserCourt", Text = "", HeightRequest = 32, LineBreakMode = LineBreakMode.WordWrap, HorizontalTextAlignment = TextAlignment.Center, VerticalTextAlignment = TextAlignment.Center, FontSize = captionSize, BackgroundColor = Color.White };
            lblUserCourt.SetBinding(Label.TextColorProperty, new Binding("DarkColor", source: this));
            gridCourt.Children.Add(FilterFrame(lblUserCourt, new Thickness(8, 3, 0, 3), 0, TapGestureRecognizerCourt_Tapped));

            lblSC = new Label { ClassId = "SC", Text = "Supreme Court", HeightRequest = 32, LineBreakMode = LineBreakMode.WordWrap, HorizontalTextAlignment = TextAlignment.Center, VerticalTextAlignment = TextAlignment.Center, FontSize = captionSize, BackgroundColor = Color.White };
            lblSC.SetBinding(Label.TextColorProperty, new Binding("DarkColor", source: this));
            gridCourt.Children.Add(FilterFrame(lblSC, new Thickness(8, 3, 0, 3), 1, TapGestureRecognizerCourt_Tapped));

            lblAllCourts = new Label { ClassId = "All", Text = "All Courts", HeightRequest = 32, LineBreakMode = LineBreakMode.WordWrap, HorizontalTextAlignment = TextAlignment.Center, VerticalTextAlignment = TextAlignment.Center, FontSize = captionSize, TextColor = Color.White };
            lblAllCourts.SetBinding(VisualElement.BackgroundColorProperty, new Binding("DarkColor", source: this));
            gridCourt.Children.Add(FilterFrame(lblAllCourts, new Thickness(8, 3, 8, 3), 2, TapGestureRecognizerCourt_Tapped));

            // headline list
            lstHeadlines = new ListView(ListViewCachingStrategy.RecycleElement) { HasUnevenRows = true };
            lstHeadlines.ItemTapped += lstHeadlines_ItemTapped;
            lstHeadlines.ItemTemplate = new DataTemplate(new HeadlineTemplate { root = this }.LoadDataTemplate);

            gridFooter = new Grid { Padding = new Thickness(6) };
            var hiddenTrigger = new Trigger(typeof(Grid)) { Property = VisualElement.IsVisibleProperty, Value = false };
            hiddenTrigger.Setters.Add(new Setter { Property = VisualElement.HeightRequestProperty, Value = 0d });
            gridFooter.Triggers.Add(hiddenTrigger);
            var shownTrigger = new Trigger(typeof(Grid)) { Property = VisualElement.IsVisibleProperty, Value = true };
            shownTrigger.Setters.Add(new Setter { Property = VisualElement.HeightRequestProperty, Value = 30d });
            gridFooter.Triggers.Add(shownTrigger);

            var lblLoading = new Label { Text = "Loading...", TextColor = Color.DeepPink, FontSize = 20, FontAttributes = FontAttributes.Bold, VerticalOptions = LayoutOptions.Center, HorizontalOptions = LayoutOptions.Center };
            lblLoading.SetBinding(VisualElement.IsVisibleProperty, "IsFetching");
            gridFooter.Children.Add(lblLoading);
            lstHeadlines.Footer = gridFooter;

            var stack = new StackLayout { Orientation = StackOrientation.Vertical, VerticalOptions = LayoutOptions.FillAndExpand };
            stack.Children.Add(gridSubject);
            stack.Children.Add(gridCourt);
            stack.Children.Add(lstHeadlines);

            activityInd = new ActivityIndicator { Color = Color.Orange, VerticalOptions = LayoutOptions.CenterAndExpand, HorizontalOptions = LayoutOptions.CenterAndExpand };

            var layout = new RelativeLayout { HorizontalOptions = LayoutOptions.FillAndExpand, VerticalOptions = LayoutOptions.FillAndExpand };
            layout.Children.Add(stack,
                widthConstraint: Constraint.RelativeToParent(parent => parent.Width),
                heightConstraint: Constraint.RelativeToParent(parent => parent.Height));
            layout.Children.Add(activityInd,
                Constraint.RelativeToParent(parent => parent.Width * 0.425),
                Constraint.RelativeToParent(parent => parent.Height * 0.325));

            Content = layout;
        }
        #endregion

        #region Los Recursos
        NetworkStuff service;
        private void menuNormal_Clicked(object sender, EventArgs e)
        {
            SetFontSizeNormal();
        }
        private void menuMedium_Clicked(object sender, EventArgs e)
        {
            SetFontSizeMedium();
        }
        private void menuLarge_Clicked(object sender, EventArgs e)
        {
            SetFontSizeLarge();
        }

        private void toolHeadnote_Clicked(object sender, EventArgs e)
        {
            // Every menu handler first checks that this page is on top of the navigation stack. A
            // tap that arrives while another page is already pushed is then ignored, so repeated
            // taps cannot stack duplicate pages.
            var idx = Navigation.NavigationStack[Navigation.NavigationStack.Count -1];
            if (idx is Headlines)
                Navigation.PushAsync(new Search());

        }

        private void toolCitation_Clicked(object sender, EventArgs e)
        {
            var idx = Navigation.NavigationStack[Navigation.NavigationStack.Count -1];
            if (idx is Headlines)
                Navigation.PushAsync(new Citation());

        }

        private void toolNominal_Clicked(object sender, EventArgs e)
        {
            var idx = Navigation.NavigationStack[Navigation.NavigationStack.Count -1];
            if (idx is Headlines)
                Navigation.PushAsync(new Nominal());

        }

        private void toolbarReprints_Clicked(object sender, EventArgs e)
        {
            var idx = Navigation.NavigationStack[Navigation.NavigationStack.Count -1];
            if (idx is Headlines)
            {
                string emaildate = App.GetDateTimeString(App.GetFileModifyDate(SharedCode.Constants.EmailHistory + SharedCode.Constants.EmailHistoryFile));
                Uri myUri = new Uri("https://www.reprints.example/support/ReprintRequest.php?username=" + App.GetEmailAddress + "&version=" + App.GetAppVersion + "&email=" + emaildate);
                App.LaunchWebView("Reprints", myUri, false, false);
            }
        }

        private async void toolbarPdfFolder_Clicked(object sender, EventArgs e)
        {
            var idx = Navigation.NavigationStack[Navigation.NavigationStack.Count -1];
            if (idx is Headlines)
            {
                try
                {
                    // The folder path is stripped from each entry, so the action sheet shows short
                    // names. The selected name has the same prefix put back before it is opened.
                    var root = SharedCode.Constants.FileFolder;
                    var files = System.IO.Directory.GetFiles(root);
                    var folders = System.IO.Directory.GetDirectories(root);

                    List<string> namedList = new List<string>();
                    foreach (var item in files) 
                    {
                        namedList.Add(item.Replace(root, ""));
                    }
                    foreach (var item in folders) 
                    {
                        string filename = item.Replace(root, "");
                        // Folder entries also lose the "Inbox/" part of their path before they are
                        // listed.
                        filename = filename.Replace("Inbox/", "");
                        namedList.Add(filename);
                    }
                    List<string> nameSorted = namedList.OrderBy(a => a).ToList();

                    string action = await DisplayActionSheet("Stored PDFs", "Cancel", null, nameSorted.ToArray());
                    if (action != "Cancel")
                    {
                        action = SharedCode.Constants.FileFolder + action;
                        // A choice without ".pdf" in its name counts as a folder. It opens a
                        // second sheet that lists only the *.pdf files inside that folder.
                        if (action.ToLower().IndexOf(".pdf") < 0)
                        {
                            // no file extension, expand folder to list 
                            files = System.IO.Directory.GetFiles(action, "*.pdf");
                            if (files.Length == 0)
                            {
                                    await DisplayAlert("Notice", "No PDF's stored.", "OK");
                            }
                            else
                            {
                                List<string> nameList = new List<string>();
                                foreach (var item in files) 
                                {
                                    // The folder path is stripped here too, and it is added back
                                    // to the chosen name before the viewer opens.
                                    nameList.Add(item.Replace(action, ""));
                                }
                                List<string> sortedList = nameList.OrderBy(a => a).ToList();

                                string subaction = await DisplayActionSheet("Stored PDFs", "Cancel", null, sortedList.ToArray());
                                if (subaction != "Cancel")
                                {
                                    subaction = action + subaction;
                                    if (subaction != null)
                                        if (subaction.Length > 0)
                                        {
                                            await Navigation.PushAsync(new PDFViewer(subaction));
                                        }
                                }
                            }
                        }
                        else
                        {
                            await Navigation.PushAsync(new PDFViewer(action));
                        }
                    }
                }
                catch (Exception)
                {
                    // no folder found.
                    await DisplayAlert("Notice", "No PDF's stored.", "OK");
                }
            }
        }

        private async void toolbarService_Clicked(object sender, EventArgs e)
        {
            var idx = Navigation.NavigationStack[Navigation.NavigationStack.Count -1];
            if (idx is Headlines)
            {
                // popup call
                await PopupNavigation.Instance.PushAsync(new ServicePopup());
            }
        }
        private async void toolbarAboutLR_Clicked(object sender, EventArgs e)
        {
            var idx = Navigation.NavigationStack[Navigation.NavigationStack.Count -1];
            if (idx is Headlines)
            {
                bool answer = await DisplayAlert("Information", "Opening web page.", "Continue", "Cancel");
                if (answer)
                {
                    Uri myUri = new Uri("https://www.brightlinepress.example");
                    App.LaunchWebView("About Brightline Press", myUri, true, true);
                }
            }

        }

        private async void toolbarAccount_Clicked(object sender, EventArgs e)
        {
            var idx = Navigation.NavigationStack[Navigation.NavigationStack.Count -1];
            if (idx is Headlines)
            {
                // A null result means the prompt was cancelled. Only a non-empty entry is saved,
                // so clearing the field and confirming leaves the stored address unchanged.
                string returnValue = await DisplayPromptAsync("Notice", "Enter your email.", initialValue: SharedCode.App.GetEmailAddress, keyboard: Keyboard.Text);

                if (returnValue != null)
                    if (returnValue != "")
                    {
                        App.SetEmailAddress = returnValue;
                        // The label of the login menu item is set from the address as it reads
                        // back after saving, not from the text the user typed.
                        if (SharedCode.App.GetEmailAddress != "")
                        {
                             toolbarLogin.Text = "Log Out";
                        }
                        else
                        {
                             toolbarLogin.Text = "Login";
                        }
                    }
            }


        }

        private void toolbarLogin_Clicked(object sender, EventArgs e)
        {
            var idx = Navigation.NavigationStack[Navigation.NavigationStack.Count -1];
            if (idx is Headlines)
            {
                // The login item's text doubles as the login state. The two branches switch it
                // between "Login" and "Log Out", and this check depends on those exact strings.
                if (toolbarLogin.Text == "Login")
                {
                    string emaildate = App.GetDateTimeString(App.GetFileModifyDate(SharedCode.Constants.EmailHistory + SharedCode.Constants.EmailHistoryFile));
                    Uri myUri = new Uri("https://govt.westlaw.com/calr/WestlawSSO?referrer=Firm1&group=" + App.GetEmailAddress + " " + App.GetAppVersion + " " + emaildate);
                    App.LaunchWebView("Login", myUri, false, false);
                    App.SetEmailAddress = "";
                    toolbarLogin.Text = "Log Out";
                }
                else
                {
                    // Logging out clears both the encrypted and the plain stored address.
                    SharedCode.Constants.EncryptedEmailAddress = "";
                    App.SetEmailAddress = "";
                    toolbarLogin.Text = "Login";
                }
            }

        }
        #endregion

        #region Grid Court Filters
        public async void TapGestureRecognizerCourt_Tapped(System.Object sender, System.EventArgs e)
        {

            var li = (Label)sender;
            if (li != null)
            {
                // The loading dialog stays open until the filter has been applied to the list. It
                // closes when the using block ends.
                using (Acr.UserDialogs.UserDialogs.Instance.Loading(title: "Processing..."))
                {
                    System.Threading.Tasks.Task.Delay((1000));

                    // determine whether selecting or deselecting category
                    if (li.BackgroundColor == App.SelectedColor)
                    {
                        // reset
                        li.BackgroundColor = App.NotSelectedColor;
                        li.TextColor = Color.Black;
                        // reset categories
                        lblUserCourt.BackgroundColor = App.SelectedColor;
                        lblUserCourt.TextColor = Color.White;
                        lblSC.BackgroundColor = App.SelectedColor;
                        lblSC.TextColor = Color.White;
                        lblAllCourts.BackgroundColor = App.SelectedColor;
                        lblAllCourts.TextColor = Color.White;
                    }
                    else
                    {
                        // mark selected
                        li.BackgroundColor = App.SelectedColor;
                        li.TextColor = Color.White;
                        // unmark the others
                        lblUserCourt.BackgroundColor = App.NotSelectedColor;
                        lblUserCourt.TextColor = Color.Black;
                        lblSC.BackgroundColor = App.NotSelectedColor;
                        lblSC.TextColor = Color.Black;
                        lblAllCourts.BackgroundColor = App.NotSelectedColor;
                        lblAllCourts.TextColor = Color.Black;
                    }

                    // The list is rebuilt with the stored court filter and both stored subject
                    // filters, so a court tap keeps the current subject selection.
                    AssignToListView(Constants.filterSelectedCourt, Constants.filterSelected, Constants.filterSelected2, true);
                }
            }

        }
        #endregion

        private async void btnSort_Clicked(object sender, System.EventArgs e)
        {
            using (Acr.UserDialogs.UserDialogs.Instance.Loading(title: "Processing..."))
            {
                System.Threading.Tasks.Task.Delay((1000));


                // The current sort state is read from the icon's file name. Each branch sets the
                // icon for the next state, the button text, the arrow shown beside the date, class
                // or jurisdiction column, and the matching SortOption and SortModeSelected. All
                // six icon names must stay spelled exactly as they are here. Otherwise no branch
                // matches and the button stops changing.
                if (btnSort.IconImageSource.ToString() == "sortdesc.png")
                {
                    btnSort.IconImageSource = ImageSource.FromFile("sortasc.png");
                    btnSort.Text = "Descending (Date)";
                    // Only one of the three arrow decorations is set at a time, and the other two
                    // are cleared.
                    App.DecorationSortTagText = "▼";
                    App.DecorationSortClassText = "";
                    App.DecorationSortJurisdictionText = "";

                    App.SortOption = App.SortByDateMostRecent;

                    App.SortModeSelected = App.SortModeSelectedByDate;

                }
                else
                {
                    if (btnSort.IconImageSource.ToString() == "sortasc.png")
                    {
                        btnSort.IconImageSource = ImageSource.FromFile("sortdesc.png");
                        btnSort.Text = "Ascending (Date)";
                        App.DecorationSortTagText = "▲";
                        App.DecorationSortClassText = "";
                        App.DecorationSortJurisdictionText = "";

                        App.SortOption = App.SortByDateMostOld;

                        App.SortModeSelected = App.SortModeSelectedByDate;
                    }
                    else
                    {
                        if (btnSort.IconImageSource.ToString() == "sortclassdesc.png")
                        {
                            btnSort.IconImageSource = ImageSource.FromFile("sortclassasc.png");
                            btnSort.Text = "Ascending (Class)";
                            App.DecorationSortTagText = "";
                            App.DecorationSortClassText = "▲";
                            App.DecorationSortJurisdictionText = "";

                            App.SortOption = App.SortByClassMostOld;

                            App.SortModeSelected = App.SortModeSelectedByClass;

                        }
                        else
                        {
                            if (btnSort.IconImageSource.ToString() == "sortclassasc.png")
                            {
                                // From the ascending-class state the button moves into the
                                // jurisdiction icons, while the sort mode is still set to class
                                // here.
                                btnSort.IconImageSource = ImageSource.FromFile("sortjurisdesc.png");
                                btnSort.Text = "Descending (Class)";
                                App.DecorationSortTagText = "";
                                App.DecorationSortClassText = "▼";
                                App.DecorationSortJurisdictionText = "";

                                App.SortOption = App.SortByClassMostRecent;

                                App.SortModeSelected = App.SortModeSelectedByClass;

                            }
                            else
                            {
                                if (btnSort.IconImageSource.ToString() == "sortjurisdesc.png")
                                {
                                    btnSort.IconImageSource = ImageSource.FromFile("sortjurisasc.png");
                                    btnSort.Text = "Ascending (Jurisdiction)";
                                    App.DecorationSortTagText = "";
                                    App.DecorationSortClassText = "";
                                    App.DecorationSortJurisdictionText = "▲";

                                    App.SortOption = App.SortByJurisMostOld;

                                    App.SortModeSelected = App.SortModeSelectedByJuris;

                                }
                                else
                                {
                                    if (btnSort.IconImageSource.ToString() == "sortjurisasc.png")
                                    {
                                        // This last state returns to the first, date descending,
                                        // which completes the cycle.
                                        btnSort.IconImageSource = ImageSource.FromFile("sortdesc.png");
                                        btnSort.Text = "Descending (Date)";
                                        App.DecorationSortTagText = "▼";
                                        App.DecorationSortClassText = "";
                                        App.DecorationSortJurisdictionText = "";

                                        App.SortOption = App.SortByDateMostRecent;

                                        App.SortModeSelected = App.SortModeSelectedByDate;
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

    }   // end of Page
}
