// Stand-in for the app's server: answers each command of the verb protocol (MDSystemService's class
// comment documents it) in the reply format the app's pages parse: records end "-END_OF_RECORD-\r\n",
// fields are split on "-END_FIELD-" and never sent empty (the parsers drop empty fields; only the licence
// details leave a missing address empty), a record with one field is shown by the pages as a message row.
using System.Globalization;
using System.Net;
using System.Security.Cryptography;
using System.Text;

namespace JalvaNoServer;

internal sealed record Reply(string ContentType, byte[] Body, int Status = 200)
{
    public static Reply Text(string text, int status = 200) => new("text/plain; charset=utf-8", Encoding.UTF8.GetBytes(text), status);
    public static Reply Html(string body) =>
        new("text/html; charset=utf-8", Encoding.UTF8.GetBytes("<!DOCTYPE html><html><head><meta charset=\"utf-8\"></head><body>" + body + "</body></html>"));
}

internal sealed class Commands(JalvaNoStore store)
{
    const string EndField = "-END_FIELD-", EndRecord = "-END_OF_RECORD-\r\n";
    const int FeedPageSize = 20, HitlistBatch = 10;
    const StringComparison IgnoreCase = StringComparison.OrdinalIgnoreCase;
    /// <summary>Pack days for a user without a pack: far outside every reminder range of the app.</summary>
    const int NoPackDays = -9999;
    static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

    Corpus Corpus => store.Corpus;

    /// <summary>The reply to a decoded verb at one handler; null for a command the handler does not serve.</summary>
    public Reply? Run(string handler, string[] f)
    {
        lock (store)
        {
            return handler switch
            {
                "search" => Search(f),
                "results" => f[0] == "QUERY" ? Reply.Text(Hitlist(f)) : null,
                "judgement" => f[0] == "QUERY" ? JudgmentPage(f) : null,
                "viewdoc" => f[0] == "DownloadPdf" ? DownloadPdf(f) : null,
                "transaction" => f[0] == "PAYMENT" ? PaymentPage(f) : null,
                "headlines" => Headlines(f) is string text ? Reply.Text(text) : null,
                "security" => Security(f) is string answer ? Reply.Text(answer) : null,
                _ => null
            };
        }
    }

    // ---- searchHandler.aspx ----
    Reply? Search(string[] f) => f[0] switch
    {
        // QUERY verb -> the number of hits
        "QUERY" => Reply.Text(Find(f).Count.ToString(Inv)),
        // [app] -> the number of judgments
        "GetTotalRecordsCount" => Reply.Text(Corpus.Judgments.Count.ToString(Inv)),
        _ => null
    };

    /// <summary>The hits of a QUERY verb ["QUERY", query, page, type, r1, r2, sort, db, r3, flag, key, free, view],
    /// sorted by decision date ("D") or relevance ("R").</summary>
    List<Judgment> Find(string[] f)
    {
        string query = Arg(f, 1);
        if (Arg(f, 3) == "4")   // LfQueryType.Citation: "journal]year]volume]page"
        {
            string[] wanted = query.Split(']').Select(p => p.Trim().TrimStart('0')).ToArray();
            return Corpus.Judgments
                .Where(j => wanted[0] != "" && wanted.Zip(j.CiteParts, (w, c) => w == "" || w.Equals(c.TrimStart('0'), IgnoreCase)).All(m => m))
                .OrderByDescending(j => j.Decided).ToList();
        }
        CplQuery cpl = CplQuery.Parse(query);
        IEnumerable<Judgment> hits = Corpus.Judgments.Where(cpl.Matches);
        return (Arg(f, 6) == "D"
            ? hits.OrderByDescending(j => j.Decided)
            : hits.OrderByDescending(cpl.Relevance).ThenByDescending(j => j.Star).ThenByDescending(j => j.Decided)).ToList();
    }

