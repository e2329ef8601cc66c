/*
 * Shows a list of bare act headlines that loads page by page as the user scrolls, and lets the
 * user share an entry or open its document. A one-shot timer started by the constructor loads page
 * 1 through LoadHeadlinesInfinite, and the infinite-scroll collection's OnLoadMore fetches the
 * pages after it. Both paths parse the service's text reply in FillPageBucketsInfinite, which
 * refills the shared m_HeadNotes collection and returns it. The IsFetching flag drives the footer,
 * the spinner and the scroll behaviour's loading state through bindings.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Xamarin.Forms.Xaml;
using Xamarin.Forms;
using DorvoTix.Models;
using DorvoTix.Services;
using HtmlAgilityPack;
using Xamarin.Essentials;
using System.Threading.Tasks;
using Xamarin.Forms.Extended;

namespace DorvoTix
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BareActPage : ContentPage
    {
        bool _isFetching;
        /// <summary>
        /// Raising PropertyChanged in the setter is what lets the bindings set up in the
        /// constructor show or hide the footer and spinner, and pause the scroll behaviour.
        /// </summary>
        public bool IsFetching
        {
            get => _isFetching;
            set
            {
                _isFetching = value;
                OnPropertyChanged();
            }
        }
        private string m_SelectedCourt = "";

        private int m_PageInit = 1;
        private int m_Matches = 0;
        private int m_TotalPages = 1;
        private int m_PagePrevious = 1;
        private int m_PageNext = 1;
        private string m_HitContent = "";

        private string m_VerbNext = "";
        private string m_VerbPrev = "";

        private bool m_PageNextVisible = false;
        private bool m_PagePreviousVisible = false;
        private int m_HeadNoteIndex = 0;

        /// <summary>
        /// This collection is cleared and refilled on every parse, so it only ever holds the most
        /// recently parsed page.
        /// </summary>
        private ObservableCollection<Headnote> m_HeadNotes = new ObservableCollection<Headnote>();

        private List<string> m_StarRating = new List<string>();
        private MDSystemService m_HMSysService;
        private JalvaNoService m_HMLawService;

        public Xamarin.Forms.Extended.InfiniteScrollCollection<Headnote> HeadlinesItems { get; }

        private string m_DocumentUrl = "";
        private IDictionary<string, object> m_AppProperties;

        public BareActPage(Object jalvaNo)
        {
            InitializeComponent();

            m_HMLawService = (JalvaNoService)jalvaNo;
            m_HMSysService = new MDSystemService(m_HMLawService);
            m_AppProperties = Application.Current.Properties;
            // The list starts empty; the first page arrives from the timer-driven load, not from
            // OnLoadMore.
            HeadlinesItems = new InfiniteScrollCollection<Headnote>
            {
                OnLoadMore = async () =>
                {
                    IsFetching = true;
                    // The next page number comes from the item count, assuming 20 rows per page:
                    // with 40 items loaded, 40 / 20 = 2, so page 3 is requested.
                    var pageNo = HeadlinesItems.Count / 20;
                    pageNo++;
                    m_HitContent = await m_HMSysService.ApiFetchBareActsPage(pageNo);
                    SetUIBusy(false);
                    IsFetching = false;
                    // The service signals failure by returning the marker strings "ERRORNET" or
                    // "ERROR" in place of content; returning null then adds nothing to the list.
                    if (m_HitContent.Equals("ERRORNET"))
                    {
                        await DisplayAlert("Headlines", "No Internet", "OK"); return null;
                    }
                    else if (m_HitContent.Equals("ERROR"))
                    {
                        await DisplayAlert("Headlines", "Server is busy. Please try again.", "OK"); return null;
                    }
                    var headlineItems = await FillPageBucketsInfinite(m_HitContent);
                    IsFetching = false;
                    return headlineItems;
                },
             
                OnCanLoadMore = () =>
                {
                    // Loading stops at 200 rows, or as soon as the last parsed page held fewer or
                    // more than 20 records; a short page is taken as the end of the data.
                    return HeadlinesItems.Count < 200 && m_HeadNotes.Count == 20;
                }

            };

            gridFooter.BindingContext = this;
            activityInd.BindingContext = this;
            // Binding both views to IsFetching makes them visible only while a page request is in
            // progress.
            gridFooter.SetBinding(VisualElement.IsVisibleProperty, "IsFetching");
            activityInd.SetBinding(VisualElement.IsVisibleProperty, "IsFetching");

            var behavior = new Xamarin.Forms.Extended.InfiniteScrollBehavior();
            behavior.BindingContext = this;
            // Tying IsLoadingMore to IsFetching keeps the behaviour from starting another load
            // while one is still running.
            behavior.SetBinding(Xamarin.Forms.Extended.InfiniteScrollBehavior.IsLoadingMoreProperty, "IsFetching");
            lstHeadlines.Behaviors.Add(behavior);

            StartTimer();
        }

        public void StartTimer()
        {
            // The callback returns false, so it runs only once, one second after construction, and
            // marshals the first load onto the UI thread.
            Device.StartTimer(new TimeSpan(0, 0, 1), () => {
                Device.BeginInvokeOnMainThread(() =>
                {
                    IsFetching = true;
                    SetUIBusy(true);
                    LoadHeadlinesInfinite();
                });
               return false;
            });
        }

        private void SetUIBusy(bool isDoingWork)
        {
            IsBusy = isDoingWork;
            activityInd.IsVisible = isDoingWork;
            activityInd.IsRunning = isDoingWork;
        }


        /// <summary>
        /// Loads page 1, appends its rows, and only then binds the ListView to HeadlinesItems, so
        /// the list shows nothing until that first page is parsed.
        /// </summary>
        public async void LoadHeadlinesInfinite()
        {
            m_HitContent = await m_HMSysService.ApiFetchBareActsPage(1);
            SetUIBusy(false);
            IsFetching = false;
            if (m_HitContent.Equals("ERRORNET"))
            {
                await DisplayAlert("Headlines", "No Internet", "OK"); return;
            }
            else if (m_HitContent.Equals("ERROR"))
            {
                await DisplayAlert("Headlines", "Server is busy. Please try again.", "OK"); return;
            }
            var headlineItems = await FillPageBucketsInfinite(m_HitContent);
            HeadlinesItems.AddRange(headlineItems);
            lstHeadlines.BindingContext = this;
            lstHeadlines.SetBinding(ListView.ItemsSourceProperty, "HeadlinesItems");
        }

        public async void LoadHeadlines(int pageNo)
        {
           FillPageBuckets(m_HitContent);
        }
        public async void LoadHeadlines()
        {
            m_HitContent = await m_HMSysService.ApiFetchArticlesPage(1);
            FillPageBuckets(m_HitContent);
        }

        /// <summary>
        /// Parses an older reply format: each record is split into fields, and a two-field record
        /// carries its ids after colons in its first field. The result is bound directly as the
        /// list's ItemsSource.
        /// </summary>
        private async void FillPageBuckets(string hitResult)
        {
            string[] separator = { "-END_OF_RECORD-\r\n" };
            string[] lineseparator = { "-END_FIELD-" };
            string[] infoseparator = { ":" };
            // Records end with "-END_OF_RECORD-" followed by CRLF; RemoveEmptyEntries drops the
            // empty piece after the final separator.
            string[] lines = hitResult.Split(separator, StringSplitOptions.RemoveEmptyEntries);
            m_HeadNotes.Clear();
            for (int i = 0; i < lines.Length; i++)
            {
                int headnoteid = 0;
                int lfDocId = 0;

                string[] fields = lines[i].Split(lineseparator, StringSplitOptions.RemoveEmptyEntries);
                if (fields.Length == 2)
                {
                    string[] info = fields[0].Split(infoseparator, StringSplitOptions.RemoveEmptyEntries);
                    // A record with two fields carries three colon-separated parts in its first
                    // field; missing or unparsable numbers leave the ids at 0.
                    int.TryParse(info.Length > 1 ? info[1].Trim() : "", out headnoteid);
                    int.TryParse(info.Length > 2 ? info[2].Trim() : "", out lfDocId);
                    m_HeadNotes.Add(new Headnote(info[0], fields[1], lfDocId, headnoteid));
                }
                else
                {
                    // A record that does not split into two fields becomes a plain row holding its
                    // first field's text, with zero ids.
                    m_HeadNotes.Add(new Headnote("0", fields[0], 0, 0));
                    m_Matches = 1;
                }
            }
            lstHeadlines.ItemsSource = m_HeadNotes;
        }

        /// <summary>
        /// Turns one page of reply text into Headnote rows and returns the same m_HeadNotes
        /// instance, so a caller must use the rows before the next parse clears them.
        /// </summary>
        private async Task<ObservableCollection<Headnote>> FillPageBucketsInfinite(string hitResult)
        {
            // m_Matches stays 0 unless some record is too short to be a full headline.
            m_Matches = 0;
            string[] separator = { "-END_OF_RECORD-\r\n" };
            string[] lineseparator = { "-END_FIELD-" };
            string[] infoseparator = { ":" };
            string[] lines = hitResult.Split(separator, StringSplitOptions.RemoveEmptyEntries);
            m_HeadNotes.Clear();
            for (int i = 0; i < lines.Length; i++)
            {
                string[] fields = lines[i].Split(lineseparator, StringSplitOptions.RemoveEmptyEntries);
                // Fields are id, document link and HTML text in that order; a shorter record
                // becomes a plain row below, and a non-numeric id makes Convert.ToInt64 throw.
                if (fields.Length >= 3)
                {
                    var hl_id = Convert.ToInt64(fields[0]);
                    var url_pdf = fields[1].Trim();

                    Color lstItemBackColor = Xamarin.Essentials.ColorConverters.FromHex("#FFFFFF");
                    bool shareVisible = true;
                    bool favoriteVisible = false;
                    bool fullTextvisible = true;
                    bool showInList = true;

                    // Row shading alternates by the record's index within the page: index 0 gets
                    // #F3F7FD, index 1 gets #DDE8F9, and so on. Because pages hold 20 records, the
                    // pattern continues unbroken across page boundaries.
                    if (i % 2 != 0)
                    {
                        lstItemBackColor = Xamarin.Essentials.ColorConverters.FromHex("#DDE8F9");
                    }
                    else
                    {
                        lstItemBackColor = Xamarin.Essentials.ColorConverters.FromHex("#F3F7FD");
                    }

                    m_HeadNotes.Add(new Headnote
                    {
                        HeadnoteText = fields[2],
                        HeadlineId = hl_id,
                        LFDocId = 0,
                        BackgroundColor = lstItemBackColor,
                        ShareVisible = shareVisible,
                        FavoriteVisible = favoriteVisible,
                        FullTextVisible = fullTextvisible,
                        ShowInList = showInList,
                        DocURL = url_pdf
                    });
                }
                else
                {
                    // Short records become a plain text row with zero ids and the default Headnote
                    // appearance.
                    m_HeadNotes.Add(new Headnote("0", fields[0], 0, 0));
                    m_Matches = 1;
                }
            }
            return m_HeadNotes;
        }

        private void ImageButton_Clicked(object sender, EventArgs e)
        {
            string headlineid = ((ImageButton)sender).ClassId;
        }

        private async void TapGestureRecognizerShare_Tapped(object sender, EventArgs e)
        {
            var label = (Label)sender;
            // The tapped label's ClassId carries the headline id as text, and it is matched
            // against each loaded item's HeadlineId.ToString().
            var id = label.ClassId;

            string text = "";
            string url = "";
            // Only the first matching headline is used. If nothing matches, text and url stay
            // empty and the share still goes ahead with just the app name.
            foreach (var headnote in HeadlinesItems.Where(h => h.HeadlineId.ToString() == id))
            {
                text = headnote.HeadnoteText;
                url = headnote.DocURL;
                break;
            }

            var doc = new HtmlAgilityPack.HtmlDocument();
            doc.LoadHtml(text);
            // HtmlAgilityPack's InnerText removes the markup from the stored HTML headnote, so the
            // shared text is plain.
            var plainText = doc.DocumentNode.InnerText;

            // The shared message is the app name, the plain headline text and the document link,
            // each on its own line.
            text = AppConstants.AppDisplayName + " \r\n" + plainText + "\r\n" + url;
            await ShareText(text);
        }

        public async Task ShareText(string text)
        {
            await Share.RequestAsync(new ShareTextRequest
            {
                Text = text,
                Title = "Share Headline"
            });
        }

        private void lstHeadlines_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            var headnote = (Headnote)e.Item;
        }

        private void TapGestureRecognizerFullText_Tapped(object sender, System.EventArgs e)
        {
            Label label = (Label)sender;
            // On this label, ClassId holds the document URL itself rather than an id, and it is
            // opened as is.
            string url = label.ClassId;
            m_DocumentUrl = url;
            ApiShowDocument();
        }

        private async void DisplayFullText(long lfDocId)
        {
            // Builds the record query for the given document id. For example, lfDocId 123 gives
            // "(BS123):Record", which is then turned into a verb and a judgment URL.
            string inputsString = "(BS" + lfDocId + "):Record";
            string verb = m_HMSysService.MakeEncryptedVerb(inputsString, m_PageNext, LfQueryType.Docid, 0, 0, "R", "MEGADIG", 0, "F", "FAPI");

            m_DocumentUrl = m_HMLawService.GetJudgmentUrl(verb);
            ApiShowDocument();
        }
        private void ApiShowDocument()
        { 
            // Opens the document at whatever m_DocumentUrl holds, so callers must set that field
            // first.
            Navigation.PushAsync(new JudgmentPage(m_DocumentUrl, m_HMLawService));
        }

        private async void toolbarHome_Clicked(object sender, EventArgs e)
        {
            // Both branches end with HomePage taking this page's place on the stack. Other
            // platforms push the new page and then remove this one, while Android pops this page
            // first and then pushes.
            if (Device.RuntimePlatform != Device.Android)
            {
                await Navigation.PushAsync(new HomePage(m_HMLawService), true);
                Navigation.RemovePage(this);
            }
            else
            {
                Navigation.PopAsync(true);
                await Navigation.PushAsync(new HomePage(m_HMLawService), true);
            }
        }

    }
}
