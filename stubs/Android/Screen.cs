// Stand-in for what the phone's screen does with Xamarin.Forms pages (the page, navigation, dialog
// and web view renderers of Xamarin.Forms.Platform.Android): it shows the app's main page, the pages
// pushed on a NavigationPage and the modal pages, making each platform-enabled and sending it
// Appearing/Disappearing; it shows (prints and records) alerts, action sheets and prompts and answers
// them as the user would (Phone.Answer; dismissed when no answer is queued); and each shown WebView
// loads its source over HTTP, raising Navigating and Navigated, and answers
// "document.body.innerHTML" with the loaded page, JSON-encoded as Android's WebView returns it.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Xamarin.Forms.Internals;
using Phone = Android.Phone;

namespace Xamarin.Forms.Platform.Android
{
    static class Screen
    {
        static readonly object subscriber = new object();
        static readonly List<Page> modals = new List<Page>();
        static readonly HashSet<Page> enabled = new HashSet<Page>();
        static readonly Dictionary<NavigationPage, Page> navCurrent = new Dictionary<NavigationPage, Page>();
        static readonly HashSet<WebView> webViews = new HashSet<WebView>();
        static Application app;
        static Page mainPage;

        static Page Layer => modals.LastOrDefault() ?? mainPage;

        public static Page CurrentPage => Top(Layer);

        static Page Top(Page page) => page is NavigationPage nav ? Top(nav.CurrentPage) : page;

        public static void Init()
        {
            MessagingCenter.Subscribe<Page, AlertArguments>(subscriber, Page.AlertSignalName, (page, args) => Alert(args));
            MessagingCenter.Subscribe<Page, ActionSheetArguments>(subscriber, Page.ActionSheetSignalName, (page, args) => ActionSheet(args));
            MessagingCenter.Subscribe<Page, PromptArguments>(subscriber, Page.PromptSignalName, (page, args) => Prompt(args));
        }

        public static void Show(Application application)
        {
            app = application;
            Application.Current = application;
            application.NavigationProxy.Inner = new ModalNavigation();
            application.PropertyChanged += (sender, e) =>
            {
                if (sender == app && e.PropertyName == nameof(Application.MainPage))
                    SwitchMainPage();
            };
            modals.Clear();
            mainPage = application.MainPage;
            Enable(mainPage);
            Phone.Post(() =>
            {
                application.SendStart();
                Appear(mainPage);
            });
        }

        static void SwitchMainPage()
        {
            Disappear(mainPage);
            mainPage = app.MainPage;
            Appear(mainPage);
        }

        static void Appear(Page page)
        {
            Enable(page);
            ((IPageController)page)?.SendAppearing();
        }

        static void Disappear(Page page) => ((IPageController)page)?.SendDisappearing();

        static void Enable(Page page)
        {
            if (page == null || !enabled.Add(page))
                return;
            page.IsPlatformEnabled = true;
            if (page is NavigationPage nav)
            {
                navCurrent[nav] = nav.CurrentPage;
                Enable(nav.CurrentPage);
                nav.Pushed += NavigationChanged;
                nav.Popped += NavigationChanged;
                nav.PoppedToRoot += NavigationChanged;
                // As on the phone, a pop ends after its page transition, not within the call that asked for it.
                ((INavigationPageController)nav).PopRequested += (sender, e) => e.Task = Transition();
                return;
            }
            foreach (var view in Descendants(page).OfType<WebView>())
                AttachWebView(view);
            page.DescendantAdded += (sender, e) =>
            {
                if (e.Element is WebView view)
                    AttachWebView(view);
            };
        }

        static Task<bool> Transition()
        {
            var done = new TaskCompletionSource<bool>();
            Phone.Post(() => done.SetResult(true));
            return done.Task;
        }

        static IEnumerable<Element> Descendants(Element element)
            => ((IElementController)element).LogicalChildren.SelectMany(child => new[] { child }.Concat(Descendants(child)));

        static void NavigationChanged(object sender, NavigationEventArgs e)
        {
            var nav = (NavigationPage)sender;
            navCurrent.TryGetValue(nav, out var before);
            if (before == nav.CurrentPage)
                return;
            navCurrent[nav] = nav.CurrentPage;
            Disappear(before);
            Appear(nav.CurrentPage);
        }

