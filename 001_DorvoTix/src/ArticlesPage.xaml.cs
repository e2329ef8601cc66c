/*
 * Shows headline articles in a list that keeps loading as it scrolls, using a text feed fetched
 * one page at a time through MDSystemService. The constructor sets up the collection's load
 * callbacks and bindings, then starts a one-shot timer that loads page 1 and adds a banner row at
 * the top. The scroll behaviour requests later pages through OnLoadMore. Each fetch returns either
 * an error sentinel, which is shown as an alert, or text split into records and parsed into
 * Headnote rows through the shared m_HeadNotes buffer. Tap handlers on labels share a row's text
 * or open its URL in JudgmentPage.
 */
using System;
using Xamarin.Forms;
using Xamarin.Essentials;
using Xamarin.Forms.Xaml;
using System.Collections.Generic;
using HtmlAgilityPack;
using System.Linq;
using DorvoTix.Services;
using DorvoTix.Models;
using Xamarin.Forms.Extended;
using System.Collections.ObjectModel;
using System.Threading.Tasks;

namespace DorvoTix
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ArticlesPage : ContentPage
    {

        /// <summary>
        /// Backing field for IsFetching, to which the footer, the activity indicator and the
        /// infinite-scroll behaviour are all bound.
        /// </summary>
        bool _isFetching;

        public bool IsFetching
        {
            get { return _isFetching; }
            set
            {
                _isFetching = value;
                // The change is raised on every set, even when the value is the same.
                OnPropertyChanged("IsFetching");
            }
        }

        /// <summary>
        /// Its count sets both the next page number and the stop condition in the load callbacks.
        /// </summary>
        public InfiniteScrollCollection<Headnote> HeadlinesItems { get; }

        void SetUIBusy(bool isDoingWork)
        {
            IsBusy = isDoingWork;
            activityInd.IsVisible = isDoingWork;
            activityInd.IsRunning = isDoingWork;
        }

        string m_SelectedCourt = "";
        int m_PageInit = 1;
        int m_TotalPages = 1;
        int m_PagePrevious = 1;
        int m_PageNext = 1;
        int m_Matches;
        string m_VerbNext = "";
        string m_VerbPrev = "";
        string m_HitContent;
        bool m_PageNextVisible;
        bool m_PagePreviousVisible;
        /// <summary>
        /// Scratch buffer used by both parse methods. Each parse clears it first, and the infinite
        /// variant returns this same instance, so after a fetch its count is the size of the last
        /// page parsed.
        /// </summary>
        private ObservableCollection<Headnote> m_HeadNotes = new ObservableCollection<Headnote>();
        private List<string> m_StarRating = new List<string>();
        private int m_HeadNoteIndex;
        private MDSystemService m_HMSysService;
        private JalvaNoService m_HMLawService;
        string m_DocumentUrl = "";
        IDictionary<string, object> m_AppProperties;

        public ArticlesPage(object jalvaNo)
        {
            InitializeComponent();

            // The argument must be a JalvaNoService, or this cast throws InvalidCastException. The
            // same instance is passed to MDSystemService and to every page opened from here.
            m_HMLawService = (JalvaNoService)jalvaNo;
            m_HMSysService = new MDSystemService(m_HMLawService);
            m_AppProperties = Xamarin.Forms.Application.Current.Properties;

            HeadlinesItems = new InfiniteScrollCollection<Headnote>
            {
                OnLoadMore = async () =>
                {
                    IsFetching = true;
                    // Page numbers start at 1 and assume 20 rows per page. The banner row adds one
                    // to the count: 21 rows gives 21 / 20 = 1, plus one, so page 2; 41 rows gives
                    // page 3.
                    var pageNo = HeadlinesItems.Count / 20;
                    ++pageNo;

                    // The service returns either the record text or one of the sentinels
                    // "ERRORNET" or "ERROR", which are compared exactly below.
                    m_HitContent = await m_HMSysService.ApiFetchArticlesPage(pageNo);
                    
                    SetUIBusy(false);

                    IsFetching = false;

                    if (m_HitContent.Equals("ERRORNET"))
                    {

                        await DisplayAlert("Headlines", "No Internet", "OK");
                        return null;
                    }
                    else if (m_HitContent.Equals("ERROR"))
                    {

                        await DisplayAlert("Headlines", "Server is busy. Please try again.", "OK");
                        return null;
                    }
                    // Returns the shared m_HeadNotes buffer, filled with this page's rows.
                    ObservableCollection<Headnote> items = await FillPageBucketsInfinite(m_HitContent);

                    IsFetching = false;

                    return items;
                },
                OnCanLoadMore = () =>
                {

                    // Loading continues only while fewer than 200 rows are shown and the last
                    // parsed page had exactly 20 records. A short page, for example 7 records,
                    // stops further loads.
                    return HeadlinesItems.Count < 200 && m_HeadNotes.Count == 20;
                },
            };

            // The footer and indicator visibility follow IsFetching, and the scroll behaviour's
            // IsLoadingMore is bound to the same flag.
            this.gridFooter.BindingContext = this;
            this.activityInd.BindingContext = this;
            this.gridFooter.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsFetching"));
            this.activityInd.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsFetching"));
            var infiniteScrollBehavior = new InfiniteScrollBehavior();
            infiniteScrollBehavior.BindingContext = this;
            infiniteScrollBehavior.SetBinding(InfiniteScrollBehavior.IsLoadingMoreProperty, "IsFetching");
            this.lstHeadlines.Behaviors.Add(infiniteScrollBehavior);

            StartTimer();
        }

        public void StartTimer()
        {
            // The timer fires once, after one second, because the callback returns false. The work
            // is marshalled to the main thread because it touches views.
            Device.StartTimer(TimeSpan.FromSeconds(1), () =>
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    IsFetching = true;
                    SetUIBusy(true);
                    // Not awaited: the method is async void, so this callback returns before the
                    // fetch finishes.
                    LoadHeadlinesInfinite();
                });

                return false;
            });
        }

        public async void LoadHeadlinesInfinite()
        {
            m_HitContent = await m_HMSysService.ApiFetchArticlesPage(1);
            
            // Busy state is cleared before the sentinel checks, so the indicator stops on both
            // success and error.
            SetUIBusy(false);

            IsFetching = false;

            if (m_HitContent.Equals("ERRORNET"))
            {

                await DisplayAlert("Headlines", "No Internet", "OK");
                return;
            }
            else if (m_HitContent.Equals("ERROR"))
            {

                await DisplayAlert("Headlines", "Server is busy. Please try again.", "OK");
                return;
            }
            ObservableCollection<Headnote> items = await FillPageBucketsInfinite(m_HitContent);
            HeadlinesItems.AddRange(items);

            // Inserted after AddRange, so the banner sits above all fetched rows and counts toward
            // HeadlinesItems.Count. The integer division in OnLoadMore absorbs that extra row.
            HeadlinesItems.Insert(0, new Headnote()
            {
                HeadnoteText = "Please visit JalvaNoBlog.example for more articles",
                HeadlineId = 0,
                LFDocId = 0,
                BackgroundColor = ColorConverters.FromHex("#00ffbf"),
                ShareVisible = false,
                FavoriteVisible = false,
                FullTextVisible = true,
                ShowInList = true,
                DocURL = "https://www.jalvanoblog.example"
            });

            this.lstHeadlines.BindingContext = this;
            // The list gets its item source only here, after the first page and the banner have
            // been added.
            this.lstHeadlines.SetBinding(ItemsView<Cell>.ItemsSourceProperty, "HeadlinesItems");
        }

        /// <summary>
        /// Parses the text already held in m_HitContent again, without a new fetch.
        /// </summary>
        public async void LoadHeadlines(int pageNo)
        {
            FillPageBuckets(m_HitContent);
        }
        public async void LoadHeadlines()
        {
            // Fetches page 1 and parses it with the colon-header format, setting the list's source
            // directly instead of going through HeadlinesItems.
            m_HitContent = await m_HMSysService.ApiFetchArticlesPage(1);
            FillPageBuckets(m_HitContent);
        }
        async void FillPageBuckets(string hitResult)
        {
            // A record must end with the exact text "-END_OF_RECORD-" followed by CRLF; one ending
            // in a bare LF stays joined to the next record. Empty entries are dropped, so a
            // trailing delimiter adds no row.
            string[] LC_STR_END_OF_RECORD = { "-END_OF_RECORD-\r\n" };
            string[] LC_STR_END_FIELD = { "-END_FIELD-" };
            string[] LC_STR_DELIMITER = { ":" };
            string[] lc_Str_Buffer;
            int ln_HeadnoteId = 0;
            string ls_HeadnoteText;
            int ln_lfDocId = 0;
            string[] ls_Content;

            ls_Content = hitResult.Split(LC_STR_END_OF_RECORD, StringSplitOptions.RemoveEmptyEntries);
            m_HeadNotes.Clear();

            for (int i = 0; i < ls_Content.Length; i++)
            {
                ln_lfDocId = 0;
                ln_HeadnoteId = 0;

                lc_Str_Buffer = ls_Content[i].Split(LC_STR_END_FIELD, StringSplitOptions.RemoveEmptyEntries);
                // A record with exactly two fields is read as header and body. Any other field
                // count keeps only the first field, as plain text.
                if (lc_Str_Buffer.Length == 2)
                {
                    // Example: the header "abc:12:34" splits into three parts, giving doc id 12
                    // and headline id 34, with "abc" passed as the first constructor argument.
                    string[] ls_HeadnoteInfo = lc_Str_Buffer[0].Split(LC_STR_DELIMITER, StringSplitOptions.RemoveEmptyEntries);
                    // This variant expects three colon-separated parts in the header field.
                    // TryParse leaves 0 when a part is missing or not numeric.
                    int.TryParse(ls_HeadnoteInfo.Length > 1 ? ls_HeadnoteInfo[1].Trim() : "", out ln_lfDocId);
                    int.TryParse(ls_HeadnoteInfo.Length > 2 ? ls_HeadnoteInfo[2].Trim() : "", out ln_HeadnoteId);
                    ls_HeadnoteText = lc_Str_Buffer[1];
                    m_HeadNotes.Add(new Headnote(ls_HeadnoteInfo[0], ls_HeadnoteText, ln_HeadnoteId, ln_lfDocId));
                }
                else
                { 
                    m_HeadNotes.Add(new Headnote("0", lc_Str_Buffer[0], 0, 0));
                    m_Matches = 1;
                }
            }

            // Sets ItemsSource directly to the shared buffer, so the list shows only this parse's
            // rows.
            this.lstHeadlines.ItemsSource = m_HeadNotes;

        }
        async Task<ObservableCollection<Headnote>> FillPageBucketsInfinite(string hitResult)
        {
            string[] LC_STR_END_OF_RECORD = { "-END_OF_RECORD-\r\n" };
            string[] LC_STR_END_FIELD = { "-END_FIELD-" };
            string[] LC_STR_DELIMITER = { ":" };
            string[] lc_Str_Buffer;
            // Ids are 64-bit here, whereas FillPageBuckets uses int.
            Int64 ln_lfDocId = 0;
            string ls_HeadnoteText;
            Int64 ln_HeadnoteId = 0;
            string[] ls_Content;

            ls_Content = hitResult.Split(LC_STR_END_OF_RECORD, StringSplitOptions.RemoveEmptyEntries);
            m_HeadNotes.Clear();
            string ls_Color;
            // All of these flags stay the same for every row except lb_WhiteColor, which is
            // recomputed for each record.
            Boolean lb_WhiteColor = false;
            Boolean lb_ShareVisible = true;
            Boolean lb_FavoriteVisible = false;
            Boolean lb_FullTextVisible = true;
            Boolean lb_ShowInList = true;
            string ls_DocUrl;
            string ls_PublishDate;

            for (int i = 0; i < ls_Content.Length; i++)
            {
                ln_HeadnoteId = 0;
                ln_lfDocId = 0;

                lc_Str_Buffer = ls_Content[i].Split(LC_STR_END_FIELD, StringSplitOptions.RemoveEmptyEntries);
                // A record with at least six fields is read as six positional fields: headline id,
                // doc id, text, URL, colour, publish date. A non-numeric id throws from
                // Convert.ToInt64.
                if (lc_Str_Buffer.Length >= 6)
                {
                    ln_HeadnoteId = Convert.ToInt64(lc_Str_Buffer[0]);
                    ln_lfDocId = Convert.ToInt64(lc_Str_Buffer[1]);
                    ls_HeadnoteText = lc_Str_Buffer[2].Trim();
                    ls_DocUrl = lc_Str_Buffer[3].Trim();
                    ls_Color = lc_Str_Buffer[4].Trim();
                    // Example colours: a blank value or "#ffffff" becomes "#FFFFFF" with
                    // lb_WhiteColor false, while "#ff0000" is kept with lb_WhiteColor true.
                    if (ls_Color == "" || ls_Color.ToUpper() == "#FFFFFF")
                    {
                        ls_Color = "#FFFFFF";
                        lb_WhiteColor = false;
                    }
                    else
                    {
                        ls_Color = lc_Str_Buffer[4].Trim();
                        lb_WhiteColor = true;
                    }

                    // Odd-indexed records with no colour of their own become "#FFC917", giving
                    // alternating bands. With a blank colour, index 1 turns "#FFC917" and index 2
                    // stays white. Parity starts over with each response.
                    if (i % 2 != 0 && lb_WhiteColor == false)
                    {
                        ls_Color = "#FFC917";
                    }
                    ls_PublishDate = lc_Str_Buffer[5].Trim();


                    m_HeadNotes.Add(new Headnote()
                    {
                        HeadnoteText = ls_HeadnoteText,
                        HeadlineId = ln_HeadnoteId,
                        LFDocId = ln_lfDocId,
                        BackgroundColor = ColorConverters.FromHex(ls_Color),
                        ShareVisible = lb_ShareVisible,
                        FavoriteVisible = lb_FavoriteVisible,
                        FullTextVisible = lb_FullTextVisible,
                        ShowInList = lb_ShowInList,
                        PublishDate = ls_PublishDate,
                        DocURL = ls_DocUrl
                    });


                }
                else
                {
                    // A record with fewer than six fields becomes a plain text row with zero ids.
                    // This is how a message-only response is shown.
                    m_HeadNotes.Add(new Headnote("0", lc_Str_Buffer[0], 0, 0));
                    m_Matches = 1;
                }
            }
            // The same instance comes back every time, and the next parse clears it.
            return m_HeadNotes;
        }

        private void ImageButton_Clicked(object sender, EventArgs e)
        {
            ImageButton ib = (ImageButton)sender;
            string ls_HeadlineId = ib.ClassId; 
        }

        private async void TapGestureRecognizerShare_Tapped(object sender, EventArgs e)
        {
            Label lbl = (Label)sender;
            string ls_HeadlineId = lbl.ClassId;
            string ls_BodyContent = "";
            string ls_DocUrl = "";
            // Matches by comparing the id's string form with the label's ClassId and keeps only
            // the first hit. With no match, the body and URL stay empty.
            foreach(Headnote headnote in HeadlinesItems.Where(h => h.HeadlineId.ToString() == ls_HeadlineId))
            {
                ls_BodyContent = headnote.HeadnoteText;
                ls_DocUrl = headnote.DocURL; 
                break;
            }

            HtmlDocument hDoc = new HtmlDocument();
            hDoc.LoadHtml(ls_BodyContent);
            // InnerText removes the HTML tags; for example, "<b>Ruling</b> issued" becomes "Ruling
            // issued".
            string ls_NewText = hDoc.DocumentNode.InnerText;
            // The shared text is a fixed title line, then the plain text, then the document URL,
            // separated by CRLF.
            ls_BodyContent = "JalvaNo Headlines \r\n" + ls_NewText + "\r\n" + ls_DocUrl;

            await ShareText(ls_BodyContent);
        }
        public async Task ShareText(string text)
        {
            // Opens the platform share sheet through Xamarin.Essentials.
            await Share.RequestAsync(new ShareTextRequest
            {
                Text = text,
                Title = "Share Headline"
            });
        }

        private void lstHeadlines_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            Headnote row = (Headnote)e.Item;
        }

        private void TapGestureRecognizerFullText_Tapped(object sender, EventArgs e)
        {
            Label lbl = (Label)sender;
            // The label's ClassId holds the document URL.
            string ls_DocUrl = lbl.ClassId;

            m_DocumentUrl = ls_DocUrl;

            ApiShowDocument();
        }

        async void DisplayFullText(Int64 lfDocId)
        {

            // Example: doc id 123 gives the verb "(BS123):Record". It is passed with m_PageNext to
            // MakeEncryptedVerb, and the result is turned into a URL by GetJudgmentUrl.
            string inputVerb = "(BS" + lfDocId.ToString() + "):Record";
            string lc_Verb = m_HMSysService.MakeEncryptedVerb(inputVerb, m_PageNext, LfQueryType.Docid, 0, 0, "R", "MEGADIG", 0, "F", "FAPI");
            m_DocumentUrl = m_HMLawService.GetJudgmentUrl(lc_Verb);

            ApiShowDocument();

        }

        /// <summary>
        /// Reads m_DocumentUrl, so callers set that field first. PushAsync is not awaited.
        /// </summary>
        void ApiShowDocument()
        {
            Navigation.PushAsync(new JudgmentPage(m_DocumentUrl, m_HMLawService));
        }

        private async void toolbarHome_Clicked(object sender, EventArgs e)
        {
            // On non-Android platforms HomePage is pushed and this page is then removed from the
            // stack, so Back does not return here. On Android this page is popped, without
            // awaiting, before HomePage is pushed.
            if (Device.RuntimePlatform != "Android")
            {
                await Navigation.PushAsync(new HomePage(m_HMLawService), true);
                this.Navigation.RemovePage(this);
            }
            else
            {
                this.Navigation.PopAsync(true);
                await Navigation.PushAsync(new HomePage(m_HMLawService), true);
            }
        }
    }
}
