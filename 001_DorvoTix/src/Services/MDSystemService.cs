using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using DorvoTix.Models;
using Xamarin.Forms;

namespace DorvoTix.Services
{
    // SKELETON (signatures only, from the callers): [service] writes the bodies.
    public class MDSystemService
    {
        JalvaNoService m_JalvaNo;

        public MDSystemService() { }
        public MDSystemService(object jalvaNo) { m_JalvaNo = (JalvaNoService)jalvaNo; }

        public string MakeEncryptedVerb(string query, long pageNo, LfQueryType queryType, int reserved1, int reserved2, string sortOrder, string databaseName, int reserved3, string flag, string apiKey, bool freeRequest = false) => throw new NotImplementedException();
        public string MakeEncryptedVerb(string query, long pageNo, LfQueryType queryType, int reserved1, int reserved2, string sortOrder, string databaseName, int reserved3, string flag, string apiKey, string resultView) => throw new NotImplementedException();
        public string GetPaymentVerb(string userName, string packageName, string referralCoupon) => throw new NotImplementedException();
        public Task<string> ApiFetchHeadlinesPage(int pageNo, string courtName, bool sortDesc = false) => throw new NotImplementedException();
        public Task<string> ApiFetchHeadlinesPageCourtFilter(int pageNo, string courtName, string userCourt, string supremeCourt, bool sortDesc) => throw new NotImplementedException();
        public Task<string> ApiFetchHeadlinesPageSubjectFilter(int pageNo, string courtName, string subjects, bool sortDesc) => throw new NotImplementedException();
        public Task<string> ApiFetchArticlesPage(long pageNo = 1) => throw new NotImplementedException();
        public Task<string> ApiFetchBareActsPage(int pageNo) => throw new NotImplementedException();
        public Task<string> ApiFetchBTSPage(int pageNo) => throw new NotImplementedException();
        public Task<string> ApiFetchFrequentPage(int pageNo) => throw new NotImplementedException();
        public Task<string> ApiFetchImportantPage(int pageNo) => throw new NotImplementedException();
        public Task<string> ApiFetchLeadingPage(int pageNo) => throw new NotImplementedException();
        public Task<string> ApiFetchReprintsPage(int pageNo = 1) => throw new NotImplementedException();
        public Task<string> ApiFetchTrendingPage(long pageNo) => throw new NotImplementedException();
        public Task<string> ApiFetchHitlistPage(string verb) => throw new NotImplementedException();
        public Task<string> ApiGetTotalRecordsCount() => throw new NotImplementedException();
        public Task<bool> ApiVerifyToken(string token) => throw new NotImplementedException();
        public Task<bool> ApiVerifyUserLicense(string token) => throw new NotImplementedException();
        public Task<string> ApiVerifyLogin(string userName, string password, string deviceName) => throw new NotImplementedException();
        public Task<string> ApiCreateToken(string userName) => throw new NotImplementedException();
        public Task<string> ApiValidUser(string userName) => throw new NotImplementedException();
        public Task<string> ApiResetPassword(string userName) => throw new NotImplementedException();
        public Task<string> ApiValidNewUser(string email) => throw new NotImplementedException();
        public Task<string> ApiValidNewMobile(string mobile) => throw new NotImplementedException();
        public Task<string> ApiGetTempRegId() => throw new NotImplementedException();
        public Task<string> ApiUpdateTempRegId(long tempRegId, string email, string password, string fullName, string p5, string mobile, string countryCode, long otp, string fullName2, string p10, string p11, string p12, string state, string p14, string country) => throw new NotImplementedException();
        public Task<string> ApiResendOtp(long tempRegId, string mobile, string countryCode) => throw new NotImplementedException();
        public Task<string> ApiVerifyOtp(long tempRegId, string otp) => throw new NotImplementedException();
        public Task<string> ApiRegisterNewUser(long tempRegId, string otp) => throw new NotImplementedException();
        public Task<string> ApiDeleteLogin() => throw new NotImplementedException();
        public Task<string> ApiGetUserLicDetails(string userName) => throw new NotImplementedException();
        public long GenerateNewOTP() => throw new NotImplementedException();
        public Task<string> ApiFetchFavoritesPage(int pageNo, string token, string courtName) => throw new NotImplementedException();
        public Task<string> ApiSaveFavorite(long headlineId, string token, string courtName) => throw new NotImplementedException();
        public Task<string> ApiDeleteFavorite(long favoriteId, string token, string courtName) => throw new NotImplementedException();
        public Task<string> ApiFetchPackageDetails() => throw new NotImplementedException();
        public Task<string> ApiFetchUserPackValidityDays() => throw new NotImplementedException();
        public Task<string> ApiFetchUserPackValidityDays2() => throw new NotImplementedException();
        public Task<string> ApiFetchUserWalletLedger() => throw new NotImplementedException();
        public Task<string[]> ApiVerifyReferralCoupon(string couponOrMobile) => throw new NotImplementedException();
        public Task<string> ApiGetPrintCredits(string userName) => throw new NotImplementedException();
        public Task<string> ApiDownloadPdf(long lfDocId) => throw new NotImplementedException();
        public Task<bool> ApiVerifyServiceProvider(string serviceProvider) => throw new NotImplementedException();
        public Task<bool> ApiSaveServiceProviderInterim(string serviceProvider, string userMobile) => throw new NotImplementedException();
        public Task<string> ApiSaveServiceProvider(string serviceProvider, string userName) => throw new NotImplementedException();
        public Task<string> ApiGetServiceProviderName(string serviceProvider) => throw new NotImplementedException();
        public Task<string> ApiGetAppMode() => throw new NotImplementedException();
        public Task<string> ApiGetAppVersion() => throw new NotImplementedException();
        public Task<string> ApiGetAppAbout() => throw new NotImplementedException();
        public void PersistAuthenticationToken(string token) => throw new NotImplementedException();
        public string GetAuthenticationToken() => throw new NotImplementedException();
        public bool IsUserAuthenticated() => throw new NotImplementedException();
        public void LogOutUser() => throw new NotImplementedException();
        public string GetLoggedInUserName() => throw new NotImplementedException();
        public string GetLoggedInUserFullName() => throw new NotImplementedException();
        public string GetServiceProviderFromAuthToken() => throw new NotImplementedException();
        public void PersistServiceProvider(string serviceProvider) => throw new NotImplementedException();
        public string GetServiceProvider() => throw new NotImplementedException();
        public bool ServiceProviderExists() => throw new NotImplementedException();
        public void PersistAppMode(string mode) => throw new NotImplementedException();
        public string GetAppRunMode() => throw new NotImplementedException();
        public void PersistVisitingDocId(string docId) => throw new NotImplementedException();
        public long GetVisitingDocId() => throw new NotImplementedException();
        public void PersistFontSize(string size) => throw new NotImplementedException();
        public double CalculateFontSize() => throw new NotImplementedException();
        public void PersistReminderSubscription() => throw new NotImplementedException();
        public string GetSelectedCourt() => throw new NotImplementedException();
        public string GetSelectedTribunal() => throw new NotImplementedException();
        public string GetSelectedTribunalShortName() => throw new NotImplementedException();
        public void PlacePhoneCall(string number) => throw new NotImplementedException();
        public string ConvertSpecialCharToLFCode(string text) => throw new NotImplementedException();
        public ObservableCollection<QueryText> ConvertQueryHistoryTextToList(string text) => throw new NotImplementedException();
        public string ConvertQueryHistoryListToString(IEnumerable<QueryText> list) => throw new NotImplementedException();
        public ContentPage CreateContentPage(ReturningLinkRoute route) => throw new NotImplementedException();
    }
}
