/*
 * Event handlers and helpers for a page that lists headnote search hits, refines the query behind
 * them and opens a hit's full text. A refinement edits the plain query in m_CplQuery first.
 * RunQuery then turns it into an encrypted verb, and SearchApi sends that verb to a count service
 * and then to a hitlist service. Each successful new search appends the verb and the plain query
 * at the same index of two parallel history lists, which the "previous" action steps back through.
 * Full-text access depends on the app mode, token checks and a license check. The toolbar handlers
 * mostly rearrange the navigation stack.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Net.Http;
using HtmlAgilityPack;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using DorvoTix.Services;
using DorvoTix.Models;
using System.Threading.Tasks;

namespace DorvoTix
{
    public partial class HitlistPage : ContentPage
    {
        /// <summary>
        /// Opens the selected headnote's full text. It takes the document id from m_HeadNotes at
        /// m_HeadNoteIndex, records it as visited, and builds the judgment URL from an encrypted
        /// Docid verb. It then asks the server for the app mode on every call and chooses a page
        /// from it. Because this is async void, callers cannot await it, and any exception it
        /// throws is not returned to them.
        /// </summary>
        private async void DisplayFullText()
        {
            string authToken = "";
            string appMode;
            m_LFDocId = m_HeadNotes[m_HeadNoteIndex].LFDocId;
            // For example, an LFDocId of 123 gives the query "(BS123):Record".
            string query = "(BS" + m_LFDocId.ToString() + "):Record";
            m_HMSysService.PersistVisitingDocId(m_LFDocId.ToString());
            string verb = m_HMSysService.MakeEncryptedVerb(query, m_PageNext, LfQueryType.Docid, 0, 0, "R", AppConstants.InternalDatabaseName, 0, "F", "HMKAPIMD");
            m_JudgmentUrl = m_HMLawService.GetJudgmentUrl(verb);

            SetUIBusy(true);
            // The mode is fetched live and persisted before branching, so stored state matches
            // what this decision used.
            appMode = await m_HMSysService.ApiGetAppMode();
            m_HMSysService.PersistAppMode(appMode);
            // Free mode opens the document directly. Paid mode first needs a valid token and then
            // a license. Any other mode value pushes no page, and the call only toggles the busy
            // state.
            if(appMode == AppConstants.APPMODE_FREE)
            {
                ApiShowDocument(m_JudgmentUrl);
            }
            else if (appMode == AppConstants.APPMODE_PAID)
            {
                authToken = m_HMSysService.GetAuthenticationToken();
                if (await m_HMSysService.ApiVerifyToken(authToken))
                {
                    // A valid token without a license loads the package list first, so PackagePage
                    // receives the current m_PackDetails along with the URL to return to.
                    if (await m_HMSysService.ApiVerifyUserLicense(authToken))
                    { ApiShowDocument(m_JudgmentUrl); }
                    else
                    {
                        await FetchPackageDetails();
                        await Navigation.PushAsync(new PackagePage(m_PackDetails, m_HMLawService, m_JudgmentUrl));
                    }
                        
                }
                else { await Navigation.PushAsync(new LoginPage(m_HMLawService, m_JudgmentUrl)); }
            }
            // The busy state is cleared after the awaited navigation. The direct document push in
            // ApiShowDocument is not awaited, so in that case it is cleared without waiting for
            // the push.
            SetUIBusy(false);
        }

        /// <summary>
        /// Pushes JudgmentPage without awaiting it, so the caller continues at once. It relies on
        /// m_LFDocId having been set by DisplayFullText before this call.
        /// </summary>
        private void ApiShowDocument(string docUrl)
        {
            this.Navigation.PushAsync(new JudgmentPage(docUrl, m_LFDocId, m_HMLawService));
        }

        /// <summary>
        /// Wraps the token check with the activity indicator so the spinner shows only while the
        /// server call is pending.
        /// </summary>
        private async Task<bool> VerifyToken(string token)
        {
            bool retVal;
            activityInd.IsVisible = true;
            activityInd.IsRunning = true;
            retVal= await m_HMSysService.ApiVerifyToken(token);
            activityInd.IsVisible = false;
            activityInd.IsRunning = false;
            return retVal;
        }

        /// <summary>
        /// Overwrites an existing AuthToken with "NA" and saves application properties before
        /// showing the login page. This way a stored token cannot survive into the new login. If
        /// the key is absent, nothing is written.
        /// </summary>
        private async void DisplayLogin()
        {
            if (m_AppProperties.ContainsKey("AuthToken"))
            {
                m_AppProperties["AuthToken"] = "NA";
                await Application.Current.SavePropertiesAsync();
            }

            await Navigation.PushAsync(new LoginPage(m_HMLawService));
        }
        /// <summary>
        /// Earlier package parser. It appends to m_PackDetails without clearing it first, and it
        /// accepts only records with exactly two fields.
        /// </summary>
        private async Task<bool> FetchPackageDetailsOld()
        {
            string rsp = "";
            string[] sep = { "-END_OF_RECORD-\r\n" };
            string[] sep2 = { "-END_FIELD-" };
            long packSeq = 0;
            string packName = "";
            activityInd.IsVisible = true;
            activityInd.IsRunning = true;            
            rsp = await m_HMSysService.ApiFetchPackageDetails();
            if (rsp.Equals("ERRORNET"))
            {
                activityInd.IsVisible = false;
                activityInd.IsRunning = false;
                await DisplayAlert("Headlines", "No Internet", "OK");
                return false;
            }
            else if (rsp.Equals("ERROR"))
            {
                activityInd.IsVisible = false;
                activityInd.IsRunning = false;
                await DisplayAlert("Headlines", "Server is busy. Please try again.", "OK");
                return false;
            }
            else
            { 
                foreach (var rec in rsp.Split(sep, StringSplitOptions.RemoveEmptyEntries))
                {
                    var field = rec.Split(sep2, StringSplitOptions.RemoveEmptyEntries);
                    // A record with a third field, such as a price, fails this check and is added
                    // as Pack(0, "Unknown").
                    if (field.Length == 2)
                    {
                        long.TryParse(field[0], out packSeq);
                        packName = field[1];
                        m_PackDetails.Add(new Pack(packSeq, packName));
                    }
                    else
                    {
                        m_PackDetails.Add(new Pack(0, "Unknown"));
                    }
                }
            }
            activityInd.IsVisible = false;
            activityInd.IsRunning = false;
            return(true);
        }

        /// <summary>
        /// Parses package records split by "-END_OF_RECORD-\r\n" with fields split by
        /// "-END_FIELD-": sequence, name and an optional price. An unparsable sequence or price
        /// becomes 0. A record with fewer than two fields becomes Pack(0, "Unknown"). Results
        /// replace what m_PackDetails held.
        /// </summary>
        private async Task<bool> FetchPackageDetails()
        {
            string rsp = "";
            string[] sep = { "-END_OF_RECORD-\r\n" };
            string[] sep2 = { "-END_FIELD-" };
            long packSeq = 0;
            string packName = "";
            double packPrice = 0;
            
            activityInd.IsVisible = true;
            activityInd.IsRunning = true;
            // The service signals failure through the exact strings "ERRORNET" and "ERROR". Any
            // other text is parsed as package records.
            rsp = await m_HMSysService.ApiFetchPackageDetails();
            if (rsp.Equals("ERRORNET"))
            {
                activityInd.IsVisible = false;
                activityInd.IsRunning = false;
                await DisplayAlert("Headlines", "No Internet", "OK");
                return false;
            }
            else if (rsp.Equals("ERROR"))
            {
                activityInd.IsVisible = false;
                activityInd.IsRunning = false;
                await DisplayAlert("Headlines", "Server is busy. Please try again.", "OK");
                return false;
            }
            else
            {
                // The list is cleared only after a successful response, so a network or server
                // error leaves the previous packages in place.
                m_PackDetails.Clear();
                foreach (var rec in rsp.Split(sep, StringSplitOptions.RemoveEmptyEntries))
                {
                    var field = rec.Split(sep2, StringSplitOptions.RemoveEmptyEntries);
                    if (field.Length >= 2)
                    {
                        // The working variables are shared across records, but TryParse always
                        // writes its out value, so a failed parse gives 0 instead of the previous
                        // record's value.
                        long.TryParse(field[0], out packSeq);
                        packName = field[1];
                        // For example, "3-END_FIELD-Gold-END_FIELD-499.5" gives Pack(3, "Gold",
                        // 499.5). "3-END_FIELD-Gold" parses an empty string, which gives a price
                        // of 0.
                        double.TryParse(field.Length > 2 ? field[2] : "", out packPrice);
                        m_PackDetails.Add(new Pack(packSeq, packName, packPrice));
                    }
                    else
                    {
                        m_PackDetails.Add(new Pack(0, "Unknown"));
                    }
                }
            }
            activityInd.IsVisible = false;
            activityInd.IsRunning = false;
            return (true);
        }

        /// <summary>
        /// Shared tap handler for the refine labels, routed by the label's ClassId. "SWS" adds an
        /// AND filter, "NOT" adds a NOT filter, and "PREVIOUS" reruns an earlier query from
        /// history. Any other ClassId leaves the prompt text empty and still follows the prompt
        /// path.
        /// </summary>
        private async void TapGestureRecognizerSearch_Tapped(object sender, EventArgs e)
        {

            string ret = "";
            string prompt = "";
            string titleDlg = "";
            Label searchLbl = (Label)sender;
            if (searchLbl.ClassId == "SWS")
            { prompt = "Results must contain these words"; titleDlg = "Search in Results"; }
            else if (searchLbl.ClassId == "NOT")
            { prompt = "Remove results containing these words"; titleDlg = "Eliminate Results"; }
            else if (searchLbl.ClassId == "PREVIOUS")
            {
                 // Steps back one history entry. Index 0 is the first search, so reaching 0 or
                 // going below it reruns entry 0, hides the previous frame and restores the
                 // original label text.
                 m_SystemQueryNum--;
                if (m_SystemQueryNum > 0)
                {
                    await SearchApi(m_SystemQueryNum);
                    return;
                }
                else
                {
                    await SearchApi(0);
                    framePrev.IsVisible = false;
                    lblRefine.Text = "Refine results"; 
                    return;
                }

            }

            // Filtering is offered only when more than one hit exists. Otherwise ret stays empty
            // and nothing is run.
            if (m_Matches > 1)
            {
                if (Device.RuntimePlatform == "UWP")
                {
                    // On UWP the prompt is dispatched to the main thread and DoFilterResultsTask
                    // applies the filter itself. ret stays empty here, so the code below does
                    // nothing on that platform.
                    Device.BeginInvokeOnMainThread(async () => await DoFilterResultsTask(titleDlg, prompt, searchLbl.ClassId));
                }
                else
                {
                    ret = await DisplayPromptAsync(titleDlg, prompt, "OK", "Cancel");
                }
            }


            if (!String.IsNullOrEmpty(ret))
            {
                // For example, with m_CplQuery "Q", SWS and the input "bail", the query becomes "Q
                // AND ((bail):HEADNOTE ) ".
                string tokenized = Tokenize(ret, "HEADNOTE");
                if (searchLbl.ClassId == "SWS")
                { m_CplQuery = m_CplQuery + " AND (" + tokenized + ") "; }
                else
                { m_CplQuery = m_CplQuery + " NOT (" + tokenized + ") "; }
                
                RunQuery();

            }

        }

        /// <summary>
        /// Prompts and applies the filter in the same way as the tap handler, for the UWP path. It
        /// always returns null, and RunQuery is started without awaiting it.
        /// </summary>
        async Task<string> DoFilterResultsTask(string titleDlg, string prompt, string queryType)
        {
            string ret = await DisplayPromptAsync(titleDlg, prompt, "OK", "Cancel");

            if (!String.IsNullOrEmpty(ret))
            {
                string tokenized = Tokenize(ret, "HEADNOTE");
                if (queryType == "SWS")
                { m_CplQuery = m_CplQuery + " AND (" + tokenized + ") "; }
                else
                { m_CplQuery = m_CplQuery + " NOT (" + tokenized + ") "; }

                RunQuery();

            }
            return null;
        }

        /// <summary>
        /// Builds an encrypted verb from m_CplQuery for page 1, with the current m_QueryType and
        /// SortType. Special characters are converted first, and the result is handed to SearchApi.
        /// SortType must be set before this is called, because it is read here.
        /// </summary>
        async private void RunQuery()
        {
            string clearTxt = m_HMSysService.ConvertSpecialCharToLFCode(m_CplQuery);
            string verb = m_HMSysService.MakeEncryptedVerb(clearTxt, 1, m_QueryType, 0, 0, SortType, "MEGADIG", 0, "F", "FAPI") ;
            await SearchApi(verb);
        }

        /// <summary>
        /// Turns free text into field-scoped terms joined by AND. For example, "tax fraud" becomes
        /// "(tax):HEADNOTE AND (fraud):HEADNOTE ". Spaced AND and OR are removed as words, and a
        /// spaced NOT is quoted so that it is searched as the literal word 'NOT' and not read as an
        /// operator.
        /// </summary>
        private string Tokenize(string query, string fieldName)
        {

            string[] separator = { " " };
            string retVal = "";
            query = query.Replace(" AND ", " ");
            query = query.Replace(" OR ", " ");
            // For example, "tax NOT penalty" yields "(tax):HEADNOTE AND ('NOT'):HEADNOTE AND
            // (penalty):HEADNOTE ".
            query = query.Replace(" NOT ", " 'NOT' ");
            var words = query.Split(separator, StringSplitOptions.RemoveEmptyEntries);

            for (int i = 0; i < words.Length; i++)
            {
                // AND or OR at either end of the input misses the spaced replacements above and is
                // skipped here. For example, "fraud OR" leaves "(fraud):HEADNOTE AND ", and the
                // trim below cuts it to "(fraud):HEADNOTE ".
                if (words[i].Trim() != "" && words[i].Trim() != "AND" && words[i].Trim() != "OR")
                {

                    if ((i + 1) == words.Length)
                    {
                        retVal = retVal + "(" + words[i] + "):" + fieldName + " ";
                    }
                    else
                    {
                        retVal = retVal + "(" + words[i] + "):" + fieldName + " AND ";
                    }
                }
            }
            // A dropped AND/OR at the end leaves the joiner of the word before it behind.
            if (retVal.EndsWith(" AND "))
                retVal = retVal.Substring(0, retVal.Length - 4);
            return retVal;
        }

        /// <summary>
        /// Runs a new search in two calls: the Search service returns the hit count, and only if it
        /// is positive does the Hitlist service return the hit data for the same verb. Only after
        /// both succeed are the results, the history entry and the page navigators updated. On
        /// failure the earlier results stay on screen.
        /// </summary>
        async public Task SearchApi(string verb)
        {
            int hitsFound = 0;
            activityInd.IsVisible = true;
            activityInd.IsRunning = true;
             
            string responseTxt = await m_HMLawService.GetApiResult(ApiServiceName.Search, verb);
            if (responseTxt.Equals("ERRORNET"))
            {
                activityInd.IsVisible = false;
                activityInd.IsRunning = false;
                await DisplayAlert("Headlines", "No Internet", "OK");
                return;
            }
            else if (responseTxt.Equals("ERROR"))
                {
                    activityInd.IsVisible = false;
                    activityInd.IsRunning = false;
                    await DisplayAlert("Headlines", "Server is busy. Please try again.", "OK");
                    return;
                }
                else
            {
                    // A reply that is not an integer parses to 0 and is reported as no matching
                    // headnotes.
                    int.TryParse(responseTxt,out hitsFound);
                
                activityInd.IsVisible = false;
                activityInd.IsRunning = false;
                if (hitsFound > 0)
                {
                    responseTxt = await m_HMLawService.GetApiResult(ApiServiceName.Hitlist, verb);
                    if (responseTxt.Equals("ERRORNET") || responseTxt.Equals("ERROR"))
                    {
                        await DisplayAlert("Headlines", responseTxt.Equals("ERRORNET") ? "No Internet" : "Server is busy. Please try again.", "OK");
                        return;
                    }
                    m_Matches = hitsFound;
                    m_HitContent = responseTxt;
                    // The verb and the plain query are appended together, which keeps the two
                    // history lists index-aligned. m_SystemQueryNum then points at the newest
                    // entry.
                    m_QueryHistory.Add(verb);
                    m_CplQueryHistory.Add(m_CplQuery);
                    m_SystemQueryNum = m_QueryHistory.Count - 1;
                    framePrev.IsVisible = true;
                    lblRefine.Text = "Re-refine results";
                    lblMatches.Text = m_Matches + " Headnotes found, sorted by " + (SortType == "D" ? "Date" : "Relevancy");
                    FillPageBuckets(m_HitContent);
                    m_PageInit = 1;
                    CreatePageNavigators();
                    SetHeadnoteText(1);

                }
                else
                {
                    await DisplayAlert("Headlines", "Headlines did not find any headnote matching your query. Please try again using different court, keyword or sentence.", "OK");
                }
            }
        }
        /// <summary>
        /// Reruns the history entry at systemQueryNum through the same count-then-hitlist sequence.
        /// It adds nothing to history, and on success it restores m_CplQuery from the matching
        /// entry so that later refinements build on that query.
        /// </summary>
        async public Task SearchApi(int systemQueryNum)
        {
            int hitsFound = 0;
            activityInd.IsVisible = true;
            activityInd.IsRunning = true;
            // The index must be within m_QueryHistory. The PREVIOUS handler passes 0 or a smaller,
            // positive index.
            string verb = m_QueryHistory[systemQueryNum];
            string responseTxt = await m_HMLawService.GetApiResult(ApiServiceName.Search, verb);
            if (responseTxt.Equals("ERRORNET"))
            {
                activityInd.IsVisible = false;
                activityInd.IsRunning = false;
                await DisplayAlert("Headlines", "No Internet", "OK");
                return;
            }
            else if (responseTxt.Equals("ERROR"))
            {
                activityInd.IsVisible = false;
                activityInd.IsRunning = false;
                await DisplayAlert("Headlines", "Server is busy. Please try again.", "OK");
                return;
            }
            else
            {
                int.TryParse(responseTxt, out hitsFound);

                activityInd.IsVisible = false;
                activityInd.IsRunning = false;
                if (hitsFound > 0)
                {
                    responseTxt = await m_HMLawService.GetApiResult(ApiServiceName.Hitlist, verb);
                    if (responseTxt.Equals("ERRORNET") || responseTxt.Equals("ERROR"))
                    {
                        await DisplayAlert("Headlines", responseTxt.Equals("ERRORNET") ? "No Internet" : "Server is busy. Please try again.", "OK");
                        return;
                    }
                    m_Matches = hitsFound;
                    m_HitContent = responseTxt;                    
                    m_CplQuery = m_CplQueryHistory[systemQueryNum];
                    lblMatches.Text = m_Matches + " Headnotes found, sorted by " + (SortType == "D" ? "Date" : "Relevancy");
                    FillPageBuckets(m_HitContent);
                    m_PageInit = 1;
                    CreatePageNavigators();
                    SetHeadnoteText(1);

                }
                else
                {
                    await DisplayAlert("Headlines", "Headlines did not find any headnote matching your query. Please try again using different court, keyword or sentence.", "OK");
                }
            }
        }

        /// <summary>
        /// Shows the same hits as one scrolled list.
        /// </summary>
        private async void toolListView_Clicked(object sender, EventArgs e)
        {
            // The list view receives the current query, raw hit content, count and query type, so
            // it shows these results without searching again.
            await Navigation.PushAsync(new HitlistVPage(m_CplQuery, m_HitContent, m_Matches, m_HMLawService, m_QueryType));
        }

        private void TapGestureRecognizerFullText_Tapped(object sender, EventArgs e)
        {
            DisplayFullText();
        }

        /// <summary>
        /// Toggles the sort. The item's ClassId holds the sort the next click applies, and it is
        /// flipped after each run. RunQuery is not awaited, so the label set here is shown first,
        /// and SearchApi rewrites it when new hits arrive.
        /// </summary>
        private async void toolbarSort_Clicked(object sender, EventArgs e)
        {
            var toolItem = (ToolbarItem)sender;
            if (toolItem.ClassId == "D")
            {
                // SortType must be assigned before RunQuery, because the verb reads it.
                SortType = "D";
                RunQuery();
                toolItem.ClassId = "R";
                if (Device.RuntimePlatform == Device.Android || Device.RuntimePlatform == Device.iOS)
                {
                    toolbarSort.Text = "Sort By Relevance";
                }
                else if (Device.RuntimePlatform == Device.UWP)
                {
                    toolbarSort.Text = "Sort By Relevance";
                    toolbarSort.IconImageSource = "sortrel.png";
                }

                lblMatches.Text = m_Matches.ToString() + " Headnotes found, sorted by Date";
            }
            else
            {
                SortType = "R";
                RunQuery();
                toolItem.ClassId = "D";

                if (Device.RuntimePlatform == Device.Android || Device.RuntimePlatform == Device.iOS)
                {
                    toolbarSort.Text = "Sort By Date";
                }
                else if (Device.RuntimePlatform == Device.UWP)
                {
                    toolbarSort.Text = "Sort By Date";
                    toolbarSort.IconImageSource = "sortdate.png";
                }

                lblMatches.Text = m_Matches.ToString() + " Headnotes found, sorted by Relevancy";

            }
        }

        /// <summary>
        /// Both platform branches push MyAccount in the same animated way.
        /// </summary>
        private async void toolbarAccount_Clicked(object sender, EventArgs e)
        {
            if (Device.RuntimePlatform != Device.Android)
            {
                await Navigation.PushAsync(new MyAccount(m_HMLawService), true);
            }
            else
            {
                await Navigation.PushAsync(new MyAccount(m_HMLawService), true);
            }
        }

        /// <summary>
        /// Both platform branches push the About page in the same animated way.
        /// </summary>
        private async void toolbarAboutLR_Clicked(object sender, EventArgs e)
        {
            if (Device.RuntimePlatform != Device.Android)
            {
                await Navigation.PushAsync(new About(m_HMLawService), true);
            }
            else
            {
                await Navigation.PushAsync(new About(m_HMLawService), true);
            }
        }
        private async void toolRecent_Clicked(object sender, EventArgs e)
        {
            // Only off Android is this page also removed explicitly after popping to root, if it
            // is still on the stack.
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
        /// Returns to a fresh SearchPage for the selected court. If a SearchPage is already on the
        /// stack, its SelectedCourt is updated and then that page is removed, so only the new
        /// instance stays reachable.
        /// </summary>
        private async void toolHeadnote_Clicked(object sender, EventArgs e)
        {
            List<Page> oldPages = Navigation.NavigationStack.Where(p => p is SearchPage).ToList();
            if (oldPages.Count > 0)
            {
                SearchPage oldPage = (SearchPage)oldPages[0];
                oldPage.SelectedCourt = m_SelectedCourt;

                // Off Android the new page is pushed first, and then this page and the old search
                // page are removed beneath it.
                if (Device.RuntimePlatform != Device.Android)
                {
                    await Navigation.PushAsync(new SearchPage(m_SelectedCourt, m_HMLawService)); // preserve param when coming back from Hitlist Page - NOV2020
                    //Need to remove exiting search page else forward arrow came
                    Navigation.RemovePage(oldPage);
                    Navigation.RemovePage(this);
                }
                else
                {
                    // On Android this page is popped without awaiting, and the old search page is
                    // removed before the new one is pushed.
                    this.Navigation.PopAsync();
                    Navigation.RemovePage(oldPage);
                    await Navigation.PushAsync(new SearchPage(m_SelectedCourt, m_HMLawService)); // preserve param when coming back from Hitlist Page - NOV2020
                }
            }
            else
            {
                if (Device.RuntimePlatform != Device.Android)
                {
                    await Navigation.PushAsync(new SearchPage(m_SelectedCourt, m_HMLawService)); // preserve param when coming back from Hitlist Page - NOV2020
                    Navigation.RemovePage(this);
                }
                else
                {
                    this.Navigation.PopAsync();
                    await Navigation.PushAsync(new SearchPage(m_SelectedCourt, m_HMLawService)); // preserve param when coming back from Hitlist Page - NOV2020
                }
            }
        }

        private async void toolCitation_Clicked(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new SearchCitation(m_SelectedCourt, m_HMLawService)); // preserve param when coming back from Hitlist Page - NOV2020
        }

        private async void toolNominal_Clicked(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new SearchNominal(m_SelectedCourt, m_HMLawService)); // preserve param when coming back from Hitlist Page - NOV2020
        }

        /// <summary>
        /// Reprints need a logged-in user. Otherwise login is shown with the HOME return route, and
        /// this page is taken off the stack.
        /// </summary>
        private async void toolbarReprints_Clicked(object sender, EventArgs e)
        {
            if (m_HMSysService.IsUserAuthenticated())
            {
                if (Device.RuntimePlatform != Device.Android)
                {
                    await Navigation.PushAsync(new ReprintPage(m_HMLawService), true);
                }
                else
                {
                    await Navigation.PushAsync(new ReprintPage(m_HMLawService), true);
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
                    this.Navigation.PopAsync();
                    await Navigation.PushAsync(new LoginPage(m_HMLawService, ReturningLinkRoute.HOME));
                }
            }
        }

        /// <summary>
        /// Opens the device file manager through a platform service. On other platforms the tap
        /// does nothing.
        /// </summary>
        private void toolbarPdfFolder_Clicked(object sender, EventArgs e)
        {
            if (Device.RuntimePlatform == Device.Android)
            {
                DependencyService.Get<IOpenAppService>().LaunchFileManager();
            }
        }

        /// <summary>
        /// Both platform branches push ServicePage in the same animated way.
        /// </summary>
        private async void toolbarService_Clicked(object sender, EventArgs e)
        {
            if (Device.RuntimePlatform != Device.Android)
            {
                await Navigation.PushAsync(new ServicePage(m_HMLawService), true);
            }
            else
            {
                await Navigation.PushAsync(new ServicePage(m_HMLawService), true);
            }
        }

        /// <summary>
        /// The button's text holds the current state. "Login" opens the login page and removes this
        /// page, and any other text logs the user out and refreshes the label.
        /// </summary>
        private async void toolbarLogin_Clicked(object sender, EventArgs e)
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
        /// Sets the login button text from whether an auth token exists. When a token exists, it
        /// also syncs the stored service provider with the one carried in the token.
        /// </summary>
        private void SetLoginStatus()
        {
            string authToken = m_HMSysService.GetAuthenticationToken();
            string subscrName = m_HMSysService.GetLoggedInUserFullName();
            if (!string.IsNullOrEmpty(authToken))
            {
                string sp = m_HMSysService.GetServiceProviderFromAuthToken();
                string oldsp = m_HMSysService.GetServiceProvider();
                // The provider is persisted only when the token yields a non-empty value that
                // differs from the stored one, so an empty extraction never clears the stored
                // provider.
                if ((sp != "") && (!sp.Equals(oldsp)))
                {
                    m_HMSysService.PersistServiceProvider(sp);
                }
                toolbarLogin.Text = "Log Out";
            }
            else
            {
                toolbarLogin.Text = "Login";
            }
            
        }

        /// <summary>
        /// Loads the selected court from application properties. It falls back to an empty string,
        /// so m_SelectedCourt is never left null by this method.
        /// </summary>
        private void SetCourtStatus()
        {
            if (Application.Current.Properties.ContainsKey("SelectedCourt"))
            {
                m_SelectedCourt = Application.Current.Properties["SelectedCourt"].ToString();
            }
            else
            {
                m_SelectedCourt = "";
            }
        }

    }
}