    // ---- resultsHandler.aspx ----
    /// QUERY verb -> batch `page` of 10 hits: "pos:docId:star" + HTML, or with view "V" the 7 fields
    /// "pos:star:docId", headnote, court, decided, reported in, parties, judge.
    string Hitlist(string[] f)
    {
        long batch = Math.Max(1, long.Parse(Arg(f, 2), Inv));
        bool view = Arg(f, 12) == "V";
        StringBuilder reply = new();
        long pos = (batch - 1) * HitlistBatch;
        foreach (Judgment j in Find(f).Skip((int)pos).Take(HitlistBatch))
        {
            pos++;
            reply.Append(view
                ? Record($"{pos}:{j.Star}:{j.Id}", Encode(j.Headnote), j.Court, j.DecidedText, "Reported in " + j.Citation, j.Parties, j.Judge)
                : Record($"{pos}:{j.Id}:{j.Star}", HitHtml(j)));
        }
        return reply.ToString();
    }

    static string HitHtml(Judgment j) =>
        $"<p><b>{Encode(j.Parties)}</b></p><p>{Encode(j.Court)}, decided on {j.DecidedText}<br/>Reported in {Encode(j.Citation)}</p><p>{Encode(j.Headnote)}</p>";

    // ---- JudgementMD.aspx ----
    /// QUERY verb (a "(BS<id>):Record" Docid query) -> the judgment as an HTML page
    Reply JudgmentPage(string[] f)
    {
        Judgment? j = Find(f).FirstOrDefault();
        if (j == null)
            return Reply.Html("<p>Document not found.</p>");
        return Reply.Html($"<h3>{Encode(j.Parties)}</h3><p>{Encode(j.Court)}<br/>{Encode(j.Judge)}<br/>Decided on {j.DecidedText}<br/>Reported in {Encode(j.Citation)}</p>"
            + $"<h4>Headnote</h4><p>{Encode(j.Headnote)}</p><h4>Judgment</h4><p>{Encode(j.Text)}</p><p>&copy; JalvaNo Doc Id # {j.Id}</p>");
    }

    // ---- ViewdocMD.aspx ----
    /// [docId, token] -> the judgment as a PDF, using one print credit; a short text when refused
    Reply DownloadPdf(string[] f)
    {
        User? user = store.UserOfToken(Arg(f, 2));
        if (user == null)
            return Reply.Text("INVALID TOKEN");
        if (!Corpus.ById.TryGetValue(long.Parse(Arg(f, 1), Inv), out Judgment? j))
            return Reply.Text("DOCUMENT NOT FOUND");
        if (user.Credits <= 0)
            return Reply.Text("NO PRINT CREDITS");
        user.Credits--;
        byte[] pdf = PdfMaker.Make(j.Parties, [j.Court, j.Judge, "Decided on " + j.DecidedText, "Reported in " + j.Citation, "",
            "HEADNOTE", j.Headnote, "", "JUDGMENT", j.Text, "", "JalvaNo Doc Id # " + j.Id]);
        return new Reply("application/pdf", pdf);
    }

    // ---- transactionHandler.aspx ----
    /// [userName, packageName, referralCoupon] -> the payment page; "Transaction Successful" only
    /// after a test marked the payment paid (JalvaNoStore.MarkPaymentPaid). Nothing the user typed is
    /// written into the page, so no user name can make an unpaid order read as paid.
    Reply PaymentPage(string[] f)
    {
        User? user = store.FindUser(Arg(f, 1));
        string packageName = Arg(f, 2);
        Package? pack = Corpus.Accounts.Packages.FirstOrDefault(p => packageName.EndsWith(p.Name, IgnoreCase));
        if (user == null || pack == null)
            return Reply.Html("<h3>Payment</h3><p>The payment could not be started: unknown user or package.</p>");
        double discount = CouponState(Arg(f, 3)) is [_, "VALID"] ? Math.Round(pack.Discount / 100 * pack.Rate) : 0;
        string state = store.IsPaid(user.UserName, packageName)
            ? "<p><b>Transaction Successful</b></p>"
            : "<p><b>Transaction pending</b>: no payment has been received for this order.</p>";
        return Reply.Html($"<h3>Payment</h3><p>Package: {Encode(packageName)}<br/>"
            + $"Amount: Rs. {(pack.Rate - discount).ToString(Inv)}</p>{state}");
    }

