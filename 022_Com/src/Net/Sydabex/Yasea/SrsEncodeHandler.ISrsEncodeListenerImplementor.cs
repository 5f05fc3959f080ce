/*
 * Lets .NET code subscribe to the Java listener callbacks as ordinary events. The implementor is a
 * Java-visible object whose three interface methods each raise the matching EventHandler field
 * with the sender given at construction, and do nothing when that field is null.
 */
using Android.Runtime;
using Java.Interop;
using System;

namespace Net.Sydabex.Yasea
{
	partial class SrsEncodeHandler
	{
		[global::System.CodeDom.Compiler.GeneratedCodeAttribute ("Xamarin.Android.Tools.BootstrapTasks", "15.0.10.0")]
		[global::Android.Runtime.Register ("mono/net/sydabex/yasea/SrsEncodeHandler_SrsEncodeListenerImplementor")]
		sealed partial class ISrsEncodeListenerImplementor : global::Java.Lang.Object, global::Net.Sydabex.Yasea.SrsEncodeHandler.ISrsEncodeListener {

			object sender;

			public global::System.EventHandler<global::Net.Sydabex.Yasea.SrsEncodeHandler.EncodeIllegalArgumentExceptionEventArgs>? OnEncodeIllegalArgumentExceptionHandler;
			public global::System.EventHandler? OnNetworkResumeHandler;
			public global::System.EventHandler? OnNetworkWeakHandler;

			/// <summary>
			/// StartCreateInstance makes the Java object with its no-argument constructor and hands
			/// the local reference to this peer; FinishCreateInstance then runs that constructor
			/// once the peer is bound to the handle.
			/// </summary>
			public ISrsEncodeListenerImplementor (object sender)
				: base (
					global::Android.Runtime.JNIEnv.StartCreateInstance ("mono/net/sydabex/yasea/SrsEncodeHandler_SrsEncodeListenerImplementor", "()V"),
					JniHandleOwnership.TransferLocalRef)
			{
				global::Android.Runtime.JNIEnv.FinishCreateInstance (((global::Java.Lang.Object) this).Handle, "()V");
				this.sender = sender;
			}

			public void OnEncodeIllegalArgumentException (global::Java.Lang.IllegalArgumentException? p0)
			{
				// Copying the field to a local first means that a handler removed on another
				// thread between the null check and the call cannot cause a null dereference.
				global::System.EventHandler<global::Net.Sydabex.Yasea.SrsEncodeHandler.EncodeIllegalArgumentExceptionEventArgs>? __h = OnEncodeIllegalArgumentExceptionHandler;
				if (__h != null)
					__h (sender, new global::Net.Sydabex.Yasea.SrsEncodeHandler.EncodeIllegalArgumentExceptionEventArgs (p0));
			}

			public void OnNetworkResume ()
			{
				global::System.EventHandler? __h = OnNetworkResumeHandler;
				if (__h != null)
					__h (sender, new global::System.EventArgs ());
			}

			public void OnNetworkWeak ()
			{
				global::System.EventHandler? __h = OnNetworkWeakHandler;
				if (__h != null)
					__h (sender, new global::System.EventArgs ());
			}

			/// <summary>
			/// True only when all three handler fields are null, meaning no subscriber is left on
			/// this implementor.
			/// </summary>
			internal static bool __IsEmpty (ISrsEncodeListenerImplementor value)
			{
				return value.OnEncodeIllegalArgumentExceptionHandler == null && value.OnNetworkResumeHandler == null && value.OnNetworkWeakHandler == null;
			}
		}
	}
}
