// Stand-in for the phone: it starts the activity marked MainLauncher, runs the app's code on one
// main thread, shows the screen as text and takes typed commands.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.OS;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.Android;

namespace Android
{
    public static class Phone
    {
        const string Help = "Commands: link N|ADDRESS, row N, press TEXT, search TEXT, back, quit";
        static readonly object alertSubscriber = new object();
        static readonly Dictionary<WebView, Browser> browsers = new Dictionary<WebView, Browser>();
        static BlockingCollection<Action> queue;
        static Thread mainThread;

        public static Xamarin.Forms.Application Application { get; internal set; }
        public static string Screen { get; private set; } = "";
        public static List<string> Alerts { get; } = new List<string>();
        public static List<string> OpenedOutside { get; } = new List<string>();
        public static string DataFolder => Environment.GetEnvironmentVariable("PHONE_DATA")
            ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "phone-data");
        internal static bool OnMainThread => Thread.CurrentThread == mainThread;

        public static void Main(string[] args)
        {
            Start();
            Print(Help);
            string line;
            while ((line = Console.ReadLine()) != null && Command(line))
            {
            }
            Quit();
        }

        /// <summary>
        /// Starts the main thread and on it the activity marked MainLauncher.
        /// </summary>
        public static void Start()
        {
            Alerts.Clear();
            OpenedOutside.Clear();
            browsers.Clear();
            Screen = "";
            Application = null;
            queue = new BlockingCollection<Action>();
            mainThread = new Thread(Loop) { IsBackground = true, Name = "main" };
            mainThread.Start(queue);
            Run(() =>
            {
                MessagingCenter.Unsubscribe<Page, AlertArguments>(alertSubscriber, Page.AlertSignalName);
                MessagingCenter.Subscribe<Page, AlertArguments>(alertSubscriber, Page.AlertSignalName, (page, alert) =>
                {
                    Print("ALERT " + alert.Title + ": " + alert.Message + " [" + (alert.Accept ?? alert.Cancel) + "]");
                    Alerts.Add(alert.Title);
                    // Unlike Android, where the dialog waits for a tap, every alert is answered at
                    // once: true when it has an accept button, otherwise false. The answer is
                    // posted, so it arrives after this handler returns.
                    Post(() => alert.SetResult(alert.Accept != null));
                });
                // The launcher is found by its ActivityAttribute rather than through a manifest's
                // launcher intent, and First throws if no class in this assembly sets
                // MainLauncher.
                Type launcher = typeof(Phone).Assembly.GetTypes().First(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);
                ((FormsApplicationActivity)Activator.CreateInstance(launcher)).Create(new Bundle());
            });
        }

        /// <summary>
        /// Closes the app: it goes to sleep, which saves its properties, and the main thread ends.
        /// </summary>
        public static void Quit()
        {
            if (queue.IsAddingCompleted)
            {
                return;
            }
            Run(() => Application?.SendSleep());
            queue.CompleteAdding();
            mainThread.Join(TimeSpan.FromSeconds(10));
            Print("The app is closed.");
        }

        /// <summary>
        /// Carries out one typed command on the main thread; false once the app is closed.
        /// </summary>
        public static bool Command(string line)
        {
            string[] words = line.Trim().Split(new[] { ' ' }, 2);
            string arg = words.Length > 1 ? words[1].Trim() : "";
            try
            {
                switch (words[0])
                {
                    case "quit":
                        Quit();
                        return false;
                    case "back":
                        if (!Run(() => Application.MainPage.SendBackButtonPressed()))
                        {
                            Quit();
                            return false;
                        }
                        break;
                    case "link":
                        Run(() => Browser.Of(Shown<WebView>().First()).Follow(arg));
                        break;
                    case "row":
                        Run(() =>
                        {
                            ListView list = Shown<ListView>().First();
                            int index = int.Parse(arg) - 1;
                            list.NotifyRowTapped(index, ((ITemplatedItemsView<Cell>)list).TemplatedItems[index]);
                        });
                        break;
                    case "press":
                        Run(() =>
                        {
                            Button button = Shown<Button>().FirstOrDefault(b => b.Text == arg);
                            if (button != null)
                            {
                                button.SendClicked();
                                return;
                            }
                            ((IMenuItemController)CurrentPage().ToolbarItems.First(i => i.Text == arg)).Activate();
                        });
                        break;
                    case "search":
                        Run(() =>
                        {
                            SearchBar bar = Shown<SearchBar>().First();
                            bar.Text = arg;
                            bar.OnSearchButtonPressed();
                        });
                        break;
                    default:
                        Print(Help);
                        break;
                }
            }
            catch (Exception e) when (e is InvalidOperationException || e is FormatException || e is ArgumentException)
            {
                Print("Not on this screen: " + line);
            }
            return true;
        }

