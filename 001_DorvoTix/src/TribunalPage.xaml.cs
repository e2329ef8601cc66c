/*
 * A Xamarin.Forms page for picking a tribunal from a built-in list, which hands the choice back to
 * the search pages that opened it. The constructor builds the list: GetTribunalList returns one
 * delimited block of text chosen by AppConstants.AppSoulPushCourtName, and InitializeTribunalList
 * parses it into GeneralObj rows bound to tribListView. Typing into txtTribName filters those rows
 * by long name once three characters are entered. Tapping a row stores its long and short names in
 * Application.Current.Properties, copies them into the first SearchPage and SearchNominal on the
 * navigation stack, and removes this page.
 */
using DorvoTix.Models;
using DorvoTix.Services;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net.Http;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DorvoTix
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TribunalPage : ContentPage
    {
        IDictionary<string, object> m_AppProperties;
        /// <summary>
        /// Holds the constructor argument after the cast; it is also passed to MDSystemService in
        /// the constructor.
        /// </summary>
        private JalvaNoService m_HMLawService;

        /// <summary>
        /// Long name of the tapped row, set in tribListView_ItemTapped and copied from there to the
        /// search pages; it stays empty until a row is tapped.
        /// </summary>
        private string m_SelectedTribunal = "";
        /// <summary>
        /// Short label of the tapped row, set together with m_SelectedTribunal so the two always
        /// describe the same row.
        /// </summary>
        private string m_SelectedTribunalShortName = "";

        private string m_HitContent;
        /// <summary>
        /// Master list of all parsed rows. It is filled once per InitializeTribunalList call, and
        /// every filter in txtTribName_TextChanged queries it again rather than the current
        /// ItemsSource, so filtering never removes rows from it.
        /// </summary>
        private ObservableCollection<GeneralObj> m_TribNames = new ObservableCollection<GeneralObj>();

        private int m_Matches;

        private string m_QueryHistoryStr = "";
        MDSystemService m_HMSysService = new MDSystemService();

        private ObservableCollection<QueryText> m_QueryHistory = new ObservableCollection<QueryText>();

        private ObservableCollection<QueryText> m_QueryHistoryDesc = new ObservableCollection<QueryText>();

        private string m_CplQuery = "";

        /// <summary>
        /// Takes an untyped argument but casts it straight to JalvaNoService, so passing any
        /// other type throws InvalidCastException before the page is usable.
        /// </summary>
        public TribunalPage(object jalvaNo)
        {
            // Must run before InitializeTribunalList, because that method uses tribListView, a
            // XAML-named element that is only assigned here.
            InitializeComponent();
            m_HMLawService = (JalvaNoService)jalvaNo;
            // Replaces the MDSystemService created by the field initializer with one built from
            // the service passed in.
            m_HMSysService = new MDSystemService(m_HMLawService);
            // The list is built once, during construction, so it reflects the value of
            // AppConstants.AppSoulPushCourtName at the moment the page is created.
            InitializeTribunalList();
        }

        /// <summary>
        /// Turns the delimited text from GetTribunalList into GeneralObj rows and shows all of
        /// them. Rows keep the order of the source text, since the loop walks the split records
        /// from first to last.
        /// </summary>
        private void InitializeTribunalList()
        {
            string strTribList = GetTribunalList();
            // Splitting with RemoveEmptyEntries drops the empty piece after the final
            // "-END_OF_RECORD-\r\n". If GetTribunalList returns "", the array is empty, and the
            // page shows an empty list without error. The separator includes "\r\n", so a record
            // that ends with only "\n" is not split from the next one.
            string[] strArrTribRecords = strTribList.Split(new string[] { "-END_OF_RECORD-\r\n" }, StringSplitOptions.RemoveEmptyEntries);
            string[] strFieldSeparator = new string[] { "-END_FIELD-" };
            string[] strFieldTagMarker = new string[] { ":" };
            string strTribNM, strTribShortNM;
            // Clearing first means a second call replaces the rows instead of appending
            // duplicates.
            m_TribNames.Clear();
            for (int x = 0; x < strArrTribRecords.Length; x++)
            {
                strTribNM = "";
                strTribShortNM = "";
                // Each record needs non-empty text on both sides of "-END_FIELD-". A record with
                // no separator, or with an empty side (removed by RemoveEmptyEntries), gives fewer
                // than two entries, and indexing [1] below throws IndexOutOfRangeException.
                string[] strArrTribFields = strArrTribRecords[x].Split(strFieldSeparator, StringSplitOptions.RemoveEmptyEntries);
                // Field 1 is the short label and field 0 is the long uppercase name. For example,
                // "DEBTS RECOVERY TRIBUNAL, PUNE-END_FIELD-DRT" gives strTribShortNM = "DRT" and
                // strTribNM = "DEBTS RECOVERY TRIBUNAL, PUNE".
                strTribShortNM = strArrTribFields[1].Trim();
                strTribNM = strArrTribFields[0].Trim();
                // The list shows and filters on GOFullName, the long name. Short labels repeat
                // across rows (many rows map to "DRT"), so only GOFullName tells rows
                // apart.
                m_TribNames.Add(new GeneralObj { GOShortName = strTribShortNM, GOFullName = strTribNM });
            }
            // Binds the full collection at first. txtTribName_TextChanged later replaces
            // ItemsSource with filtered sequences over this same collection.
            tribListView.ItemsSource = m_TribNames;
        }

        /// <summary>
        /// Returns the tribunal records for one category, picked by an exact, case-sensitive
        /// comparison of AppConstants.AppSoulPushCourtName with "CORPORATE", "CONSUMER", "GST" or
        /// "IPR". Any other value falls through all branches and returns "". Every record has the
        /// shape "LONG NAME-END_FIELD-Short label-END_OF_RECORD-\r\n", which is the format
        /// InitializeTribunalList splits on.
        /// </summary>
        private string GetTribunalList()
        {
            string strResult = "";
            // Short labels repeat within this list, for example every "DEBTS RECOVERY TRIBUNAL,
            // ..." row carries "DRT", so a short label alone cannot identify a row.
            if (AppConstants.AppSoulPushCourtName == "CORPORATE")
            {
                // Each record must end with the full "-END_OF_RECORD-\r\n" marker. If one record
                // between others lost its "\r\n", two records would merge, and field 1 would
                // become text such as "DRT-END_OF_RECORD-DEBTS RECOVERY TRIBUNAL, PUNE" instead of
                // a short label.
                strResult = "ADMINISTRATOR OF UNION TERRITORY CHANDIGARH" + "-END_FIELD-" + "Administrator Union Territory" + "-END_OF_RECORD-\r\n" +
                            "APPELLATE AUTHORITY FOR ADVANCE RULING" + "-END_FIELD-" + "Appellate Authority" + "-END_OF_RECORD-\r\n" +
                            "APPELLATE AUTHORITY FOR INDUSTRIAL AND FINANCIAL RECONSTRUCTION" + "-END_FIELD-" + "Appellate Authority" + "-END_OF_RECORD-\r\n" +
                            "APPELLATE TRIBUNAL" + "-END_FIELD-" + "Appellate Tribunal" + "-END_OF_RECORD-\r\n" +
                            "APPELLATE TRIBUNAL, PREVENTION OF MONEY LAUNDERING ACT" + "-END_FIELD-" + "Appellate Tribunal" + "-END_OF_RECORD-\r\n" +
                            "ARBITRAL TRIBUNAL" + "-END_FIELD-" + "Arbitral Tribunal" + "-END_OF_RECORD-\r\n" +
                            "AUTHORITY FOR ADVANCE RULINGS" + "-END_FIELD-" + "Appellate Authority" + "-END_OF_RECORD-\r\n" +
                            "CHHATTISGARH ARBITRATION TRIBUNAL" + "-END_FIELD-" + "Chhattisgarh Arbitration Tribunal" + "-END_OF_RECORD-\r\n" +
                            "COMPANY LAW BOARD" + "-END_FIELD-" + "Company Law Board" + "-END_OF_RECORD-\r\n" +
                            "COMPANY LAW BOARD NEW DELHI" + "-END_FIELD-" + "Company Law Board" + "-END_OF_RECORD-\r\n" +
                            "COMPANY LAW BOARD, ADDITIONAL PRINCIPAL BENCH, CHENNAI" + "-END_FIELD-" + "Company Law Board" + "-END_OF_RECORD-\r\n" +
                            "COMPANY LAW BOARD, CALCUTTA" + "-END_FIELD-" + "Company Law Board" + "-END_OF_RECORD-\r\n" +
                            "COMPANY LAW BOARD, CHENNAI" + "-END_FIELD-" + "Company Law Board" + "-END_OF_RECORD-\r\n" +
                            "COMPANY LAW BOARD, MADRAS" + "-END_FIELD-" + "Company Law Board" + "-END_OF_RECORD-\r\n" +
                            "COMPANY LAW BOARD, MUMBAI" + "-END_FIELD-" + "Company Law Board" + "-END_OF_RECORD-\r\n" +
                            "COMPANY LAW BOARD, NEW DELHI" + "-END_FIELD-" + "Company Law Board" + "-END_OF_RECORD-\r\n" +
                            "COMPETITION APPELLATE TRIBUNAL" + "-END_FIELD-" + "Competition Tribunal" + "-END_OF_RECORD-\r\n" +
                            "COMPETITION APPELLATE TRIBUNAL, NEW DELHI" + "-END_FIELD-" + "Competition Tribunal" + "-END_OF_RECORD-\r\n" +
                            "COMPETITION COMMISSION OF INDIA" + "-END_FIELD-" + "Competition Commission" + "-END_OF_RECORD-\r\n" +
                            "CUSTOMS EXCISE AND SERVICE TAX APPELLATE TRIBUNAL" + "-END_FIELD-" + "Customs Excise Tribunal" + "-END_OF_RECORD-\r\n" +
                            "DEBTS RECOVERY APPELLATE TRIBUNAL" + "-END_FIELD-" + "DRAT" + "-END_OF_RECORD-\r\n" +
                            "DEBTS RECOVERY APPELLATE TRIBUNAL, DELHI" + "-END_FIELD-" + "DRAT" + "-END_OF_RECORD-\r\n" +
                            "DEBTS RECOVERY APPELLATE TRIBUNAL, ALLAHABAD" + "-END_FIELD-" + "DRAT" + "-END_OF_RECORD-\r\n" +
                            "DEBTS RECOVERY APPELLATE TRIBUNAL, CALCUTTA" + "-END_FIELD-" + "DRAT" + "-END_OF_RECORD-\r\n" +
                            "DEBTS RECOVERY APPELLATE TRIBUNAL, CHENNAI" + "-END_FIELD-" + "DRAT" + "-END_OF_RECORD-\r\n" +
                            "DEBTS RECOVERY APPELLATE TRIBUNAL, KOLKATA" + "-END_FIELD-" + "DRAT" + "-END_OF_RECORD-\r\n" +
                            "DEBTS RECOVERY APPELLATE TRIBUNAL, MUMBAI" + "-END_FIELD-" + "DRAT" + "-END_OF_RECORD-\r\n" +
                            "DEBTS RECOVERY TRIBUNAL, AHMEDABAD" + "-END_FIELD-" + "DRT" + "-END_OF_RECORD-\r\n" +
                            "DEBTS RECOVERY TRIBUNAL, ALLAHABAD" + "-END_FIELD-" + "DRT" + "-END_OF_RECORD-\r\n" +
                            "DEBTS RECOVERY TRIBUNAL, AURANGABAD" + "-END_FIELD-" + "DRT" + "-END_OF_RECORD-\r\n" +
                            "DEBTS RECOVERY TRIBUNAL, CHENNAI" + "-END_FIELD-" + "DRT" + "-END_OF_RECORD-\r\n" +
                            "DEBTS RECOVERY TRIBUNAL, COIMBATORE" + "-END_FIELD-" + "DRT" + "-END_OF_RECORD-\r\n" +
                            "DEBTS RECOVERY TRIBUNAL, CUTTACK" + "-END_FIELD-" + "DRT" + "-END_OF_RECORD-\r\n" +
                            "DEBTS RECOVERY TRIBUNAL, DELHI" + "-END_FIELD-" + "DRT" + "-END_OF_RECORD-\r\n" +
                            "DEBTS RECOVERY TRIBUNAL, ERNAKULAM" + "-END_FIELD-" + "DRT" + "-END_OF_RECORD-\r\n" +
                            "DEBTS RECOVERY TRIBUNAL, GAUHATI" + "-END_FIELD-" + "DRT" + "-END_OF_RECORD-\r\n" +
                            "DEBTS RECOVERY TRIBUNAL, HYDERABAD" + "-END_FIELD-" + "DRT" + "-END_OF_RECORD-\r\n" +
                            "DEBTS RECOVERY TRIBUNAL, JABALPUR" + "-END_FIELD-" + "DRT" + "-END_OF_RECORD-\r\n" +
                            "DEBTS RECOVERY TRIBUNAL, JAIPUR" + "-END_FIELD-" + "DRT" + "-END_OF_RECORD-\r\n" +
                            "DEBTS RECOVERY TRIBUNAL, KOLKATA" + "-END_FIELD-" + "DRT" + "-END_OF_RECORD-\r\n" +
                            "DEBTS RECOVERY TRIBUNAL, LUCKNOW" + "-END_FIELD-" + "DRT" + "-END_OF_RECORD-\r\n" +
                            "DEBTS RECOVERY TRIBUNAL, MADURAI" + "-END_FIELD-" + "DRT" + "-END_OF_RECORD-\r\n" +
                            "DEBTS RECOVERY TRIBUNAL, MUMBAI" + "-END_FIELD-" + "DRT" + "-END_OF_RECORD-\r\n" +
                            "DEBTS RECOVERY TRIBUNAL, NAGPUR" + "-END_FIELD-" + "DRT" + "-END_OF_RECORD-\r\n" +
                            "DEBTS RECOVERY TRIBUNAL, PUNE" + "-END_FIELD-" + "DRT" + "-END_OF_RECORD-\r\n" +
                            "DEBTS RECOVERY TRIBUNAL, RANCHI" + "-END_FIELD-" + "DRT" + "-END_OF_RECORD-\r\n" +
                            "DEBTS RECOVERY TRIBUNAL-I, MUMBAI" + "-END_FIELD-" + "DRT" + "-END_OF_RECORD-\r\n" +
                            "DEBTS RECOVERY TRIBUNAL-I, KOLKATA" + "-END_FIELD-" + "DRT" + "-END_OF_RECORD-\r\n" +
                            "DEBTS RECOVERY TRIBUNAL-II, MUMBAI" + "-END_FIELD-" + "DRT" + "-END_OF_RECORD-\r\n" +
                            "FINANCIAL COMMISSIONER PUNJAB" + "-END_FIELD-" + "Financial Commissioner" + "-END_OF_RECORD-\r\n" +
                            "GUJARAT PUBLIC WORKS CONTRACTS DISPUTES ARBITRATION TRIBUNAL" + "-END_FIELD-" + "Gujarat Arbitration Tribunal" + "-END_OF_RECORD-\r\n" +
                            "INCOME TAX APPELLATE TRIBUNAL" + "-END_FIELD-" + "Income Tax Tribunal" + "-END_OF_RECORD-\r\n" +
                            "INSOLVENCY AND BANKRUPTCY BOARD OF INDIA" + "-END_FIELD-" + "I&B Board India" + "-END_OF_RECORD-\r\n" +
                            "INTELLECTUAL PROPERTY APPELLATE BOARD, CHENNAI" + "-END_FIELD-" + "Intellectual Property Board" + "-END_OF_RECORD-\r\n" +
                            "MADHYA PRADESH INDUSTRIAL COURT" + "-END_FIELD-" + "MP Industrial Court" + "-END_OF_RECORD-\r\n" +
                            "NATIONAL COMPANY LAW APPELLATE TRIBUNAL" + "-END_FIELD-" + "National Company Tribunal" + "-END_OF_RECORD-\r\n" +
                            "NATIONAL COMPANY LAW TRIBUNAL" + "-END_FIELD-" + "National Company Tribunal" + "-END_OF_RECORD-\r\n" +
                            "NATIONAL CONSUMER DISPUTES REDRESSAL COMMISSION" + "-END_FIELD-" + "National Consumer" + "-END_OF_RECORD-\r\n" +
                            "NATIONAL GREEN TRIBUNAL" + "-END_FIELD-" + "National Green Tribunal" + "-END_OF_RECORD-\r\n" +
                            "NATIONAL GREEN TRIBUNAL, PUNE" + "-END_FIELD-" + "National Green Tribunal" + "-END_OF_RECORD-\r\n" +
                            "NATIONAL INTERNET EXCHANGE OF INDIA" + "-END_FIELD-" + "National Exchange India" + "-END_OF_RECORD-\r\n" +
                            "PRIVY COUNCIL" + "-END_FIELD-" + "Privy Council" + "-END_OF_RECORD-\r\n" +
                            "REGIONAL DIRECTOR, DEPARTMENT OF COMPANY AFFAIRS, SOUTHERN REGION, CHENNAI" + "-END_FIELD-" + "Regional Director Company" + "-END_OF_RECORD-\r\n" +
                            "SECURITIES APPELLATE TRIBUNAL" + "-END_FIELD-" + "Securities Appellate Tribunal" + "-END_OF_RECORD-\r\n" +
                            "SECURITIES APPELLATE TRIBUNAL, MUMBAI" + "-END_FIELD-" + "Securities Appellate Tribunal" + "-END_OF_RECORD-\r\n" +
                            "SPECIAL COURT (TRIAL OF OFFENCES RELATING TO TRANSACTIONS IN SECURITIES)" + "-END_FIELD-" + "Special Court" + "-END_OF_RECORD-\r\n" +
                            "STATE COOPERATIVE TRIBUNAL" + "-END_FIELD-" + "State Tribunal" + "-END_OF_RECORD-\r\n" +
                            "WEST BENGAL TAXATION TRIBUNAL" + "-END_FIELD-" + "WB Taxation Tribunal" + "-END_OF_RECORD-\r\n";

            }
            else if (AppConstants.AppSoulPushCourtName == "CONSUMER")
            {
                // The same long name can appear in more than one category, with different short
                // labels. For example, "COMPETITION COMMISSION OF INDIA" is "Competition
                // Commission" under CORPORATE and "Competition Commission Consumer" here. This
                // causes no clash, because only one category is loaded per page.
                strResult = "ANDAMAN AND NICOBAR ISLANDS STATE CONSUMER DISPUTES REDRESSAL COMMISSION" + "-END_FIELD-" + "Andaman Consumer" + "-END_OF_RECORD-\r\n" +
                            "ANDHRA PRADESH STATE CONSUMER DISPUTES REDRESSAL COMMISSION" + "-END_FIELD-" + "Andra Pradesh Consumer" + "-END_OF_RECORD-\r\n" +
                            "ASSAM STATE CONSUMER DISPUTES REDRESSAL COMMISSION" + "-END_FIELD-" + "Assam Consumer" + "-END_OF_RECORD-\r\n" +
                            "BIHAR STATE CONSUMER DISPUTES REDRESSAL COMMISSION" + "-END_FIELD-" + "Bihar Consumer" + "-END_OF_RECORD-\r\n" +
                            "CENTRAL ADMINISTRATIVE TRIBUNAL (BOMBAY)" + "-END_FIELD-" + "Central Administrative Tribunal" + "-END_OF_RECORD-\r\n" +
                            "CHANDIGARH STATE CONSUMER DISPUTES REDRESSAL COMMISSION" + "-END_FIELD-" + "Chandigarh Consumer" + "-END_OF_RECORD-\r\n" +
                            "CHHATTISGARH STATE CONSUMER DISPUTES REDRESSAL COMMISSION" + "-END_FIELD-" + "Chhattisgarh Consumer" + "-END_OF_RECORD-\r\n" +
                            "COMPETITION APPELLATE TRIBUNAL" + "-END_FIELD-" + "Competition Appellate Tribunal Consumer" + "-END_OF_RECORD-\r\n" +
                            "COMPETITION COMMISSION OF INDIA" + "-END_FIELD-" + "Competition Commission Consumer" + "-END_OF_RECORD-\r\n" +
                            "DELHI STATE CONSUMER DISPUTES REDRESSAL COMMISSION" + "-END_FIELD-" + "Delhi Consumer" + "-END_OF_RECORD-\r\n" +
                            "DISTRICT CONSUMER DISPUTES REDRESSAL FORUM-II" + "-END_FIELD-" + "District Consumer" + "-END_OF_RECORD-\r\n" +
                            "GOA STATE CONSUMER DISPUTES REDRESSAL COMMISSION" + "-END_FIELD-" + "Goa Consumer" + "-END_OF_RECORD-\r\n" +
                            "GUJARAT STATE CONSUMER DISPUTES REDRESSAL COMMISSION" + "-END_FIELD-" + "Gujarat Consumer" + "-END_OF_RECORD-\r\n" +
                            "HARYANA STATE CONSUMER DISPUTE REDRESSAL COMMISSION" + "-END_FIELD-" + "Haryana Consumer" + "-END_OF_RECORD-\r\n" +
                            "HIMACHAL PRADESH STATE CONSUMER DISPUTES REDRESSAL COMMISSION" + "-END_FIELD-" + "Himachal Pradesh Consumer" + "-END_OF_RECORD-\r\n" +
                            "JAMMU AND KASHMIR STATE CONSUMER DISPUTES REDRESSAL COMMISSION" + "-END_FIELD-" + "J&K Consumer" + "-END_OF_RECORD-\r\n" +
                            "JHARKHAND STATE CONSUMER DISPUTES REDRESSAL COMMISSION" + "-END_FIELD-" + "Jharkhand Consumer" + "-END_OF_RECORD-\r\n" +
                            "KARNATAKA STATE CONSUMER DISPUTES REDRESSAL COMMISSION" + "-END_FIELD-" + "Karnataka Consumer" + "-END_OF_RECORD-\r\n" +
                            "KERALA STATE CONSUMER DISPUTES REDRESSAL COMMISSION" + "-END_FIELD-" + "Kerala Consumer" + "-END_OF_RECORD-\r\n" +
                            "MADHYA PRADESH STATE CONSUMER DISPUTES REDRESSAL COMMISSION" + "-END_FIELD-" + "Madhya Pradesh Consumer" + "-END_OF_RECORD-\r\n" +
                            "MADRAS STATE CONSUMER DISPUTES REDRESSAL COMMISSION" + "-END_FIELD-" + "Madras Consumer" + "-END_OF_RECORD-\r\n" +
                            "MAHARASHTRA STATE CONSUMER DISPUTES REDRESSAL COMMISSION" + "-END_FIELD-" + "Maharashtra Consumer" + "-END_OF_RECORD-\r\n" +
                            "MANIPUR STATE CONSUMER DISPUTES REDRESSAL COMMISSION" + "-END_FIELD-" + "Manipur Consumer" + "-END_OF_RECORD-\r\n" +
                            "MEGHALAYA STATE CONSUMER DISPUTES REDRESSAL COMMISSION" + "-END_FIELD-" + "Meghalaya Consumer" + "-END_OF_RECORD-\r\n" +
                            "MIZORAM STATE CONSUMER DISPUTES REDRESSAL COMMISSION" + "-END_FIELD-" + "Mizoram Consumer" + "-END_OF_RECORD-\r\n" +
                            "MONOPOLIES AND RESTRICTIVE TRADE PRACTICES COMMISSION" + "-END_FIELD-" + "Monopolies Commission" + "-END_OF_RECORD-\r\n" +
                            "NATIONAL COMPANY LAW TRIBUNAL" + "-END_FIELD-" + "National Tribunal" + "-END_OF_RECORD-\r\n" +
                            "NATIONAL CONSUMER DISPUTE REDRESSAL COMMISSION" + "-END_FIELD-" + "National Consumer" + "-END_OF_RECORD-\r\n" +
                            "ORISSA ADMINISTRATIVE TRIBUNAL" + "-END_FIELD-" + "Orissa Tribunal" + "-END_OF_RECORD-\r\n" +
                            "ORISSA STATE CONSUMER DISPUTES REDRESSAL COMMISSION" + "-END_FIELD-" + "Orissa Consumer" + "-END_OF_RECORD-\r\n" +
                            "PONDICHERRY STATE CONSUMER DISPUTES REDRESSAL COMMISSION" + "-END_FIELD-" + "Pondicherry Consumer" + "-END_OF_RECORD-\r\n" +
                            "PUNJAB STATE CONSUMER DISPUTES REDRESSAL COMMISSION" + "-END_FIELD-" + "Punjab Consumer" + "-END_OF_RECORD-\r\n" +
                            "RAJASTHAN REVENUE BOARD" + "-END_FIELD-" + "Rajasthan Revenue" + "-END_OF_RECORD-\r\n" +
                            "RAJASTHAN STATE CONSUMER DISPUTES REDRESSAL COMMISSION" + "-END_FIELD-" + "Rajasthan Consumer" + "-END_OF_RECORD-\r\n" +
                            "SIKKIM STATE CONSUMER DISPUTES REDRESSAL COMMISSION" + "-END_FIELD-" + "Sikkim Consumer" + "-END_OF_RECORD-\r\n" +
                            "TAMIL NADU STATE CONSUMER DISPUTES REDRESSAL COMMISSION" + "-END_FIELD-" + "Tamil Nadu Consumer" + "-END_OF_RECORD-\r\n" +
                            "TELANGANA STATE CONSUMER DISPUTES REDRESSAL COMMISSION" + "-END_FIELD-" + "Telangana Consumer" + "-END_OF_RECORD-\r\n" +
                            "TRIPURA STATE CONSUMER DISPUTES REDRESSAL COMMISSION" + "-END_FIELD-" + "Tripura Consumer" + "-END_OF_RECORD-\r\n" +
                            "UTTAR PRADESH STATE CONSUMER DISPUTES REDRESSAL COMMISSION" + "-END_FIELD-" + "Uttar Pradesh Consumer" + "-END_OF_RECORD-\r\n" +
                            "UTTARAKHAND STATE CONSUMER DISPUTES REDRESSAL COMMISSION" + "-END_FIELD-" + "Uttarakhand Consumer" + "-END_OF_RECORD-\r\n" +
                            "WEST BENGAL STATE CONSUMER DISPUTES REDRESSAL COMMISSION" + "-END_FIELD-" + "West Bengal Consumer" + "-END_OF_RECORD-\r\n";

            }
            else if (AppConstants.AppSoulPushCourtName == "GST")
            {
                // The GST category follows the same record format, so it is parsed by the same
                // loop in InitializeTribunalList without any special handling.
                strResult = "APPELLATE AUTHORITY FOR ADVANCE RULINGS" + "-END_FIELD-" + "Appellate Authority" + "-END_OF_RECORD-\r\n" +
                            "AUTHORITY FOR ADVANCE RULINGS" + "-END_FIELD-" + "Authority For Advance Rulings" + "-END_OF_RECORD-\r\n" +
                            "CHANDIGARH STATE CONSUMER DISPUTES REDRESSAL COMMISSION" + "-END_FIELD-" + "Chandigarh Consumer" + "-END_OF_RECORD-\r\n" +
                            "COMMERCIAL TAX TRIBUNAL" + "-END_FIELD-" + "Commercial Tribunal" + "-END_OF_RECORD-\r\n" +
                            "COMPANY LAW BOARD" + "-END_FIELD-" + "Company Law Board" + "-END_OF_RECORD-\r\n" +
                            "CUSTOMS EXCISE AND SERVICE TAX APPELLATE TRIBUNAL" + "-END_FIELD-" + "Customs Excise Tribunal" + "-END_OF_RECORD-\r\n" +
                            "DEBTS RECOVERY APPELLATE TRIBUNAL, DELHI" + "-END_FIELD-" + "DRAT" + "-END_OF_RECORD-\r\n" +
                            "DEBTS RECOVERY TRIBUNAL, JABALPUR" + "-END_FIELD-" + "DRT" + "-END_OF_RECORD-\r\n" +
                            "FINANCIAL COMMISSIONER (APPEALS), HIMACHAL PRADESH" + "-END_FIELD-" + "Financial Commissioner H.P." + "-END_OF_RECORD-\r\n" +
                            "FINANCIAL COMMISSIONER PUNJAB" + "-END_FIELD-" + "Financial Commissioner Punjab" + "-END_OF_RECORD-\r\n" +
                            "JAMMU AND KASHMIR STATE SALES TAX (APPELLATE) TRIBUNAL" + "-END_FIELD-" + "J&K Tribunal" + "-END_OF_RECORD-\r\n" +
                            "NATIONAL COMPANY LAW APPELLATE TRIBUNAL" + "-END_FIELD-" + "National Company Tribunal" + "-END_OF_RECORD-\r\n" +
                            "NATIONAL CONSUMER DISPUTES REDRESSAL COMMISSION" + "-END_FIELD-" + "National Consumer" + "-END_OF_RECORD-\r\n" +
                            "TAMIL NADU TAXATION SPECIAL TRIBUNAL" + "-END_FIELD-" + "Tamil Nadu Taxation Tribunal Consumer" + "-END_OF_RECORD-\r\n";

            }
            else if (AppConstants.AppSoulPushCourtName == "IPR")
            {
                strResult = "AHMADABAD TRADE MARKS REGISTRAR" + "-END_FIELD-" + "Trade Marks Registrar" + "-END_OF_RECORD-\r\n" +
                            "ASSISTANT CONTROLLER OF PATENTS AND DESIGNS" + "-END_FIELD-" + "Patents And Designs" + "-END_OF_RECORD-\r\n" +
                            "ASSISTANT REGISTRAR OF TRADE MARKS" + "-END_FIELD-" + "Trade Marks Registrar" + "-END_OF_RECORD-\r\n" +
                            "AUTHORITY FOR ADVANCE RULINGS" + "-END_FIELD-" + "Authority Advance Rulings" + "-END_OF_RECORD-\r\n" +
                            "CALCUTTA TRADE MARKS REGISTRY" + "-END_FIELD-" + "Trade Marks Registrar" + "-END_OF_RECORD-\r\n" +
                            "COMPETITION COMMISSION OF INDIA" + "-END_FIELD-" + "Competition Commission" + "-END_OF_RECORD-\r\n" +
                            "COPYRIGHT BOARD" + "-END_FIELD-" + "Copyright Board" + "-END_OF_RECORD-\r\n" +
                            "COPYRIGHT BOARD DELHI" + "-END_FIELD-" + "Copyright Board" + "-END_OF_RECORD-\r\n" +
                            "COPYRIGHT BOARD, BANGALORE" + "-END_FIELD-" + "Copyright Board" + "-END_OF_RECORD-\r\n" +
                            "COPYRIGHT BOARD, DELHI" + "-END_FIELD-" + "Copyright Board" + "-END_OF_RECORD-\r\n" +
                            "COPYRIGHT BOARD, GOA" + "-END_FIELD-" + "Copyright Board" + "-END_OF_RECORD-\r\n" +
                            "COPYRIGHT BOARD, KOLKATA" + "-END_FIELD-" + "Copyright Board" + "-END_OF_RECORD-\r\n" +
                            "COPYRIGHT BOARD, MUMBAI" + "-END_FIELD-" + "Copyright Board" + "-END_OF_RECORD-\r\n" +
                            "COPYRIGHT OF BOARD" + "-END_FIELD-" + "Copyright Board" + "-END_OF_RECORD-\r\n" +
                            "DEPUTY CONTROLLER OF PATENTS AND DESIGNS" + "-END_FIELD-" + "Patents And Designs" + "-END_OF_RECORD-\r\n" +
                            "DEPUTY REGISTRAR OF TRADE MARK, DELHI" + "-END_FIELD-" + "Trade Marks Registrar" + "-END_OF_RECORD-\r\n" +
                            "GUJARAT TRADE MARKS REGISTRY" + "-END_FIELD-" + "Trade Marks Registrar" + "-END_OF_RECORD-\r\n" +
                            "INTELLECTUAL PROPERTY APPELLATE BOARD" + "-END_FIELD-" + "Intellectual Property Board" + "-END_OF_RECORD-\r\n" +
                            "KOLKATA REGISTRAR OF TRADE MARKS" + "-END_FIELD-" + "Trade Marks Registrar" + "-END_OF_RECORD-\r\n" +
                            "NATIONAL ARBITRATION FORUM" + "-END_FIELD-" + "National Arbitration Forum" + "-END_OF_RECORD-\r\n" +
                            "OFFICE OF CONTROLLER GENERAL PATENTS DESIGNS AND TRADE MARKS" + "-END_FIELD-" + "Patents Designs" + "-END_OF_RECORD-\r\n" +
                            "PATENT OFFICE, MUMBAI" + "-END_FIELD-" + "Patent Office" + "-END_OF_RECORD-\r\n" +
                            "PATENTS AND DESIGNS OFFICES" + "-END_FIELD-" + "Patents And Designs" + "-END_OF_RECORD-\r\n" +
                            "REGISTRAR OF TRADE MARKS" + "-END_FIELD-" + "Trade Marks Registrar" + "-END_OF_RECORD-\r\n" +
                            "WIPO ARBITRATION AND MEDIATION CENTER" + "-END_FIELD-" + "WIPO Arbitration" + "-END_OF_RECORD-\r\n";
            }
            // This is still "" when no branch matched.
            return strResult;
        }

        /// <summary>
        /// Filters the list as the user types and keeps it hidden for short input. For example,
        /// "de" hides the list, while "deb" shows every row whose lower-cased long name contains
        /// "deb", such as the DEBTS RECOVERY rows. Only long names are searched, so text that
        /// appears only in a short label does not match.
        /// </summary>
        private void txtTribName_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Three characters is the threshold for showing any results. Typing fewer hides the
            // list through the else branch below.
            if (e.NewTextValue.Length >= 3)
            {
                tribListView.IsVisible = true;
                // Paired with EndRefresh below. EndRefresh sits outside the try, so it still runs
                // after the catch hides the list.
                tribListView.BeginRefresh();
                try
                {
                    var filteredData = m_TribNames.Where(i => i.GOFullName.ToLower().Contains(e.NewTextValue.ToLower()));
                    // Input of three or more spaces passes the length check above, but it is
                    // caught here and hides the list instead of matching every name that contains
                    // spaces.
                    if (string.IsNullOrWhiteSpace(e.NewTextValue))
                    {
                        tribListView.IsVisible = false;
                    }
                    else
                    {
                        // Both sides are lower-cased, so the match ignores case. For example,
                        // "PUNE" and "pune" both find "DEBTS RECOVERY TRIBUNAL, PUNE" and
                        // "NATIONAL GREEN TRIBUNAL, PUNE". The source is always m_TribNames, so
                        // deleting characters widens the results again.
                        tribListView.ItemsSource = m_TribNames.Where(i => i.GOFullName.ToLower().Contains(e.NewTextValue.ToLower()));
                    }

                }
                catch (Exception)
                {
                    // Any exception in the filtering step hides the list rather than leaving a
                    // partly updated view.
                    tribListView.IsVisible = false;
                }

                tribListView.EndRefresh();
            }
            else
            {
                // When the list is hidden for short input, its ItemsSource keeps the last filtered
                // sequence until the next filter of three or more characters replaces it.
                tribListView.IsVisible = false;
            }
        }

        /// <summary>
        /// Records the tapped tribunal in three places: app properties, this page's fields, and any
        /// open SearchPage or SearchNominal. It then closes this page. As an async void event
        /// handler, any exception raised after the await is not returned to the caller.
        /// </summary>
        private async void tribListView_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            // The cast holds because every ItemsSource assigned in this class is built from
            // m_TribNames, which contains only GeneralObj.
            GeneralObj item = (GeneralObj)e.Item;
            // Setting Text raises txtTribName_TextChanged, which filters the list again by the
            // chosen long name. For example, tapping "COMPANY LAW BOARD" keeps every row that
            // contains that text, such as "COMPANY LAW BOARD, CHENNAI".
            txtTribName.Text = item.GOFullName;
            tribListView.IsVisible = true;
            // Both names are stored under fixed keys, so the choice can be read back from
            // Application.Current.Properties even when neither search page is on the stack.
            Application.Current.Properties["SelectedTribunal"] = item.GOFullName;
            Application.Current.Properties["SelectedTribunalShortName"] = item.GOShortName;
            m_SelectedTribunal = item.GOFullName;
            m_SelectedTribunalShortName = item.GOShortName;
            // Writes the properties to storage. The rest of the method runs only after this save
            // completes.
            await Application.Current.SavePropertiesAsync();
            ((ListView)sender).SelectedItem = null;

            // Pages are matched by type with an as-cast. Only the first match in stack order is
            // updated below, so a second SearchPage deeper in the stack would keep its old values.
            var searchPages = Navigation.NavigationStack.Where(p => (p as SearchPage) != null).ToList();

            var nominalPages = Navigation.NavigationStack.Where(p => (p as SearchNominal) != null).ToList();
            // Each page type is handled on its own, so both are updated when both are present, and
            // neither is updated when both lists are empty.
            if (searchPages.Count > 0)
            {
                SearchPage searchPage = (SearchPage)searchPages[0];
                searchPage.SelectedTribunal = m_SelectedTribunal;
                searchPage.SelectedTribunalShortName = m_SelectedTribunalShortName;
            }
            if (nominalPages.Count > 0)
            {
                SearchNominal nominalPage = (SearchNominal)nominalPages[0];
                nominalPage.SelectedTribunal = m_SelectedTribunal;
                nominalPage.SelectedTribunalShortName = m_SelectedTribunalShortName;
            }

            // Runs after the search pages have been given the selection, so they already hold the
            // new values when this page leaves the navigation stack.
            Navigation.RemovePage(this);

        }

    }
}
