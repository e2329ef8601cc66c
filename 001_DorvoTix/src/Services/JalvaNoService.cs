using System;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;

namespace DorvoTix.Services
{
    /// <summary>
    /// Defines the <see cref="JalvaNoService" />
    /// </summary>
    internal class JalvaNoService
    {
        /// <summary>
        /// Defines the hmHttpClient
        /// </summary>
        private HttpClient hmHttpClient;

        /// <summary>
        /// The server's address, from the setting JALVANO_API_HOST (an environment variable); it builds
        /// every URL below and the cookie's address.
        /// </summary>
        private static string API_HOST = Environment.GetEnvironmentVariable("JALVANO_API_HOST") ?? "https://www.judgments.example";

        /// <summary>
        /// Defines the SEARCH_API_URL
        /// </summary>
        private static string SEARCH_API_URL = API_HOST + "/API/searchHandler.aspx?v=";

        /// <summary>
        /// Defines the HITLIST_API_URL
        /// </summary>
        private static string HITLIST_API_URL = API_HOST + "/API/resultsHandler.aspx?v=";

        /// <summary>
        /// Defines the JUDGMENT_API_URL
        /// </summary>
        private static string JUDGMENT_API_URL = API_HOST + "/JudgementMD.aspx?v=";

        /// <summary>
        /// Defines the PDF_API_URL
        /// </summary>
        private static string PDF_API_URL = API_HOST + "/ViewdocMD.aspx?v=";

        /// <summary>
        /// Defines the SECURITY_API_URL
        /// </summary>
        private static string SECURITY_API_URL = API_HOST + "/API/securityHandler.aspx?v=";

        /// <summary>
        /// Defines the PAYMENT_API_URL
        /// </summary>
        private static string PAYMENT_API_URL = API_HOST + "/API/transactionHandler.aspx?v=";

        /// <summary>
        /// Defines the HEADLINES_API_URL
        /// </summary>
        private static string HEADLINES_API_URL = API_HOST + "/API/headlinesHandler.aspx?v=";

        /// <summary>
        /// Initializes a new instance of the <see cref="JalvaNoService"/> class.
        /// </summary>
        public JalvaNoService()
        {
            // One client, cookie container and 180-second timeout are shared by every request this
            // instance makes, so the ASPXAUTHLFL cookie set here goes with each call to this host.
            System.Uri uri = new System.Uri(API_HOST);
            CookieContainer cookieContainer = new CookieContainer();
            cookieContainer.Add(uri, new System.Net.Cookie("ASPXAUTHLFL", ""));

            HttpClientHandler httpClientHandler = new HttpClientHandler();
            httpClientHandler.CookieContainer = cookieContainer;
            hmHttpClient = new HttpClient(httpClientHandler);
            hmHttpClient.DefaultRequestHeaders.Add("User-Agent", "Xamarin-MD");

            // Set hmHttpClient timeout
            TimeSpan timeout = new TimeSpan(0, 0, 0, 180, 0);
            hmHttpClient.Timeout = timeout;
        }

        /// <summary>
        /// Call the JalvaNo API and return the raw response bytes
        /// </summary>
        public async Task<byte[]> GetApiResultByteArray(ApiServiceName apiService, string verb)
        {
            // An ApiServiceName without a case below leaves the URL empty, and GetAsync then fails
            // into the catch blocks.
            string fullApiUrl = "";
            switch (apiService)
            {
                case ApiServiceName.Search:
                    // The verb is appended as it stands, so the caller must pass it already
                    // escaped for a query string.
                    fullApiUrl = SEARCH_API_URL + verb;
                    break;
                case ApiServiceName.Hitlist:
                    fullApiUrl = HITLIST_API_URL + verb;
                    break;
                case ApiServiceName.Security:
                    fullApiUrl = SECURITY_API_URL + verb;
                    break;
                case ApiServiceName.Headlines:
                    fullApiUrl = HEADLINES_API_URL + verb;
                    break;
                case ApiServiceName.Print:
                    fullApiUrl = PDF_API_URL + verb;
                    break;
            }

            try
            {
                // ResponseContentRead waits until the whole body is buffered, so the 180-second
                // timeout covers the download as well as the headers.
                HttpResponseMessage httpResponseMessage  = await hmHttpClient.GetAsync(fullApiUrl, HttpCompletionOption.ResponseContentRead);
                byte[] receivedByteArray = httpResponseMessage.Content == null ? null : await httpResponseMessage.Content.ReadAsByteArrayAsync();
                // An error status gives null, as the catch blocks do, rather than the error page's
                // bytes.
                bool success = httpResponseMessage.IsSuccessStatusCode;

                // Null here means the response had no content or an error status; callers also get
                // null from the catch blocks, so they cannot tell these cases apart.
                return success ? receivedByteArray : null;
            }
            catch (HttpRequestException)
            {
                // Network-level failures give null rather than an exception, so callers must test
                // the result before use.
                return null;
            }
            catch (Exception)
            {
                // Any other failure, including a timeout cancellation or an invalid URL, also
                // gives null.
                return null;
            }
        }

