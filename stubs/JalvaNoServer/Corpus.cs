// Stand-in for the app's server: the sample corpus it serves, read from the data folder
// (data/*.json, embedded in the assembly so a referencing test project needs no copy of it).
using System.Globalization;
using System.Text.Json;

namespace JalvaNoServer;

/// <summary>A reported judgment; Cite is "journal]year]volume]page" as the citation search sends it.</summary>
internal sealed class Judgment
{
    public long Id { get; set; }
    public string Court { get; set; } = "";
    public string Subject { get; set; } = "";
    public string Parties { get; set; } = "";
    public string Judge { get; set; } = "";
    public DateTime Decided { get; set; }
    public int Star { get; set; }
    public string Cite { get; set; } = "";
    public string Headnote { get; set; } = "";
    public string Text { get; set; } = "";

    public int Year => Decided.Year;
    public string DecidedText => Decided.ToString("dd-MM-yyyy", CultureInfo.InvariantCulture);
    public string[] CiteParts => Cite.Split(']');

    /// <summary>"2023 (2) CLT 145", or "2019 SCJ 88" without a volume.</summary>
    public string Citation
    {
        get
        {
            string[] c = CiteParts;
            return c[1] + (c[2] == "" ? "" : " (" + c[2] + ")") + " " + c[0] + " " + c[3];
        }
    }
}

/// <summary>A headline: a judgment (Doc > 0) or another kind of item with its link.</summary>
internal sealed class HeadlineItem
{
    public long Id { get; set; }
    public long Doc { get; set; }
    public string? Kind { get; set; }
    public string? Text { get; set; }
    public string? Url { get; set; }
    public DateTime On { get; set; }
    public string? Colour { get; set; }
}

/// <summary>An item of the articles, BTS and bare-act lists.</summary>
internal sealed class LinkItem
{
    public long Id { get; set; }
    public string Text { get; set; } = "";
    public string Url { get; set; } = "";
    public DateTime On { get; set; }
}

internal sealed class ListsData
{
    public List<LinkItem> Articles { get; set; } = [];
    public List<LinkItem> Bts { get; set; } = [];
    public List<LinkItem> BareActs { get; set; } = [];
    public List<long> Leading { get; set; } = [];
    public List<long> Important { get; set; } = [];
    public List<long> Trending { get; set; } = [];
    public List<long> Reprints { get; set; } = [];
    /// <summary>Pairs of [doc id, times cited].</summary>
    public List<long[]> Frequent { get; set; } = [];
}

internal sealed class User
{
    public string UserName { get; set; } = "";
    public string Password { get; set; } = "";
    public string FullName { get; set; } = "";
    public string Mobile { get; set; } = "";
    public string Address { get; set; } = "";
    public string Provider { get; set; } = "";
    public int Credits { get; set; }
    public DateTime? PackEnds { get; set; }
    public string Subscription { get; set; } = "";
    /// <summary>Rows of [date, description, amount].</summary>
    public List<string[]> Ledger { get; set; } = [];
}

internal sealed class Provider
{
    public string Number { get; set; } = "";
    public string Name { get; set; } = "";
}

internal sealed class Package
{
    public string Name { get; set; } = "";
    public long Rate { get; set; }
    public string Description { get; set; } = "";
    public double Discount { get; set; }
}

internal sealed class AccountsData
{
    public List<User> Users { get; set; } = [];
    public List<Provider> Providers { get; set; } = [];
    public List<Package> Packages { get; set; } = [];
    /// <summary>Discount card (code or mobile number) -> valid till, "dd/MM/yyyy".</summary>
    public Dictionary<string, string> Coupons { get; set; } = [];
    public int Version { get; set; }
    /// <summary>InternalAppName -> the about text of that app.</summary>
    public Dictionary<string, string> About { get; set; } = [];
}

internal sealed class Corpus
{
    /// <summary>The doc ids the app gives the non-judgment headline kinds (AppConstants CONTENT_*).</summary>
    public static readonly Dictionary<string, long> KindDocIds = new()
    {
        ["bareact"] = -501, ["article"] = -502, ["advt"] = -503, ["whatsapp"] = -504, ["install"] = -505,
        ["openlink"] = -506, ["readmore"] = -507, ["ordernow"] = -508, ["buynow"] = -509
    };

    public List<Judgment> Judgments { get; }
    public Dictionary<long, Judgment> ById { get; }
    public List<HeadlineItem> Headlines { get; }
    public ListsData Lists { get; }
    public AccountsData Accounts { get; }

    public Corpus()
    {
        Judgments = Load<List<Judgment>>("judgments.json");
        ById = Judgments.ToDictionary(j => j.Id);
        Headlines = Load<List<HeadlineItem>>("headlines.json");
        foreach (HeadlineItem h in Headlines.Where(h => h.Kind != null))
            h.Doc = KindDocIds[h.Kind!];
        Lists = Load<ListsData>("lists.json");
        Accounts = Load<AccountsData>("accounts.json");
    }

    /// <summary>The journals cited in the corpus, numbered in order of first citation.</summary>
    public List<string> Journals => Judgments.Select(j => j.CiteParts[0]).Distinct().ToList();

    static T Load<T>(string name)
    {
        using Stream stream = typeof(Corpus).Assembly.GetManifestResourceStream("data/" + name)
            ?? throw new FileNotFoundException("data/" + name);
        return JsonSerializer.Deserialize<T>(stream, new JsonSerializerOptions(JsonSerializerDefaults.Web))!;
    }
}
