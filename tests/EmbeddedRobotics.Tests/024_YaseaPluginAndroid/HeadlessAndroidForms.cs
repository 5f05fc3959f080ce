using System;
using System.IO;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.Android;
using Xamarin.Forms.Xaml.Internals;

namespace EmbeddedRobotics.Tests.YaseaPluginAndroid
{
    /// <summary>
    /// Lets Xamarin.Forms build views without a screen, as the Android platform: XAML elements marked
    /// targetPlatform=Android are built only when Device.RuntimePlatform is Android, and an Android view set as
    /// Content is wrapped by the platform's NativeValueConverterService.
    /// </summary>
    internal static class HeadlessAndroidForms
    {
        public static void Init()
        {
            Device.PlatformServices = new Services();
            DependencyService.Register<ISystemResourcesProvider, Resources>();
            DependencyService.Register<INativeValueConverterService, NativeValueConverterService>();
        }

        public class Resources : ISystemResourcesProvider
        {
            public IResourceDictionary GetSystemResources() => new ResourceDictionary();
        }

        private class Services : IPlatformServices
        {
            public bool IsInvokeRequired => false;
            public string RuntimePlatform => Device.Android;
            public OSAppTheme RequestedTheme => OSAppTheme.Unspecified;
            public void BeginInvokeOnMainThread(Action action) => action();
            public Ticker CreateTicker() => null;
            public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();
            public string GetHash(string input) => GetMD5Hash(input);
            public string GetMD5Hash(string input) => Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(input)));
            public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) => 14;
            public Color GetNamedColor(string name) => Color.Default;
            public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => throw new NotSupportedException();
            public IIsolatedStorageFile GetUserStoreForApplication() => throw new NotSupportedException();
            public void OpenUriAction(Uri uri) { }
            public void StartTimer(TimeSpan interval, Func<bool> callback) { }
            public void QuitApplication() { }
            public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => new SizeRequest(new Size(10, 10));
        }
    }
}
