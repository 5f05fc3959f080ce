using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xunit;

namespace EmbeddedRobotics.Tests.VibrationClient
{
    /// <summary>
    /// Until stubs/Android's Forms.Init does it: a headless Device.PlatformServices and system
    /// resources, so Xamarin.Forms pages build, bind and navigate without a screen. Alerts are
    /// recorded and answered with Answer.
    /// </summary>
    public class HeadlessForms : IPlatformServices, ISystemResourcesProvider
    {
        static readonly object sync = new object();
        static bool started;
        public static ConcurrentQueue<string> Alerts { get; } = new ConcurrentQueue<string>();
        public static bool Answer { get; set; } = true;

        public static void Init()
        {
            lock (sync)
            {
                if (started) return;
                started = true;
                // The client keeps its files in the home folder (Android: the app's own folder).
                // (MyDocuments is "" unless HOME/Documents exists.)
                var home = Directory.CreateTempSubdirectory("vibclient").FullName;
                Directory.CreateDirectory(Path.Combine(home, "Documents"));
                Environment.SetEnvironmentVariable("HOME", home);
                AppDomain.CurrentDomain.ProcessExit += (s, e) => Directory.Delete(home, true);
                var services = new HeadlessForms();
                Device.PlatformServices = services;
                DependencyService.RegisterSingleton<ISystemResourcesProvider>(services);
                MessagingCenter.Subscribe<Page, AlertArguments>(services, "Xamarin.SendAlert", (p, a) =>
                {
                    Alerts.Enqueue(a.Title + ": " + a.Message);
                    a.SetResult(Answer);
                });
            }
        }

        /// <summary>
        /// Makes app the current application and "renders" every element of it, now and when
        /// added, as a platform's renderers would: only then do pages lay out and show alerts.
        /// </summary>
        public static void Show(Application app)
        {
            Application.Current = app;
            Render(app.MainPage);
            app.DescendantAdded += (s, e) => Render(e.Element);
        }

        static readonly PropertyInfo platformEnabled = typeof(VisualElement).GetProperty("IsPlatformEnabled", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);

        static void Render(Element element)
        {
            foreach (var e in new[] { element }.Concat(Descendants(element)).OfType<VisualElement>())
                platformEnabled.SetValue(e, true);
        }

        public static async Task Until(Func<bool> condition, int ms = 4000)
        {
            for (int i = 0; i < ms / 20 && !condition(); i++)
                await Task.Delay(20);
            Assert.True(condition(), "timed out; alerts: " + string.Join(" | ", Alerts));
        }

        public static IEnumerable<Element> Descendants(Element element)
        {
            foreach (var child in ((IElementController)element).LogicalChildren)
            {
                yield return child;
                foreach (var d in Descendants(child))
                    yield return d;
            }
        }

        public bool IsInvokeRequired => false;
        public string RuntimePlatform => "Headless";
        public OSAppTheme RequestedTheme => OSAppTheme.Light;
        public void BeginInvokeOnMainThread(Action action) => action();
        public Ticker CreateTicker() => new NoTicker();
        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();
        public string GetHash(string input) => Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(input)));
        public string GetMD5Hash(string input) => GetHash(input);
        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) => 14;
        public Color GetNamedColor(string name) => Color.Default;
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => new SizeRequest(new Size(40, 20));
        public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => Task.FromResult<Stream>(null);
        public IIsolatedStorageFile GetUserStoreForApplication() => throw new NotSupportedException();
        public void OpenUriAction(Uri uri) { }
        public void QuitApplication() { }
        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            Timer timer = null;
            timer = new Timer(_ => { if (!callback()) timer.Dispose(); }, null, interval, interval);
        }

        public IResourceDictionary GetSystemResources() => new ResourceDictionary();

        class NoTicker : Ticker
        {
            protected override void DisableTimer() { }
            protected override void EnableTimer() { }
        }
    }
}
