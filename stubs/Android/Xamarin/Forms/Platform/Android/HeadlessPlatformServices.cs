// Stands in for Xamarin.Forms.Platform.Android's AndroidPlatformServices and system resources provider, with no
// screen: main-thread work goes through the main Looper (which the host pumps), timers and the animation ticker
// post to it, sizes come from a fixed font metric.
using System;
using System.IO;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Android.OS;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms.Platform.Android
{
	public sealed partial class HeadlessPlatformServices : IPlatformServices, ISystemResourcesProvider
	{
		static readonly HttpClient http = new HttpClient ();

		/// <summary>With no looper running (no host), main-thread work runs at once, one piece at a time, as on one main thread.</summary>
		static readonly object main = new object ();

		/// <summary>Runs the action on the main looper; with no looper running (no host), at once.</summary>
		static void OnMain (Action action)
		{
			if (Looper.MainLooper.Thread == null || Looper.MainLooper.IsCurrentThread)
				lock (main) action ();
			else
				Looper.MainLooper.Post (action);
		}

		public bool IsInvokeRequired => Looper.MainLooper.Thread != null && !Looper.MainLooper.IsCurrentThread;

		public string RuntimePlatform => Device.Android;

		public OSAppTheme RequestedTheme => OSAppTheme.Light;

		public void BeginInvokeOnMainThread (Action action)
		{
			if (Looper.MainLooper.Thread == null)
				lock (main) action ();
			else
				Looper.MainLooper.Post (action);
		}

		public Ticker CreateTicker () => new LooperTicker ();

		public Assembly[] GetAssemblies () => AppDomain.CurrentDomain.GetAssemblies ();

		public string GetHash (string input) => Convert.ToHexString (MD5.HashData (Encoding.UTF8.GetBytes (input)));

		public string GetMD5Hash (string input) => GetHash (input);

		/// <summary>Android's sp sizes of the named sizes (Default 14).</summary>
		public double GetNamedSize (NamedSize size, Type targetElementType, bool useOldSizes)
		{
			switch (size) {
			case NamedSize.Micro: return 10;
			case NamedSize.Small: return 14;
			case NamedSize.Medium: return 17;
			case NamedSize.Large: return 22;
			case NamedSize.Body: return 16;
			case NamedSize.Caption: return 12;
			case NamedSize.Header: return 96;
			case NamedSize.Subtitle: return 16;
			case NamedSize.Title: return 24;
			default: return 14;
			}
		}

		public Color GetNamedColor (string name) => Color.Default;

		/// <summary>A text's size at 8 units a character and 20 a line; other views 40 x 40.</summary>
		public SizeRequest GetNativeSize (VisualElement view, double widthConstraint, double heightConstraint)
		{
			var text = (view as Label)?.Text ?? (view as Button)?.Text ?? (view as Entry)?.Text;
			var size = text == null ? new Size (40, 40) : new Size (Math.Min (text.Length * 8, double.IsInfinity (widthConstraint) ? text.Length * 8 : widthConstraint), 20);
			return new SizeRequest (size);
		}

		public async Task<Stream> GetStreamAsync (Uri uri, CancellationToken cancellationToken)
		{
			var response = await http.GetAsync (uri, cancellationToken);
			return response.IsSuccessStatusCode ? await response.Content.ReadAsStreamAsync () : null;
		}

		public IIsolatedStorageFile GetUserStoreForApplication () => throw new NotSupportedException ("No isolated storage on the host");

		public void OpenUriAction (Uri uri) => Console.WriteLine ("[open] " + uri);

		public void QuitApplication () => global::Android.App.ActivityManager.FinishAll ();

		public void StartTimer (TimeSpan interval, Func<bool> callback)
		{
			Timer timer = null;
			timer = new Timer (_ => OnMain (() => {
				if (!callback ())
					timer.Dispose ();
			}), null, interval, interval);
		}

		public IResourceDictionary GetSystemResources () => new ResourceDictionary ();

		sealed class LooperTicker : Ticker
		{
			Timer timer;

			protected override void EnableTimer ()
			{
				timer ??= new Timer (_ => OnMain (() => SendSignals (-1)), null, 0, 16);
			}

			protected override void DisableTimer ()
			{
				timer?.Dispose ();
				timer = null;
			}
		}

		/// <summary>The screen the host lays pages out on: 480×800, one pixel per unit, in portrait.</summary>
		internal sealed class ScreenInfo : DeviceInfo
		{
			public ScreenInfo () => CurrentOrientation = DeviceOrientation.Portrait;

			public override Size PixelScreenSize => new Size (480, 800);

			public override Size ScaledScreenSize => PixelScreenSize;

			public override double ScalingFactor => 1;
		}
	}
}
