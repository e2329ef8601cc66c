/*
 * Shows a scrolling list of headlines fetched page by page from a service, and lets the user share
 * a headline or open its document. The constructor sets up an InfiniteScrollCollection whose
 * load-more callback fetches the next page, and a one-shot timer then loads page 1 on the main
 * thread. Each response string is either an error marker or a set of records split by fixed
 * separators. FillPageBucketsInfinite turns those records into Headnote items in the shared
 * m_HeadNotes buffer, and the buffer's size after each parse decides whether more pages may load.
 * IsFetching raises change notifications, so the footer, the activity indicator and the scroll
 * behavior all follow it.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Xamarin.Forms.Extended;

using Xamarin.Essentials;

using DorvoTix.Services;
using DorvoTix.Models;

using HtmlAgilityPack;

namespace DorvoTix
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BTSPage : ContentPage
    {
        private bool _isFetching;
        /// <summary>
        /// Raises PropertyChanged on every set, even when the value is unchanged, so the footer,
        /// indicator and IsLoadingMore bindings made in the constructor stay in step with it.
        /// </summary>
        public bool IsFetching
        {
            get { return _isFetching; }
            set
            {
                _isFetching = value;

                OnPropertyChanged("IsFetching");
            }
        }
        public InfiniteScrollCollection<Headnote> HeadlinesItems { get; }
        /// <summary>
        /// Sets the page's IsBusy and drives the activity indicator's visibility and spinning
        /// directly, apart from the IsFetching bindings.
        /// </summary>
        private void SetUIBusy(bool isDoingWork)
        {
            this.IsBusy = isDoingWork;
            this.activityInd.IsVisible = isDoingWork;
            this.activityInd.IsRunning = isDoingWork;
        }

        string m_SelectedCourt = "";
        int m_Matches;
        string m_HitContent;
        int m_PageInit = 1;
        int m_TotalPages = 1;
        int m_PagePrevious = 1;
        int m_PageNext = 1;
        bool m_PageNextVisible = false;
        bool m_PagePreviousVisible = false;
        string m_VerbNext = "";
        string m_VerbPrev = "";
        int m_HeadNoteIndex = 0;

        /// <summary>
        /// Reusable buffer that each parse clears and refills, so after a parse its Count is the
        /// size of the latest batch only.
        /// </summary>
        ObservableCollection<Headnote> m_HeadNotes = new ObservableCollection<Headnote>();
        List<string> m_StarRating = new List<string>();

        private MDSystemService m_HMSysService;
        private JalvaNoService m_HMLawService;

        IDictionary<string, object> m_AppProperties;

        string m_DocumentUrl = "";

        public BTSPage(object jalvaNo)
        {
            InitializeComponent();

            // The argument must be a JalvaNoService or the cast throws InvalidCastException; the
            // system service is then built on top of it.
            this.m_HMLawService = (JalvaNoService)jalvaNo;
            this.m_HMSysService = new MDSystemService(this.m_HMLawService);
            this.m_AppProperties = Application.Current.Properties;


              HeadlinesItems = new InfiniteScrollCollection<Headnote>
                {
                    OnLoadMore = async () =>
                    {
                        IsFetching = true;
                        // Pages hold 20 items, so the next page is the count divided by 20, plus
                        // one. For example, 20 items gives page 2, 40 gives page 3, and a partial
                        // 35 still gives page 2 through integer division.
                        int pageno = HeadlinesItems.Count / 20;
                        pageno++;
                        m_HitContent = await m_HMSysService.ApiFetchBTSPage(pageno);
                        SetUIBusy(false);
                        IsFetching = false;
                        // The service reports failures as the marker strings ERRORNET and ERROR
                        // rather than throwing; either one shows an alert and yields no items.
                        if (m_HitContent.Equals("ERRORNET"))
                        {
                            await DisplayAlert("Headlines", "No Internet", "OK");
                            return null;
                        }
                        else
                         if (m_HitContent.Equals("ERROR"))
                        {
                            await DisplayAlert("Headlines", "Server is busy. Please try again.", "OK");
                            return null;
                        }
                        var result = await FillPageBucketsInfinite(m_HitContent);
                        IsFetching = false;
                        return result;
                    },

                    OnCanLoadMore = () =>
                    {
                        // More items load only while there are fewer than 200, which is ten pages
                        // of 20, and while the last parsed batch was full; a batch of fewer than
                        // 20 stops further loading.
                        return HeadlinesItems.Count < 200 && m_HeadNotes.Count == 20;
                    }
                };

            // Bindings resolve against the page itself, so IsFetching controls whether the footer
            // and the indicator are visible.
            this.gridFooter.BindingContext = this;
            this.activityInd.BindingContext = this;

            this.gridFooter.SetBinding(IsVisibleProperty, new Binding("IsFetching"));
            this.activityInd.SetBinding(IsVisibleProperty, new Binding("IsFetching"));


            // Binding IsLoadingMore to IsFetching keeps the scroll behavior aware of requests
            // started by either the first-page loader or OnLoadMore.
            var infiniteScrollBehavior = new InfiniteScrollBehavior();
            infiniteScrollBehavior.BindingContext = this;
            infiniteScrollBehavior.SetBinding(InfiniteScrollBehavior.IsLoadingMoreProperty, "IsFetching");
            this.lstHeadlines.Behaviors.Add(infiniteScrollBehavior);

            StartTimer();
        }
        public void StartTimer()
        {
            // Returning false stops the timer after its first tick, so page 1 loads once, one
            // second after construction, with the UI work marshalled onto the main thread.
            Device.StartTimer(TimeSpan.FromSeconds(1), () =>
            {


                Device.BeginInvokeOnMainThread(() =>
                {
                    IsFetching = true;
                    SetUIBusy(true);
                    this.LoadHeadlinesInfinite();
                });

                return false;
            });
        }

        public async void LoadHeadlinesInfinite()
        {
            // Always requests page 1 and appends the result to HeadlinesItems; later pages arrive
            // only through OnLoadMore.
            m_HitContent = await m_HMSysService.ApiFetchBTSPage(1);
            SetUIBusy(false);
            IsFetching = false;
            if (m_HitContent.Equals("ERRORNET"))
            {
                await DisplayAlert("Headlines", "No Internet", "OK");
                return;
            }
            else
              if (m_HitContent.Equals("ERROR"))
            {
                await DisplayAlert("Headlines", "Server is busy. Please try again.", "OK");
                return;
            }
            var results = await FillPageBucketsInfinite(m_HitContent);
            HeadlinesItems.AddRange(results);
            // ItemsSource is bound only after the first batch has been added, so the list has no
            // source until page 1 succeeds.
            this.lstHeadlines.BindingContext = this;
            this.lstHeadlines.SetBinding(ListView.ItemsSourceProperty, "HeadlinesItems");
        }

        public async void LoadHeadlines(int pageNo)
        {


            // Re-parses the last response held in m_HitContent using the two-field record format,
            // without fetching anything.
            this.FillPageBuckets(m_HitContent);

        }
        public async void LoadHeadlines()
        {

            // Fetches page 1 of articles and shows it through the older two-field parser.
            m_HitContent = await m_HMSysService.ApiFetchArticlesPage(1);
            this.FillPageBuckets(m_HitContent);

        }

        private async void FillPageBuckets(string hitResult)
        {
            // A response holds records that each end in -END_OF_RECORD- followed by CRLF, and each
            // record's fields are separated by -END_FIELD-; empty pieces are dropped at both
            // levels.
            string[] split = { "-END_OF_RECORD-\r\n" };
            string[] subsplit = { "-END_FIELD-" };
            string[] subsplit2 = { ":" };

            int hits;
            int matches;

            string[] sourcePage = hitResult.Split(split, StringSplitOptions.RemoveEmptyEntries);

            m_HeadNotes.Clear();
            for (var j = 0; j < sourcePage.Length; j++)
            {
                hits = 0;
                matches = 0;
                string[] rs = sourcePage[j].Split(subsplit, StringSplitOptions.RemoveEmptyEntries);
                // Exactly two fields mean an id:hits:matches header followed by the text. Any
                // other count keeps the first field as text with id 0 and sets m_Matches to 1.
                if (rs.Length == 2)
                {
                    string[] pstr = rs[0].Split(subsplit2, StringSplitOptions.RemoveEmptyEntries);
                    // Field 0 is split on ":" into id, hits and matches. The parsed hits and
                    // matches stay 0 when they are missing or TryParse fails.
                    Int32.TryParse(pstr.Length > 1 ? pstr[1].Trim() : "", out hits);
                    Int32.TryParse(pstr.Length > 2 ? pstr[2].Trim() : "", out matches);

                    m_HeadNotes.Add(new Headnote(pstr[0], rs[1], matches, hits));
                }
                else
                {
                    m_HeadNotes.Add(new Headnote("0", rs[0], 0, 0));
                    m_Matches = 1;
                }
            }
            // Shows this batch on its own as the list's source, in place of HeadlinesItems.
            this.lstHeadlines.ItemsSource = m_HeadNotes;
        }

        private async Task<ObservableCollection<Headnote>> FillPageBucketsInfinite(string hitResult)
        {
            string[] split = { "-END_OF_RECORD-\r\n" };
            string[] subsplit = { "-END_FIELD-" };
            string[] subsplit2 = { ":" };

            bool bShowShare;
            bool bShowFavorite;
            bool bShowFullText;
            bool bShowInList;
            Color bgColor;
            string docLink;

            long hdrId;

            string[] sourcePage = hitResult.Split(split, StringSplitOptions.RemoveEmptyEntries);

            m_HeadNotes.Clear();
            for (var j = 0; j < sourcePage.Length; j++)
            {
                // Flags are reset for each record: share and full text are shown, favorite is
                // hidden.
                bShowShare = true;
                bShowFavorite = false;
                bShowFullText = true;
                bShowInList = true;
                string[] rs = sourcePage[j].Split(subsplit, StringSplitOptions.RemoveEmptyEntries);
                // A record with three or more fields holds an id, a document link and the headline
                // text, and the id must parse as a long or Convert.ToInt64 throws. Shorter records
                // become a text-only item with id 0.
                if (rs.Length >= 3)
                {
                    hdrId = System.Convert.ToInt64(rs[0]);
                    docLink = rs[1].Trim();

                    // Shades alternate by record index, so index 0 gets the lighter colour and
                    // index 1 the darker one.
                    if (j % 2 == 0)
                        bgColor = ColorConverters.FromHex("#F3F7FD");
                    else bgColor = ColorConverters.FromHex("#DDE8F9");

                    m_HeadNotes.Add(new Headnote
                    {
                        HeadnoteText = rs[2],
                        HeadlineId = hdrId,
                        LFDocId = 0,
                        BackgroundColor = bgColor,
                        ShareVisible = bShowShare,
                        FavoriteVisible = bShowFavorite,
                        FullTextVisible = bShowFullText,
                        ShowInList = bShowInList,
                        DocURL = docLink
                    });
                }
                else
                {
                    m_HeadNotes.Add(new Headnote("0", rs[0], 0, 0));
                    m_Matches = 1;
                }
            }

            // Returns the shared buffer itself, so the next parse clears what this call returned;
            // OnCanLoadMore reads its Count as the size of the last batch.
            return m_HeadNotes;
        }

        void ImageButton_Clicked(object sender, EventArgs e)
        {
            var imageButton = (ImageButton)sender;
            var id = imageButton.ClassId;
        }

        async void TapGestureRecognizerShare_Tapped(object sender, EventArgs e)
        {
            // The label's ClassId carries the headline id, compared with HeadlineId as text. Only
            // the first match is used, and if nothing matches, the text and link stay empty.
            var lbl = (Label)sender;
            var id = lbl.ClassId;

            string textHeadnote = "";
            string link = "";


            foreach (var hn in HeadlinesItems.Where(h => h.HeadlineId.ToString() == id))
            {
                textHeadnote = hn.HeadnoteText;
                link = hn.DocURL;
                break;
            }


            // Headline text may contain HTML, so InnerText strips it down to its text before the
            // title line and the document link are added.
            var htmlDoc = new HtmlDocument();
            htmlDoc.LoadHtml(textHeadnote);
            string text = htmlDoc.DocumentNode.InnerText;

            textHeadnote = "JalvaNo Headlines " + "\r\n" + text + "\r\n" + link;


            await ShareText(textHeadnote);
        }

        public async Task ShareText(string text)
        {
            // Passes the text to the platform share sheet through Xamarin.Essentials.
            var shareRequest = new ShareTextRequest
            {
                Text = text,
                Title = "Share Headline"
            };

            await Share.RequestAsync(shareRequest);
        }

        void lstHeadlines_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            var item = (Headnote)e.Item;
        }

        void TapGestureRecognizerFullText_Tapped(object sender, EventArgs e)
        {
            // Here ClassId carries the document URL itself, which is stored and then opened in a
            // JudgmentPage.
            var lbl = (Label)sender;
            var url = lbl.ClassId;
            m_DocumentUrl = url;
            this.ApiShowDocument();
        }

        private async void DisplayFullText(long lfDocId)
        {

            // Builds a record query for the document id, so id 42 gives (BS42):Record. The query
            // is encrypted together with the current m_PageNext, and the law service turns the
            // result into the judgment URL.
            string verb = "(BS" + lfDocId.ToString() + "):Record";
            string encryptedVerb = this.m_HMSysService.MakeEncryptedVerb(verb, this.m_PageNext, LfQueryType.Docid,
                 0, 0, "R", "MEGADIG", 0, "F", "FAPI");
            this.m_DocumentUrl = this.m_HMLawService.GetJudgmentUrl(encryptedVerb);
            this.ApiShowDocument();
        }

        private void ApiShowDocument()
        {
            // The push is not awaited, so the caller returns before navigation finishes.
            Navigation.PushAsync(new JudgmentPage(this.m_DocumentUrl, this.m_HMLawService));
        }


        private async void toolbarHome_Clicked(object sender, EventArgs e)
        {

            // Both branches leave HomePage in place of this page. On other platforms it pushes
            // HomePage first and then removes this page; on Android it starts popping this page
            // without awaiting and then pushes HomePage.
            if (Device.RuntimePlatform != "Android")
            {
                await Navigation.PushAsync(new HomePage(m_HMLawService), true);

                Navigation.RemovePage(this);
            }
            else
            {
                _ = Navigation.PopAsync(true);
                await Navigation.PushAsync(new HomePage(m_HMLawService), true);
            }
        }
    }
}