        /// <summary>
        /// Waits, at most the given seconds, until the screen shows the text.
        /// </summary>
        public static string WaitFor(string text, int seconds = 15)
        {
            DateTime end = DateTime.Now.AddSeconds(seconds);
            while (!Screen.Contains(text))
            {
                if (DateTime.Now > end)
                {
                    throw new TimeoutException("'" + text + "' not shown; the screen is:\n" + Screen);
                }
                Thread.Sleep(20);
            }
            return Screen;
        }

        public static void Run(Action action) => Run(() => { action(); return true; });

        /// <summary>
        /// Runs the function on the main thread and gives its result.
        /// </summary>
        public static T Run<T>(Func<T> function)
        {
            if (OnMainThread)
            {
                return function();
            }
            var done = new TaskCompletionSource<T>(TaskCreationOptions.RunContinuationsAsynchronously);
            Post(() =>
            {
                try
                {
                    done.SetResult(function());
                }
                catch (Exception e)
                {
                    done.SetException(e);
                }
            });
            return done.Task.GetAwaiter().GetResult();
        }

        internal static void Post(Action action) => Post(queue, action);

        static void Post(BlockingCollection<Action> target, Action action)
        {
            try
            {
                target.Add(action);
            }
            catch (InvalidOperationException)
            {
                // The app is closed.
            }
        }

        internal static void OpenOutside(Uri uri)
        {
            Print("OPENED OUTSIDE THE APP: " + uri);
            OpenedOutside.Add(uri.ToString());
        }

        static void Print(string text)
        {
            lock (alertSubscriber)
            {
                Console.WriteLine(text);
            }
        }

        static void Loop(object state)
        {
            var actions = (BlockingCollection<Action>)state;
            SynchronizationContext.SetSynchronizationContext(new MainThreadContext(actions));
            foreach (Action action in actions.GetConsumingEnumerable())
            {
                try
                {
                    action();
                    // The screen is rebuilt only when no further action is queued, not after each
                    // change as Android's renderers draw, so states between queued actions are
                    // never printed.
                    if (actions.Count == 0)
                    {
                        Render();
                    }
                }
                catch (Exception e)
                {
                    Print("ERROR " + e);
                }
            }
        }

        class MainThreadContext : SynchronizationContext
        {
            readonly BlockingCollection<Action> actions;

            public MainThreadContext(BlockingCollection<Action> actions) => this.actions = actions;

            public override void Post(SendOrPostCallback d, object state) => Phone.Post(actions, () => d(state));
        }

        static Page CurrentPage()
        {
            Page page = Application?.MainPage;
            return page is NavigationPage navigation ? navigation.Navigation.NavigationStack.Last() : page;
        }

        /// <summary>
        /// The visible elements of the current page, in the order of its tree.
        /// </summary>
        static IEnumerable<T> Shown<T>() => Visible(CurrentPage()).OfType<T>();

        static IEnumerable<Element> Visible(Element element)
        {
            if (element == null || element is VisualElement v && !v.IsVisible)
            {
                yield break;
            }
            yield return element;
            // A list view's rows are not walked as children; Render lists them from
            // TemplatedItems, and row taps go through NotifyRowTapped instead of a touch.
            IEnumerable<Element> children = element is ListView ? new Element[0] : ((IElementController)element).LogicalChildren;
            foreach (Element child in children)
            {
                foreach (Element shown in Visible(child))
                {
                    yield return shown;
                }
            }
        }

        /// <summary>
        /// Shows the current page as a renderer does and prints it when it has changed.
        /// </summary>
        static void Render()
        {
            Page page = CurrentPage();
            if (page == null)
            {
                return;
            }
            // With no Android renderer attached, the pages are marked platform-enabled by hand, as
            // a renderer would do when it shows them.
            Application.MainPage.IsPlatformEnabled = true;
            page.IsPlatformEnabled = true;
            var screen = new StringBuilder("== " + page.Title + " [" + page.GetType().Name + "]\n");
            foreach (Element element in Visible(page))
            {
                switch (element)
                {
                    case Label label when !string.IsNullOrEmpty(label.Text):
                        screen.Append("\n" + label.Text);
                        break;
                    case ListView list:
                        int row = 0;
                        foreach (ViewCell cell in ((ITemplatedItemsView<Cell>)list).TemplatedItems)
                        {
                            screen.Append("\n(" + ++row + ") " + string.Join(" ", Visible(cell.View).OfType<Label>().Select(l => l.Text)));
                        }
                        break;
                    case Button button:
                        screen.Append("\n[button] " + button.Text);
                        break;
                    case SearchBar bar:
                        screen.Append("\n[search bar] " + (string.IsNullOrEmpty(bar.Text) ? bar.Placeholder : bar.Text));
                        break;
                    case WebView web:
                        screen.Append(Browser.Of(web).Describe());
                        break;
                }
            }
            if (page.ToolbarItems.Count > 0)
            {
                screen.Append("\nmenu: " + string.Join(" | ", page.ToolbarItems.Select(i => i.Text)));
            }
            string text = screen.ToString().Trim() + "\n";
            if (text != Screen)
            {
                Print(text);
                Screen = text;
            }
        }

