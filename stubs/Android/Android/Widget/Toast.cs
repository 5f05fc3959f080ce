// Stands in for Mono.Android's Android.Widget.Toast: a shown toast is printed (and kept as Last for the host).
using System;
using Android.Content;
using Android.Runtime;

namespace Android.Widget
{
	[Register ("android/widget/Toast", DoNotGenerateAcw = true)]
	public partial class Toast : Java.Lang.Object
	{
		readonly string text;

		Toast (string text)
		{
			this.text = text;
		}

		public static string Last { get; private set; }

		public static Toast MakeText (Context context, string text, ToastLength duration) => new Toast (text);

		public void Show ()
		{
			Last = text;
			Console.WriteLine ("[toast] " + text);
		}
	}

	public enum ToastLength
	{
		Short = 0,
		Long = 1,
	}
}
