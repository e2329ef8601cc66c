/*
 * Builds and runs a headnote search from one text box, an optional year range and tappable subject
 * and court filter labels, then opens the hit list. The constructor restores the selected court
 * and tribunal, the saved query history and any unsent query text from
 * Application.Current.Properties. It also hides grid columns and toolbar items according to
 * AppConstants. RunQuery turns the inputs into a field-tagged query string and has MDSystemService
 * convert and encode it into a verb. SearchApi sends that verb through JalvaNoService for a hit
 * count, records the query in history and pushes HitlistPage. Subject and court filter selection
 * is held only in label colours: a label counts as selected when its text colour is white, and the
 * Applied and All properties read those colours back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Globalization;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using DorvoTix.Models;
using DorvoTix.Services;
using System.Collections.ObjectModel;
using System.Collections;

namespace DorvoTix
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SearchPage : ContentPage
    {
        #region Search Page Properties. Bindable and Non-Bindable
        // ---------
        // Properties
        // ---------
        public static readonly BindableProperty DarkColorProperty =
            BindableProperty.Create(nameof(DarkColor), typeof(Color), typeof(SearchPage), Color.White);

        /// <summary>
        /// Like the other three colour properties it defaults to white. The constructor sets all
        /// four, and LightColor and DarkColor then seed the selected and unselected label colours,
        /// so LightColor must stay white for IsLabelSelected to recognise selected labels.
        /// </summary>
        public static readonly BindableProperty LightColorProperty =
            BindableProperty.Create(nameof(LightColor), typeof(Color), typeof(SearchPage), Color.White);

        public static readonly BindableProperty OutlineColorProperty =
            BindableProperty.Create(nameof(OutlineColor), typeof(Color), typeof(SearchPage), Color.White);

        public static readonly BindableProperty LabelTextColorProperty =
            BindableProperty.Create(nameof(LabelTextColor), typeof(Color), typeof(SearchPage), Color.White);

        public Color LabelTextColor
        {
            get { return (Color)GetValue(LabelTextColorProperty); }
            set { SetValue(LabelTextColorProperty, value); }
        }

        public Color OutlineColor
        {
            get { return (Color)GetValue(OutlineColorProperty); }
            set { SetValue(OutlineColorProperty, value); }
        }

        public Color DarkColor
        {
            get { return (Color)GetValue(DarkColorProperty); }
            set { SetValue(DarkColorProperty, value); }
        }

        public Color LightColor
        {
            get { return (Color)GetValue(LightColorProperty); }
            set { SetValue(LightColorProperty, value); }
        }

        /// <summary>
        /// The constructor and SetCourtStatus write this backing field directly, which leaves the
        /// label untouched. The property setter also copies the value into lblUserCourt, so the
        /// setter can only be used after InitializeComponent has created that label.
        /// </summary>
        string m_SelectedCourt;
        public string SelectedCourt { 
            get { return m_SelectedCourt; }
            set 
            {
                m_SelectedCourt = value;
                lblUserCourt.Text = m_SelectedCourt;
            }
        }

        /// <summary>
        /// Holds the full tribunal name used in the court filter clause. While it is empty, tapping
        /// the state tribunal label opens TribunalPage instead of toggling the label.
        /// </summary>
        string m_SelectedTribunal;
        public string SelectedTribunal
        {
            get { return m_SelectedTribunal; }
            set
            {
                m_SelectedTribunal = value;
            }
        }

        string m_SelectedTribunalShortName;
        public string SelectedTribunalShortName
        {
            get { return m_SelectedTribunalShortName; }
            set
            {
                m_SelectedTribunalShortName = value;
                // An empty short name shows the prompt text, so an unchosen tribunal still shows
                // something to tap.
                if (m_SelectedTribunalShortName == "")
                {
                    lblStateTribunal.Text = "Select Tribunal";
                }
                else
                {
                    lblStateTribunal.Text = this.SelectedTribunalShortName;
                }
            }
        }

        /// <summary>
        /// Holds the last built query after special-character conversion; SearchApi passes it to
        /// HitlistPage through m_CplQuery.
        /// </summary>
        string m_CplQuery;
        public string CPLQuery
        {
            get { return m_CplQuery; }
            set
            {
                m_CplQuery = value;
            }
        }

        /// <summary>
        /// Raw stored history text as read once at construction; later saves work on m_QueryHistory
        /// and the Properties entry instead.
        /// </summary>
        private string m_QueryHistoryStr;
        /// <summary>
        /// Oldest-first list of past queries, kept at no more than 30 entries by
        /// SaveAppQueryHistory.
        /// </summary>
        private ObservableCollection<QueryText> m_QueryHistory;
        private ObservableCollection<QueryText> m_QueryHistoryDesc;
        private IDictionary<string, object> m_AppProperties;
        private MDSystemService m_HMSysService;
        private JalvaNoService m_HMLawService;
        /// <summary>
        /// The hit list text and its count, set just before HitlistPage is pushed.
        /// </summary>
        private string m_HitContent;
        private int m_Matches;
        /// <summary>
        /// Text and background colours for selected and unselected labels. The first values set in
        /// the constructor are replaced once the theme colours are assigned after
        /// InitializeComponent.
        /// </summary>
        private Color m_ForeSel;
        private Color m_BackSel;
        private Color m_ForeSelNot;
        private Color m_BackSelNot;
        #endregion

        /// <summary>
        /// Builds a fresh newest-first copy of m_QueryHistory for the list view. Because it is a
        /// new collection and not a live view, callers reassign queries.ItemsSource after every
        /// history change. Example: a history of [a, b, c] gives [c, b, a].
        /// </summary>
        private ObservableCollection<QueryText> GetQueryHistoryDesc()
        {
            m_QueryHistoryDesc = new ObservableCollection<Models.QueryText>(m_QueryHistory.Reverse());
            return m_QueryHistoryDesc;
        }

        /// <summary>
        /// jalvaNo must be a JalvaNoService, otherwise the cast below throws InvalidCastException.
        /// Order matters here: the SelectedCourt and SelectedTribunalShortName setters write to
        /// labels, so they run only after InitializeComponent.
        /// </summary>
        public SearchPage(string courtName, object jalvaNo)
        {
            m_SelectedCourt = "";
            m_SelectedTribunal = "";
            m_SelectedTribunalShortName = "";
            m_QueryHistoryStr = "";
            m_QueryHistory = new ObservableCollection<Models.QueryText>();
            m_QueryHistoryDesc = new ObservableCollection<Models.QueryText>();
            m_HMSysService = new MDSystemService();
            m_CplQuery = "";

            // Gives the colour fields values before any control exists; they are overwritten a few
            // lines below from the theme colours.
            m_ForeSel = Color.White;
            m_BackSel = Color.FromHex("#664633");
            m_ForeSelNot = Color.FromHex("#664633");
            m_BackSelNot = Color.White;

            InitializeComponent();
            // Replaces the history list's template with one that shows only each query's text.
            queries.ItemTemplate = CreateQueryItemTemplate();

            // -----------------
            // Screen Appearance
            // ------------------
            DarkColor = AppConstants.TitleBarBackgroundColor;
            LightColor = Color.White;
            OutlineColor = AppConstants.BorderOutlineColor;
            LabelTextColor = Color.Black;
            // Selected labels get white text on the title-bar colour and unselected labels the
            // reverse. IsLabelSelected depends on the selected text colour being white.
            m_ForeSel = LightColor;
            m_BackSel = DarkColor;
            m_ForeSelNot = DarkColor;
            m_BackSelNot = LightColor;

            // Rebuilds the service wrapper around the passed law service, so court lookups, login
            // state and query encoding go through it.
            m_HMLawService = (JalvaNoService)jalvaNo;
            m_HMSysService = new MDSystemService(m_HMLawService);


            // Needs m_HMSysService and the toolbarLogin item, so it must come after
            // InitializeComponent and the service assignment.
            SetLoginStatus();

            // Column 1 holds the state tribunal label and column 2 the national tribunal label,
            // and a width of 0 hides a column. When the labels are enabled but no national short
            // name is configured, only column 2 collapses.
            if (AppConstants.TribunalLabelVisible)
            {
                if (string.IsNullOrWhiteSpace(AppConstants.NationalTribunalShortName))
                {
                    gridCourt.ColumnDefinitions[2].Width = 0;
                }
                else
                {
                    lblNationalTribunal.Text = AppConstants.NationalTribunalShortName;
                }
            }
            else
            {
                gridCourt.ColumnDefinitions[1].Width = 0; // Tribunal Label width = 0
                gridCourt.ColumnDefinitions[2].Width = 0; // National Tribunal Label width = 0
            }

            // Reads the persisted court and tribunal from the service. Going through the setters
            // also updates lblUserCourt and lblStateTribunal.
            SelectedCourt = m_HMSysService.GetSelectedCourt();
            SelectedTribunal = m_HMSysService.GetSelectedTribunal();
            SelectedTribunalShortName = m_HMSysService.GetSelectedTribunalShortName();
            // The court text box shows a short form for the Supreme Court and the full name
            // otherwise. An empty court leaves the box empty, and the label below shows a prompt
            // instead.
            if (SelectedCourt == "Supreme Court")
            {
                txtCourt.Text = "Supreme";
            }
            else
            {
                txtCourt.Text = SelectedCourt;
            }

            if (string.IsNullOrEmpty(SelectedCourt))
            {
                lblUserCourt.Text = "Select Court";
            }

            // The year range starts fully open, from 1950 to the current year, so an untouched
            // slider still makes RunQuery add a year clause covering that whole span.
            rangeSlider.IsEnabled = true;
            rangeSlider.IsVisible = true;
            rangeSlider.MaximumValue = DateTime.Now.Year;
            rangeSlider.MinimumValue = 1950;
            rangeSlider.LowerValue = 1950;
            rangeSlider.UpperValue = DateTime.Now.Year;

            // Query History
            m_AppProperties = Application.Current.Properties;
            // History is stored as one string under QueryHistory and parsed back into QueryText
            // items by the service. When the key is absent the list stays empty and the
            // empty-history label is shown.
            if (m_AppProperties.ContainsKey("QueryHistory"))
            {
                m_QueryHistoryStr = m_AppProperties["QueryHistory"].ToString();
                m_QueryHistory = m_HMSysService.ConvertQueryHistoryTextToList(m_QueryHistoryStr);
                queries.ItemsSource = this.GetQueryHistoryDesc();
                lblEmptyQuery.IsVisible = false;
            } 
            else
            {
                lblEmptyQuery.IsVisible = true;
            }

            
            // Supply Back to Search Textbox
            if (m_AppProperties.ContainsKey("QueryBuffer"))
            {
                // QueryBuffer holds the last non-blank text typed, saved by
                // txtHeadnote_TextChanged, so reopening the page restores an unsent query.
                txtHeadnote.Text = m_AppProperties["QueryBuffer"].ToString();
            }
            // Whitespace-only text counts as non-empty in this check, unlike in
            // txtHeadnote_TextChanged, which trims before testing.
            if (!string.IsNullOrEmpty(txtHeadnote.Text))
            {
                btnSearch.IsEnabled = true;
                btnSearch.Source = AppConstants.AppSearchButton;
            }
            else
            {
                btnSearch.Source = "searchicongray.png";
                btnSearch.IsEnabled = false;
            }

            // -------------------
            // Use App properties
            // -------------------
            gridCourt.IsVisible = AppConstants.CourtGridVisible;
            gridSubject.IsVisible = AppConstants.SubjectGridVisible;
            stackSubject.IsVisible = AppConstants.SubjectGridVisible;

            imgBackVol.Source = AppConstants.AppBackVolImage;

            // On iOS the account, login, service, reprint, PDF-folder, about and recent items are
            // taken off the toolbar, so those actions are not offered there.
            if (Xamarin.Forms.Device.RuntimePlatform == "iOS")
            {
                ToolbarItems.Remove(toolRecent);
                ToolbarItems.Remove(toolbarPdfFolder);
                ToolbarItems.Remove(toolbarService);
                ToolbarItems.Remove(toolbarAboutLR);
                ToolbarItems.Remove(toolbarReprints);
                ToolbarItems.Remove(toolbarAccount);
                ToolbarItems.Remove(toolbarLogin);
            }

            // Removing an item that is already gone just returns false, so menuChangeTribunal can
            // be removed by both checks without error.
            if (!AppConstants.CourtGridVisible)
            {
                ToolbarItems.Remove(menuChangeCourt);
                ToolbarItems.Remove(menuChangeTribunal);
            }

            if(!AppConstants.TribunalLabelVisible)
            {
                ToolbarItems.Remove(menuChangeTribunal);
            }

            m_HMSysService = new MDSystemService(m_HMLawService);
        }

        /// <summary>
        /// Asks the service for the total record count as text. A reply that cannot be parsed, or
        /// is not positive, leaves totalRecords at 0 and the title falls back to Search. The en-IN
        /// culture uses Indian digit grouping, so 1234567 shows as '12,34,567 Headnotes'.
        /// </summary>
        private async void SetTotalDatabaseRecords()
        {
            long totalRecords = 0;
            long.TryParse(await m_HMSysService.ApiGetTotalRecordsCount(), out totalRecords);
            if(totalRecords > 0)
            {
                
                Title = string.Format(new CultureInfo("en-IN"), "{0:N0}", totalRecords) + " Headnotes";
            }
            else
            {
                Title = "Search";
            }

        }


        /// <summary>
        /// Replaces this page with a new HomePage instead of stacking on top of it. Other platforms
        /// push first and then remove this page; Android pops this page without awaiting and then
        /// pushes.
        /// </summary>
        private async void toolbarHome_Clicked(object sender, EventArgs e)
        {
            if(Xamarin.Forms.Device.RuntimePlatform != "Android")
            {
                await Navigation.PushAsync(new HomePage(m_HMLawService), true);
                Navigation.RemovePage(this);
            }
            else
            {
                Navigation.PopAsync();
                await Navigation.PushAsync(new HomePage(m_HMLawService), true);
            }
        }

        /// <summary>
        /// Works as a toggle for the courts list. If a CourtsPage is anywhere on the stack the top
        /// page is popped, otherwise a new CourtsPage is pushed; neither call is awaited.
        /// </summary>
        private void ToolbarItem_Clicked(object sender, EventArgs e)
        {
            var button = (ToolbarItem)sender;

            if (Navigation.NavigationStack.Where(p => p is CourtsPage).ToList().Count > 0)
            {
                Navigation.PopAsync();
            }
            else
            {
                Navigation.PushAsync(new CourtsPage(), true);
            }
        }

        private void btnSearch_Clicked(object sender, EventArgs e)
        {
            RunQuery();        

        }

        /// <summary>
        /// Each non-blank edit is written to QueryBuffer and saved to storage at once, so the
        /// constructor can restore it. Clearing the box disables search but keeps the last saved
        /// buffer.
        /// </summary>
        private async void txtHeadnote_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (txtHeadnote.Text.Trim().Length > 0)
            {
                btnSearch.IsEnabled = true;
                btnSearch.Source = AppConstants.AppSearchButton;
                m_AppProperties["QueryBuffer"] = txtHeadnote.Text;
                await Xamarin.Forms.Application.Current.SavePropertiesAsync();
            }
            else
            {
                btnSearch.Source = "searchicongray.png";
                btnSearch.IsEnabled = false;
            }
        }

        /// <summary>
        /// Copying the tapped query into the text box raises TextChanged, which enables search and
        /// saves the buffer; the search itself still waits for the button. Clearing SelectedItem
        /// removes the row highlight.
        /// </summary>
        private void queries_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            QueryText selectedQuery = (QueryText)e.Item;

            txtHeadnote.Text = selectedQuery.SearchText;


            queries.SelectedItem = null;
        }



        /// <summary>
        /// Builds the query string in stages, each stage wrapping or extending the last: field
        /// clauses, year range, subject filter, court filter, then character conversion and verb
        /// encoding, and finally SearchApi.
        /// </summary>
        protected async void RunQuery()
        {
            string cplQuery = "";
            string queryText = "";
            string fieldName = "";
            string verb = "";
            string fieldClause = "";

            string tmp_court = "";
            string tmp_subject = "";

            int lowerYear = 0;
            int upperYear = 0;
            string yearString = "";

            // fieldList maps control names to index field names. Only txtHeadnote is ever added to
            // queryFields, so the loop runs once when the box has text and not at all when it is
            // blank.
            Dictionary<string, string> fieldList = new Dictionary<string, string>();
            Dictionary<string, string> queryFields = new Dictionary<string, string>();
            fieldList.Add("txtCourt", "Court");
            fieldList.Add("txtJudge", "Judge");
            fieldList.Add("txtCaseNo", "No");
            fieldList.Add("txtDecisionDate", "DECISIONDATE");
            fieldList.Add("txtPeti", "Petitioner");
            fieldList.Add("txtResp", "Respondent");
            fieldList.Add("txtAdvocate", "Advocate");
            fieldList.Add("txtHeadnote", "Headnote");
            fieldList.Add("txtJudgement", "Order");
            fieldList.Add("txtCaseRef", "CaseRef");
            fieldList.Add("txtSubject", "Subject");

            if (!string.IsNullOrWhiteSpace(txtHeadnote.Text))
            {
                queryFields.Add("txtHeadnote", txtHeadnote.Text);
            }

            if (queryFields.Count > 0)
            {
                // Clauses are joined with AND and the last one gets no joiner. ElementAt(i - 1)
                // takes the dictionary entries by position.
                for (int i = 1; i <= queryFields.Count; i++)
                {
                    fieldName = queryFields.ElementAt(i - 1).Key;
                    queryText = queryFields.ElementAt(i - 1).Value;
                    fieldClause = "";
                    if (fieldName == "txtHeadnote" || fieldName == "txtJudgement" || fieldName == "txtCourt")
                    {
                        if (fieldName == "txtHeadnote")
                        {
                            fieldClause = Tokenize(queryText, fieldList[fieldName]);
                        }
                        else if (fieldName == "txtCourt")
                        {
                            // A court value is wrapped in $apos$ markers instead of quote
                            // characters; ConvertSpecialCharToLFCode later runs over the whole
                            // string.
                            fieldClause = "$apos$" + queryText + "$apos$";
                            fieldClause = "(" + fieldClause + "):" + fieldList[fieldName];
                        }
                    }
                    else
                    {
                        fieldClause = Tokenize(queryText, fieldList[fieldName]);
                    }
                    if (i == queryFields.Count)
                    {
                        cplQuery += fieldClause;
                    }
                    else
                    {
                        cplQuery = cplQuery + fieldClause + " AND ";
                    }
                }
            }

            lowerYear = (int)rangeSlider.LowerValue;
            upperYear = (int)rangeSlider.UpperValue;

            if (lowerYear != 0 && upperYear != 0)
            {

                // Reversed bounds are swapped: a lower value of 2010 and an upper value of 1995
                // give '(1995<=Year<=2010) '. If there is no field part, the year clause becomes
                // the whole query; otherwise it is appended with ' And '.
                if (lowerYear <= upperYear)
                {
                    yearString = "(" + lowerYear.ToString() + "<=Year<=" + upperYear.ToString() + ") ";
                }
                else
                {
                    yearString = "(" + upperYear.ToString() + "<=Year<=" + lowerYear.ToString() + ") ";
                }
                if (cplQuery.Length > 0)
                {
                    cplQuery = cplQuery + " And " + yearString;
                }
                else
                {
                    cplQuery = yearString;
                }
            }

            // When the subject grid is shown and neither all four subjects nor All are selected,
            // the chosen subjects go into one Subject clause; Criminal and Rent give '(q) AND
            // (Criminal Rent ):Subject'. With no subject selected the list inside the parentheses
            // is empty. When the grid is hidden, the app-wide subject from AppConstants is always
            // appended.
            if (AppConstants.SubjectGridVisible)
            {
                if (SearchInAllSubjects == false)
                {
                    if (IsLabelSelected(lblCriminal))
                    {
                        tmp_subject += "Criminal ";
                    }
                    if (IsLabelSelected(lblCivil))
                    {
                        tmp_subject += "Civil ";
                    }
                    if (IsLabelSelected(lblService))
                    {
                        tmp_subject += "SCT ";
                    }
                    if (IsLabelSelected(lblRent))
                    {
                        tmp_subject += "Rent ";
                    }
                    cplQuery = "(" + cplQuery + ") AND (" + tmp_subject + "):Subject";
                }
            }
            else
            {
                tmp_subject = AppConstants.AppSelectedSubject;
                cplQuery = "(" + cplQuery + ") AND (" + tmp_subject + "):Subject";
            }

            // The court clause is added only when at least one court label is selected. Unlike the
            // subject step, this step does not wrap the existing query in parentheses first.
            // Example with user court X and the Supreme Court label selected: " AND ('X' 'Supreme
            // Court' ):Court".
            if (AppConstants.CourtGridVisible)
            {
                if (CourtFilterApplied)
                {
                    if (IsLabelSelected(lblUserCourt))
                    {
                        tmp_court += "'" + SelectedCourt + "' ";
                    }
                    if (IsLabelSelected(lblStateTribunal))
                    {
                        tmp_court += "'" + SelectedTribunal + "' ";
                    }
                    if (IsLabelSelected(lblNationalTribunal))
                    {
                        tmp_court += "'" + AppConstants.NationalTribunalFullName + "' ";
                    }
                    if (IsLabelSelected(lblSC))
                    {
                        tmp_court += "'Supreme Court' ";
                    }

                    cplQuery = cplQuery + " AND (" + tmp_court + "):Court";
                }
            }
            else
            {
                // When the court grid is hidden, the query is wrapped and a fixed court clause
                // from AppConstants is always appended.
                cplQuery = "(" + cplQuery + ") AND " + AppConstants.AppQueryAppenderCourt + " ";
            }

            // HitlistPage receives this converted text, while the search service receives the verb
            // built from it.
            CPLQuery = m_HMSysService.ConvertSpecialCharToLFCode(cplQuery);

            verb = m_HMSysService.MakeEncryptedVerb(CPLQuery, 1, Models.LfQueryType.Main, 0, 0, "R", "MEGADIG", 0, "F", "FAPI");

            await SearchApi(verb);
        }


        /// <summary>
        /// Builds only the user-court and Supreme Court part of the court filter, for example "
        /// ('X' 'Supreme Court' ):Court". Tribunal labels are not considered, and with no court
        /// selected it returns an empty string.
        /// </summary>
        string MakeCourtQuery()
        {
            string courtQuery = "";
            string court = "";
            if (CourtFilterApplied)
                {
                    if (IsLabelSelected(lblUserCourt))
                    {
                        court = court + "'" + SelectedCourt + "' ";
                    }
                    if (IsLabelSelected(lblSC))
                    {
                        court += "'Supreme Court' ";
                    }

                    courtQuery = " (" + court + "):Court";
                }

            return courtQuery;
        }

        /// <summary>
        /// Shows how many headnotes the court filter alone selects. The court clause is encoded the
        /// same way as in RunQuery and sent to the search service, which replies with a count as
        /// text. Network and server errors, replies that cannot be parsed, and zero all just clear
        /// lblMatches. The spinner is hidden on every path.
        /// </summary>
        async void GetFilteredRecordCount()
        {
            int filteredRecordCount = 0;
            string courtVerb = "";
            string court = "";

            activityInd.IsVisible = true;
            activityInd.IsRunning = true;

            court = m_HMSysService.ConvertSpecialCharToLFCode(MakeCourtQuery());
            courtVerb = m_HMSysService.MakeEncryptedVerb(court, 1, Models.LfQueryType.Main, 0, 0, "R", "MEGADIG", 0, "F", "FAPI");

            var apiResult = await m_HMLawService.GetApiResult(ApiServiceName.Search, courtVerb);

            if (apiResult.Equals("ERRORNET"))
            {
                activityInd.IsVisible = false;
                activityInd.IsRunning = false;
                lblMatches.Text = "";
                return;
            }

            if (apiResult.Equals("ERROR"))
            {
                activityInd.IsVisible = false;
                activityInd.IsRunning = false;
                lblMatches.Text = "";
                return;
            }

            int.TryParse(apiResult, out filteredRecordCount);
            if (filteredRecordCount > 0)
            {
                lblMatches.Text = apiResult + " Headnotes selected";
            }
            else
            {
                lblMatches.Text = "";
            }

            activityInd.IsVisible = false;
            activityInd.IsRunning = false;

        }

        /// <summary>
        /// Turns free text into one clause per word for the given field, all joined with AND, so
        /// every word must match. Spaced AND and OR are dropped, and a spaced NOT becomes a quoted
        /// 'NOT' word. Example: 'tax OR refund' for Headnote gives '(tax):Headnote AND
        /// (refund):Headnote '.
        /// </summary>
        private string Tokenize(string query, string fieldName)
        {
            string queryString = "";
            string[] arraySeparator = { " " };

            query = query.Replace(" AND ", " ");
            query = query.Replace(" OR ", " ");
            // Only words with spaces on both sides are rewritten, and Replace is case-sensitive. A
            // leading or trailing AND, OR or NOT, or a lower-case 'and', survives the replace. The
            // loop skips leftover upper-case AND and OR words, and a leftover NOT is kept as an
            // ordinary search word.
            query = query.Replace(" NOT ", " 'NOT' ");

            string[] queryArray = query.Split(arraySeparator, StringSplitOptions.RemoveEmptyEntries);

            for (int i = 0; i < queryArray.Length; i++)
            {
                if (queryArray[i].Trim() != "" && queryArray[i].Trim() != "AND" && queryArray[i].Trim() != "OR")
                {
                    if ((i + 1) == queryArray.Length)
                    {
                        queryString = queryString + "(" + queryArray[i] + "):" + fieldName + " ";
                    }
                    else
                    {
                        queryString = queryString + "(" + queryArray[i] + "):" + fieldName + " AND ";
                    }
                }
            }
            // A dropped AND/OR at the end leaves the joiner of the word before it behind.
            if (queryString.EndsWith(" AND "))
                queryString = queryString.Substring(0, queryString.Length - 4);

            // Example: 'tax OR' keeps the final OR as a word, which the loop skips, leaving
            // '(tax):Headnote AND '. Cutting four characters gives '(tax):Headnote '.
            return queryString;

        }

        /// <summary>
        /// Makes two round trips with the same verb. The first returns the hit count as text; the
        /// second fetches the hit list text for HitlistPage. The count text is shown before
        /// parsing, so a reply that is not a number still appears in txtResult but parses to 0 and
        /// leads to the no-match alert.
        /// </summary>
        public async Task SearchApi(string verb)
        {
            int hitsFound = 0;

            activityInd.IsVisible = true;
            activityInd.IsRunning = true;

            var apiResult = await m_HMLawService.GetApiResult(ApiServiceName.Search, verb);

            // The service reports failure with the literal replies ERRORNET and ERROR, checked
            // before the reply is treated as a count. Both hide the spinner and show an alert.
            if (apiResult.Equals("ERRORNET"))
            {
                activityInd.IsVisible = false;
                activityInd.IsRunning = false;
                await DisplayAlert("Legal Reports", "No Internet", "OK");
                return;
            }

            if (apiResult.Equals("ERROR"))
            {
                activityInd.IsVisible = false;
                activityInd.IsRunning = false;
                await DisplayAlert("Legal Reports", "Server is busy. Please try again.", "OK");
                return;
            }

            txtResult.Text = apiResult + " hits";

            int.TryParse(apiResult, out hitsFound);

            activityInd.IsVisible = false;
            activityInd.IsRunning = false;
            
            if (hitsFound > 0)
            {

                // History is saved as soon as the count is positive, before the hit list is
                // fetched, so a query that then fails at the hit-list step is still recorded. The
                // spinner is already hidden during this second request.
                await SaveAppQueryHistory();

                string hitResult = await m_HMLawService.GetApiResult(ApiServiceName.Hitlist, verb);
                if (hitResult.Equals("ERRORNET") || hitResult.Equals("ERROR"))
                {
                    await DisplayAlert("Legal Reports", hitResult.Equals("ERRORNET") ? "No Internet" : "Server is busy. Please try again.", "OK");
                    return;
                }
                m_Matches = hitsFound;
                m_HitContent = hitResult;

                // HitlistPage receives the converted query, the raw hit list text and the count.
                await Navigation.PushAsync(new HitlistPage(m_CplQuery, m_HitContent, m_Matches, m_HMLawService), true);
            }
            else
            {
                await DisplayAlert("Legal Reports", "No headnote found matching your query. Please try again using different court, keyword or sentence.", "OK");
            }
            
        }

        /// <summary>
        /// Keeps at most 30 queries, oldest first, and skips a query that equals the newest entry
        /// under QueryText's two-argument Equals. Each entry is stored as the text, '#EOC#' and a
        /// timestamp, with '#EOR#' between entries. Below 30 entries a new one is appended to the
        /// stored string; at 30 the whole string is rebuilt through the service.
        /// </summary>
        async Task SaveAppQueryHistory()
        {
            QueryText queryComparer = new QueryText();
            bool queryPersisted = false;
            // Day and month are not zero-padded, and the time uses the current culture's short
            // time pattern. Day 5, month 3 gives '5/3/' followed by the year and the time.
            string searchDetails = DateTime.Now.Day.ToString() + "/" + 
                                        DateTime.Now.Month.ToString() + "/" + 
                                        DateTime.Now.Year.ToString() + " " + 
                                        DateTime.Now.ToString("t");

            var queryText = new QueryText
            {
                SearchText = txtHeadnote.Text,
                SearchDetails = searchDetails
            };
            string queryToAppend = txtHeadnote.Text + "#EOC#" + searchDetails;

            // At exactly 30 entries the oldest one, at index 0, is dropped before the new query
            // goes on the end, so the count stays at 30.
            if (m_QueryHistory.Count == 30)
            {
                queryPersisted = !queryComparer.Equals(queryText, m_QueryHistory.Last());

                if (queryPersisted)
                {
                    //  Remove 0th item
                    m_QueryHistory.RemoveAt(0);

                    // Add on last position 
                    m_QueryHistory.Add(queryText);

                    //  Persist in APP memory
                    queries.ItemsSource = this.GetQueryHistoryDesc();
                    m_AppProperties["QueryHistory"] = m_HMSysService.ConvertQueryHistoryListToString(m_QueryHistory);
                    lblEmptyQuery.IsVisible = false;
                }
            }
            else
            {
                // A stored history key means the in-memory list was loaded from it. The new entry
                // is therefore compared with the newest item and appended to both the list and the
                // stored string.
                if (m_AppProperties.ContainsKey("QueryHistory"))
                {
                    queryPersisted = !queryComparer.Equals(queryText, m_QueryHistory.Last());
                    if (queryPersisted)
                    {
                        // Add on last position 
                        m_QueryHistory.Add(queryText);
                        //  Persist in APP memory
                        queries.ItemsSource = this.GetQueryHistoryDesc();
                        m_AppProperties["QueryHistory"] = m_AppProperties["QueryHistory"]?.ToString() + "#EOR#" + queryToAppend;
                    }
                }
                else
                {
                    // First query ever saved: the stored history starts as this single entry, with
                    // no separator.
                    m_AppProperties["QueryHistory"] = queryToAppend;
                    m_QueryHistory.Add(queryText);
                    queries.ItemsSource = this.GetQueryHistoryDesc();
                    queryPersisted = true;
                }
                
                // Reached on every path below 30 entries, so the empty label is hidden even when a
                // duplicate was skipped.
                lblEmptyQuery.IsVisible = false;
            }


            // Writes to storage only when the history changed. The in-memory Properties dictionary
            // has already been updated by this point.
            if (queryPersisted)
            {
                await Xamarin.Forms.Application.Current.SavePropertiesAsync();
            }
        }
        /// <summary>
        /// Shows the court's full name in both the text box and the label, unlike the constructor,
        /// which shortens the Supreme Court.
        /// </summary>
        private void UpdateCourtTextbox()
        {
            txtCourt.Text = SelectedCourt;
        lblUserCourt.Text = SelectedCourt;
        }

        private void btnHelp_Clicked(object sender, EventArgs e)
        {
            Navigation.PushAsync(new HelpPage());
        }

        /// <summary>
        /// Tapping All selects it and clears the four subject labels. Tapping a subject toggles it,
        /// and All then appears selected only when no subject is still selected. Example: selecting
        /// Civil alone leaves All unselected, and deselecting Civil again reselects All.
        /// </summary>
        void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            Label selLabel = sender as Label;

            if (selLabel.ClassId == "All")
            {
                lblAll.TextColor = m_ForeSel;
                lblAll.BackgroundColor = m_BackSel;
                DeselectOtherSubjects();

                return;
            }

            ToggleLabel(selLabel);

            if (SubjectFilterApplied)
            {
                lblAll.TextColor = m_ForeSelNot;
                lblAll.BackgroundColor = m_BackSelNot;
            }
            else
            {
                lblAll.TextColor = m_ForeSel;
                lblAll.BackgroundColor = m_BackSel;
            }
        }

        /// <summary>
        /// Follows the subject pattern with two extra cases. Tapping the user court label when no
        /// court is chosen, or the state tribunal label when no tribunal is chosen, opens the
        /// matching picker page instead of toggling, and the label keeps its state.
        /// </summary>
        void TapGestureRecognizerCourt_Tapped(object sender, EventArgs e)
        {
            Label selLabel = sender as Label;

            if (selLabel.ClassId == "All")
            {
                lblAllCourts.TextColor = m_ForeSel;
                lblAllCourts.BackgroundColor = m_BackSel;
                DeselectOtherCourts();
                return;
            }
            else if (selLabel.ClassId == "UserCourt" && SelectedCourt == "")
            {
                Navigation.PushAsync(new CourtsPage(m_HMLawService));
                return;
            }
            else if (selLabel.ClassId == "StateTrib" && SelectedTribunal == "")
            {
                Navigation.PushAsync(new TribunalPage(m_HMLawService));
                return;
            }

            ToggleLabel(selLabel);

            if (CourtFilterApplied)
            {
                lblAllCourts.TextColor = m_ForeSelNot;
                lblAllCourts.BackgroundColor = m_BackSelNot;
            }
            else
            {
                lblAllCourts.TextColor = m_ForeSel;
                lblAllCourts.BackgroundColor = m_BackSel;
            }
        }

        /// <summary>
        /// Selection is read only from text colour, and white means selected. This matches
        /// m_ForeSel only while LightColor, and so m_ForeSel, stays white.
        /// </summary>
        bool IsLabelSelected(Label testLbl)
        {
            if (testLbl.TextColor == Color.White)
                return true;

            return false;
        }

        /// <summary>
        /// Flips a label between the selected and unselected colour pairs; the label's TextColor
        /// alone decides its current state.
        /// </summary>
        void ToggleLabel(Label tstLabel)
        {
            if (IsLabelSelected(tstLabel))
            {
                tstLabel.TextColor = m_ForeSelNot;
                tstLabel.BackgroundColor = m_BackSelNot;
            }
            else
            {
                tstLabel.TextColor = m_ForeSel;
                tstLabel.BackgroundColor = m_BackSel;
            }
        }

        /// <summary>
        /// Marks all four subjects as selected, which SearchInAllSubjects also treats as searching
        /// every subject.
        /// </summary>
        void SelectOtherSubjects()
        {
            lblCriminal.TextColor = m_ForeSel;
            lblCivil.TextColor = m_ForeSel;
            lblService.TextColor = m_ForeSel;
            lblRent.TextColor = m_ForeSel;

            lblCriminal.BackgroundColor = m_BackSel;
            lblCivil.BackgroundColor = m_BackSel;
            lblService.BackgroundColor = m_BackSel;
            lblRent.BackgroundColor = m_BackSel;
        }

        void DeselectOtherSubjects()
        {
            lblCriminal.TextColor = m_ForeSelNot;
            lblCivil.TextColor = m_ForeSelNot;
            lblService.TextColor = m_ForeSelNot;
            lblRent.TextColor = m_ForeSelNot;

            lblCriminal.BackgroundColor = m_BackSelNot;
            lblCivil.BackgroundColor = m_BackSelNot;
            lblService.BackgroundColor = m_BackSelNot;
            lblRent.BackgroundColor = m_BackSelNot;
        }

        void DeselectOtherCourts()
        {
            lblUserCourt.TextColor = m_ForeSelNot;
            lblSC.TextColor = m_ForeSelNot;
            lblNationalTribunal.TextColor = m_ForeSelNot;
            lblStateTribunal.TextColor = m_ForeSelNot;

            lblUserCourt.BackgroundColor = m_BackSelNot;
            lblSC.BackgroundColor = m_BackSelNot;
            lblNationalTribunal.BackgroundColor = m_BackSelNot;
            lblStateTribunal.BackgroundColor = m_BackSelNot;
        }

        /// <summary>
        /// True when any subject label has the selected text colour. It decides whether All is
        /// shown as selected after a subject tap.
        /// </summary>
        bool SubjectFilterApplied
        {
            get
            {
                return (lblCriminal.TextColor == m_ForeSel || lblCivil.TextColor == m_ForeSel ||
                    lblService.TextColor == m_ForeSel || lblRent.TextColor == m_ForeSel);
            }
        }

        /// <summary>
        /// True when all four subjects or the All label are selected; RunQuery then adds no subject
        /// clause.
        /// </summary>
        bool SearchInAllSubjects
        {
            get
            {
                return ((lblCriminal.TextColor == m_ForeSel && lblCivil.TextColor == m_ForeSel &&
                    lblService.TextColor == m_ForeSel && lblRent.TextColor == m_ForeSel) ||
                    lblAll.TextColor == m_ForeSel);
            }
        }

        /// <summary>
        /// True when any court label is selected. RunQuery adds a court clause only in that case,
        /// and MakeCourtQuery returns an empty string otherwise.
        /// </summary>
        bool CourtFilterApplied
        {
            get
            {
                return (lblUserCourt.TextColor == m_ForeSel || lblSC.TextColor == m_ForeSel ||
                    lblStateTribunal.TextColor == m_ForeSel || lblNationalTribunal.TextColor == m_ForeSel);
            }
        }

        void ToolbarItem_Clicked_Help(object sender, EventArgs e)
        {
            Navigation.PushAsync(new HelpPage());
        }

        void toolBarCitation_Clicked(object sender, EventArgs e)
        {
            Navigation.PushAsync(new SearchCitation(m_SelectedCourt, m_HMLawService));
        }

        void toolBarNominal_Clicked(object sender, EventArgs e)
        {
            Navigation.PushAsync(new SearchNominal(m_SelectedCourt, m_HMLawService));
        }

        /// <summary>
        /// Picker pages are pushed on top, so this page stays on the stack beneath them.
        /// </summary>
        void menuChangeCourt_Clicked(object sender, EventArgs e)
        {
            Navigation.PushAsync(new CourtsPage(m_HMLawService));
        }
        
        void menuChangeTribunal_Clicked(object sender, EventArgs e)
        {
            Navigation.PushAsync(new TribunalPage(m_HMLawService));
        }

        async void toolbarAccount_Clicked(object sender, EventArgs e)
        {
            if (Device.RuntimePlatform != Device.Android)
            {
                await Navigation.PushAsync(new MyAccount(m_HMLawService));
            }
            else
            {
                await Navigation.PushAsync(new MyAccount(m_HMLawService));
            }
        }

        async void toolbarAboutLR_Clicked(object sender, EventArgs e)
        {
            if (Device.RuntimePlatform != Device.Android)
            {
                await Navigation.PushAsync(new About(m_HMLawService));
            }
            else
            {
                await Navigation.PushAsync(new About(m_HMLawService));
            }
        }

        /// <summary>
        /// Returns to the root page. On platforms other than Android this page is also removed if
        /// it is still on the stack, which happens when it is itself the root.
        /// </summary>
        async void toolRecent_Clicked(object sender, EventArgs e)
        {
            if (Device.RuntimePlatform != Device.Android)
            {
                await Navigation.PopToRootAsync();
                if (Navigation.NavigationStack.Contains(this))
                    Navigation.RemovePage(this);
            }
            else
            {
                await Navigation.PopToRootAsync();
            }
        }

        /// <summary>
        /// Reloads the search screen with a fresh SearchPage for the current court. If another
        /// SearchPage sits lower on the stack it is removed as well, leaving only the new one. On
        /// Android the top page is popped without awaiting before the push; elsewhere the push
        /// comes first and the old pages are removed afterwards.
        /// </summary>
        async void toolHeadnote_Clicked(object sender, EventArgs e)
        {
            var pages = Navigation.NavigationStack.Where(p => p is SearchPage && p != this).ToList();
            // refresh page
            if (pages.Count > 0)
            {
                SearchPage oldPage = (SearchPage)pages[0];
                oldPage.SelectedCourt = m_SelectedCourt;

                if (Device.RuntimePlatform != Device.Android)
                {
                    await Navigation.PushAsync(new SearchPage(m_SelectedCourt, m_HMLawService));
                    Navigation.RemovePage(oldPage);
                    Navigation.RemovePage(this);
                }
                else
                {
                    Navigation.PopAsync();
                    Navigation.RemovePage(oldPage);
                    await Navigation.PushAsync(new SearchPage(m_SelectedCourt, m_HMLawService));
                }
            }
            // create a new page
            else
            {
                if (Device.RuntimePlatform != Device.Android)
                {
                    await Navigation.PushAsync(new SearchPage(m_SelectedCourt, m_HMLawService));
                    Navigation.RemovePage(this);
                }
                else
                {
                    Navigation.PopAsync();
                    await Navigation.PushAsync(new SearchPage(m_SelectedCourt, m_HMLawService));
                }                
            }
        }

        async void toolCitation_Clicked(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new SearchCitation(m_SelectedCourt, m_HMLawService));
        }

        async void toolNominal_Clicked(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new SearchNominal(m_SelectedCourt, m_HMLawService));
        }

        /// <summary>
        /// Signed-in users go to the reprint page. Others are sent to the login page with HOME as
        /// the return route, and the login page replaces this page on the stack.
        /// </summary>
        async void toolbarReprints_Clicked(object sender, EventArgs e)
        {
            if (m_HMSysService.IsUserAuthenticated() == true)
            {
                if (Device.RuntimePlatform != Device.Android)
                {
                    await Navigation.PushAsync(new ReprintPage(m_HMLawService));
                }
                else
                {
                    await Navigation.PushAsync(new ReprintPage(m_HMLawService));
                }
            }
            else
            {
                if (Device.RuntimePlatform != Device.Android)
                {
                    await Navigation.PushAsync(new LoginPage(m_HMLawService, ReturningLinkRoute.HOME));
                    Navigation.RemovePage(this);
                }
                else
                {
                    Navigation.PopAsync();
                    await Navigation.PushAsync(new LoginPage(m_HMLawService, ReturningLinkRoute.HOME));
                }
            }
        }

        /// <summary>
        /// Opens a file manager through the platform service on Android; other platforms do
        /// nothing.
        /// </summary>
        void toolbarPdfFolder_Clicked(object sender, EventArgs e)
        {
            switch (Device.RuntimePlatform)
            {
                case Device.Android:
                    DependencyService.Get<IOpenAppService>().LaunchFileManager();
                    break;
                default:
                    break;
            };
        }

        async void toolbarService_Clicked(object sender, EventArgs e)
        {
            if (Device.RuntimePlatform != Device.Android)
            {
                await Navigation.PushAsync(new ServicePage(m_HMLawService));
            }
            else
            {
                await Navigation.PushAsync(new ServicePage(m_HMLawService));
            }
        }

        /// <summary>
        /// The item's text is the only state consulted. 'Login' opens the login page in place of
        /// this one; any other text logs out, and SetLoginStatus then resets the text.
        /// </summary>
        async void toolbarLogin_Clicked(object sender, EventArgs e)
        {
            if (toolbarLogin.Text == "Login")
            {
                await Navigation.PushAsync(new LoginPage(m_HMLawService, ReturningLinkRoute.HOME));
                Navigation.RemovePage(this);
            }
            else
            {
                m_HMSysService.LogOutUser();
                SetLoginStatus();
            }
        }

        /// <summary>
        /// Sets the login item's text according to whether an authentication token is stored. When
        /// signed in, the service provider read from the token is persisted if it is non-empty and
        /// differs from the saved one, which keeps the two in step.
        /// </summary>
        void SetLoginStatus()
        {
            string authtoken = m_HMSysService.GetAuthenticationToken();
            string fullname = m_HMSysService.GetLoggedInUserFullName();

            if (!String.IsNullOrEmpty(authtoken))
            {
                //get service provider from auth token and set it within the application as well as the persister
                string serviceProvider = m_HMSysService.GetServiceProviderFromAuthToken();
                string persisterServiceProvider = m_HMSysService.GetServiceProvider();
                if (serviceProvider != "" && !serviceProvider.Equals(persisterServiceProvider))
                {
                    m_HMSysService.PersistServiceProvider(serviceProvider);
                }
                toolbarLogin.Text = "Log Out";
            }
            else
            {
                toolbarLogin.Text = "Login";
            }
        }

        //Get Court from Properties
        void SetCourtStatus()
        {
            // Writes the backing field directly, so lblUserCourt is not updated. A missing
            // SelectedCourt key gives an empty court.
            if (Application.Current.Properties.ContainsKey("SelectedCourt"))
                m_SelectedCourt = Application.Current.Properties["SelectedCourt"].ToString();
            else
            {
                m_SelectedCourt = "";
            }
        }


        /// <summary>
        /// Each history row shows only SearchText; the stored timestamp is not displayed.
        /// </summary>
        private static DataTemplate CreateQueryItemTemplate()
        {
            return new DataTemplate(() =>
            {
                var cell = new TextCell();
                cell.SetBinding(TextCell.TextProperty, "SearchText");
                return cell;
            });
        }
    }
}
