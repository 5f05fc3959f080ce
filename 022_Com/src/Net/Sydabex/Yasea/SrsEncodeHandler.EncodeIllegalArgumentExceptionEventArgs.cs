/*
 * Holds the Java IllegalArgumentException from the listener's encode-error callback as .NET event
 * data, so an EventHandler can receive it; the exception may be null.
 */
using System;

namespace Net.Sydabex.Yasea
{
	public partial class SrsEncodeHandler
	{
		[global::System.CodeDom.Compiler.GeneratedCodeAttribute ("Xamarin.Android.Tools.BootstrapTasks", "15.0.10.0")]
		public partial class EncodeIllegalArgumentExceptionEventArgs : global::System.EventArgs
		{
			public EncodeIllegalArgumentExceptionEventArgs (global::Java.Lang.IllegalArgumentException? p0)
			{
				this.p0 = p0;
			}

			global::Java.Lang.IllegalArgumentException? p0;
			public global::Java.Lang.IllegalArgumentException? P0 {
				get { return p0; }
			}
		}
	}
}
