// The device stand-in: does a phone platform's part for the app under Mono, in plain form. Forms gets
// platform services with one main-thread queue; the page on screen is "rendered" (platform enabled, each
// WebView driven by a small browser that fetches nothing); alerts are printed and answered by the next
// typed line; typed commands stand for touches, and the screen is printed after each one.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Plugin.Connectivity;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Host
{
    class MainThread : SynchronizationContext, IPlatformServices
    {
        public static readonly MainThread Instance = new MainThread();
        readonly BlockingCollection<Action> queue = new BlockingCollection<Action>();
        readonly Thread thread = Thread.CurrentThread;
        int operations;

        public override void Post(SendOrPostCallback d, object state) => queue.Add(() => d(state));
        public override void OperationStarted() => Interlocked.Increment(ref operations);
        public override void OperationCompleted() => Interlocked.Decrement(ref operations);

        /// <summary>Runs the queue until it is empty and no async operation is left, or one waits on an alert.</summary>
        public void RunUntilIdle(Func<bool> waitsOnAlert)
        {
            while (true)
            {
                var waiting = operations > 0 && !waitsOnAlert();
                if (queue.TryTake(out var action, waiting ? 100 : 0))
                    action();
                else if (!waiting)
                    return;
            }
        }

        public void BeginInvokeOnMainThread(Action action) => queue.Add(action);
        public void StartTimer(TimeSpan interval, Func<bool> callback) =>
            Task.Delay(interval).ContinueWith(_ => queue.Add(() => { if (callback()) StartTimer(interval, callback); }));
        public bool IsInvokeRequired => Thread.CurrentThread != thread;
        /// <summary>
        /// The platform is reported as Android although the host runs under Mono on a desktop, so
        /// app code that checks Device.RuntimePlatform takes its Android branches.
        /// </summary>
        public string RuntimePlatform => Device.Android;
        public OSAppTheme RequestedTheme => OSAppTheme.Unspecified;
        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();
        /// <summary>
        /// Every NamedSize gives 14 here, where the Android platform services give a different size
        /// for each NamedSize.
        /// </summary>
        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) => 14;
        public Color GetNamedColor(string name) => Color.Default;
        /// <summary>
        /// An empty SizeRequest comes back for every view, where a device platform measures the
        /// native control, so nothing is really measured.
        /// </summary>
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => new SizeRequest();
        /// <summary>
        /// Anything that needs the Forms ticker, such as its animations, throws here, where a
        /// device platform supplies a ticker.
        /// </summary>
        public Ticker CreateTicker() => throw new NotSupportedException();
        public string GetHash(string input) => throw new NotSupportedException();
        public string GetMD5Hash(string input) => throw new NotSupportedException();
        /// <summary>
        /// Streams for URIs are never fetched here: the call throws, where a device platform
        /// downloads the content.
        /// </summary>
        public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => throw new NotSupportedException();
        public IIsolatedStorageFile GetUserStoreForApplication() => throw new NotSupportedException();
        public void OpenUriAction(Uri uri) => throw new NotSupportedException();
        public void QuitApplication() => throw new NotSupportedException();
    }

    class SystemResources : ISystemResourcesProvider
    {
        public IResourceDictionary GetSystemResources() => new ResourceDictionary();
    }

    /// <summary>Drives one WebView: loads raise Navigating, then Navigated unless cancelled; keeps the history.</summary>
    class Browser
    {
        readonly WebView web;
        readonly List<string> history = new List<string>();

        public Browser(WebView web)
        {
            this.web = web;
            web.PropertyChanged += (s, e) => { if (e.PropertyName == WebView.SourceProperty.PropertyName) Load(SourceUrl, WebNavigationEvent.NewPage); };
            web.ReloadRequested += (s, e) => Load(Url, WebNavigationEvent.Refresh);
            web.GoBackRequested += (s, e) => Load(history[history.Count - 2], WebNavigationEvent.Back);
            web.EvalRequested += (s, e) => Console.WriteLine("eval " + e.Script);
            Load(SourceUrl, WebNavigationEvent.NewPage);
        }

        string SourceUrl => ((UrlWebViewSource)web.Source).Url;
        public string Url => history.LastOrDefault();

        public void Load(string url, WebNavigationEvent kind) => Device.BeginInvokeOnMainThread(() =>
        {
            var navigating = new WebNavigatingEventArgs(kind, web.Source, url);
            ((IWebViewController)web).SendNavigating(navigating);
            if (navigating.Cancel)
                return;
            if (kind == WebNavigationEvent.Back)
                history.RemoveAt(history.Count - 1);
            else if (kind == WebNavigationEvent.NewPage)
                history.Add(url);
            ((IWebViewController)web).CanGoBack = history.Count > 1;
            ((IWebViewController)web).SendNavigated(new WebNavigatedEventArgs(kind, web.Source, url, WebNavigationResult.Success));
        });
    }

    static class Program
    {
        static readonly Dictionary<WebView, Browser> browsers = new Dictionary<WebView, Browser>();
        static AlertArguments alert;

        static void Main()
        {
            Console.OutputEncoding = new UTF8Encoding(false);
            SynchronizationContext.SetSynchronizationContext(MainThread.Instance);
            Device.PlatformServices = MainThread.Instance;
            DependencyService.Register<ISystemResourcesProvider, SystemResources>();
            MessagingCenter.Subscribe<Page, AlertArguments>(MainThread.Instance, Page.AlertSignalName, (page, args) =>
            {
                alert = args;
                Console.WriteLine($"alert {args.Title}: {args.Message} [{args.Accept}/{args.Cancel}]");
            });

            Application.Current = new App.App();
            Print();
            Show();
            for (string line; (line = Console.ReadLine()) != null;)
            {
                var command = line.Trim().Split(new[] { ' ' }, 2);
                var argument = command.Length > 1 ? command[1] : "";
                var screen = Screen().Last();
                if (alert != null)
                {
                    var answered = alert;
                    alert = null;
                    answered.SetResult(command[0] == "yes");
                }
                else if (command[0] == "tap")
                    Tap(screen, argument);
                else if (command[0] == "tab")
                {
                    var tabs = Screen().OfType<TabbedPage>().Single();
                    tabs.CurrentPage = tabs.Children.Single(page => page.GetType().Name == argument);
                }
                else if (command[0] == "go")
                    screen.Descendants().OfType<WebView>().Select(web => browsers[web]).Single().Load(argument, WebNavigationEvent.NewPage);
                else if (command[0] == "back" && !Application.Current.MainPage.SendBackButtonPressed())
                    return;
                else if (command[0] == "offline" || command[0] == "online")
                    CrossConnectivity.Current.IsConnected = command[0] == "online";
                Show();
            }
        }

        /// <summary>The pages on screen, from Application.MainPage through NavigationPage and TabbedPage.</summary>
        static IEnumerable<Page> Screen()
        {
            for (var page = Application.Current.MainPage; page != null;)
            {
                yield return page;
                page = page is NavigationPage navigation ? navigation.CurrentPage : (page as TabbedPage)?.CurrentPage;
            }
        }

        static bool Visible(Element element) =>
            element == null || (!(element is VisualElement visual) || visual.IsVisible) && Visible(element.Parent);

        static IEnumerable<(string Name, Element View)> NamedViews(Page page) =>
            page.GetType().GetFields(BindingFlags.Instance | BindingFlags.NonPublic)
                .Where(field => typeof(Element).IsAssignableFrom(field.FieldType))
                .Select(field => (field.Name, (Element)field.GetValue(page)))
                .Where(named => Visible(named.Item2));

        static void Tap(Page page, string name)
        {
            var view = NamedViews(page).FirstOrDefault(named => named.Name == name).View;
            if (view is IButtonController button)
                button.SendClicked();
            else if (view is GestureElement span)
                foreach (var tap in span.GestureRecognizers.OfType<TapGestureRecognizer>())
                    tap.SendTapped(span.Parent?.Parent as View);
            else
                Console.WriteLine($"no {name} on screen");
        }

        /// <summary>Renders the pages on screen until the app is idle, then prints the screen.</summary>
        static void Show()
        {
            bool rendered;
            do
            {
                MainThread.Instance.RunUntilIdle(() => alert != null);
                rendered = false;
                foreach (var page in Screen())
                    ((IVisualElementController)page).IsPlatformEnabled = true;
                foreach (var web in Screen().Last().Descendants().OfType<WebView>().Where(web => !browsers.ContainsKey(web)))
                {
                    browsers[web] = new Browser(web);
                    rendered = true;
                }
            } while (rendered);
            Print();
        }

        static void Print()
        {
            var screen = Screen().Last();
            Console.WriteLine("screen " + screen.GetType().Name);
            foreach (var tabs in Screen().OfType<TabbedPage>())
                Console.WriteLine("  tabs " + string.Join(" ", tabs.Children.Select(page => page.GetType().Name)));
            foreach (var (name, view) in NamedViews(screen))
                Console.WriteLine($"  {name}{Text(view)}");
        }

        static string Text(Element view) =>
            view is WebView web ? ": " + browsers[web].Url
            : view is Button button ? ": " + button.Text
            : view is Label label ? ": " + label.Text
            : view is Span span ? ": " + span.Text : "";
    }
}
