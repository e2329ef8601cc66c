/*
 * Tests JalvaNoService against a local HttpListener on the test host's address. The tests check
 * which handler path each ApiServiceName reaches, how a server error and an absent listener are
 * reported, and what the URL builders return. The constructor stops the app's own server and
 * Dispose starts it again. xUnit builds a new instance for every test, so that pair brackets each
 * test and frees the address for the listener.
 */
using System;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using DorvoTix.Services;
using Xunit;

namespace DorvoTix.Tests
{
    /// <summary>
    /// The server stand-in steps aside while these tests listen on its address themselves.
    /// </summary>
    public class JalvaNoServiceTests : IDisposable
    {
        public JalvaNoServiceTests() => TheApp.StopServer();

        public void Dispose() => TheApp.StartServer();

        /// <summary>
        /// Answers each request with its own path and query, as text; the verb "fail" with a server error.
        /// </summary>
        private static HttpListener Listen()
        {
            var listener = new HttpListener();
            listener.Prefixes.Add(TestHost.Address + "/");
            listener.Start();
            // The loop runs detached. Once the listener is disposed, GetContextAsync throws and
            // the catch ends the task.
            _ = Task.Run(async () =>
            {
                while (listener.IsListening)
                {
                    HttpListenerContext context;
                    try { context = await listener.GetContextAsync(); } catch { return; }
                    var url = context.Request.RawUrl;
                    var bytes = Encoding.UTF8.GetBytes(url);
                    // RawUrl keeps the query, so a verb of "fail" gives a URL such as
                    // "/API/searchHandler.aspx?v=fail", which ends in "=fail" and gets a 500.
                    context.Response.StatusCode = url.EndsWith("=fail") ? 500 : 200;
                    context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                    context.Response.Close();
                }
            });
            return listener;
        }

        [Fact]
        public async Task EachServiceReachesItsHandlerWithTheVerbAsItStands()
        {
            using var listener = Listen();
            var service = new JalvaNoService();

            // The reply echoes the path and query, so "a-b_c" coming back as it was shows the verb
            // is sent without escaping.
            Assert.Equal("/API/searchHandler.aspx?v=a-b_c", await service.GetApiResult(ApiServiceName.Search, "a-b_c"));
            Assert.Equal("/API/resultsHandler.aspx?v=x", await service.GetApiResult(ApiServiceName.Hitlist, "x"));
            Assert.Equal("/API/securityHandler.aspx?v=x", await service.GetApiResult(ApiServiceName.Security, "x"));
            Assert.Equal("/API/headlinesHandler.aspx?v=x", await service.GetApiResult(ApiServiceName.Headlines, "x"));
            Assert.Equal("/ViewdocMD.aspx?v=x", Encoding.UTF8.GetString(await service.GetApiResultByteArray(ApiServiceName.Print, "x")));
            // A 500 gives the text call "ERROR", while the byte call gives null.
            Assert.Equal("ERROR", await service.GetApiResult(ApiServiceName.Search, "fail"));
            Assert.Null(await service.GetApiResultByteArray(ApiServiceName.Print, "fail"));
        }

        [Fact]
        public async Task NothingListeningGivesErrorNetAndNoBytes()
        {
            var service = new JalvaNoService();

            // With nothing listening, the text call reports "ERRORNET", which is kept apart from
            // the "ERROR" a server reply gives.
            Assert.Equal("ERRORNET", await service.GetApiResult(ApiServiceName.Headlines, "x"));
            Assert.Null(await service.GetApiResultByteArray(ApiServiceName.Print, "x"));
        }

        [Fact]
        public void UrlBuildersUseTheConfiguredHost()
        {
            var service = new JalvaNoService();

            // Only URLs are built here, so no listener is needed.
            Assert.Equal(TestHost.Address + "/JudgementMD.aspx?v=q", service.GetJudgmentUrl("q"));
            Assert.Equal(TestHost.Address + "/ViewdocMD.aspx?v=q", service.GetPdfUrl("q"));
            Assert.Equal(TestHost.Address + "/API/transactionHandler.aspx?v=q", service.GetPaymentUrl("q"));
        }
    }
}