    // ---- headlinesHandler.aspx ----
    string? Headlines(string[] f) => f[0] switch
    {
        // [page, courtName, sortDesc] -> 20 headline records of 13 fields; courtName "MAINAPP": the journals
        "FetchHeadlinesPage" => Arg(f, 2) == "MAINAPP" ? Journals() : HeadlinesPage(f, "NA", "NA", "NA", Arg(f, 3)),
        // [page, courtName, userCourt|"NA", "Supreme"|"NA", sortDesc] -> headlines of those courts
        "FetchHeadlinesPageCourtFilter" => HeadlinesPage(f, "NA", Arg(f, 3), Arg(f, 4), Arg(f, 5)),
        // [page, courtName, "Criminal Rent "|"NA", sortDesc] -> headlines of those subjects
        "FetchHeadlinesPageSubjectFilter" => HeadlinesPage(f, Arg(f, 3), "NA", "NA", Arg(f, 4)),
        // [page] -> headlineId, -502, text, url, colour, date
        "FetchArticlesPage" => Records(PageOf(Corpus.Lists.Articles, f).Select(a =>
            Record(a.Id, Corpus.KindDocIds["article"], a.Text, a.Url, "#FFFFFF", Date(a.On)))),
        // [page] -> id, url, text
        "FetchBTSPage" => Records(PageOf(Corpus.Lists.Bts, f).Select(b => Record(b.Id, b.Url, b.Text))),
        // [page] -> id, pdf url, text
        "FetchBareActsPage" => Records(PageOf(Corpus.Lists.BareActs, f).Select(b => Record(b.Id, b.Url, b.Text))),
        // [page] -> id, docId, text, citation, times cited
        "FetchFrequentPage" => Records(PageOf(Corpus.Lists.Frequent, f).Select(p =>
            Record(p[0], p[0], Summary(Corpus.ById[p[0]]), Corpus.ById[p[0]].Citation, p[1]))),
        // [page] -> id, docId, text, citation, decision date
        "FetchImportantPage" => Records(PageOf(Docs(Corpus.Lists.Important), f).Select(j => Record(j.Id, j.Id, Summary(j), j.Citation, j.DecidedText))),
        // [page] -> id, docId, text
        "FetchLeadingPage" => Records(PageOf(Docs(Corpus.Lists.Leading), f).Select(j => Record(j.Id, j.Id, Summary(j)))),
        // [page] -> id, docId, text, citation, publish date
        "FetchTrendingPage" => Records(PageOf(Docs(Corpus.Lists.Trending), f).Select(j => Record(j.Id, j.Id, Summary(j), j.Citation, Date(Published(j))))),
        // [page, token] -> id, docId, "docId : parties", citation, publish date; a message without a login
        "FetchReprintsPage" => store.UserOfToken(Arg(f, 2)) == null ? Record("Please login to see your reprints.")
            : Records(PageOf(Docs(Corpus.Lists.Reprints), f).Select(j => Record(j.Id, j.Id, $"{j.Id} : {j.Parties}", j.Citation, Date(Published(j))))),
        // [page, token, courtName] -> headlineId, docId, text, url, favouriteId, publish date
        "FetchFavoritesPage" => FavoritesPage(f),
        // [headlineId, token, courtName] -> the favourite's id ("0" when refused)
        "SaveFavorite" => SaveFavorite(long.Parse(Arg(f, 1), Inv), Arg(f, 2), Arg(f, 3)),
        // [favouriteId, token, courtName] -> the deleted favourite's id ("0" when none)
        "DeleteFavorite" => DeleteFavorite(long.Parse(Arg(f, 1), Inv), Arg(f, 2)),
        // [app] -> "PAID"
        "GetAppMode" => "PAID",
        // [app] -> the current app version number
        "GetAppVersion" => Corpus.Accounts.Version.ToString(Inv),
        // [app] -> the about text of that app ("" for an app it holds no text for)
        "GetAppAbout" => Corpus.Accounts.About.GetValueOrDefault(Arg(f, 1), ""),
        _ => null
    };

