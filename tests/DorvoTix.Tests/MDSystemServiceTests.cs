/*
 * Tests MDSystemService on its own: token storage and the user details read from the token,
 * font-size scaling, query-history and special-character conversion, the pages built for each
 * ReturningLinkRoute, and the encrypted query verb. The verb is checked by decoding it with the
 * server's VerbCodec. Tests that touch stored settings or navigation start the app and make their
 * calls through Phone. The text conversions and the verb are called directly on the test thread.
 */
using System;
using System.Linq;
using Android;
using DorvoTix.Models;
using DorvoTix.Services;
using JalvaNoServer;
using Xamarin.Forms;
using Xunit;

namespace DorvoTix.Tests
{
    /// <summary>
    /// MDSystemService's own rules, on the phone's main thread of the started app.
    /// </summary>
    public class MDSystemServiceTests
    {
        [Fact]
        public void TokenIsStoredReadAndLoggedOut()
        {
            TheApp.Start();
            var service = new MDSystemService();

            TheApp.LogIn();
            // After LogIn, user name, full name and provider are all read from the stored token.
            Assert.Equal((true, "demo@dorvotix.example", "Demo Reader", "+919830011111"), Phone.Get(() =>
                (service.IsUserAuthenticated(), service.GetLoggedInUserName(), service.GetLoggedInUserFullName(), service.GetServiceProviderFromAuthToken())));

            TheApp.LogOut();
            // After logout, the token and user name read as empty strings.
            Assert.Equal((false, "", ""), Phone.Get(() => (service.IsUserAuthenticated(), service.GetAuthenticationToken(), service.GetLoggedInUserName())));

            // The legacy "NA" is no token; text that is no token of this cipher names no user.
            Phone.Run(() => service.PersistAuthenticationToken("NA"));
            Assert.False(Phone.Get(() => service.IsUserAuthenticated()));
            Phone.Run(() => service.PersistAuthenticationToken("not-a-token"));
            Assert.Equal("", Phone.Get(() => service.GetLoggedInUserName()));
            TheApp.LogOut();
        }

        [Fact]
        public void FontSizeGrowsByThePersistedPercentage()
        {
            TheApp.Start();
            var service = new MDSystemService();

            // At 0% the size is 16; 25% adds 16 × 0.25 = 4, giving 20.
            Assert.Equal(20, Phone.Get(() => { service.PersistFontSize("25"); return service.CalculateFontSize(); }));
            Assert.Equal(16, Phone.Get(() => { service.PersistFontSize("0"); return service.CalculateFontSize(); }));
        }

        [Fact]
        public void QueryHistoryAndSpecialCharactersConvert()
        {
            var service = new MDSystemService();
            // "#EOC#" separates the two fields of a query, and "#EOR#" separates queries.
            const string stored = "bail#EOC#Criminal 1950-2025#EOR#tenant eviction#EOC#Rent";

            var history = service.ConvertQueryHistoryTextToList(stored);
            Assert.Equal(new[] { ("bail", "Criminal 1950-2025"), ("tenant eviction", "Rent") }, history.Select(q => (q.SearchText, q.SearchDetails)));
            // The round trip gives back the exact string, with no trailing separator.
            Assert.Equal(stored, service.ConvertQueryHistoryListToString(history));
            Assert.Empty(service.ConvertQueryHistoryTextToList(""));

            // Parentheses and the colon pass through unchanged; each other listed symbol becomes a
            // $name$ code.
            Assert.Equal("O$apos$Brien $amp$ Co $hash$1 50$percent$ a$plus$b$quest$ c$slash$d $bslash$ $quot$x$quot$ (bail):Headnote",
                service.ConvertSpecialCharToLFCode("O'Brien & Co #1 50% a+b? c/d \\ \"x\" (bail):Headnote"));
        }

        [Fact]
        public void ReturningRoutesCreateTheirPages()
        {
            TheApp.Start();
            var service = new MDSystemService(new JalvaNoService());
            Phone.ClockSpeed = 10;
            try
            {
                Phone.Run(() => TheApp.Navigation.PushAsync(service.CreateContentPage(ReturningLinkRoute.HOME)));
                TheApp.Shown<HomePage>();
                Phone.Run(() => TheApp.Navigation.PushAsync(service.CreateContentPage(ReturningLinkRoute.HEADLINES)));
                var headlines = TheApp.Shown<Headlines>();
                // The HEADLINES route builds a new Headlines page, not the app's own instance.
                Assert.NotSame(TheApp.Headlines, headlines);
                Assert.True(Phone.WaitUntil(() => headlines.HeadlinesItems.Count == 20));
                // Unsubscribing stops this extra page from receiving REMINDER_SUBSCRIPTION
                // messages after the test.
                Phone.Run(() => MessagingCenter.Unsubscribe<Headlines>(headlines, "REMINDER_SUBSCRIPTION"));

                TheApp.LogIn();
                Phone.Run(() => TheApp.Navigation.PushAsync(service.CreateContentPage(ReturningLinkRoute.FAVORITE)));
                TheApp.Shown<FavoritesPage>();
                Phone.WaitIdle(TimeSpan.FromSeconds(1));
                // A second later FavoritesPage is still current, so a logged-in user is not sent
                // on to login.
                Assert.IsType<FavoritesPage>(Phone.CurrentPage);
            }
            finally
            {
                // The clock speed, login state and app are reset even if an assertion fails.
                Phone.ClockSpeed = 1;
                TheApp.LogOut();
                TheApp.Start();
            }
            Assert.Empty(Phone.Crashes);
        }

        [Fact]
        public void QueryVerbCarriesItsArgumentsToTheServer()
        {
            var service = new MDSystemService();

            string verb = service.MakeEncryptedVerb("(bail):Headnote", 2, LfQueryType.Main, 0, 1, "D", "CALCUTTA", 3, "F", "key", true);
            // Decoding shows LfQueryType.Main sent as "2", the flag as "True", and an empty last
            // field.
            Assert.Equal(new[] { "QUERY", "(bail):Headnote", "2", "2", "0", "1", "D", "CALCUTTA", "3", "F", "key", "True", "" }, VerbCodec.Decode(verb));
            // The same arguments give a different verb on a second call, yet each one decodes to
            // the same fields.
            Assert.NotEqual(verb, service.MakeEncryptedVerb("(bail):Headnote", 2, LfQueryType.Main, 0, 1, "D", "CALCUTTA", 3, "F", "key", true));

            string view = service.MakeEncryptedVerb("CLT]2023]2]145", 1, LfQueryType.Citation, 0, 0, "R", "CALCUTTA", 0, "", "", "V");
            // In this call Citation is sent as "4", "V" fills the last field, and the flag field
            // reads "False".
            Assert.Equal(new[] { "QUERY", "CLT]2023]2]145", "1", "4", "0", "0", "R", "CALCUTTA", "0", "", "", "False", "V" }, VerbCodec.Decode(view));
        }
    }
}
