// Stand-in for the app's server: its state in memory (accounts, tokens, favourites, temporary
// registrations, payments), seeded from the data folder on each start. The seeded demo user is
// demo@dorvotix.example with password demo1234 (data/accounts.json).
namespace JalvaNoServer;

public sealed class JalvaNoStore
{
    internal sealed record Favourite(long Id, string UserName, long HeadlineId, string CourtName);

    internal sealed class TempRegistration
    {
        public DateTime Started { get; } = DateTime.UtcNow;
        public string Email = "", Password = "", FullName = "", Mobile = "", Address = "";
        public string Otp = "";
    }

    internal Corpus Corpus { get; } = new();
    internal List<User> Users => Corpus.Accounts.Users;
    /// <summary>Issued tokens and their user; a deleted login's tokens are removed.</summary>
    internal Dictionary<string, string> Tokens { get; } = [];
    /// <summary>Users who just passed VerifyLogin or RegisterNewUser and may be given a token.</summary>
    internal HashSet<string> LoginGrants { get; } = new(StringComparer.OrdinalIgnoreCase);
    internal List<Favourite> Favourites { get; } = [];
    internal Dictionary<long, TempRegistration> TempRegistrations { get; } = [];
    /// <summary>User mobile -> service provider saved before the user registered.</summary>
    internal Dictionary<string, string> InterimProviders { get; } = [];
    readonly HashSet<(string, string)> m_Paid = [];
    internal long NextId = 5001;

    /// <summary>Every SMS/e-mail the server "sent" (also printed on the console), newest last.</summary>
    public List<string> SentMessages { get; } = [];

    /// <summary>For a test only: marks the payment of a package by a user as received, so the
    /// payment page answers "Transaction Successful". Nothing else in the server calls it.</summary>
    public void MarkPaymentPaid(string userName, string packageName)
    {
        lock (this)
            m_Paid.Add((userName.ToLowerInvariant(), packageName));
    }

    internal bool IsPaid(string userName, string packageName) => m_Paid.Contains((userName.ToLowerInvariant(), packageName));

    internal User? FindUser(string userName) =>
        Users.FirstOrDefault(u => u.UserName.Equals(userName.Trim(), StringComparison.OrdinalIgnoreCase));

    /// <summary>The user of an issued token, or null.</summary>
    internal User? UserOfToken(string token) =>
        Tokens.TryGetValue(token, out string? userName) ? FindUser(userName) : null;

    internal void Send(string to, string text)
    {
        string message = "SMS to " + to + ": " + text;
        SentMessages.Add(message);
        Console.WriteLine("[JalvaNoServer] " + message);
    }
}