        /// <summary>
        /// Call the JalvaNo API and return the response text
        /// </summary>
        public async Task<string> GetApiResult(ApiServiceName apiService, string verb)
        {
            // Same URL selection as GetApiResultByteArray; keep the two switches in step when
            // adding a service.
            string fullApiUrl = "";
            switch (apiService)
            {
                case ApiServiceName.Search:
                    fullApiUrl = SEARCH_API_URL + verb;
                    break;
                case ApiServiceName.Hitlist:
                    fullApiUrl = HITLIST_API_URL + verb;
                    break;
                case ApiServiceName.Security:
                    fullApiUrl = SECURITY_API_URL + verb;
                    break;
                case ApiServiceName.Headlines:
                    fullApiUrl = HEADLINES_API_URL + verb;
                    break;
                case ApiServiceName.Print:
                    fullApiUrl = PDF_API_URL + verb;
                    break;
            }

            try
            {
                HttpResponseMessage httpResponseMessage = await
                    hmHttpClient.GetAsync(fullApiUrl, HttpCompletionOption.ResponseContentRead);
                var receivedPayload = httpResponseMessage.Content == null ? null :
                    await httpResponseMessage.Content.ReadAsStringAsync();
                // As in the byte version, a non-success status is a failure: "ERROR", not the body text.
                var success = httpResponseMessage.IsSuccessStatusCode;

                // A response with no content makes ToString throw on null, which the general catch
                // turns into "ERROR".
                return success ? receivedPayload.ToString() : "ERROR";
            }
            catch (HttpRequestException)
            {
                // Callers tell a network failure ("ERRORNET") from any other failure ("ERROR") by
                // these strings, which could also appear as real response text.
                return "ERRORNET";
            }
            catch (Exception)
            {
                return "ERROR";
            }

        }

        /// <summary>
        /// The GetJudgmentUrl
        /// </summary>
        /// <param name="verb">The verb<see cref="string"/></param>
        /// <returns>The <see cref="string"/></returns>
        public string GetJudgmentUrl(string verb)
        {
            // These URL builders make no request; the link is opened elsewhere, outside this
            // client and its cookie.
            return JUDGMENT_API_URL + verb;
        }

        /// <summary>
        /// The GetPdfUrl
        /// </summary>
        /// <param name="verb">The verb<see cref="string"/></param>
        /// <returns>The <see cref="string"/></returns>
        public string GetPdfUrl(string verb)
        {
            return PDF_API_URL + verb;
        }

        /// <summary>
        /// The GetPaymentUrl
        /// </summary>
        /// <param name="verb">The verb<see cref="string"/></param>
        /// <returns>The <see cref="string"/></returns>
        public string GetPaymentUrl(string verb)
        {
            return PAYMENT_API_URL + verb;
        }

        /// <summary>
        /// The GetPackageUrl
        /// </summary>
        /// <returns>The <see cref="string"/></returns>
        public string GetPackageUrl()
        {
            // The package URL comes from AppConstants, not from the handler URLs above, and takes
            // no verb.
            return AppConstants.PACKAGE_YEARLY_API_URL;
        }
    }
}
