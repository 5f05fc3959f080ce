/*
 * Binds the Java listener interface, with its three callbacks for an encode argument error, a weak
 * network and a resumed network, in both directions. ISrsEncodeListener is the managed contract.
 * Its Register attributes name, for each method, the static getter that supplies a delegate when
 * Java calls into a .NET implementation, and that delegate's n_ method finds the managed object
 * and forwards the call. ISrsEncodeListenerInvoker works the other way: it wraps a Java object
 * that implements the interface, checks its type on construction, and holds a global reference to
 * its runtime class. It forwards each managed call to Java through JNI, using method IDs looked up
 * on first use.
 */
using Android.Runtime;
using Java.Interop;
using System;

namespace Net.Sydabex.Yasea
{
	public partial class SrsEncodeHandler
	{
		[global::System.CodeDom.Compiler.GeneratedCodeAttribute ("Xamarin.Android.Tools.BootstrapTasks", "15.0.10.0")]
		[global::Android.Runtime.Register ("net/sydabex/yasea/SrsEncodeHandler$SrsEncodeListener", "", "Net.Sydabex.Yasea.SrsEncodeHandler/ISrsEncodeListenerInvoker")]
		public partial interface ISrsEncodeListener : global::Android.Runtime.IJavaObject, IDisposable {

			/// <summary>
			/// The connector string names the getter in ISrsEncodeListenerInvoker that returns the
			/// marshaling delegate for this callback; the signature takes one
			/// IllegalArgumentException, which may be null, and returns void.
			/// </summary>
			[global::Android.Runtime.Register ("onEncodeIllegalArgumentException", "(Ljava/lang/IllegalArgumentException;)V", "GetOnEncodeIllegalArgumentException_Ljava_lang_IllegalArgumentException_Handler:Net.Sydabex.Yasea.SrsEncodeHandler/ISrsEncodeListenerInvoker, Yasea")]
			void OnEncodeIllegalArgumentException (global::Java.Lang.IllegalArgumentException? p0);

			[global::Android.Runtime.Register ("onNetworkResume", "()V", "GetOnNetworkResumeHandler:Net.Sydabex.Yasea.SrsEncodeHandler/ISrsEncodeListenerInvoker, Yasea")]
			void OnNetworkResume ();

			[global::Android.Runtime.Register ("onNetworkWeak", "()V", "GetOnNetworkWeakHandler:Net.Sydabex.Yasea.SrsEncodeHandler/ISrsEncodeListenerInvoker, Yasea")]
			void OnNetworkWeak ();
		}

		[global::System.CodeDom.Compiler.GeneratedCodeAttribute ("Xamarin.Android.Tools.BootstrapTasks", "15.0.10.0")]
		[global::Android.Runtime.Register ("net/sydabex/yasea/SrsEncodeHandler$SrsEncodeListener", DoNotGenerateAcw=true)]
		internal partial class ISrsEncodeListenerInvoker : global::Java.Lang.Object, ISrsEncodeListener {

			/// <summary>
			/// Resolved once when the invoker type is initialized, and used only by Validate to
			/// test whether a handle implements the interface.
			/// </summary>
			static IntPtr java_class_ref = JNIEnv.FindClass ("net/sydabex/yasea/SrsEncodeHandler$SrsEncodeListener");

			/// <summary>
			/// Method lookups for the forwarding calls go against the object's own runtime class
			/// held in class_ref, not against the interface class.
			/// </summary>
			protected override IntPtr ThresholdClass {
				get { return class_ref; }
			}

			protected override global::System.Type ThresholdType {
				get { return typeof (ISrsEncodeListenerInvoker); }
			}

			/// <summary>
			/// Global reference created in the constructor and released in Dispose; it is zero
			/// after disposal.
			/// </summary>
			IntPtr class_ref;

			/// <summary>
			/// Returns the managed peer for a Java handle, reusing an existing wrapper or creating
			/// an invoker; transfer says whether the caller's reference is taken over.
			/// </summary>
			public static ISrsEncodeListener? GetObject (IntPtr handle, JniHandleOwnership transfer)
			{
				return global::Java.Lang.Object.GetObject<ISrsEncodeListener> (handle, transfer);
			}

			/// <summary>
			/// Runs inside the base constructor arguments, so a handle whose object does not
			/// implement the interface throws InvalidCastException before any peer is set up.
			/// </summary>
			static IntPtr Validate (IntPtr handle)
			{
				if (!JNIEnv.IsInstanceOf (handle, java_class_ref))
					throw new InvalidCastException (string.Format ("Unable to convert instance of type '{0}' to type '{1}'.",
							JNIEnv.GetClassNameFromInstance (handle), "net.sydabex.yasea.SrsEncodeHandler.SrsEncodeListener"));
				return handle;
			}

			/// <summary>
			/// Deletes the class reference once; setting the field to zero makes a second Dispose
			/// skip the delete.
			/// </summary>
			protected override void Dispose (bool disposing)
			{
				if (this.class_ref != IntPtr.Zero)
					JNIEnv.DeleteGlobalRef (this.class_ref);
				this.class_ref = IntPtr.Zero;
				base.Dispose (disposing);
			}

			public ISrsEncodeListenerInvoker (IntPtr handle, JniHandleOwnership transfer) : base (Validate (handle), transfer)
			{
				// GetObjectClass returns a local reference that is valid only in the current JNI
				// frame, so it is promoted to a global one and the local slot is freed at once.
				IntPtr local_ref = JNIEnv.GetObjectClass (Handle);
				this.class_ref = JNIEnv.NewGlobalRef (local_ref);
				JNIEnv.DeleteLocalRef (local_ref);
			}