    string HeadlinesPage(string[] f, string subjects, string userCourt, string supreme, string sortDesc)
    {
        string courtName = Arg(f, 2);
        string[] subjectList = subjects == "NA" ? [] : subjects.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        bool courtFilter = userCourt != "NA" || supreme != "NA";
        IEnumerable<HeadlineItem> items = Corpus.Headlines.Where(h =>
        {
            if (h.Doc <= 0)
                return subjectList.Length == 0 && !courtFilter;
            Judgment j = Corpus.ById[h.Doc];
            return InEdition(j, courtName)
                && (subjectList.Length == 0 || subjectList.Contains(j.Subject, StringComparer.OrdinalIgnoreCase))
                && (!courtFilter || (userCourt != "NA" && j.Court.Contains(userCourt, IgnoreCase))
                    || (supreme != "NA" && j.Court.Contains(supreme, IgnoreCase)));
        });
        // Newest published first; sortDesc: newest decided first.
        items = bool.TryParse(sortDesc, out bool desc) && desc
            ? items.OrderByDescending(h => h.Doc > 0 ? Corpus.ById[h.Doc].Decided : h.On).ThenByDescending(h => h.Id)
            : items.OrderByDescending(h => h.On).ThenByDescending(h => h.Id);
        return Records(PageOf(items, f).Select(HeadlineRecord));
    }

    /// <summary>A judgment belongs to an edition by subject (CRIMINAL, CIVIL, SCT) or by court, with the Supreme Court in every court edition.</summary>
    static bool InEdition(Judgment j, string courtName)
    {
        string edition = courtName.Trim().ToUpperInvariant();
        string? subjects = edition switch { "CRIMINAL" => "Criminal", "CIVIL" => "Civil Rent", "SCT" => "SCT", _ => null };
        if (subjects != null)
            return subjects.Split(' ').Contains(j.Subject, StringComparer.OrdinalIgnoreCase);
        if (edition is "CORPORATE" or "IPR" or "GST" or "CONSUMER")
            return false;
        return j.Court.Contains(edition.Split(' ')[0], IgnoreCase) || j.Court.Contains("Supreme", IgnoreCase);
    }

    /// <summary>"headlineId:docId", text, court|kind, colour, share, favourite, full text, show, publish date,
    /// link url ("NA" for a judgment), subject, decided text, decided visible.</summary>
    string HeadlineRecord(HeadlineItem h)
    {
        if (h.Doc > 0)
        {
            Judgment j = Corpus.ById[h.Doc];
            return Record($"{h.Id}:{h.Doc}", Summary(j), j.Court, h.Colour ?? "#FFFFFF", "True", "True", "True", "True",
                Date(h.On), "NA", j.Subject, "Decided on " + j.DecidedText, "True");
        }
        return Record($"{h.Id}:{h.Doc}", HeadlineText(h), h.Kind, h.Colour ?? "#FFFFFF", "True", "True", "True", "True",
            Date(h.On), h.Url, "NA", "NA", "False");
    }

    string HeadlineText(HeadlineItem h) => h.Doc > 0 ? Summary(Corpus.ById[h.Doc]) : h.Text ?? "";

    string Journals() => Records(Corpus.Journals.Select((name, i) => Record(i + 1, name)));

    string FavoritesPage(string[] f)
    {
        User? user = store.UserOfToken(Arg(f, 2));
        if (user == null)
            return Record("Please login to see your favorites.");
        List<JalvaNoStore.Favourite> favourites = store.Favourites
            .Where(v => v.UserName == user.UserName && v.CourtName == Arg(f, 3)).Reverse().ToList();
        if (favourites.Count == 0)
            return Arg(f, 1) == "1" ? Record("You have not marked any favorite yet.") : "";
        return Records(PageOf(favourites, f).Select(v => (v, h: Corpus.Headlines.First(h => h.Id == v.HeadlineId)))
            .Select(p => Record(p.h.Id, p.h.Doc, HeadlineText(p.h), p.h.Url, p.v.Id, Date(p.h.On))));
    }

