// Stand-in for the app's server: serves the seven addresses of JalvaNoService on 127.0.0.1 only.
// Run:     dotnet run --project stubs/JalvaNoServer -- --urls http://127.0.0.1:5080
// In-process (a test): WebApplication app = await JalvaNoServerHost.StartAsync("http://127.0.0.1:0");
//          string address = app.Urls.First();   // the bound address, e.g. http://127.0.0.1:43117
//          JalvaNoStore store = app.Services.GetRequiredService<JalvaNoStore>();
//          ... await app.StopAsync();
namespace JalvaNoServer;

public static class JalvaNoServerHost
{
    static readonly (string Path, string Handler)[] s_Routes =
    [
        ("/API/searchHandler.aspx", "search"), ("/API/resultsHandler.aspx", "results"),
        ("/API/securityHandler.aspx", "security"), ("/API/headlinesHandler.aspx", "headlines"),
        ("/API/transactionHandler.aspx", "transaction"), ("/JudgementMD.aspx", "judgement"), ("/ViewdocMD.aspx", "viewdoc")
    ];

    /// <summary>Starts a server with fresh state from the data folder; urls on 127.0.0.1 (port 0 picks a free port).</summary>
    public static async Task<WebApplication> StartAsync(string urls = "http://127.0.0.1:0")
    {
        foreach (string url in urls.Split(';'))
            if (new Uri(url).Host != "127.0.0.1")
                throw new ArgumentException("The server stand-in binds to 127.0.0.1 only: " + url);
        WebApplicationBuilder builder = WebApplication.CreateSlimBuilder();
        builder.Logging.SetMinimumLevel(LogLevel.Warning);
        builder.WebHost.UseUrls(urls);
        builder.Services.AddSingleton<JalvaNoStore>();
        WebApplication app = builder.Build();
        Commands commands = new(app.Services.GetRequiredService<JalvaNoStore>());
        foreach ((string path, string handler) in s_Routes)
            app.MapGet(path, context => Answer(commands, handler, context));
        await app.StartAsync();
        return app;
    }

    /// <summary>GET path?v=verb: the command's reply; 400 for a verb that is not one (or whose query is malformed) or a command the handler does not serve.</summary>
    static async Task Answer(Commands commands, string handler, HttpContext context)
    {
        string[]? fields = VerbCodec.Decode(context.Request.Query["v"]);
        Reply? reply;
        try
        {
            reply = fields == null ? Reply.Text("BAD VERB", 400)
                : commands.Run(handler, fields) ?? Reply.Text("UNKNOWN COMMAND " + fields[0], 400);
        }
        catch (Exception e) when (e is FormatException or OverflowException)
        {
            reply = Reply.Text("BAD VERB", 400);
        }
        context.Response.StatusCode = reply.Status;
        context.Response.ContentType = reply.ContentType;
        await context.Response.Body.WriteAsync(reply.Body);
    }

    public static async Task Main(string[] args)
    {
        int at = Array.FindIndex(args, a => a.StartsWith("--urls"));
        string urls = at < 0 ? "http://127.0.0.1:5080" : args[at].StartsWith("--urls=") ? args[at][7..] : args[at + 1];
        WebApplication app = await StartAsync(urls);
        Console.WriteLine("JalvaNoServer stand-in listening on " + string.Join(", ", app.Urls));
        await app.WaitForShutdownAsync();
    }
}