			/// <summary>
			/// Built on the first request and cached in a static field, so every Java call of this
			/// method reuses one delegate, and that delegate stays referenced while native code
			/// holds it.
			/// </summary>
			static Delegate? cb_onEncodeIllegalArgumentException_Ljava_lang_IllegalArgumentException_;
#pragma warning disable 0169
			static Delegate GetOnEncodeIllegalArgumentException_Ljava_lang_IllegalArgumentException_Handler ()
			{
				if (cb_onEncodeIllegalArgumentException_Ljava_lang_IllegalArgumentException_ == null)
					cb_onEncodeIllegalArgumentException_Ljava_lang_IllegalArgumentException_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_V) n_OnEncodeIllegalArgumentException_Ljava_lang_IllegalArgumentException_);
				return cb_onEncodeIllegalArgumentException_Ljava_lang_IllegalArgumentException_;
			}

			/// <summary>
			/// Entry point when Java calls the method on a .NET implementation. Both handles are
			/// borrowed (DoNotTransfer), the peer is looked up and asserted non-null, and a null
			/// exception handle becomes a null argument.
			/// </summary>
			static void n_OnEncodeIllegalArgumentException_Ljava_lang_IllegalArgumentException_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
			{
				global::Net.Sydabex.Yasea.SrsEncodeHandler.ISrsEncodeListener __this = global::Java.Lang.Object.GetObject<global::Net.Sydabex.Yasea.SrsEncodeHandler.ISrsEncodeListener> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
				global::Java.Lang.IllegalArgumentException? p0 = global::Java.Lang.Object.GetObject<global::Java.Lang.IllegalArgumentException> (native_p0, JniHandleOwnership.DoNotTransfer);
				__this.OnEncodeIllegalArgumentException (p0);
			}
#pragma warning restore 0169

			/// <summary>
			/// Zero until the first call, after which it holds the method ID found on class_ref for
			/// this invoker.
			/// </summary>
			IntPtr id_onEncodeIllegalArgumentException_Ljava_lang_IllegalArgumentException_;
			public unsafe void OnEncodeIllegalArgumentException (global::Java.Lang.IllegalArgumentException? p0)
			{
				if (id_onEncodeIllegalArgumentException_Ljava_lang_IllegalArgumentException_ == IntPtr.Zero)
					id_onEncodeIllegalArgumentException_Ljava_lang_IllegalArgumentException_ = JNIEnv.GetMethodID (class_ref, "onEncodeIllegalArgumentException", "(Ljava/lang/IllegalArgumentException;)V");
				// One JNI argument slot on the stack; JValue wraps the exception's handle, or a
				// null reference when p0 is null.
				JValue* __args = stackalloc JValue [1];
				__args [0] = new JValue (p0);
				JNIEnv.CallVoidMethod (Handle, id_onEncodeIllegalArgumentException_Ljava_lang_IllegalArgumentException_, __args);
			}

			static Delegate? cb_onNetworkResume;
#pragma warning disable 0169
			static Delegate GetOnNetworkResumeHandler ()
			{
				if (cb_onNetworkResume == null)
					cb_onNetworkResume = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_V) n_OnNetworkResume);
				return cb_onNetworkResume;
			}

			/// <summary>
			/// Same forwarding as the exception callback, but with no argument.
			/// </summary>
			static void n_OnNetworkResume (IntPtr jnienv, IntPtr native__this)
			{
				global::Net.Sydabex.Yasea.SrsEncodeHandler.ISrsEncodeListener __this = global::Java.Lang.Object.GetObject<global::Net.Sydabex.Yasea.SrsEncodeHandler.ISrsEncodeListener> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
				__this.OnNetworkResume ();
			}
#pragma warning restore 0169

			IntPtr id_onNetworkResume;
			public void OnNetworkResume ()
			{
				if (id_onNetworkResume == IntPtr.Zero)
					id_onNetworkResume = JNIEnv.GetMethodID (class_ref, "onNetworkResume", "()V");
				// Calls through JNI on the wrapped Java object, so the Java implementation runs on
				// the calling thread before this returns.
				JNIEnv.CallVoidMethod (Handle, id_onNetworkResume);
			}

			static Delegate? cb_onNetworkWeak;
#pragma warning disable 0169
			static Delegate GetOnNetworkWeakHandler ()
			{
				if (cb_onNetworkWeak == null)
					cb_onNetworkWeak = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_V) n_OnNetworkWeak);
				return cb_onNetworkWeak;
			}

			static void n_OnNetworkWeak (IntPtr jnienv, IntPtr native__this)
			{
				global::Net.Sydabex.Yasea.SrsEncodeHandler.ISrsEncodeListener __this = global::Java.Lang.Object.GetObject<global::Net.Sydabex.Yasea.SrsEncodeHandler.ISrsEncodeListener> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
				__this.OnNetworkWeak ();
			}
#pragma warning restore 0169

			IntPtr id_onNetworkWeak;
			public void OnNetworkWeak ()
			{
				if (id_onNetworkWeak == IntPtr.Zero)
					id_onNetworkWeak = JNIEnv.GetMethodID (class_ref, "onNetworkWeak", "()V");
				JNIEnv.CallVoidMethod (Handle, id_onNetworkWeak);
			}
		}
	}
}
