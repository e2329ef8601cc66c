/*
 * Calls MDSystemService's Api members directly against the JalvaNo server and checks the raw
 * replies as the pages read them. Run starts the app and server through TheApp.Start and then
 * hands the calls to Phone.Run with one shared static service. Records splits a reply at
 * "-END_OF_RECORD-\r\n" and each record at "-END_FIELD-", dropping empty pieces, so an empty reply
 * gives no records and a trailing separator adds no empty record. Tests that need a signed-in user
 * call TheApp.LogIn before Run and log out in finally. The assembly disables parallel tests, so
 * the shared service and server state are used by one test at a time.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Android;
using DorvoTix.Models;
using DorvoTix.Services;
using Xamarin.Forms;
using Xunit;

namespace DorvoTix.Tests
{
    /// <summary>
    /// Each family of MDSystemService's Api* members against the server stand-in, on the phone's main
    /// thread of the started app, read as the pages read the replies.
    /// </summary>
    public class ServerApiTests
    {
        /// <summary>
        /// This is the same account that TheApp.LogIn signs in by default, so its token, licence
        /// and credits match.
        /// </summary>
        private const string Demo = "demo@dorvotix.example";

        /// <summary>
        /// A single service is shared by every test, so a token persisted by one test stays in
        /// place until LogOutUser or TheApp.LogOut clears it.
        /// </summary>
        private static readonly MDSystemService Service = new MDSystemService(new JalvaNoService());

        /// <summary>
        /// Start runs first so that the server is up and the app is on its root page before any
        /// call.
        /// </summary>
        private static void Run(Func<MDSystemService, Task> calls)
        {
            TheApp.Start();
            Phone.Run(() => calls(Service));
        }

        /// <summary>
        /// The reply's records, each split into its fields, as the pages split them.
        /// </summary>
        private static string[][] Records(string reply)
            => reply.Split(new[] { "-END_OF_RECORD-\r\n" }, StringSplitOptions.RemoveEmptyEntries)
                .Select(r => r.Split(new[] { "-END_FIELD-" }, StringSplitOptions.RemoveEmptyEntries)).ToArray();

        /// <summary>
        /// Builds a main query verb for the Calcutta court; the sort is "R" for relevance by
        /// default and "D" for date, as the hit-list check below uses.
        /// </summary>
        private static string Query(string query, long page = 1, string sort = "R")
            => Service.MakeEncryptedVerb(query, page, LfQueryType.Main, 0, 0, sort, "CALCUTTA", 0, "", "");

        [Fact]
        public void FeedsPageFilterAndEnd() => Run(async s =>
        {
            // The first page holds 20 headlines and the second holds 13, so 20 + 13 = 33 in all
            // and page 3 is empty.
            Assert.Equal(20, Records(await s.ApiFetchHeadlinesPage(1, "CALCUTTA")).Length);
            var last = Records(await s.ApiFetchHeadlinesPage(2, "CALCUTTA", true));
            Assert.Equal(13, last.Length);
            Assert.All(last, r => Assert.Equal(13, r.Length));
            Assert.Empty(Records(await s.ApiFetchHeadlinesPage(3, "CALCUTTA")));

            // The subject is passed with a trailing space, but every record's field 10 must read
            // plain "Criminal".
            var criminal = Records(await s.ApiFetchHeadlinesPageSubjectFilter(1, "CALCUTTA", "Criminal ", false));
            Assert.NotEmpty(criminal);
            Assert.All(criminal, r => Assert.Equal("Criminal", r[10]));
            var supreme = Records(await s.ApiFetchHeadlinesPageCourtFilter(1, "CALCUTTA", "NA", "Supreme", false));
            Assert.NotEmpty(supreme);
            Assert.All(supreme, r => Assert.Contains("Supreme", r[2]));

            // All seven feed requests start when the array is built and are awaited one at a time.
            foreach (var feed in new[] { s.ApiFetchArticlesPage(1), s.ApiFetchBareActsPage(1), s.ApiFetchBTSPage(1), s.ApiFetchFrequentPage(1),
                s.ApiFetchImportantPage(1), s.ApiFetchLeadingPage(1), s.ApiFetchTrendingPage(1) })
                Assert.All(Records(await feed), r => Assert.True(r.Length >= 3));
            // Without a login, reprints come back as a single one-field record that holds the
            // message.
            Assert.Equal(new[] { "Please login to see your reprints." }, Records(await s.ApiFetchReprintsPage(1)).Single());
        });

        [Fact]
        public void HitCountAndHitListWithNotAndEmptyResult() => Run(async s =>
        {
            // A separate JalvaNoService reads the raw Search reply, which is the hit count as
            // text.
            var jalvaNo = new JalvaNoService();
            Assert.Equal("5", await jalvaNo.GetApiResult(ApiServiceName.Search, Query("(bail):Headnote")));
            string notQuery = "(((bail):Headnote AND ('NOT'):Headnote AND (anticipatory):Headnote ) AND (Criminal ):Subject) AND ('CALCUTTA'):Court ";
            Assert.Equal("2", await jalvaNo.GetApiResult(ApiServiceName.Search, Query(notQuery)));
            var hits = Records(await s.ApiFetchHitlistPage(Query(notQuery, 1, "D")));
            // The first field of a hit starts with its position and document id, so taking two
            // parts gives, for example, "1:1001".
            Assert.Equal(new[] { "1:1001", "2:1009" }, hits.Select(h => string.Join(":", h[0].Split(':').Take(2))));
            Assert.Empty(Records(await s.ApiFetchHitlistPage(Query(notQuery, 2))));

            Assert.Equal("0", await jalvaNo.GetApiResult(ApiServiceName.Search, Query("(zzzz):Headnote")));
            // With no hits, the hit list reply is an empty string and not an empty record.
            Assert.Equal("", await s.ApiFetchHitlistPage(Query("(zzzz):Headnote")));
            Assert.Equal("30", await s.ApiGetTotalRecordsCount());
        });

        [Fact]
        public void LoginTokenAndRefusedLicence() => Run(async s =>
        {
            Assert.Equal("FALSE", await s.ApiVerifyLogin(Demo, "wrong", "test"));
            // A token cannot be created after a failed login check, even though the user exists.
            Assert.Equal("FALSE", await s.ApiCreateToken(Demo));
            Assert.Equal("TRUE", await s.ApiValidUser(Demo));
            Assert.Equal("FALSE", await s.ApiValidUser("nobody@dorvotix.example"));

            Assert.Equal("TRUE", await s.ApiVerifyLogin(Demo, "demo1234", "test"));
            string token = await s.ApiCreateToken(Demo);
            Assert.True(await s.ApiVerifyToken(token));
            Assert.False(await s.ApiVerifyToken("not-a-token"));
            // A valid token still does not give this account a licence.
            Assert.False(await s.ApiVerifyUserLicense(token));
        });

        [Fact]
        public void RegistrationVerifiesItsOtp() => Run(async s =>
        {
            // The first 8 hex digits of a new Guid make the email unique on each run.
            string email = "new" + Guid.NewGuid().ToString("N").Substring(0, 8) + "@dorvotix.example";
            Assert.Equal("FALSE", await s.ApiValidNewUser(Demo));
            Assert.Equal("TRUE", await s.ApiValidNewUser(email));
            Assert.Equal("FALSE", await s.ApiValidNewMobile("+919830000001"));
            long id = long.Parse(await s.ApiGetTempRegId());
            // Checking an OTP before any has been sent gives "3".
            Assert.Equal("3", await s.ApiVerifyOtp(id, "123456"));
            Assert.Equal("TRUE", await s.ApiUpdateTempRegId(id, email, "", "New Reader", "NA", "9830000099", "+91", 0, "New Reader", "NA", "NA", "NA", "West Bengal", "NA", "India"));
            // The sent code is read from the last message the server stored, taking the six digits
            // after the number.
            long otp = long.Parse(Regex.Match(TheApp.Store.SentMessages.Last(), @"^SMS to 9830000099: (\d{6}) is your").Groups[1].Value);
            Assert.Equal("TRUE", await s.ApiResendOtp(id, "9830000099", "+91"));
            // A wrong code gives "2" and makes registration return "-2"; the code read before the
            // resend still gives "1" and registers the user, after which the same code gives "-1".
            Assert.Equal("2", await s.ApiVerifyOtp(id, (otp + 1).ToString()));
            Assert.Equal("-2", await s.ApiRegisterNewUser(id, (otp + 1).ToString()));
            Assert.Equal("1", await s.ApiVerifyOtp(id, otp.ToString()));
            Assert.Equal("SUCCESS", await s.ApiRegisterNewUser(id, otp.ToString()));
            Assert.Equal("-1", await s.ApiVerifyOtp(id, otp.ToString()));

            s.PersistAuthenticationToken(await s.ApiCreateToken(email));
            Assert.Equal("New Reader", s.GetLoggedInUserFullName());
            Assert.Equal("TRUE", await s.ApiResetPassword(email));
            // After the reset, the OTP no longer works as a password.
            Assert.Equal("FALSE", await s.ApiVerifyLogin(email, otp.ToString(), "test"));
            Assert.Equal("TRUE", await s.ApiDeleteLogin());
            // Once the login is deleted, the stored token is refused, and LogOutUser then clears
            // it locally.
            Assert.False(await s.ApiVerifyToken(s.GetAuthenticationToken()));
            s.LogOutUser();
        });

        [Fact]
        public void FavouritesAreSavedFetchedAndDeleted()
        {
            TheApp.LogIn();
            try
            {
                Run(async s =>
                {
                    string token = s.GetAuthenticationToken();
                    // A bogus token saves nothing and returns "0"; a real one returns the new
                    // favourite's id.
                    Assert.Equal("0", await s.ApiSaveFavorite(1, "not-a-token", "CALCUTTA"));
                    long favourite = long.Parse(await s.ApiSaveFavorite(1, token, "CALCUTTA"));
                    // Field 4 holds the favourite id, and fields 0 and 1 hold "1" and document
                    // 1001.
                    var saved = Records(await s.ApiFetchFavoritesPage(1, token, "CALCUTTA")).Single(r => r[4] == favourite.ToString());
                    Assert.Equal(new[] { "1", "1001" }, saved.Take(2));
                    Assert.Equal(favourite.ToString(), await s.ApiDeleteFavorite(favourite, token, "CALCUTTA"));
                    // The length check skips records too short to have field 4.
                    Assert.DoesNotContain(Records(await s.ApiFetchFavoritesPage(1, token, "CALCUTTA")), r => r.Length > 4 && r[4] == favourite.ToString());
                    // Deleting the same favourite again returns "0".
                    Assert.Equal("0", await s.ApiDeleteFavorite(favourite, token, "CALCUTTA"));
                });
            }
            finally
            {
                TheApp.LogOut();
            }
        }

        [Fact]
        public void PackagesValidityWalletAndCoupons()
        {
            TheApp.LogIn();
            try
            {
                Run(async s =>
                {
                    var packs = Records(await s.ApiFetchPackageDetails());
                    // The two packs must come in this price order, with three fields each.
                    Assert.Equal(new[] { "999", "149" }, packs.Select(p => p[0]));
                    Assert.All(packs, p => Assert.Equal(3, p.Length));
                    // The expected days are counted from the demo pack's fixed expiry to today,
                    // and both validity calls must agree on that number.
                    int days = (new DateTime(2025, 1, 31) - DateTime.Today).Days;
                    Assert.Equal(days.ToString(), await s.ApiFetchUserPackValidityDays2());
                    Assert.Equal(days.ToString(), await s.ApiFetchUserPackValidityDays());
                    Assert.Equal(3, Records(await s.ApiFetchUserWalletLedger()).Length);
                    Assert.Equal(3, (await s.ApiGetUserLicDetails(Demo)).Split(new[] { "-END_FIELD-" }, StringSplitOptions.RemoveEmptyEntries).Length);

                    Assert.Equal(new[] { "TRUE", "31/12/2030", "VALID" }, await s.ApiVerifyReferralCoupon("DORVOCARD2030"));
                    Assert.Equal(new[] { "TRUE", "31/12/2020", "EXPIRED" }, await s.ApiVerifyReferralCoupon("OLDCARD2020"));
                    Assert.Equal(new[] { "FALSE" }, await s.ApiVerifyReferralCoupon("NOSUCHCARD"));
                });
            }
            finally
            {
                TheApp.LogOut();
            }
        }

        [Fact]
        public void PrintCreditsPayForThePdfInTheDownloadFolder()
        {
            string pdf = Path.Combine(DependencyService.Get<IBaseUrl>().GetDownloadFolderPath(), "1001.pdf");
            // The file is deleted first so that reading it back later proves this test wrote it.
            File.Delete(pdf);
            // Without a login, the download is refused with INVALID TOKEN.
            Run(async s => Assert.Equal("INVALID TOKEN", await s.ApiDownloadPdf(1001)));
            TheApp.LogIn();
            try
            {
                Run(async s =>
                {
                    int credits = int.Parse(await s.ApiGetPrintCredits(Demo));
                    Assert.Equal("TRUE", await s.ApiDownloadPdf(1001));
                    // Each successful download must use up exactly one print credit.
                    Assert.Equal((credits - 1).ToString(), await s.ApiGetPrintCredits(Demo));
                });
                Assert.StartsWith("%PDF", File.ReadAllText(pdf));
            }
            finally
            {
                TheApp.LogOut();
            }
        }

        [Fact]
        public void ServiceProviderIsVerifiedNamedAndSaved() => Run(async s =>
        {
            Assert.True(await s.ApiVerifyServiceProvider("+919830011111"));
            // An unknown number is not a service provider, and saving it for the demo user returns
            // "FALSE".
            Assert.False(await s.ApiVerifyServiceProvider("+910000000000"));
            Assert.Equal("Kolkata Law Book Agency", await s.ApiGetServiceProviderName("+919830011111"));
            Assert.True(await s.ApiSaveServiceProviderInterim("+911722000222", "+919830000777"));
            Assert.Equal("TRUE", await s.ApiSaveServiceProvider("+919830011111", Demo));
            Assert.Equal("FALSE", await s.ApiSaveServiceProvider("+910000000000", Demo));
        });

        [Fact]
        public void AppModeVersionAndAbout() => Run(async s =>
        {
            Assert.Equal("PAID", await s.ApiGetAppMode());
            // The server reports the version the app itself declares.
            Assert.Equal(AppConstants.AppVersion.ToString(), await s.ApiGetAppVersion());
            Assert.StartsWith("Law reports of the Calcutta High Court", await s.ApiGetAppAbout());
        });
    }
}
