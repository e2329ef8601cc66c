/*
 * Shows a scrolling list of trending headlines that loads one page at a time, and lets the user
 * share a headline, open its full text, or go to the home page. The constructor builds an
 * InfiniteScrollCollection whose OnLoadMore works out the next page number from how many items are
 * already loaded, fetches that page and parses it with FillPageBucketsInfinite. A one-shot timer
 * then loads page 1 on the main thread through LoadHeadlinesInfinite, which also binds the list.
 * Server replies are plain strings: "ERRORNET" and "ERROR" are sentinels, records end with
 * "-END_OF_RECORD-\r\n" and fields are split on "-END_FIELD-". The parsers share m_HeadNotes and
 * clear it on each call, so its count after the latest parse is what decides whether more pages
 * can load.
 */
using DorvoTix.Models;
using DorvoTix.Services;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Extended;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;
using System.Threading.Tasks;

namespace DorvoTix
{

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TotalDigestPage : ContentPage
    {
        #region event handlers infinite scrolling & others

        // this limits the number of notes loaded inside one page
        ObservableCollection<Headnote> m_HeadNotes = new ObservableCollection<Headnote> ( );

        string m_SelectedCourt = "";
        bool _isFetching;
        string m_DocumentUrl = "", m_judgmentUrl = "";
        string m_HitContent;
        int m_matches;
        bool  m_pageNextVisible, m_pagePreviousVisible;
        int m_pageInit = 1;
        int m_totalPages = 1;
        /// <summary>
        /// m_pageNext is passed as the page argument to MakeEncryptedVerb when a full-text document
        /// URL is built.
        /// </summary>
        int m_pagePrevious = 1, m_pageNext = 1;
        /// <summary>
        /// Holds the document id of the last full-text tap, so ApiShowDocument can hand it to
        /// JudgmentPage.
        /// </summary>
        long m_LFDocId;
        /// <summary>
        /// FetchPackageDetails rebuilds this list, and it is passed to PackagePage when the user
        /// has no valid license.
        /// </summary>
        List<Pack> m_PackDetails = new List<Pack> ( );
        List<string> m_StarRating = new List<string> ( );

        int m_HeadNoteIndex;
        string m_VerbNext = "", m_VerbPrev = "";

        MDSystemService m_HMSysService;
        JalvaNoService m_HMLawService;
        IDictionary<string, object> m_AppProperties;
        /// <summary>
        /// The setter raises PropertyChanged, so the footer, the activity indicator and the
        /// infinite scroll behavior, all bound to this property, follow each change.
        /// </summary>
        public bool IsFetching
        {
            get { return _isFetching; }
            set
            {
                _isFetching = value;
                OnPropertyChanged ( nameof ( IsFetching ) );
            }
        }
        public InfiniteScrollCollection<Headnote> HeadlinesItems { get; }

        /// <summary>
        /// Sets the page's IsBusy and drives the activity indicator directly, apart from the
        /// IsFetching bindings.
        /// </summary>
        private void SetUIBusy ( bool isDoingWork )
        {
            IsBusy = isDoingWork;
            activityInd.IsVisible = isDoingWork;
            activityInd.IsRunning = isDoingWork;
        }

        /// <summary>
        /// jalvaNo is cast to JalvaNoService, so passing an object of any other type throws
        /// InvalidCastException.
        /// </summary>
        public TotalDigestPage(object jalvaNo)
        {
            InitializeComponent ( );

            m_HMLawService = (JalvaNoService)jalvaNo;
            m_HMSysService = new MDSystemService ( m_HMLawService );
            m_AppProperties = Xamarin.Forms.Application.Current.Properties;

            // Initial Lazy loading of items

            HeadlinesItems = new InfiniteScrollCollection<Headnote> {
                OnLoadMore = async ( ) =>
                {
                    this.IsFetching = true;
                    // Load more items

                    int loadedCount = HeadlinesItems.Count;
                    // Assumes 20 headlines per page: with 40 items loaded, 40 / 20 = 2, so page 3
                    // is requested next.
                    int pageNo = loadedCount / 20;
                    pageNo++;

                    m_HitContent = await m_HMSysService.ApiFetchTrendingPage ( pageNo );
                     
                    // The busy state is cleared before the sentinel checks, so the indicator stops
                    // on errors as well.
                    SetUIBusy ( false );
                    this.IsFetching = false;

                    if ( m_HitContent.Equals ( "ERRORNET" ) )
                    {
                        await DisplayAlert ( "Headlines", "No Internet", "OK" );
                        // On a network failure the load ends with null instead of a collection of
                        // notes.
                        return null;
                    }

                    if ( m_HitContent.Equals ( "ERROR" ) )
                    {
                        await DisplayAlert ( "Headlines", "Server is busy. Please try again.", "OK" );
                        return null;
                    }

                    // Parsing refills the shared m_HeadNotes and returns that same instance.
                    ObservableCollection<Headnote> notes = await this.FillPageBucketsInfinite ( m_HitContent );

                    this.IsFetching = false;

                    // The OnCanLoadMore check reads m_HeadNotes.Count after this parse. Loading
                    // continues only while the last page held exactly 20 notes and fewer than 200
                    // are loaded, which allows at most 10 pages.
                    return notes;
                },
                OnCanLoadMore = ( ) => (HeadlinesItems.Count < 200 && m_HeadNotes.Count == 20)
            };

            gridFooter.BindingContext = this;
            activityInd.BindingContext = this;

            // The footer and the indicator are shown only while IsFetching is true.
            gridFooter.SetBinding ( VisualElement.IsVisibleProperty, new Binding ( "IsFetching" ) );
            activityInd.SetBinding ( VisualElement.IsVisibleProperty, new Binding ( "IsFetching" ) );
 
            var infiniteScrollBehavior = new InfiniteScrollBehavior ( );
            infiniteScrollBehavior.BindingContext = this;
            // Binding IsLoadingMore to IsFetching lets the behavior see that a load is in
            // progress.
            infiniteScrollBehavior.SetBinding ( InfiniteScrollBehavior.IsLoadingMoreProperty, nameof ( IsFetching ) , BindingMode.Default , null , null );
            this.lstHeadlines.Behaviors.Add ( infiniteScrollBehavior );

            // Runs last, because the timer's callback adds items to HeadlinesItems, which must
            // already exist.
            StartTimer ( );
        }

        public void StartTimer()
        {
            // The callback returns false, so the timer fires once, one second after construction.
            Device.StartTimer ( new TimeSpan ( 0, 0, 1 ) , ( ) =>
            {
                Device.BeginInvokeOnMainThread ( ( ) =>
                {
                    // Marshalled to the main thread because the UI properties are set here.
                    IsFetching = true;

                    // setting progress bar is running
                    SetUIBusy ( true );

                    LoadHeadlinesInfinite ( );
                } );

                return false;
            } );
        }

        public async void LoadHeadlinesInfinite()
        {
            // The first page is always page 1. Later pages come through OnLoadMore.
            m_HitContent = await m_HMSysService.ApiFetchTrendingPage ( 1L );

            SetUIBusy ( false );
            this.IsFetching = false;

            if ( m_HitContent.Equals ( "ERRORNET" ) )
            {
                await DisplayAlert ( "Headlines" , "No Internet" , "OK" );
                return;
            }

            if ( m_HitContent.Equals ( "ERROR" ) )
            {
                await DisplayAlert ( "Headlines" , "Server is busy. Please try again." , "OK" );
                return;
            }

            // else will be continue to show the news list
            ObservableCollection<Headnote> noteBucket = await this.FillPageBucketsInfinite ( m_HitContent );

            // AddRange puts the parsed notes into HeadlinesItems. A later Clear of m_HeadNotes
            // does not remove them from HeadlinesItems.
            HeadlinesItems.AddRange ( noteBucket );
            this.lstHeadlines.BindingContext = this;
            // The list is bound to HeadlinesItems only after the first page has loaded.
            this.lstHeadlines.SetBinding ( ItemsView<Cell>.ItemsSourceProperty , "HeadlinesItems" , BindingMode.Default );
        }

        /// <summary>
        /// pageNo is not used. The method reparses whatever reply is held in m_HitContent.
        /// </summary>
        public async void LoadHeadlines ( int pageNo )
        {
            this.FillPageBuckets ( m_HitContent );
            return;

        }

        /// <summary>
        /// Fetches page 1 of articles, not trending headlines. FillPageBuckets then assigns
        /// m_HeadNotes directly as the list's ItemsSource.
        /// </summary>
        public async void LoadHeadlines ( )
        {
            m_HitContent = await m_HMSysService.ApiFetchArticlesPage ( 1L );

            FillPageBuckets ( m_HitContent );
        }

        /// <summary>
        /// Parses two-field records whose first field has the form "title:docId:stars". For
        /// example, "Title:123:4-END_FIELD-body" gives title "Title", document id 123 and rating 4.
        /// </summary>
        private async void FillPageBuckets(string hitResult)
        {
            string[] sepRec = new string[] { "-END_OF_RECORD-\r\n" };
            string[] sepFld = new string[] { "-END_FIELD-" };
            string[] sepContent = new string[] { ":" };
            int lfDocId;
            int starRating;

            // RemoveEmptyEntries drops the empty piece that follows the final record separator.
            string[] records = hitResult.Split ( sepRec , StringSplitOptions.RemoveEmptyEntries );
           
            m_HeadNotes.Clear ( );

            for ( int i = 0 ; i < records.Length ; i++ )
            {
                lfDocId = 0;
                starRating = 0;

                var fields = records [ i ].Split ( sepFld , StringSplitOptions.RemoveEmptyEntries );

                // A two-field record's first field is split on ':' into three parts. Counts that
                // are missing or do not parse are left at 0.
                if ( fields.Length == 2 )
                {
                    var headerParts = fields [ 0 ].Split ( sepContent , StringSplitOptions.RemoveEmptyEntries );
                    int.TryParse ( headerParts.Length > 1 ? headerParts [ 1 ].Trim ( ) : "" , out lfDocId );
                    int.TryParse ( headerParts.Length > 2 ? headerParts [ 2 ].Trim ( ) : "" , out starRating );

                    m_HeadNotes.Add ( new Headnote ( headerParts [ 0 ] , fields [ 1 ] , starRating , lfDocId ) );
                }
                else
                {
                    m_HeadNotes.Add ( new Headnote ( "0" , fields [ 0 ] , 0 , 0 ) );
                    // m_matches is set to 1 whenever any record does not have the two-field shape.
                    m_matches = 1;
                }
            }

            // Setting ItemsSource directly shows m_HeadNotes in place of the HeadlinesItems
            // binding.
            lstHeadlines.ItemsSource = m_HeadNotes;
        }

        private async Task<ObservableCollection<Headnote>> FillPageBucketsInfinite(string hitResult)
        {
            string[] sepRec = new string[] { "-END_OF_RECORD-\r\n" };
            string[] sepFld = new string[] { "-END_FIELD-" };
            string[] sepContent = new string[] { ":" };

            string[] records = hitResult.Split ( sepRec , StringSplitOptions.RemoveEmptyEntries );

            // Clearing here means the returned collection holds only the current page's records.
            m_HeadNotes.Clear ( );

            for ( int i = 0 ; i < records.Length ; i++ )
            {
                var fields = records [ i ].Split ( sepFld , StringSplitOptions.RemoveEmptyEntries );

                // Records with five or more fields are read as headline id, document id, text, one
                // field that is not read, and publish date. Non-numeric ids make Convert.ToInt64
                // throw.
                if ( fields.Length >= 5  )
                {
                    string hlId = fields [ 0 ];
                    string docId = fields [ 1 ];

                    // Both ids must be numeric. A non-numeric id throws, and the rest of the page
                    // is not parsed.
                    long intHlId = Convert.ToInt64(hlId);
                    long intDocId = Convert.ToInt64 ( docId );

                    // This white value is always replaced by one of the two stripe colours below.
                    Color rowColor = ColorConverters.FromHex("#FFFFFF");

                    string headNotePublishDate = fields [ 4 ].Trim ( );

                    bool shareVisible = true;
                    bool favoriteVisible = false;
                    bool fullTextVisible = true;
                    bool showInList = true;

                    // odd number results
                    if ( i % 2 != 0 )
                    {
                        // i counts from 0 within each reply, so record 0 gets #F3F7FD and record 1
                        // gets #DDE8F9. With 20-record pages the stripes continue evenly across
                        // page boundaries.
                        rowColor = ColorConverters.FromHex("#DDE8F9");
                    }
                    else
                    {
                        rowColor = ColorConverters.FromHex("#F3F7FD");
                    }

                    m_HeadNotes.Add ( new Headnote
                    {
                        HeadnoteText = fields [ 2 ] ,      // mobile text
                        HeadlineId = intHlId ,
                        LFDocId = intDocId ,
                        BackgroundColor = rowColor ,
                        ShareVisible = shareVisible ,
                        FavoriteVisible = favoriteVisible ,
                        FullTextVisible = fullTextVisible ,
                        ShowInList = showInList,
                        PublishDate = headNotePublishDate
                    } );

                }
                else
                {
                    // Records with fewer than five fields are kept as a single placeholder note
                    // with id "0".
                    m_HeadNotes.Add ( new Headnote ( "0" , fields [ 0 ] , 0 , 0 ) );
                    // Same placeholder handling and m_matches flag as in FillPageBuckets.
                    m_matches = 1;
                }
            }

            // Each call returns the same collection object, which the next parse will clear.
            return m_HeadNotes;
        }

       
        void ImageButton_Clicked ( object sender , EventArgs e )
        {
            ImageButton imageButton = (ImageButton)sender;
            string id = imageButton.ClassId;
        }

        async void TapGestureRecognizerShare_Tapped ( object sender , EventArgs e )
        {
            Label labelHlShare = ( Label ) sender;

            // The label's ClassId is compared with HeadlineId.ToString() to find the headline to
            // share.
            string hlId = labelHlShare.ClassId;
            string hlText = "";
            string hlLink = "";
            string hlSource = AppConstants.AppDisplayName + "\r\n" ;

            // Only the first match is used. If nothing matches, the text and link stay empty and
            // the shared message holds just the app name line.
            foreach ( var itemNote in HeadlinesItems.Where ( h => h.HeadlineId.ToString ( ) == hlId ) )
            {
                hlText = itemNote.HeadnoteText;
                hlLink = itemNote.DocURL;
                break;
            }

            // HtmlAgilityPack's InnerText removes the markup so the shared text is plain.
            HtmlAgilityPack.HtmlDocument doc = new HtmlAgilityPack.HtmlDocument ( );
            doc.LoadHtml ( hlText );
            string HtmlParse = doc.DocumentNode.InnerText;

            // The message is laid out as app name, plain headline text, then document link, each
            // on its own line.
            hlText = hlSource + HtmlParse + "\r\n" + hlLink;

            await ShareText ( hlText );

        }

        public async Task ShareText ( string text )
        {
            // Xamarin.Essentials Share opens the platform share sheet with this text and title.
            await Share.RequestAsync ( new ShareTextRequest
            {
                Text = text ,
                Title = "Share Headline"
            } );
        }

        void lstHeadlines_ItemTapped ( object sender , ItemTappedEventArgs e )
        {
            var selectItem_Headnote = ( Headnote ) e.Item;
        }


        void TapGestureRecognizerFullText_Tapped ( object sender , EventArgs e )
        {

            Label labelHl = (Label)sender;

            // Int64.Parse throws if the label's ClassId is not a number.
            long lfDocId = Int64.Parse(labelHl.ClassId);

            m_LFDocId = lfDocId;
            DisplayFullText ( lfDocId );


        }

        private async void DisplayFullText(long lfDocId)
        {
            string authenticationToken = "";

            // For example, lfDocId 42 gives "(BS42):Record".
            string docInfo = "(BS" + lfDocId.ToString ( ) + "):Record";

            // The document URL is built before the app mode is checked, so the same URL goes to
            // JudgmentPage, PackagePage or LoginPage.
            string encryptedVerb = m_HMSysService.MakeEncryptedVerb ( docInfo , m_pageNext , LfQueryType.Docid , 0 , 0 , "R" , "MEGADIG" , 0 , "F" , "FAPI" );
            m_DocumentUrl = m_HMLawService.GetJudgmentUrl ( encryptedVerb );

            SetUIBusy ( true );

            string appMode = await m_HMSysService.ApiGetAppMode();

            // The mode just fetched from the server is persisted before it is used.
            m_HMSysService.PersistAppMode ( appMode );

            // If the mode is neither free nor paid, no page opens and only the busy state is
            // cleared.
            if ( appMode == AppConstants.APPMODE_FREE )
            {
                this.ApiShowDocument ( m_DocumentUrl );
            }
            else if ( appMode==AppConstants.APPMODE_PAID )
            {
                authenticationToken = m_HMSysService.GetAuthenticationToken ( );
                // check if token is available

                if ( await m_HMSysService.ApiVerifyToken ( authenticationToken ) == true )
                {

                    // A verified token still needs a valid license before the document is shown.
                    if ( await m_HMSysService.ApiVerifyUserLicense ( authenticationToken ) == true )
                    {
                        this.ApiShowDocument ( m_DocumentUrl );
                    }
                    else
                    {
                        // PackagePage is opened even when the fetch fails.
                        await this.FetchPackageDetails ( );
                        // PackagePage gets the package list together with the document URL.
                        await Navigation.PushAsync ( new PackagePage ( m_PackDetails , m_HMLawService , m_DocumentUrl ) );
                    }
                }
                else
                {
                    // When the token fails verification, LoginPage is opened with the document
                    // URL.
                    await Navigation.PushAsync ( new LoginPage ( m_HMLawService , m_DocumentUrl ) );
                }
            }

            // Runs after the awaited navigation and checks finish, so the indicator spans the
            // whole decision.
            SetUIBusy ( false );
        }

        void ApiShowDocument( string docUrl )
        {
            // PushAsync is not awaited, so this method returns before navigation completes.
            Navigation.PushAsync ( new JudgmentPage ( docUrl , m_LFDocId , m_HMLawService ) );
        }

        private async void toolbarHome_Clicked(object sender, EventArgs e)
        {
            // to avoid the problem of going back to this page in Android.
            if (Device.RuntimePlatform != "Android")
            {
                // On platforms other than Android, HomePage is pushed first and this page is then
                // removed from the stack.
                await Navigation.PushAsync(new HomePage(m_HMLawService), true);
                Navigation.RemovePage(this);
            }
            else
            {
                // On Android this page is popped first and HomePage is pushed after it.
                Navigation.PopAsync(true);
                await Navigation.PushAsync(new HomePage(m_HMLawService), true);
            }

        }

        // Fetch Package Details from Server
        private async Task<bool> FetchPackageDetails()
        {
            // Returns false after either error sentinel, with the indicator stopped and an alert
            // shown, and returns true once the list is rebuilt. On an error m_PackDetails is not
            // cleared, so it keeps its earlier contents.
            string apiResponse = "";
            string[] sepRec = new string[] { "-END_OF_RECORD-\r\n" };
            string[] sepCnt = new string[] { "-END_FIELD-" };
            string[] pacContent;
            long pacId = 0;
            string pacTitle = "";

            // setting progress bar is running
            activityInd.IsVisible = true;
            activityInd.IsRunning = true;

            apiResponse = await m_HMSysService.ApiFetchPackageDetails ( );

            if ( apiResponse.Equals ( "ERRORNET" ) )
            {
                // task solved. stop progress bar
                activityInd.IsVisible = false;
                activityInd.IsRunning = false;

                await this.DisplayAlert ( "Headlines" , "No Internet" , "OK" );
                return false;

            }

            if ( apiResponse.Equals ( "ERROR" ) )
            {
                // task solved. stop progress bar
                activityInd.IsVisible = false;
                activityInd.IsRunning = false;

                await this.DisplayAlert ( "Headlines" , "Server is busy. Please try again." , "OK" );

                return false;
            }

            // Cleared only after both error checks pass, so packages from an earlier fetch are not
            // mixed into the new list.
            m_PackDetails.Clear ( );
            var records = apiResponse.Split ( sepRec , StringSplitOptions.RemoveEmptyEntries );

            foreach ( var rec in records )
            {
                pacContent = rec.Split ( sepCnt , StringSplitOptions.RemoveEmptyEntries );
                // Package records must start with an id and a title. Any other shape is added as
                // package 0 titled "Unknown".
                if ( pacContent.Length >= 2 )
                {
                    // If the id does not parse, TryParse sets pacId to 0.
                    long.TryParse ( pacContent [ 0 ] , out pacId );
                    pacTitle = pacContent [ 1 ];

                    m_PackDetails.Add ( new Pack ( pacId , pacTitle ) );
                }
                else
                {
                    m_PackDetails.Add ( new Pack ( 0 , "Unknown" ) );
                }
            }

            // task solved. stop progress bar
            activityInd.IsVisible = false;
            // The indicator is stopped on the success path as well as on both error paths.
            activityInd.IsRunning = false;

            return true;
        }
        #endregion
    }
}