    string SaveFavorite(long headlineId, string token, string courtName)
    {
        User? user = store.UserOfToken(token);
        if (user == null || !Corpus.Headlines.Any(h => h.Id == headlineId))
            return "0";
        JalvaNoStore.Favourite? saved = store.Favourites.FirstOrDefault(v =>
            v.UserName == user.UserName && v.HeadlineId == headlineId && v.CourtName == courtName);
        if (saved == null)
            store.Favourites.Add(saved = new(store.NextId++, user.UserName, headlineId, courtName));
        return saved.Id.ToString(Inv);
    }

    string DeleteFavorite(long favouriteId, string token)
    {
        User? user = store.UserOfToken(token);
        int removed = store.Favourites.RemoveAll(v => v.Id == favouriteId && v.UserName == user?.UserName);
        return removed > 0 ? favouriteId.ToString(Inv) : "0";
    }

    // ---- securityHandler.aspx ----
    string? Security(string[] f)
    {
        switch (f[0])
        {
            case "VerifyToken":             // [token] -> TRUE for an issued token of an existing user
                return Bool(store.UserOfToken(Arg(f, 1)) != null);
            case "VerifyUserLicense":       // [token] -> always FALSE: the licence check refuses
                return "FALSE";
            case "VerifyLogin":             // [user, password, device] -> TRUE when the password is right
            {
                User? user = store.FindUser(Arg(f, 1));
                bool valid = user != null && user.Password == Arg(f, 2);
                if (valid)
                    store.LoginGrants.Add(user!.UserName);
                return Bool(valid);
            }
            case "CreateToken":             // [user] -> a token, only right after VerifyLogin or RegisterNewUser; else FALSE
            {
                User? user = store.FindUser(Arg(f, 1));
                if (user == null || !store.LoginGrants.Remove(user.UserName))
                    return "FALSE";
                string token = VerbCodec.Encode("TOKEN", user.UserName, user.FullName, user.Provider,
                    DateTime.UtcNow.Ticks.ToString(Inv));
                store.Tokens[token] = user.UserName;
                return token;
            }
            case "ValidUser":               // [user] -> TRUE for a registered user
                return Bool(store.FindUser(Arg(f, 1)) != null);
            case "ResetPassword":           // [user] -> TRUE; the new password goes out by "SMS"
            {
                User? user = store.FindUser(Arg(f, 1));
                if (user == null)
                    return "FALSE";
                user.Password = Random.Shared.Next(10000000, 99999999).ToString(Inv);
                store.Send(user.Mobile + " / " + user.UserName, "your new DorvoTix password is " + user.Password);
                return "TRUE";
            }
            case "ValidNewUser":            // [email] -> TRUE when not yet registered
                return Bool(store.FindUser(Arg(f, 1)) == null);
            case "ValidNewMobile":          // [mobile] -> TRUE when no user has it
                return Bool(!store.Users.Any(u => u.Mobile == Arg(f, 1).Trim()));
            case "GetTempRegId":            // [app] -> a new temporary registration id
            {
                long id = store.NextId++;
                store.TempRegistrations[id] = new JalvaNoStore.TempRegistration();
                return id.ToString(Inv);
            }
            case "UpdateTempRegId":         // [id, email, -, name, -, mobile, cc, -, name, -, -, -, state, -, country] -> TRUE; the server makes the OTP (also the first password) and sends it by "SMS"
            {
                if (!store.TempRegistrations.TryGetValue(long.Parse(Arg(f, 1), Inv), out JalvaNoStore.TempRegistration? reg)
                    || store.FindUser(Arg(f, 2)) != null)
                    return "FALSE";
                reg.Email = Arg(f, 2).Trim();
                reg.FullName = Arg(f, 4).Trim();
                reg.Mobile = Arg(f, 6).Trim();
                reg.Otp = RandomNumberGenerator.GetInt32(100000, 1000000).ToString(Inv);
                reg.Password = reg.Otp;
                reg.Address = string.Join(", ", new[] { Arg(f, 13), Arg(f, 15) }.Where(p => p != "" && p != "NA"));
                store.Send(reg.Mobile, reg.Otp + " is your DorvoTix verification code.");
                return "TRUE";
            }
            case "ResendOtp":               // [id, mobile, cc] -> TRUE; the OTP goes out again
            {
                if (!store.TempRegistrations.TryGetValue(long.Parse(Arg(f, 1), Inv), out JalvaNoStore.TempRegistration? reg) || reg.Otp == "")
                    return "FALSE";
                store.Send(reg.Mobile, reg.Otp + " is your DorvoTix verification code.");
                return "TRUE";
            }
            case "VerifyOtp":               // [id, otp] -> 1 match, 2 mismatch, -1 session expired, 3 no OTP sent
            {
                JalvaNoStore.TempRegistration? reg = LiveRegistration(Arg(f, 1));
                return reg == null ? "-1" : reg.Otp == "" ? "3" : reg.Otp == Arg(f, 2).Trim() ? "1" : "2";
            }
            case "RegisterNewUser":         // [id, otp] -> SUCCESS (the new user may then get a token), -1 expired, -2 refused
            {
                JalvaNoStore.TempRegistration? reg = LiveRegistration(Arg(f, 1));
                if (reg == null)
                    return "-1";
                if (reg.Otp == "" || reg.Otp != Arg(f, 2).Trim() || store.FindUser(reg.Email) != null)
                    return "-2";
                store.Users.Add(new User
                {
                    UserName = reg.Email, Password = reg.Password, FullName = reg.FullName, Mobile = reg.Mobile,
                    Address = reg.Address, Provider = store.InterimProviders.GetValueOrDefault(reg.Mobile, "")
                });
                store.TempRegistrations.Remove(long.Parse(Arg(f, 1), Inv));
                store.LoginGrants.Add(reg.Email);
                return "SUCCESS";
            }
            case "DeleteLogin":             // [token] -> TRUE after deleting the account; else a message for the user
            {
                User? user = store.UserOfToken(Arg(f, 1));
                if (user == null)
                    return "Your login has expired. Please login again.";
                store.Users.Remove(user);
                store.Favourites.RemoveAll(v => v.UserName == user.UserName);
                foreach (string token in store.Tokens.Where(t => t.Value == user.UserName).Select(t => t.Key).ToList())
                    store.Tokens.Remove(token);
                return "TRUE";
            }
            case "GetUserLicDetails":       // [user] -> subscriptions, mobile, address (sent empty when the profile has none)
            {
                User? user = store.FindUser(Arg(f, 1));
                return user == null ? "User not found."
                    : Join(user.Subscription == "" ? "No active subscription" : user.Subscription, user.Mobile) + EndField + user.Address;
            }
            case "FetchPackageDetails":     // [app] -> packs: rate, description, referral discount %
                return Records(Corpus.Accounts.Packages.Select(p => Record(p.Rate, p.Description, p.Discount)));
            case "FetchUserPackValidityDays":   // [token] -> days left in the user's pack
            case "FetchUserPackValidityDays2":  // [token] -> the same, negative after the pack ended
            {
                DateTime? ends = store.UserOfToken(Arg(f, 1))?.PackEnds;
                return (ends == null ? NoPackDays : (ends.Value.Date - DateTime.Today).Days).ToString(Inv);
            }
            case "FetchUserWalletLedger":   // [token] -> rows of date, description, amount
            {
                User? user = store.UserOfToken(Arg(f, 1));
                if (user == null)
                    return Record("Please login to see your wallet.");
                return user.Ledger.Count == 0 ? Record("No transactions yet.") : Records(user.Ledger.Select(r => Record(r[0], r[1], r[2])));
            }
            case "VerifyReferralCoupon":    // [card or mobile] -> TRUE, valid till, VALID|EXPIRED; or FALSE
                return CouponState(Arg(f, 1)) is [string till, string state] ? Join("TRUE", till, state) : "FALSE";
            case "GetPrintCredits":         // [user] -> print credits left
                return (store.FindUser(Arg(f, 1))?.Credits ?? 0).ToString(Inv);
            case "VerifyServiceProvider":   // [number] -> TRUE for a known service provider
                return Bool(FindProvider(Arg(f, 1)) != null);
            case "SaveServiceProviderInterim":  // [number, user mobile] -> TRUE; kept for the user registered with that mobile
            {
                Provider? provider = FindProvider(Arg(f, 1));
                if (provider == null)
                    return "FALSE";
                store.InterimProviders[Arg(f, 2).Trim()] = provider.Number;
                foreach (User user in store.Users.Where(u => u.Mobile == Arg(f, 2).Trim()))
                    user.Provider = provider.Number;
                return "TRUE";
            }
            case "SaveServiceProvider":     // [number, user] -> TRUE after linking the provider to the user
            {
                Provider? provider = FindProvider(Arg(f, 1));
                User? user = store.FindUser(Arg(f, 2));
                if (provider == null || user == null)
                    return "FALSE";
                user.Provider = provider.Number;
                return "TRUE";
            }
            case "GetServiceProviderName":  // [number] -> the provider's name, "" when unknown
                return FindProvider(Arg(f, 1))?.Name ?? "";
            default:
                return null;
        }
    }