        /// <summary>
        /// What a web view shows: its address, the page text and numbered links, and its history.
        /// </summary>
        class Browser
        {
            static readonly HttpClient http = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
            /// <summary>
            /// Unlike Android's WebView, pages are fetched with HttpClient and read as text. No
            /// script runs, and head, script and style are dropped. Only a and div tags with an
            /// href or a location.href assignment count as links.
            /// </summary>
            static readonly Regex link = new Regex(@"<(a|div)\b[^>]*?(?:href=""([^""]*)""|location\.href='([^']*)')[^>]*>(.*?)</\1>",
                RegexOptions.Singleline | RegexOptions.IgnoreCase);
            readonly WebView view;
            readonly Stack<WebViewSource> history = new Stack<WebViewSource>();
            readonly List<string[]> links = new List<string[]>();
            WebViewSource loaded;
            string text;

            public static Browser Of(WebView view)
            {
                if (!browsers.TryGetValue(view, out Browser browser))
                {
                    browsers[view] = browser = new Browser(view);
                }
                return browser;
            }

            Browser(WebView view)
            {
                this.view = view;
                view.GoBackRequested += (sender, e) => Show(history.Pop());
            }

            void Show(WebViewSource source)
            {
                view.Source = source;
                ((IWebViewController)view).CanGoBack = history.Count > 0;
            }

            /// <summary>
            /// Follows a link, by its number or address, as a tap on it does.
            /// </summary>
            public void Follow(string target)
            {
                Load();
                string url = int.TryParse(target, out int number) ? links[number - 1][1] : target;
                var source = new UrlWebViewSource { Url = url };
                var args = new WebNavigatingEventArgs(WebNavigationEvent.NewPage, source, url);
                view.SendNavigating(args);
                if (args.Cancel)
                {
                    return;
                }
                // The web view's back history is kept here as a stack of sources that
                // GoBackRequested pops, whereas an Android WebView holds its history natively.
                history.Push(view.Source);
                Show(source);
                Load();
            }

            public string Describe()
            {
                Load();
                var shown = new StringBuilder("\nweb view: " + ((view.Source as UrlWebViewSource)?.Url ?? "(HTML)") + text);
                for (int i = 0; i < links.Count; i++)
                {
                    shown.Append("\n  [" + (i + 1) + "] " + links[i][0] + " -> " + links[i][1]);
                }
                return shown.ToString();
            }

            /// <summary>
            /// Reads the page of the current source, fetched for an http address. A newly read
            /// source raises Navigated afterwards, as a web view does once a page has loaded.
            /// </summary>
            void Load()
            {
                if (view.Source == loaded)
                {
                    return;
                }
                WebViewSource source = loaded = view.Source;
                links.Clear();
                string address = (loaded as UrlWebViewSource)?.Url ?? (loaded as HtmlWebViewSource)?.BaseUrl;
                string html = (loaded as HtmlWebViewSource)?.Html;
                text = null;
                bool success = false;
                // Navigated is queued now but runs after Load returns, so success holds its final
                // value. An address that is neither HTML nor http reports Failure here, where an
                // Android WebView would try to load it.
                Post(() => view.SendNavigated(new WebNavigatedEventArgs(WebNavigationEvent.NewPage, source, address,
                    success ? WebNavigationResult.Success : WebNavigationResult.Failure)));
                try
                {
                    if (html == null && address != null && address.StartsWith("http"))
                    {
                        // The fetch blocks the main thread for up to ten seconds, while an Android
                        // WebView loads in the background.
                        html = http.GetStringAsync(address).GetAwaiter().GetResult();
                    }
                }
                catch (HttpRequestException e)
                {
                    text = "\n  Webseite nicht verfügbar: " + e.Message;
                    return;
                }
                if (html == null)
                {
                    return;
                }
                html = Regex.Replace(html, @"<(script|style|head)\b.*?</\1>", "", RegexOptions.Singleline | RegexOptions.IgnoreCase);
                foreach (Match m in link.Matches(html))
                {
                    string href = WebUtility.HtmlDecode(m.Groups[2].Success ? m.Groups[2].Value : m.Groups[3].Value);
                    links.Add(new[] { Plain(m.Groups[4].Value).Trim(), Uri.IsWellFormedUriString(href, UriKind.Absolute) || address == null
                        ? href : new Uri(new Uri(address), href).AbsoluteUri });
                }
                text = Plain(Regex.Replace(html, @"<(br|/p|/div|/span|/h\d|/tr|/li)\b[^>]*>", "\n"));
                success = true;
            }

            static string Plain(string html) => string.Concat(WebUtility.HtmlDecode(Regex.Replace(html, "<[^>]*>", " ")).Split('\n')
                .Select(line => Regex.Replace(line, @"\s+", " ").Trim()).Where(line => line.Length > 0).Select(line => "\n  " + line));
        }
    }
}