        // The Application's navigation for modal pages, as the Android platform provides it.
        sealed class ModalNavigation : INavigation
        {
            public IReadOnlyList<Page> ModalStack => modals.ToList();

            public IReadOnlyList<Page> NavigationStack => new List<Page>();

            public Task PushModalAsync(Page page) => PushModalAsync(page, true);

            public Task PushModalAsync(Page page, bool animated)
            {
                Disappear(Layer);
                modals.Add(page);
                Appear(page);
                return Task.CompletedTask;
            }

            public Task<Page> PopModalAsync() => PopModalAsync(true);

            public Task<Page> PopModalAsync(bool animated)
            {
                if (modals.Count == 0)
                    throw new InvalidOperationException("There is no modal page to pop.");
                var page = modals[modals.Count - 1];
                modals.RemoveAt(modals.Count - 1);
                Disappear(page);
                Appear(Layer);
                return Task.FromResult(page);
            }

            public void InsertPageBefore(Page page, Page before) => throw NoStack();
            public Task<Page> PopAsync() => throw NoStack();
            public Task<Page> PopAsync(bool animated) => throw NoStack();
            public Task PopToRootAsync() => throw NoStack();
            public Task PopToRootAsync(bool animated) => throw NoStack();
            public Task PushAsync(Page page) => throw NoStack();
            public Task PushAsync(Page page, bool animated) => throw NoStack();
            public void RemovePage(Page page) => throw NoStack();

            static Exception NoStack() => new InvalidOperationException("On Android pages are pushed on a NavigationPage; the application has no navigation stack of its own.");
        }

        // Dialogs: the user's answer comes back on a later turn of the main thread, as a tap would.
        static void Alert(AlertArguments args)
        {
            var answer = TakeAnswer("alert", $"{args.Title}: {args.Message}", new[] { args.Accept, args.Cancel }, args);
            bool result = args.Accept != null && (answer is bool accept ? accept : answer as string == args.Accept);
            Phone.Post(() => args.SetResult(result));
        }

        static void ActionSheet(ActionSheetArguments args)
        {
            var choices = new[] { args.Destruction }.Concat(args.Buttons ?? Enumerable.Empty<string>()).Concat(new[] { args.Cancel });
            var answer = TakeAnswer("actionsheet", args.Title, choices, args) as string ?? args.Cancel;
            Phone.Post(() => args.SetResult(answer));
        }

        static void Prompt(PromptArguments args)
        {
            var answer = TakeAnswer("prompt", $"{args.Title}: {args.Message} (\"{args.InitialValue}\")", null, args);
            string text = answer as string ?? (answer is true ? args.InitialValue ?? "" : null);
            if (text != null && args.MaxLength >= 0 && text.Length > args.MaxLength)
                text = text.Substring(0, args.MaxLength);
            Phone.Post(() => args.SetResult(text));
        }

        static object TakeAnswer(string kind, string text, IEnumerable<string> choices, object args)
        {
            var buttons = choices?.Where(c => c != null).ToArray();
            Phone.TryTakeAnswer(out var answer);
            if (buttons != null && answer is string choice && !buttons.Contains(choice))
            {
                Phone.Crash(new InvalidOperationException($"The {kind} \"{text}\" has no button \"{choice}\"."), "test");
                answer = null;
            }
            var shown = buttons == null ? "" : " [" + string.Join(" | ", buttons) + "]";
            Phone.Record(kind, text + shown + " -> " + (answer == null ? "dismissed" : answer is string ? "\"" + answer + "\"" : answer), args);
            return answer;
        }

        static void AttachWebView(WebView view)
        {
            if (!webViews.Add(view))
                return;
            var page = new WebPage(view);
            ((IWebViewController)view).EvaluateJavaScriptRequested += page.Evaluate;
            view.PropertyChanged += (sender, e) =>
            {
                if (e.PropertyName == WebView.SourceProperty.PropertyName)
                    page.Load();
            };
            page.Load();
        }

