/*
 * Drives the account screens end to end against the in-process server. Each test starts the app
 * through TheApp, finds views and private fields by name with El, and acts by tapping and typing.
 * It checks labels, toasts, alerts and the server's JalvaNoStore, such as the messages it sent and
 * its users. View properties are read through Phone.Get or awaited with Phone.WaitUntil, and each
 * test ends by asserting that Phone.Crashes is empty. Most tests log out first so they begin
 * signed out. Tests that delete an account or mark a payment paid call RestartServer, so later
 * tests see the seeded data again.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Android;
using DorvoTix.Models;
using DorvoTix.Services;
using JalvaNoServer;
using Xamarin.Forms;
using Xunit;

namespace DorvoTix.Tests
{
    /// <summary>
    /// The account screens (jobs U1–U3, K1, K2, V1): login, registration, My Account, packages,
    /// payment and the service provider, opened the way the app offers them.
    /// </summary>
    public class AccountTests
    {
        /// <summary>
        /// The seeded account most tests sign in with; the My Account test deletes it, which is why
        /// that test restarts the server afterwards.
        /// </summary>
        const string Demo = "demo@dorvotix.example";

        [Fact]
        public void LoginChecksTheFormAndPasswordResetsAPasswordThenSignsInToHomeAndLogsOut()
        {
            // Logging out right after Start makes the headlines toolbar offer Login, the item this
            // test taps.
            var headlines = TheApp.Start();
            TheApp.LogOut();
            TheApp.Tap(headlines, "Login");
            var login = TheApp.Shown<LoginPage>();
            Assert.Equal(AppConstants.AppDisplayName, Phone.Get(() => login.Title));

            // With both fields still empty, Login shows the form error in lblError.
            TheApp.Tap(El<Button>(login, "btnLogin"));
            Assert.Equal("Please enter both userid and password and then try again. You may use Forgot Password option to re-generate password.", Shown(login, "lblError"));

            TheApp.Type(El<Entry>(login, "txtEmail"), Demo);
            // Leaving the e-mail field makes the page look the address up and report in lblInfo
            // whether it is registered. The deletion test relies on the same lookup to show the
            // unregistered text.
            Leave(El<Entry>(login, "txtEmail"));
            Assert.StartsWith("Welcome existing JalvaNo user.", Shown(login, "lblInfo"));
            TheApp.Type(El<Entry>(login, "txtPassword"), "wrong");
            TheApp.Tap(El<Button>(login, "btnLogin"));
            Assert.Equal("Invalid login credentials. Please try again.", Shown(login, "lblError"));

            // The server records each message it sends in SentMessages, so the reset is checked
            // both by the toast and by the last message naming this second reader.
            TheApp.Type(El<Entry>(login, "txtEmail"), "reader2@dorvotix.example");
            TheApp.Tap(El<Button>(login, "btnForgot"));
            Assert.Contains(TheApp.Toasts, t => t.StartsWith("New password sent on SMS/Email"));
            Assert.Contains("reader2@dorvotix.example: your new DorvoTix password is", Store.SentMessages.Last());

            SignIn(login, Demo, "demo1234");
            var home = TheApp.Shown<HomePage>();
            // A fresh MDSystemService reads what the app stored, so this checks the persisted
            // login rather than anything held by the page.
            Assert.Equal(Demo, Phone.Get(() => new MDSystemService().GetLoggedInUserName()));
            TheApp.Tap(home, "Log Out");
            // Logging out leaves an empty string as the stored token and puts Login back among the
            // home toolbar items.
            Assert.Equal("", Phone.Get(() => new MDSystemService().GetAuthenticationToken()));
            Assert.Contains(Phone.Get(() => home.ToolbarItems.Select(t => t.Text).ToList()), t => t == "Login");
            Assert.Empty(Phone.Crashes);
        }

        [Fact]
        public void RegisterValidatesTheFormGivesThreeOtpTriesThenCreatesTheAccountAndSignsIn()
        {
            var headlines = TheApp.Start();
            TheApp.LogOut();
            var register = OpenRegisterForm(headlines);
            // Leaving empty fields runs their own checks: an empty e-mail fails the format check
            // and an empty full name fails the required check.
            Leave(El<Entry>(register, "txtEmail"));
            Assert.Equal("Email is not valid. Please enter email in correct format.", Shown(register, "lblErrorEmail"));
            Leave(El<Entry>(register, "txtFullName"));
            Assert.Equal("Full name is required.", Shown(register, "lblErrorName"));

            // A mobile number changed after both checks is checked again (slip 9), even when only
            // the e-mail is left afterwards.
            FillForm(register, "9830000009");
            // This is the demo account's mobile number without its country code. The field is not
            // left afterwards, so only Submit can catch the clash.
            TheApp.Type(El<Entry>(register, "txtMobile"), "9830000001");
            Leave(El<Entry>(register, "txtEmail"));
            TheApp.Tap(El<Button>(register, "btnSubmit"));
            Assert.Equal("Mobile number is already registered. Please choose a different mobile no.", Shown(register, "lblErrorMobile"));

            TheApp.Type(El<Entry>(register, "txtMobile"), "9830000009");
            Leave(El<Entry>(register, "txtMobile"));
            // With an unused number, Submit turns the same page into the verify step, and the
            // server texts a six-digit code to the number with its +91 prefix.
            TheApp.Tap(El<Button>(register, "btnSubmit"));
            Assert.Equal("Verify Mobile Number", Phone.Get(() => El<Label>(register, "lblHeading").Text));
            // The count taken here lets the next assertion require exactly one more message after
            // Resend.
            int sent = Store.SentMessages.Count;
            Assert.Matches(@"^SMS to \+919830000009: \d{6} is your", Store.SentMessages.Last());
            Assert.Equal(0L, El<object>(register, "m_Otp"));   // the server made the code, not the app (1)
            TheApp.Tap(El<Button>(register, "btnResend"));
            Assert.Equal(sent + 1, Store.SentMessages.Count);

            // Three wrong tries: the first reply counts down to 2 left, and the third shows the
            // limit text and hides btnVerify, so a new form is needed to go on.
            TheApp.Type(El<Entry>(register, "txtOtp"), "000000");
            TheApp.Tap(El<Button>(register, "btnVerify"));
            Assert.StartsWith("Your verification code did not match. You have 2 more chance left", Shown(register, "lblError"));
            TheApp.Tap(El<Button>(register, "btnVerify"));
            TheApp.Tap(El<Button>(register, "btnVerify"));
            Assert.StartsWith("You are allowed to verify for maximum 3 times.", Shown(register, "lblError"));
            Assert.False(Phone.Get(() => El<Button>(register, "btnVerify").IsVisible));

            // Cancel returns to Headlines. A new form with the same number makes the server send a
            // fresh code, which the regex takes from the last message through its first group.
            TheApp.Tap(El<Button>(register, "btnCancel"));
            register = OpenRegisterForm(TheApp.Shown<Headlines>());
            FillForm(register, "9830000009");
            TheApp.Tap(El<Button>(register, "btnSubmit"));
            string otp = Regex.Match(Store.SentMessages.Last(), @"(\d{6}) is your").Groups[1].Value;
            TheApp.Type(El<Entry>(register, "txtOtp"), otp);
            TheApp.Tap(El<Button>(register, "btnVerify"));
            // A matching code opens HomePage, while the register page's heading turns into the
            // welcome text and the new e-mail becomes the stored user.
            TheApp.Shown<HomePage>();
            Assert.Equal("Congratulations! You are now a member.", Phone.Get(() => El<Label>(register, "lblHeading").Text));
            Assert.Equal("new.reader@dorvotix.example", Phone.Get(() => new MDSystemService().GetLoggedInUserName()));
            TheApp.LogOut();
            Assert.Empty(Phone.Crashes);
        }

        [Fact]
        public void MyAccountShowsAccountLicenceDiscountCardAndLedgerAndDeletesTheLoginAfterTwoConfirmations()
        {
            var headlines = TheApp.Start();
            TheApp.LogOut();
            // While signed out, My Account leads to the login page instead.
            TheApp.Tap(headlines, "My Account");
            TheApp.Shown<LoginPage>();

            // A profile without an address still shows its mobile number (12).
            TheApp.Start();
            // Tapping the first headlines page again after a later Start relies on Start keeping
            // that same page as the root.
            TheApp.LogIn("reader3@dorvotix.example", "reader3pass");
            TheApp.Tap(headlines, "My Account");
            var account = TheApp.Shown<MyAccount>();
            // The labels fill in only after the profile arrives, so the first one is awaited
            // before any of the others are read.
            Assert.True(Phone.WaitUntil(() => El<Label>(account, "lblMobile2").Text == "+919830000003"));
            Assert.Equal("", Phone.Get(() => El<Label>(account, "lblAdd2").Text));

            TheApp.Start();
            // LogIn with no arguments signs in the demo account, as the check on lblJalvaNo2 below
            // shows.
            TheApp.LogIn();
            TheApp.Tap(headlines, "My Account");
            account = TheApp.Shown<MyAccount>();
            Assert.True(Phone.WaitUntil(() => El<Label>(account, "lblJalvaNo2").Text == Demo));
            // WaitIdle lets the remaining labels settle after the first one has matched.
            Phone.WaitIdle();
            Assert.Equal("Demo Reader", Phone.Get(() => El<Label>(account, "lblName2").Text));
            Assert.Equal("+919830000001", Phone.Get(() => El<Label>(account, "lblMobile2").Text));
            Assert.Equal("12 Park Street, Kolkata", Phone.Get(() => El<Label>(account, "lblAdd2").Text));
            // Shown also fails if the label is hidden, so both texts must be visible and not just
            // set.
            Assert.Equal("Calcutta Legal Reports yearly pack (ended 31/01/2025)", Shown(account, "lblSubs2"));
            Assert.Equal("Your mobile number (+919830000001) can be used as discount card till 31/12/2030", Shown(account, "lblDiscountInfo"));

            // The cash points tap fills the page's HeadlinesItems with ledger rows, each holding a
            // date and a description. The second row must carry -60 in LFDocId.
            TheApp.Tap(El<Label>(account, "lblCashPoints2"));
            Assert.True(Phone.WaitUntil(() => account.HeadlinesItems.Count == 3));
            Assert.Equal(new[] { "01/12/2024 Referral bonus", "15/12/2024 Print credits bought", "05/01/2025 Referral bonus" },
                Phone.Get(() => account.HeadlinesItems.Select(h => h.HeadnoteText).ToArray()));
            Assert.Equal(-60L, Phone.Get(() => account.HeadlinesItems[1].LFDocId));

            var delete = El<Label>(account, "lblDelAccount");
            // Phone.Answer is given the replies before each tap, one per confirmation, in order.
            // The first No and then Yes followed by No make three alerts in all, and the login is
            // kept.
            Phone.Answer("No");
            TheApp.Tap(delete);
            Phone.Answer("Yes");
            Phone.Answer("No");
            TheApp.Tap(delete);
            Assert.Equal(3, TheApp.Alerts.Length);
            Assert.Equal(Demo, Phone.Get(() => new MDSystemService().GetLoggedInUserName()));
            // Two Yes replies get through both confirmations, so the account is deleted, the token
            // is cleared and the login page opens.
            Phone.Answer("Yes");
            Phone.Answer("Yes");
            TheApp.Tap(delete);
            Assert.StartsWith("My Account - Confirm Deletion:", TheApp.Alerts.Last());
            var login = TheApp.Shown<LoginPage>();
            Assert.Equal("", Phone.Get(() => new MDSystemService().GetAuthenticationToken()));
            // The deleted address is now reported as not registered.
            TheApp.Type(El<Entry>(login, "txtEmail"), Demo);
            Leave(El<Entry>(login, "txtEmail"));
            Assert.StartsWith("Above email is not registered with JalvaNo.", Shown(login, "lblInfo"));
            Assert.Empty(Phone.Crashes);
            // The server is restarted to bring back the deleted demo account.
            RestartServer();
        }

        [Fact]
        public void PricingShowsThePackagesOnceAndPurchaseAsksForLoginThenChecksTheCouponAndOpensPayment()
        {
            var headlines = TheApp.Start();
            TheApp.LogOut();
            var home = GoHome(headlines);
            TheApp.Tap(El<Label>(home, "lblPricing"));
            var package = TheApp.Shown<PackagePage>();
            // The page must hold exactly two packs, the same count that is checked again after a
            // second visit.
            Assert.Equal(2, Phone.Get(() => El<List<Pack>>(package, "m_PackDetails").Count));
            var buy = El<Button>(package, "btnYearly");
            // btnYearly appears once the packages have loaded. While signed out it reads Proceed
            // To Purchase and leads to login.
            Assert.True(Phone.WaitUntil(() => buy.IsVisible));
            Assert.Equal("Proceed To Purchase", Phone.Get(() => buy.Text));

            TheApp.Tap(buy);
            // Signing in returns to a new PackagePage, so the button is looked up again, and it
            // now reads Proceed To Pay.
            SignIn(TheApp.Shown<LoginPage>(), Demo, "demo1234");
            package = TheApp.Shown<PackagePage>();
            buy = El<Button>(package, "btnYearly");
            Assert.True(Phone.WaitUntil(() => buy.IsVisible));
            Assert.Equal("Proceed To Pay", Phone.Get(() => buy.Text));

            TheApp.Tap(El<Label>(package, "lblCoupon"));
            // Price trace: 999.00 before any card, an expired card is refused, and the valid card
            // takes 100 off to give 899.00.
            Assert.Equal("You Pay (₹): 999.00", Phone.Get(() => El<Label>(package, "lblNetprice").Text));
            TheApp.Type(El<Entry>(package, "txtCoupon"), "OLDCARD2020");
            TheApp.Tap(El<Button>(package, "btnApply"));
            Assert.Equal("Discount card is not valid.", Shown(package, "lblErrorCoupon"));
            TheApp.Type(El<Entry>(package, "txtCoupon"), "DORVOCARD2030");
            TheApp.Tap(El<Button>(package, "btnApply"));
            Assert.Equal("Discount card applied successfully! Card still valid till 31/12/2030.", Shown(package, "lblErrorCoupon"));
            Assert.Equal("You Pay (₹): 899.00", Phone.Get(() => El<Label>(package, "lblNetprice").Text));

            TheApp.Tap(buy);
            var payment = TheApp.Shown<PaymentPage>();
            // The payment page's WebView must show the discounted amount, so the coupon is carried
            // into payment.
            Assert.Contains("Amount: Rs. 899", PageText(El<WebView>(payment, "hmCaroView")));

            // Back home, Pricing again lists each package once (slip 6).
            Phone.Run(() => TheApp.Navigation.PopAsync(false));
            TheApp.Tap(El<Label>(TheApp.Shown<HomePage>(), "lblPricing"));
            package = TheApp.Shown<PackagePage>();
            Assert.Equal(2, Phone.Get(() => El<List<Pack>>(package, "m_PackDetails").Count));
            TheApp.LogOut();
            Assert.Empty(Phone.Crashes);
        }

        [Fact]
        public void LoginFromAFavoriteKeepsItsJudgmentThroughTheRefusedLicenceAndAPaymentMarkedPaid()
        {
            var headlines = TheApp.Start();
            TheApp.LogIn();
            // The favourite is saved through the app's own service in a single Phone.Run, so the
            // favourites list opens with exactly one entry.
            Phone.Run(async () =>
            {
                var service = new MDSystemService(new JalvaNoService());
                service.PersistVisitingDocId("1001");
                await service.ApiSaveFavorite(2, service.GetAuthenticationToken(), AppConstants.AppSoulPushCourtName);
            });
            var home = GoHome(headlines);
            // The favourites button has no name, so it is found by its ClassId among all logical
            // children of the home page.
            TheApp.Tap(Phone.Get(() => All(home).OfType<ImageButton>().First(b => b.ClassId == "favorites")));
            var favorites = TheApp.Shown<FavoritesPage>();
            Assert.True(Phone.WaitUntil(() => favorites.HeadlinesItems.Count == 1));

            // The session ends while the list is open: Full Text asks for login with the judgment's URL.
            TheApp.LogOut();
            var list = El<ListView>(favorites, "lstHeadlines");
            // The test builds a cell from the list's ItemTemplate, binds it to the first item and
            // taps that cell's Full Text label, because the ListView itself yields no cells here.
            TheApp.Tap(Phone.Get(() =>
            {
                var cell = (ViewCell)list.ItemTemplate.CreateContent();
                cell.BindingContext = favorites.HeadlinesItems[0];
                return All(cell.View).OfType<Label>().First(l => l.Text == "Full Text");
            }));
            SignIn(TheApp.Shown<LoginPage>(), Demo, "demo1234");

            // After login the licence is refused, so the app offers packages instead of the
            // judgment.
            var buy = El<Button>(TheApp.Shown<PackagePage>(), "btnYearly");
            Assert.True(Phone.WaitUntil(() => buy.IsVisible));
            TheApp.Tap(buy);
            var payment = TheApp.Shown<PaymentPage>();
            var web = El<WebView>(payment, "hmCaroView");
            Assert.Contains("Transaction pending", PageText(web));
            Assert.False(Phone.Get(() => El<Button>(payment, "btnSuccess").IsVisible));

            // The server is told the payment went through. Setting a new source with the same Url
            // makes the WebView load the page again and see the new state.
            Store.MarkPaymentPaid(Demo, AppConstants.YearlyPackageName);
            Phone.Run(() => web.Source = new UrlWebViewSource { Url = ((UrlWebViewSource)web.Source).Url });
            var back = El<Button>(payment, "btnSuccess");
            Assert.True(Phone.WaitUntil(() => back.IsVisible));
            // Once the payment is paid, the back button reads View Judgment and opens the judgment
            // that the login was asked for.
            Assert.Equal("View Judgment", Phone.Get(() => back.Text));
            TheApp.Tap(back);
            var judgment = TheApp.Shown<JudgmentPage>();
            Assert.Contains("JalvaNo Doc Id # 1008", PageText(El<WebView>(judgment, "hmCaroView")));
            TheApp.LogOut();
            Assert.Empty(Phone.Crashes);
            // The server is restarted so the paid payment does not leak into other tests.
            RestartServer();
        }

        [Fact]
        public void ContactUsVerifiesAndSavesTheServiceProviderThenShowsItsNameAndCallsIt()
        {
            var headlines = TheApp.Start();
            TheApp.LogOut();
            // Clearing the stored provider makes the page start blank; the test clears it again at
            // the end.
            Phone.Run(() => Application.Current.Properties.Remove("ServiceProvider"));
            TheApp.Tap(headlines, "Contact Us");
            var service = TheApp.Shown<ServicePage>();
            // Three saves in turn: blank fields, then a provider number the server does not know,
            // then a known one. Each gives its own toast.
            TheApp.Tap(El<Button>(service, "btnSave"));
            Assert.Contains(TheApp.Toasts, t => t.StartsWith("Service provider or user mobile is blank"));
            TheApp.Type(El<Entry>(service, "txtLocalService"), "+919999999999");
            TheApp.Type(El<Entry>(service, "txtUserMobile"), "9830000007");
            TheApp.Tap(El<Button>(service, "btnSave"));
            Assert.Contains(TheApp.Toasts, t => t.StartsWith("Invalid service provider"));
            TheApp.Type(El<Entry>(service, "txtLocalService"), "+919830011111");
            TheApp.Tap(El<Button>(service, "btnSave"));
            Assert.Contains(TheApp.Toasts, t => t.StartsWith("Service Provider Saved"));

            TheApp.Start();
            TheApp.Tap(headlines, "Contact Us");
            service = TheApp.Shown<ServicePage>();
            // After a restart the entry is prefilled from the stored provider, and the dealer name
            // is fetched for it.
            Assert.Equal("+919830011111", Phone.Get(() => El<Entry>(service, "txtLocalService").Text));
            Assert.True(Phone.WaitUntil(() => El<Label>(service, "lblDealerName").Text == "Kolkata Law Book Agency"));
            TheApp.Tap(El<ImageButton>(service, "imgCallDealer"));
            // The call button is checked through the dialer request that Phone records.
            Assert.Contains("PhoneDialer: +919830011111", TheApp.Requests);
            Phone.Run(() => Application.Current.Properties.Remove("ServiceProvider"));
            Assert.Empty(Phone.Crashes);
        }

        static JalvaNoStore Store => TheApp.Store;

        // A fresh server stand-in (data as seeded) after a test changed accounts or payments.
        static void RestartServer()
        {
            // It is stopped first. StartServer then brings up a new server, whose store begins
            // from the seeded data.
            TheApp.StopServer();
            TheApp.StartServer();
        }

        static HomePage GoHome(Headlines headlines)
        {
            // The home item has no text to tap, so it is found by its icon file and activated
            // directly.
            Phone.Run(() => ((IMenuItemController)headlines.ToolbarItems.First(t => (t.IconImageSource as FileImageSource)?.File == "homeicon.png")).Activate());
            return TheApp.Shown<HomePage>();
        }

        /// <summary>
        /// T is any class, so El also reads private fields such as m_Otp and m_PackDetails, not
        /// only views.
        /// </summary>
        static T El<T>(object page, string name) where T : class => TheApp.Element<T>(page, name);

        static string Shown(object page, string label)
        {
            var view = El<Label>(page, label);
            // The visibility check carries the label's name, so a message set on a hidden label
            // fails with a clear reason.
            Assert.True(Phone.Get(() => view.IsVisible), label + " is hidden");
            return Phone.Get(() => view.Text);
        }

        // The user moves on from an entry: it gets and loses the focus.
        static void Leave(Entry entry)
        {
            Phone.Run(() =>
            {
                // IsFocused is read-only, so it is set through its key, first to true and then to
                // false, as a user entering and leaving the field would. WaitIdle then lets any
                // check started by the unfocus finish.
                entry.SetValueFromRenderer(VisualElement.IsFocusedPropertyKey, true);
                entry.SetValueFromRenderer(VisualElement.IsFocusedPropertyKey, false);
            });
            Phone.WaitIdle();
        }

        static void SignIn(LoginPage login, string email, string password)
        {
            TheApp.Type(El<Entry>(login, "txtEmail"), email);
            TheApp.Type(El<Entry>(login, "txtPassword"), password);
            TheApp.Tap(El<Button>(login, "btnLogin"));
        }

        static RegisterPage OpenRegisterForm(Headlines headlines)
        {
            TheApp.Tap(headlines, "Login");
            TheApp.Tap(El<Button>(TheApp.Shown<LoginPage>(), "btnNew"));
            return TheApp.Shown<RegisterPage>();
        }

        static void FillForm(RegisterPage register, string mobile)
        {
            // Each field is typed and then left, in the order e-mail, name, mobile, so that each
            // field's own check runs.
            foreach (var (name, text) in new[] { ("txtEmail", "new.reader@dorvotix.example"), ("txtFullName", "New Reader"), ("txtMobile", mobile) })
            {
                TheApp.Type(El<Entry>(register, name), text);
                Leave(El<Entry>(register, name));
            }
        }

        // What a WebView shows once loaded: its page's body, as the app reads it.
        static string PageText(WebView web)
        {
            // The WebView must first appear among Phone's "web" records, meaning it has loaded,
            // and WaitIdle lets the load settle. Regex.Unescape undoes backslash escapes in the
            // text the script returns.
            Assert.True(Phone.WaitUntil(() => Phone.RecordsOf("web").Any(r => r.Item == web)), "the page did not load");
            Phone.WaitIdle();
            return Regex.Unescape(Phone.Run(() => web.EvaluateJavaScriptAsync("document.body.innerHTML")));
        }

        /// <summary>
        /// Gives the element itself first, then all of its logical children depth-first.
        /// </summary>
        static IEnumerable<Element> All(Element element) =>
            new[] { element }.Concat(((IElementController)element).LogicalChildren.SelectMany(All));
    }
}
