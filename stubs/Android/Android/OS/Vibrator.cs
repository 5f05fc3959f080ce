// Stands in for Mono.Android's Android.OS.Vibrator and VibrationEffect: the host has no motor, so a vibration is
// printed.
using System;
using Android.Runtime;

namespace Android.OS
{
	[Register ("android/os/Vibrator", DoNotGenerateAcw = true)]
	public partial class Vibrator : Java.Lang.Object
	{
		internal static readonly Vibrator Instance = new Vibrator ();

		public void Vibrate (VibrationEffect effect)
		{
			if (effect.Milliseconds <= 0)
				throw new Java.Lang.IllegalArgumentException ("Timings must be positive");
			Console.WriteLine ($"[vibrate] {effect.Milliseconds} ms");
		}
	}

	[Register ("android/os/VibrationEffect", DoNotGenerateAcw = true)]
	public partial class VibrationEffect : Java.Lang.Object
	{
		VibrationEffect (long milliseconds, int amplitude)
		{
			Milliseconds = milliseconds;
			Amplitude = amplitude;
		}

		internal long Milliseconds { get; }
		internal int Amplitude { get; }

		public static VibrationEffect CreateOneShot (long milliseconds, int amplitude) => new VibrationEffect (milliseconds, amplitude);
	}
}