    JalvaNoStore.TempRegistration? LiveRegistration(string id) =>
        store.TempRegistrations.TryGetValue(long.Parse(id, Inv), out JalvaNoStore.TempRegistration? reg)
            && DateTime.UtcNow - reg.Started < TimeSpan.FromMinutes(15) ? reg : null;

    Provider? FindProvider(string number) =>
        Corpus.Accounts.Providers.FirstOrDefault(p => p.Number == number.Replace(" ", ""));

    /// <summary>[valid till, "VALID"|"EXPIRED"] for a known discount card (code or mobile number), else null.</summary>
    string[]? CouponState(string code)
    {
        string? till = Corpus.Accounts.Coupons.FirstOrDefault(c => c.Key.Equals(code.Trim(), IgnoreCase)).Value;
        if (till == null)
            return null;
        DateTime end = DateTime.ParseExact(till, "dd/MM/yyyy", Inv);
        return [till, end >= DateTime.Today ? "VALID" : "EXPIRED"];
    }

    // ---- helpers ----
    IEnumerable<Judgment> Docs(IEnumerable<long> ids) => ids.Select(id => Corpus.ById[id]);

    DateTime Published(Judgment j) => Corpus.Headlines.FirstOrDefault(h => h.Doc == j.Id)?.On ?? j.Decided;

    static string Summary(Judgment j) => $"<b>{Encode(j.Parties)}</b> ({Encode(j.Court)}, {j.Year}): {Encode(j.Headnote)}";

    static IEnumerable<T> PageOf<T>(IEnumerable<T> items, string[] f) =>
        items.Skip((int)((Math.Max(1, long.Parse(Arg(f, 1), Inv)) - 1) * FeedPageSize)).Take(FeedPageSize);

    static string Arg(string[] f, int i) => i < f.Length ? f[i] : "";

    static string Bool(bool value) => value ? "TRUE" : "FALSE";

    static string Date(DateTime date) => date.ToString("dd MMM yyyy", Inv);

    static string Encode(string text) => WebUtility.HtmlEncode(text);

    /// <summary>Fields joined by -END_FIELD-; a blank field is sent as "NA" so no later field shifts.</summary>
    static string Join(params object?[] fields) =>
        string.Join(EndField, fields.Select(v => Convert.ToString(v, Inv) is string s && s.Trim() != "" ? s : "NA"));

    static string Record(params object?[] fields) => Join(fields) + EndRecord;

    static string Records(IEnumerable<string> records) => string.Concat(records);
}