        // What one WebView has loaded; the phone's browser keeps one cookie store for all of them.
        sealed class WebPage : IWebViewDelegate
        {
            static readonly HttpClient browser = new HttpClient(new HttpClientHandler { CookieContainer = new CookieContainer() }) { Timeout = TimeSpan.FromSeconds(30) };
            readonly WebView view;
            string html;
            int generation;

            public WebPage(WebView view) { this.view = view; }

            IWebViewController Controller => view;

            public void Load() => view.Source?.Load(this);

            public void LoadHtml(string html, string baseUrl)
            {
                string url = baseUrl ?? "file:///android_asset/";
                if (!Navigating(url))
                    return;
                generation++;
                this.html = html;
                Phone.Post(() => Navigated(url, WebNavigationResult.Success, null));
            }

            public void LoadUrl(string url)
            {
                if (!Navigating(url))
                    return;
                int loading = ++generation;
                Phone.InBackground(async () =>
                {
                    var (page, result, finalUrl, status) = await Fetch(url);
                    Phone.Post(() =>
                    {
                        if (loading != generation)
                            return;
                        html = page;
                        Navigated(finalUrl, result, status);
                    });
                }, "WebView");
            }

            bool Navigating(string url)
            {
                var args = new WebNavigatingEventArgs(WebNavigationEvent.NewPage, new UrlWebViewSource { Url = url }, url);
                Controller.SendNavigating(args);
                return !args.Cancel;
            }

            void Navigated(string url, WebNavigationResult result, HttpStatusCode? status)
            {
                Phone.Record("web", url + " -> " + result + (status == null ? "" : " (" + (int)status + ")"), view);
                Controller.SendNavigated(new WebNavigatedEventArgs(WebNavigationEvent.NewPage, new UrlWebViewSource { Url = url }, url, result));
            }

            static async Task<(string, WebNavigationResult, string, HttpStatusCode?)> Fetch(string url)
            {
                if (!Uri.TryCreate(url, UriKind.Absolute, out var uri) || (uri.Scheme != Uri.UriSchemeHttp && uri.Scheme != Uri.UriSchemeHttps))
                    return (null, WebNavigationResult.Failure, url, null);
                try
                {
                    using var response = await browser.GetAsync(uri);
                    return (await response.Content.ReadAsStringAsync(), WebNavigationResult.Success, response.RequestMessage.RequestUri.ToString(), response.StatusCode);
                }
                catch (TaskCanceledException)
                {
                    return (null, WebNavigationResult.Timeout, url, null);
                }
                catch (HttpRequestException)
                {
                    return (null, WebNavigationResult.Failure, url, null);
                }
            }

            // The page runs no scripts here; it answers the one script the app evaluates.
            public Task<string> Evaluate(string script)
                => Task.FromResult(script?.Trim() == "document.body.innerHTML" ? Json(Body(html)) : "null");

            static string Body(string page)
            {
                if (page == null)
                    return "";
                var body = Regex.Match(page, @"<body\b[^>]*>(.*?)(</body>|$)", RegexOptions.Singleline | RegexOptions.IgnoreCase);
                return body.Success ? body.Groups[1].Value
                    : Regex.Replace(page, @"<!DOCTYPE[^>]*>|<head\b.*?</head>|</?html\b[^>]*>", "", RegexOptions.Singleline | RegexOptions.IgnoreCase);
            }

            // A script's value comes back JSON-encoded, with '<' escaped, as Android's WebView gives it.
            static string Json(string value)
            {
                var json = new StringBuilder("\"");
                foreach (char c in value)
                {
                    switch (c)
                    {
                        case '"': json.Append("\\\""); break;
                        case '\\': json.Append("\\\\"); break;
                        case '\n': json.Append("\\n"); break;
                        case '\r': json.Append("\\r"); break;
                        case '\t': json.Append("\\t"); break;
                        default:
                            if (c < 0x20 || c == '<' || c == '\u2028' || c == '\u2029')
                                json.Append("\\u").Append(((int)c).ToString("X4"));
                            else
                                json.Append(c);
                            break;
                    }
                }
                return json.Append('"').ToString();
            }
        }
    }
}
