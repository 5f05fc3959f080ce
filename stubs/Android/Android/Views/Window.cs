// Stands in for Mono.Android's Android.Views.Window, IWindowManager, Display and WindowManagerFlags: the window's
// flags are kept; the display is the headless screen of DisplayMetrics' defaults.
using System;
using Android.Runtime;
using Android.Util;

namespace Android.Views
{
	[Register ("android/view/Window", DoNotGenerateAcw = true)]
	public partial class Window : Java.Lang.Object
	{
		public WindowManagerFlags Flags { get; private set; }

		public void SetFlags (WindowManagerFlags flags, WindowManagerFlags mask)
		{
			Flags = (Flags & ~mask) | (flags & mask);
		}

		public void AddFlags (WindowManagerFlags flags) => Flags |= flags;

		public void ClearFlags (WindowManagerFlags flags) => Flags &= ~flags;
	}

	public partial interface IWindowManager : IJavaObject
	{
		Display DefaultDisplay { get; }
	}

	internal sealed class WindowManager : Java.Lang.Object, IWindowManager
	{
		internal static readonly WindowManager Instance = new WindowManager ();

		public Display DefaultDisplay { get; } = new Display ();
	}

	[Register ("android/view/Display", DoNotGenerateAcw = true)]
	public partial class Display : Java.Lang.Object
	{
		public void GetMetrics (DisplayMetrics outMetrics)
		{
			var d = new DisplayMetrics ();
			outMetrics.Density = d.Density;
			outMetrics.ScaledDensity = d.ScaledDensity;
			outMetrics.DensityDpi = d.DensityDpi;
			outMetrics.WidthPixels = d.WidthPixels;
			outMetrics.HeightPixels = d.HeightPixels;
		}
	}

	[Flags]
	public enum WindowManagerFlags
	{
		KeepScreenOn = 0x80,
		Fullscreen = 0x400,
		Secure = 0x2000,
	}
}
