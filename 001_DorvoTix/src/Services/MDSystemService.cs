using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using DorvoTix.Models;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace DorvoTix.Services
{
    /// <summary>
    /// Defines the <see cref="MDSystemService" />: the verbs sent to the JalvaNo server, the Api* calls made
    /// through <see cref="JalvaNoService" />, and the app state kept in Application.Current.Properties.
    ///
    /// Verb cipher (MakeEncryptedVerb, GetPaymentVerb, every Api* request, and the token):
    /// - plaintext: the UTF-8 text of the fields joined with the unit separator U+001F;
    /// - key: SHA-256 of the UTF-8 bytes of "DorvoTix.MDSystemService.Verb" (AES-256);
    /// - AES-256-CBC with PKCS7 padding and a fresh random 16-byte IV per verb;
    /// - verb = Base64Url(IV || ciphertext): Base64 with '+' as '-', '/' as '_' and no '=' padding, so it is
    ///   URL-safe and JalvaNoService appends it after "?v=" as it stands.
    /// Numbers are written with the invariant culture, bools as "True"/"False". Replies are plain UTF-8 text,
    /// except the PDF (bytes).
    ///
    /// Field 0 is the command:
    /// - MakeEncryptedVerb: ["QUERY", query, pageNo, (int)queryType, reserved1, reserved2, sortOrder,
    ///   databaseName, reserved3, flag, apiKey, freeRequest, resultView ("" unless the "V" overload)];
    ///   sent to Search (hit count), Hitlist (hit list page) and JudgementMD.aspx (judgment HTML).
    /// - GetPaymentVerb: ["PAYMENT", userName, packageName, referralCoupon]; sent to transactionHandler.aspx.
    /// - Api* members (except ApiFetchHitlistPage, which sends the verb it is given): the member's name
    ///   without "Api", then its parameters in declared order. Members acting for the logged-in user without a
    ///   token parameter append the stored token ("" if none); app-info members without parameters append
    ///   AppConstants.InternalAppName. Each member's comment gives its fields after the command and its reply.
    /// - Token (ApiCreateToken's reply, read here without a call): ["TOKEN", userName, fullName,
    ///   serviceProvider, issuedUtcTicks].
    /// </summary>
    public class MDSystemService
    {
        /// <summary>
        /// The shared client of the page that made this service; null with the parameterless constructor,
        /// which serves only the local members.
        /// </summary>
        JalvaNoService m_JalvaNo;

        /// <summary>
        /// AES-256 key of every verb: SHA-256 of the constant named in the class comment.
        /// </summary>
        static readonly byte[] m_VerbKey;

        /// <summary>
        /// Joins the fields of a verb.
        /// </summary>
        const char FIELD_SEPARATOR = '\u001F';

        /// <summary>
        /// Keys of Application.Current.Properties. The pages read "AuthToken", "SelectedCourt",
        /// "SelectedTribunal", "SelectedTribunalShortName" and "ReminderDateSub" themselves; the other four
        /// are the service's own.
        /// </summary>
        const string KEY_AUTH_TOKEN = "AuthToken";
        const string KEY_SELECTED_COURT = "SelectedCourt";
        const string KEY_SELECTED_TRIBUNAL = "SelectedTribunal";
        const string KEY_SELECTED_TRIBUNAL_SHORT_NAME = "SelectedTribunalShortName";
        const string KEY_REMINDER_DATE_SUB = "ReminderDateSub";
        const string KEY_APP_MODE = "AppMode";
        const string KEY_SERVICE_PROVIDER = "ServiceProvider";
        const string KEY_VISITING_DOC_ID = "VisitingDocId";
        const string KEY_FONT_SIZE = "FontSize";

        /// <summary>
        /// Headline font size when no size, or "0", is persisted.
        /// </summary>
        const double DEFAULT_FONT_SIZE = 16;

        /// <summary>
        /// Query-history separators: records by "#EOR#", search text and details by "#EOC#".
        /// </summary>
        const string END_OF_RECORD = "#EOR#";
        const string END_OF_COLUMN = "#EOC#";

        /// <summary>
        /// Characters that ConvertSpecialCharToLFCode writes as codes; the server decodes the same codes. The
        /// query's own structure, ( ) : &lt; = and the words, passes unchanged.
        /// </summary>
        static readonly string[,] m_LFCodes =
        {
            { "'", "$apos$" }, { "\"", "$quot$" }, { "&", "$amp$" }, { "#", "$hash$" },
            { "%", "$percent$" }, { "+", "$plus$" }, { "?", "$quest$" }, { "/", "$slash$" }, { "\\", "$bslash$" }
        };

        static MDSystemService()
        {
            using (SHA256 sha = SHA256.Create())
            {
                m_VerbKey = sha.ComputeHash(Encoding.UTF8.GetBytes("DorvoTix.MDSystemService.Verb"));
            }
        }

        /// <summary>
        /// Initializes a service for the local members only (verbs, settings, helpers).
        /// </summary>
        public MDSystemService() { }

        /// <summary>
        /// Initializes a service that makes its Api* calls through the given JalvaNoService (typed object,
        /// as JalvaNoService is internal).
        /// </summary>
        public MDSystemService(object jalvaNo) { m_JalvaNo = (JalvaNoService)jalvaNo; }

        #region Verbs

        /// <summary>
        /// The verb of a query: ["QUERY", query, pageNo, (int)queryType, reserved1, reserved2, sortOrder,
        /// databaseName, reserved3, flag, apiKey, freeRequest, ""].
        /// </summary>
        public string MakeEncryptedVerb(string query, long pageNo, LfQueryType queryType, int reserved1, int reserved2, string sortOrder, string databaseName, int reserved3, string flag, string apiKey, bool freeRequest = false)
        {
            return EncryptVerb("QUERY", query, pageNo, (int)queryType, reserved1, reserved2, sortOrder, databaseName, reserved3, flag, apiKey, freeRequest, "");
        }

        /// <summary>
        /// The verb of a query whose hit list comes in the layout resultView names ("V"): ["QUERY", …, apiKey,
        /// "False", resultView].
        /// </summary>
        public string MakeEncryptedVerb(string query, long pageNo, LfQueryType queryType, int reserved1, int reserved2, string sortOrder, string databaseName, int reserved3, string flag, string apiKey, string resultView)
        {
            return EncryptVerb("QUERY", query, pageNo, (int)queryType, reserved1, reserved2, sortOrder, databaseName, reserved3, flag, apiKey, false, resultView);
        }

        /// <summary>
        /// The verb of the payment page: ["PAYMENT", userName, packageName, referralCoupon].
        /// </summary>
        public string GetPaymentVerb(string userName, string packageName, string referralCoupon)
        {
            return EncryptVerb("PAYMENT", userName, packageName, referralCoupon);
        }

        /// <summary>
        /// Encrypts the fields into a URL-safe verb as the class comment describes.
        /// </summary>
        private static string EncryptVerb(params object[] fields)
        {
            string plainText = string.Join(FIELD_SEPARATOR.ToString(), fields.Select(f => Convert.ToString(f, CultureInfo.InvariantCulture)));
            using (Aes aes = Aes.Create())
            {
                aes.Key = m_VerbKey;
                aes.Mode = CipherMode.CBC;
                aes.Padding = PaddingMode.PKCS7;
                aes.GenerateIV();
                byte[] plainBytes = Encoding.UTF8.GetBytes(plainText);
                byte[] cipherBytes;
                using (ICryptoTransform encryptor = aes.CreateEncryptor())
                {
                    cipherBytes = encryptor.TransformFinalBlock(plainBytes, 0, plainBytes.Length);
                }
                byte[] verbBytes = aes.IV.Concat(cipherBytes).ToArray();
                return Convert.ToBase64String(verbBytes).TrimEnd('=').Replace('+', '-').Replace('/', '_');
            }
        }

        /// <summary>
        /// Decrypts a verb made with the same cipher (the token); null when it is not one.
        /// </summary>
        private static string[] DecryptVerb(string verb)
        {
            try
            {
                string base64 = verb.Replace('-', '+').Replace('_', '/');
                byte[] verbBytes = Convert.FromBase64String(base64.PadRight(base64.Length + (4 - base64.Length % 4) % 4, '='));
                using (Aes aes = Aes.Create())
                {
                    aes.Key = m_VerbKey;
                    aes.Mode = CipherMode.CBC;
                    aes.Padding = PaddingMode.PKCS7;
                    aes.IV = verbBytes.Take(16).ToArray();
                    using (ICryptoTransform decryptor = aes.CreateDecryptor())
                    {
                        byte[] plainBytes = decryptor.TransformFinalBlock(verbBytes, 16, verbBytes.Length - 16);
                        return Encoding.UTF8.GetString(plainBytes).Split(FIELD_SEPARATOR);
                    }
                }
            }
            catch (Exception)
            {
                // Not Base64, too short, or the wrong key or padding: not a verb of this cipher.
                return null;
            }
        }

        #endregion

        #region Api calls

        /// <summary>
        /// Sends the verb of the fields to the service and returns its reply text ("ERRORNET"/"ERROR" kept).
        /// </summary>
        private Task<string> CallApi(ApiServiceName apiService, params object[] fields)
        {
            return m_JalvaNo.GetApiResult(apiService, EncryptVerb(fields));
        }

        /// <summary>
        /// Sends the verb of the fields and reads the server's yes ("TRUE"); any other reply is no.
        /// </summary>
        private async Task<bool> CallApiTrue(ApiServiceName apiService, params object[] fields)
        {
            return await CallApi(apiService, fields) == "TRUE";
        }

        // Headlines feeds: each reply is records split by "-END_OF_RECORD-\r\n", fields by "-END_FIELD-".

        /// <summary>Headlines: [pageNo, courtName, sortDesc] → headline records (13 fields).</summary>
        public Task<string> ApiFetchHeadlinesPage(int pageNo, string courtName, bool sortDesc = false) => CallApi(ApiServiceName.Headlines, "FetchHeadlinesPage", pageNo, courtName, sortDesc);

        /// <summary>Headlines: [pageNo, courtName, userCourt, supremeCourt, sortDesc] ("NA" = no filter) → headline records.</summary>
        public Task<string> ApiFetchHeadlinesPageCourtFilter(int pageNo, string courtName, string userCourt, string supremeCourt, bool sortDesc) => CallApi(ApiServiceName.Headlines, "FetchHeadlinesPageCourtFilter", pageNo, courtName, userCourt, supremeCourt, sortDesc);

        /// <summary>Headlines: [pageNo, courtName, subjects (space-terminated keys or "NA"), sortDesc] → headline records.</summary>
        public Task<string> ApiFetchHeadlinesPageSubjectFilter(int pageNo, string courtName, string subjects, bool sortDesc) => CallApi(ApiServiceName.Headlines, "FetchHeadlinesPageSubjectFilter", pageNo, courtName, subjects, sortDesc);

        /// <summary>Headlines: [pageNo] → article records (headlineId, docId, text, url, colour, date).</summary>
        public Task<string> ApiFetchArticlesPage(long pageNo = 1) => CallApi(ApiServiceName.Headlines, "FetchArticlesPage", pageNo);

        /// <summary>Headlines: [pageNo] → bare act records (headlineId, pdf url, text).</summary>
        public Task<string> ApiFetchBareActsPage(int pageNo) => CallApi(ApiServiceName.Headlines, "FetchBareActsPage", pageNo);

        /// <summary>Headlines: [pageNo] → back-to-school records (headlineId, link, text).</summary>
        public Task<string> ApiFetchBTSPage(int pageNo) => CallApi(ApiServiceName.Headlines, "FetchBTSPage", pageNo);

        /// <summary>Headlines: [pageNo] → frequently cited records (headlineId, docId, text, -, count).</summary>
        public Task<string> ApiFetchFrequentPage(int pageNo) => CallApi(ApiServiceName.Headlines, "FetchFrequentPage", pageNo);

        /// <summary>Headlines: [pageNo] → important judgment records (headlineId, docId, text, -, decided).</summary>
        public Task<string> ApiFetchImportantPage(int pageNo) => CallApi(ApiServiceName.Headlines, "FetchImportantPage", pageNo);

        /// <summary>Headlines: [pageNo] → leading case records (headlineId, docId, text).</summary>
        public Task<string> ApiFetchLeadingPage(int pageNo) => CallApi(ApiServiceName.Headlines, "FetchLeadingPage", pageNo);

        /// <summary>Headlines: [pageNo, token] → reprint records (headlineId, docId, label, -, date).</summary>
        public Task<string> ApiFetchReprintsPage(int pageNo = 1) => CallApi(ApiServiceName.Headlines, "FetchReprintsPage", pageNo, GetAuthenticationToken());

        /// <summary>Headlines: [pageNo] → trending records (headlineId, docId, text, -, date).</summary>
        public Task<string> ApiFetchTrendingPage(long pageNo) => CallApi(ApiServiceName.Headlines, "FetchTrendingPage", pageNo);

        /// <summary>Hitlist: the given QUERY verb as it stands → hit list records of that batch.</summary>
        public Task<string> ApiFetchHitlistPage(string verb) => m_JalvaNo.GetApiResult(ApiServiceName.Hitlist, verb);

        /// <summary>Search: [InternalAppName] → the number of headnotes in the database as plain integer text.</summary>
        public Task<string> ApiGetTotalRecordsCount() => CallApi(ApiServiceName.Search, "GetTotalRecordsCount", AppConstants.InternalAppName);

        /// <summary>Security: [token] → "TRUE" for an issued, not revoked token of an existing user.</summary>
        public Task<bool> ApiVerifyToken(string token) => CallApiTrue(ApiServiceName.Security, "VerifyToken", token);

        /// <summary>Security: [token] → "TRUE" when the user holds a licence.</summary>
        public Task<bool> ApiVerifyUserLicense(string token) => CallApiTrue(ApiServiceName.Security, "VerifyUserLicense", token);

        /// <summary>Security: [userName, password, deviceName] → "TRUE" for valid credentials.</summary>
        public Task<string> ApiVerifyLogin(string userName, string password, string deviceName) => CallApi(ApiServiceName.Security, "VerifyLogin", userName, password, deviceName);

        /// <summary>Security: [userName] → the token (see the class comment).</summary>
        public Task<string> ApiCreateToken(string userName) => CallApi(ApiServiceName.Security, "CreateToken", userName);

        /// <summary>Security: [userName] → "TRUE" for a registered user.</summary>
        public Task<string> ApiValidUser(string userName) => CallApi(ApiServiceName.Security, "ValidUser", userName);

        /// <summary>Security: [userName] → "TRUE" when a new password was sent.</summary>
        public Task<string> ApiResetPassword(string userName) => CallApi(ApiServiceName.Security, "ResetPassword", userName);

        /// <summary>Security: [email] → "TRUE" when the e-mail is free, "FALSE" when registered.</summary>
        public Task<string> ApiValidNewUser(string email) => CallApi(ApiServiceName.Security, "ValidNewUser", email);

        /// <summary>Security: [mobile] → "TRUE" when the mobile number is free, "FALSE" when registered.</summary>
        public Task<string> ApiValidNewMobile(string mobile) => CallApi(ApiServiceName.Security, "ValidNewMobile", mobile);

        /// <summary>Security: [InternalAppName] → a new temporary registration id as integer text.</summary>
        public Task<string> ApiGetTempRegId() => CallApi(ApiServiceName.Security, "GetTempRegId", AppConstants.InternalAppName);

        /// <summary>Security: [tempRegId, email, password, fullName, p5, mobile, countryCode, otp, fullName2, p10, p11, p12, state, p14, country] → "TRUE" when stored.
        /// The app sends password "" and otp 0: the server makes the one-time code, sends it by SMS and keeps it as the first password.</summary>
        public Task<string> ApiUpdateTempRegId(long tempRegId, string email, string password, string fullName, string p5, string mobile, string countryCode, long otp, string fullName2, string p10, string p11, string p12, string state, string p14, string country) => CallApi(ApiServiceName.Security, "UpdateTempRegId", tempRegId, email, password, fullName, p5, mobile, countryCode, otp, fullName2, p10, p11, p12, state, p14, country);

        /// <summary>Security: [tempRegId, mobile, countryCode] → "TRUE" when the OTP was sent again.</summary>
        public Task<string> ApiResendOtp(long tempRegId, string mobile, string countryCode) => CallApi(ApiServiceName.Security, "ResendOtp", tempRegId, mobile, countryCode);

        /// <summary>Security: [tempRegId, otp] → "1" match, "-1" expired, "2" mismatch, "3" failure.</summary>
        public Task<string> ApiVerifyOtp(long tempRegId, string otp) => CallApi(ApiServiceName.Security, "VerifyOtp", tempRegId, otp);

        /// <summary>Security: [tempRegId, otp] → "SUCCESS", or "-1"/"-2".</summary>
        public Task<string> ApiRegisterNewUser(long tempRegId, string otp) => CallApi(ApiServiceName.Security, "RegisterNewUser", tempRegId, otp);

        /// <summary>Security: [token] → "TRUE" when the account is deleted, else a message for the user.</summary>
        public Task<string> ApiDeleteLogin() => CallApi(ApiServiceName.Security, "DeleteLogin", GetAuthenticationToken());

        /// <summary>Security: [userName] → subscriptions-END_FIELD-mobile-END_FIELD-address.</summary>
        public Task<string> ApiGetUserLicDetails(string userName) => CallApi(ApiServiceName.Security, "GetUserLicDetails", userName);

        /// <summary>Headlines: [pageNo, token, courtName] → favourite records (headlineId, docId, text, -, favoriteId, date).</summary>
        public Task<string> ApiFetchFavoritesPage(int pageNo, string token, string courtName) => CallApi(ApiServiceName.Headlines, "FetchFavoritesPage", pageNo, token, courtName);

        /// <summary>Headlines: [headlineId, token, courtName] → the new favourite id.</summary>
        public Task<string> ApiSaveFavorite(long headlineId, string token, string courtName) => CallApi(ApiServiceName.Headlines, "SaveFavorite", headlineId, token, courtName);

        /// <summary>Headlines: [favoriteId, token, courtName] → the deleted favourite id.</summary>
        public Task<string> ApiDeleteFavorite(long favoriteId, string token, string courtName) => CallApi(ApiServiceName.Headlines, "DeleteFavorite", favoriteId, token, courtName);

        /// <summary>Security: [InternalAppName] → pack records rate-END_FIELD-description[-END_FIELD-discount%].</summary>
        public Task<string> ApiFetchPackageDetails() => CallApi(ApiServiceName.Security, "FetchPackageDetails", AppConstants.InternalAppName);

        /// <summary>Security: [token] → the days the user's pack is still valid, as integer text.</summary>
        public Task<string> ApiFetchUserPackValidityDays() => CallApi(ApiServiceName.Security, "FetchUserPackValidityDays", GetAuthenticationToken());

        /// <summary>Security: [token] → the days left, negative once the pack has ended, as integer text.</summary>
        public Task<string> ApiFetchUserPackValidityDays2() => CallApi(ApiServiceName.Security, "FetchUserPackValidityDays2", GetAuthenticationToken());

        /// <summary>Security: [token] → ledger records date-END_FIELD-description-END_FIELD-amount.</summary>
        public Task<string> ApiFetchUserWalletLedger() => CallApi(ApiServiceName.Security, "FetchUserWalletLedger", GetAuthenticationToken());

        /// <summary>Security: [couponOrMobile] → "TRUE"-END_FIELD-validity-END_FIELD-"VALID", split into its fields (a sentinel gives one).</summary>
        public async Task<string[]> ApiVerifyReferralCoupon(string couponOrMobile)
        {
            string result = await CallApi(ApiServiceName.Security, "VerifyReferralCoupon", couponOrMobile);
            // Split without dropping empty pieces, so even an empty reply gives one element.
            return result.Split(new[] { "-END_FIELD-" }, StringSplitOptions.None);
        }

        /// <summary>Security: [userName] → the print credits left, as integer text.</summary>
        public Task<string> ApiGetPrintCredits(string userName) => CallApi(ApiServiceName.Security, "GetPrintCredits", userName);

        /// <summary>
        /// Print: [lfDocId, token] → the PDF bytes, written to the download folder as "&lt;lfDocId&gt;.pdf";
        /// returns "TRUE" then, "ERROR" without bytes or when the file cannot be written, else the server's
        /// refusal text.
        /// </summary>
        public async Task<string> ApiDownloadPdf(long lfDocId)
        {
            byte[] pdfBytes = await m_JalvaNo.GetApiResultByteArray(ApiServiceName.Print, EncryptVerb("DownloadPdf", lfDocId, GetAuthenticationToken()));
            if (pdfBytes == null || pdfBytes.Length == 0)
            {
                return "ERROR";
            }
            if (Encoding.ASCII.GetString(pdfBytes, 0, Math.Min(4, pdfBytes.Length)) != "%PDF")
            {
                return Encoding.UTF8.GetString(pdfBytes);
            }
            try
            {
                string folder = DependencyService.Get<IBaseUrl>().GetDownloadFolderPath();
                File.WriteAllBytes(Path.Combine(folder, lfDocId.ToString(CultureInfo.InvariantCulture) + ".pdf"), pdfBytes);
                return "TRUE";
            }
            catch (Exception)
            {
                return "ERROR";
            }
        }

        /// <summary>Security: [serviceProvider] → "TRUE" for a known service provider.</summary>
        public Task<bool> ApiVerifyServiceProvider(string serviceProvider) => CallApiTrue(ApiServiceName.Security, "VerifyServiceProvider", serviceProvider);

        /// <summary>Security: [serviceProvider, userMobile] → "TRUE" when saved for that mobile.</summary>
        public Task<bool> ApiSaveServiceProviderInterim(string serviceProvider, string userMobile) => CallApiTrue(ApiServiceName.Security, "SaveServiceProviderInterim", serviceProvider, userMobile);

        /// <summary>Security: [serviceProvider, userName] → "TRUE" when linked to the account.</summary>
        public Task<string> ApiSaveServiceProvider(string serviceProvider, string userName) => CallApi(ApiServiceName.Security, "SaveServiceProvider", serviceProvider, userName);

        /// <summary>Security: [serviceProvider] → the provider's display name.</summary>
        public Task<string> ApiGetServiceProviderName(string serviceProvider) => CallApi(ApiServiceName.Security, "GetServiceProviderName", serviceProvider);

        /// <summary>Headlines: [InternalAppName] → "FREE" or "PAID".</summary>
        public Task<string> ApiGetAppMode() => CallApi(ApiServiceName.Headlines, "GetAppMode", AppConstants.InternalAppName);

        /// <summary>Headlines: [InternalAppName] → the latest app version as integer text.</summary>
        public Task<string> ApiGetAppVersion() => CallApi(ApiServiceName.Headlines, "GetAppVersion", AppConstants.InternalAppName);

        /// <summary>Headlines: [InternalAppName] → the About text.</summary>
        public Task<string> ApiGetAppAbout() => CallApi(ApiServiceName.Headlines, "GetAppAbout", AppConstants.InternalAppName);

        #endregion

        #region Local state

        /// <summary>
        /// Stores a value under the key and saves the properties.
        /// </summary>
        private static void PersistProperty(string key, object value)
        {
            Application.Current.Properties[key] = value;
            Application.Current.SavePropertiesAsync();
        }

        /// <summary>
        /// The text stored under the key; "" when absent.
        /// </summary>
        private static string GetProperty(string key)
        {
            object value;
            return Application.Current.Properties.TryGetValue(key, out value) ? (value?.ToString() ?? "") : "";
        }

        /// <summary>
        /// Keeps the token of the logged-in user ("AuthToken").
        /// </summary>
        public void PersistAuthenticationToken(string token) => PersistProperty(KEY_AUTH_TOKEN, token);

        /// <summary>
        /// The stored token; "" when logged out (also for the legacy "NA").
        /// </summary>
        public string GetAuthenticationToken()
        {
            string token = GetProperty(KEY_AUTH_TOKEN);
            return token == "NA" ? "" : token;
        }

        /// <summary>
        /// True while a token is stored.
        /// </summary>
        public bool IsUserAuthenticated() => GetAuthenticationToken() != "";

        /// <summary>
        /// Forgets the token; the service provider stays.
        /// </summary>
        public void LogOutUser()
        {
            Application.Current.Properties.Remove(KEY_AUTH_TOKEN);
            Application.Current.SavePropertiesAsync();
        }

        /// <summary>
        /// Field of the stored token (1 user name, 2 full name, 3 service provider); "" without a valid token.
        /// </summary>
        private string GetTokenField(int index)
        {
            string[] fields = DecryptVerb(GetAuthenticationToken());
            return fields != null && fields.Length > index && fields[0] == "TOKEN" ? fields[index] : "";
        }

        /// <summary>
        /// The user name (e-mail) in the stored token.
        /// </summary>
        public string GetLoggedInUserName() => GetTokenField(1);

        /// <summary>
        /// The full name in the stored token.
        /// </summary>
        public string GetLoggedInUserFullName() => GetTokenField(2);

        /// <summary>
        /// The service provider in the stored token.
        /// </summary>
        public string GetServiceProviderFromAuthToken() => GetTokenField(3);

        /// <summary>
        /// Keeps the service provider's phone number ("ServiceProvider").
        /// </summary>
        public void PersistServiceProvider(string serviceProvider) => PersistProperty(KEY_SERVICE_PROVIDER, serviceProvider);

        /// <summary>
        /// The stored service provider; "" when none.
        /// </summary>
        public string GetServiceProvider() => GetProperty(KEY_SERVICE_PROVIDER);

        /// <summary>
        /// True when a service provider is stored.
        /// </summary>
        public bool ServiceProviderExists() => GetServiceProvider() != "";

        /// <summary>
        /// Keeps the app mode the server gave ("AppMode").
        /// </summary>
        public void PersistAppMode(string mode) => PersistProperty(KEY_APP_MODE, mode);

        /// <summary>
        /// The stored app mode ("FREE"/"PAID"); "" when none.
        /// </summary>
        public string GetAppRunMode() => GetProperty(KEY_APP_MODE);

        /// <summary>
        /// Keeps the document the user was opening when sent to log in ("VisitingDocId").
        /// </summary>
        public void PersistVisitingDocId(string docId) => PersistProperty(KEY_VISITING_DOC_ID, docId);

        /// <summary>
        /// The stored document id; 0 when none.
        /// </summary>
        public long GetVisitingDocId()
        {
            long docId;
            return long.TryParse(GetProperty(KEY_VISITING_DOC_ID), out docId) ? docId : 0;
        }

        /// <summary>
        /// Keeps the font size the menu chose ("FontSize"): "0" default, "15" big, "25" bigger.
        /// </summary>
        public void PersistFontSize(string size) => PersistProperty(KEY_FONT_SIZE, size);

        /// <summary>
        /// The headline font size: the stored value is a percentage added to the default 16, so "0" or none
        /// gives 16, "15" gives 18.4 and "25" gives 20.
        /// </summary>
        public double CalculateFontSize()
        {
            double percent;
            double.TryParse(GetProperty(KEY_FONT_SIZE), NumberStyles.Float, CultureInfo.InvariantCulture, out percent);
            return DEFAULT_FONT_SIZE * (100 + percent) / 100;
        }

        /// <summary>
        /// Puts off the next subscription reminder until tomorrow ("ReminderDateSub", a DateTime).
        /// </summary>
        public void PersistReminderSubscription() => PersistProperty(KEY_REMINDER_DATE_SUB, DateTime.Now.Date.AddDays(1));

        /// <summary>
        /// The court chosen on CourtsPage; "" when none.
        /// </summary>
        public string GetSelectedCourt() => GetProperty(KEY_SELECTED_COURT);

        /// <summary>
        /// The tribunal's full name chosen on TribunalPage; "" when none.
        /// </summary>
        public string GetSelectedTribunal() => GetProperty(KEY_SELECTED_TRIBUNAL);

        /// <summary>
        /// The tribunal's short name chosen on TribunalPage; "" when none.
        /// </summary>
        public string GetSelectedTribunalShortName() => GetProperty(KEY_SELECTED_TRIBUNAL_SHORT_NAME);

        #endregion

        #region Helpers

        /// <summary>
        /// Dials the number.
        /// </summary>
        public void PlacePhoneCall(string number)
        {
            try
            {
                PhoneDialer.Open(number);
            }
            catch (ArgumentNullException anEx)
            {
                // Number was null or white space
            }
            catch (FeatureNotSupportedException ex)
            {
                // Phone Dialer is not supported on this device.
            }
            catch (Exception ex)
            {
                // Other error has occurred.
            }
        }

        /// <summary>
        /// Writes the query's special characters as codes: ' $apos$, " $quot$, &amp; $amp$, # $hash$,
        /// % $percent$, + $plus$, ? $quest$, / $slash$, \ $bslash$.
        /// </summary>
        public string ConvertSpecialCharToLFCode(string text)
        {
            StringBuilder converted = new StringBuilder(text ?? "");
            for (int i = 0; i < m_LFCodes.GetLength(0); i++)
            {
                converted.Replace(m_LFCodes[i, 0], m_LFCodes[i, 1]);
            }
            return converted.ToString();
        }

        /// <summary>
        /// The stored query history: records "text#EOC#details" joined by "#EOR#", oldest first.
        /// </summary>
        public ObservableCollection<QueryText> ConvertQueryHistoryTextToList(string text)
        {
            ObservableCollection<QueryText> history = new ObservableCollection<QueryText>();
            foreach (string record in (text ?? "").Split(new[] { END_OF_RECORD }, StringSplitOptions.RemoveEmptyEntries))
            {
                string[] columns = record.Split(new[] { END_OF_COLUMN }, 2, StringSplitOptions.None);
                history.Add(new QueryText(columns[0], columns.Length > 1 ? columns[1] : ""));
            }
            return history;
        }

        /// <summary>
        /// The query history as stored text, the exact inverse of ConvertQueryHistoryTextToList.
        /// </summary>
        public string ConvertQueryHistoryListToString(IEnumerable<QueryText> list)
        {
            return string.Join(END_OF_RECORD, list.Select(q => q.SearchText + END_OF_COLUMN + q.SearchDetails));
        }

        /// <summary>
        /// The page a returning link goes back to after login or registration. URL and PACKAGE need the
        /// caller's URL or pack list, which those callers open themselves, so they get the home page.
        /// </summary>
        public ContentPage CreateContentPage(ReturningLinkRoute route)
        {
            switch (route)
            {
                case ReturningLinkRoute.FAVORITE:
                    return new FavoritesPage(m_JalvaNo);
                case ReturningLinkRoute.HEADLINES:
                    return new Headlines(GetSelectedCourt());
                default:
                    return new HomePage(m_JalvaNo);
            }
        }

        #endregion
    }
}
