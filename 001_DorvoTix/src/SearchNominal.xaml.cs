/*
 * Runs a nominal search. The typed party names become a query in which each word must match the
 * Parties field, and the query is narrowed to the stored court and tribunal or to the AppConstants
 * court clause. It is then coded, encrypted into one verb and sent to Search for the hit count.
 * Only when that count is above zero does the same verb go to Hitlist for the first page. The
 * JalvaNoService passed in is shared with the MDSystemService and with the HitlistPage that opens.
 */
using System;
using DorvoTix.Models;
using DorvoTix.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DorvoTix
{
    /// <summary>
    /// Nominal search: the party names, within the chosen court or tribunal, searched on the
    /// Parties field; the hits open in HitlistPage as in SearchPage.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SearchNominal : ContentPage
    {
        public string SelectedCourt { get; set; }
        public string SelectedTribunal { get; set; }
        public string SelectedTribunalShortName { get; set; }

        private MDSystemService m_HMSysService;
        private JalvaNoService m_HMLawService;

        public SearchNominal(string courtName, object jalvaNo)
        {
            InitializeComponent();

            // The argument must be a JalvaNoService, or this cast throws InvalidCastException.
            m_HMLawService = (JalvaNoService)jalvaNo;
            m_HMSysService = new MDSystemService(m_HMLawService);

            // As in SearchPage, the stored choices are used.
            SelectedCourt = m_HMSysService.GetSelectedCourt();
            SelectedTribunal = m_HMSysService.GetSelectedTribunal();
            SelectedTribunalShortName = m_HMSysService.GetSelectedTribunalShortName();
        }

        private async void btnSearch_Clicked(object sender, EventArgs e)
        {
            int hitsFound = 0;
            string tmp_court = "";

            // This check must come before the split: blank text would yield no words and a query
            // of just "():Parties".
            if (string.IsNullOrWhiteSpace(txtParties.Text))
            {
                await DisplayAlert("Legal Reports", "Party name is required.", "OK");
                return;
            }

            // One clause a word, joined by AND, so every word typed must be in the parties.
            string cplQuery = "(" + string.Join("):Parties AND (", txtParties.Text.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries)) + "):Parties";

            // For the text "Ram Kumar", the query at this point is "(Ram):Parties AND
            // (Kumar):Parties".
            if (AppConstants.CourtGridVisible)
            {
                if (!string.IsNullOrEmpty(SelectedCourt))
                {
                    tmp_court += "'" + SelectedCourt + "' ";
                }
                if (!string.IsNullOrEmpty(SelectedTribunal))
                {
                    tmp_court += "'" + SelectedTribunal + "' ";
                }
                if (tmp_court != "")
                {
                    // Each name is quoted with a trailing space, so a stored court X alone adds "
                    // AND ('X' ):Court". With neither a court nor a tribunal stored, the query
                    // stays on parties only.
                    cplQuery = cplQuery + " AND (" + tmp_court + "):Court";
                }
            }
            else
            {
                cplQuery = "(" + cplQuery + ") AND " + AppConstants.AppQueryAppenderCourt + " ";
            }

            // This runs on the finished query, so the quotes around court names also become
            // $apos$, and HitlistPage receives this coded text.
            cplQuery = m_HMSysService.ConvertSpecialCharToLFCode(cplQuery);
            // One verb serves both calls: page 1 of the Main query type, sort "R", database
            // "MEGADIG", flag "F", key "FAPI", and not a free request.
            string verb = m_HMSysService.MakeEncryptedVerb(cplQuery, 1, LfQueryType.Main, 0, 0, "R", "MEGADIG", 0, "F", "FAPI");

            activityInd.IsVisible = true;
            activityInd.IsRunning = true;

            var apiResult = await m_HMLawService.GetApiResult(ApiServiceName.Search, verb);

            if (apiResult.Equals("ERRORNET") || apiResult.Equals("ERROR"))
            {
                activityInd.IsVisible = false;
                activityInd.IsRunning = false;
                await DisplayAlert("Legal Reports", apiResult.Equals("ERRORNET") ? "No Internet" : "Server is busy. Please try again.", "OK");
                return;
            }

            // A reply that is not a number leaves hitsFound at 0, which ends in the no-judgment
            // message.
            int.TryParse(apiResult, out hitsFound);

            if (hitsFound > 0)
            {
                string hitResult = await m_HMLawService.GetApiResult(ApiServiceName.Hitlist, verb);
                // The indicator is hidden before the reply is checked, so it stops on both the
                // failure path and the success path.
                activityInd.IsVisible = false;
                activityInd.IsRunning = false;
                if (hitResult.Equals("ERRORNET") || hitResult.Equals("ERROR"))
                {
                    await DisplayAlert("Legal Reports", hitResult.Equals("ERRORNET") ? "No Internet" : "Server is busy. Please try again.", "OK");
                    return;
                }
                await Navigation.PushAsync(new HitlistPage(cplQuery, hitResult, hitsFound, m_HMLawService), true);
            }
            else
            {
                activityInd.IsVisible = false;
                activityInd.IsRunning = false;
                await DisplayAlert("Legal Reports", "No judgment found matching the party name. Please try again using different court or name.", "OK");
            }
        }
    }
}
