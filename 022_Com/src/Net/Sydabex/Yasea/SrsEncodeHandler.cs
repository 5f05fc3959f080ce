/*
 * Managed binding for the Java SrsEncodeHandler class, an Android Handler created with a listener,
 * whose three notify methods report an encode argument error, a weak network and a resumed
 * network. Managed calls reach Java through JNI, with method IDs cached in static fields. For each
 * method, a static handler getter supplies a delegate so that Java can call back into a .NET
 * subclass that overrides it. Each call compares the runtime type with ThresholdType to choose
 * virtual or non-virtual dispatch, and the constructor creates the Java object only when none
 * exists yet for this peer.
 */
using Android.Runtime;
using Java.Interop;
using System;

namespace Net.Sydabex.Yasea
{
	[global::System.CodeDom.Compiler.GeneratedCodeAttribute ("Xamarin.Android.Tools.BootstrapTasks", "15.0.10.0")]
	[global::Android.Runtime.Register ("net/sydabex/yasea/SrsEncodeHandler", DoNotGenerateAcw=true)]
	public partial class SrsEncodeHandler : global::Android.OS.Handler
	{
		/// <summary>
		/// Filled on the first read of class_ref; passing it by ref lets FindClass look the class
		/// up once and return the cached reference afterwards.
		/// </summary>
		internal static IntPtr java_class_handle;
		internal static IntPtr class_ref {
			get {
				return JNIEnv.FindClass ("net/sydabex/yasea/SrsEncodeHandler", ref java_class_handle);
			}
		}

		/// <summary>
		/// ThresholdClass and ThresholdType mark the bound Java class and its exact managed type; a
		/// runtime type that differs from ThresholdType means a .NET subclass.
		/// </summary>
		protected override IntPtr ThresholdClass {
			get { return class_ref; }
		}

		protected override global::System.Type ThresholdType {
			get { return typeof (SrsEncodeHandler); }
		}

		/// <summary>
		/// Wraps an existing Java instance without running any Java constructor; transfer states
		/// whether this peer takes ownership of the reference.
		/// </summary>
		protected SrsEncodeHandler (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer)
		{
		}

		/// <summary>
		/// Method ID of the Java constructor that takes a listener; it is found on the first direct
		/// construction and reused after that.
		/// </summary>
		static IntPtr id_ctor_Lnet_sydabex_yasea_SrsEncodeHandler_SrsEncodeListener_;
		[global::Android.Runtime.Register (".ctor", "(Lnet/sydabex/yasea/SrsEncodeHandler$SrsEncodeListener;)V", "")]
		public unsafe SrsEncodeHandler (global::Net.Sydabex.Yasea.SrsEncodeHandler.ISrsEncodeListener? listener)
			: base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			// A non-zero handle means the Java object already exists, for instance when Java
			// constructed it and the runtime is creating its managed peer, so no second Java
			// object is made.
			if (((global::Java.Lang.Object) this).Handle != IntPtr.Zero)
				return;

			try {
				JValue* __args = stackalloc JValue [1];
				__args [0] = new JValue (listener);
				// For a subclass, the object is created from the subclass's own Java type so that
				// its overrides can be reached from Java; the constructor signature stays the same
				// and still passes the listener.
				if (((object) this).GetType () != typeof (SrsEncodeHandler)) {
					SetHandle (
							JNIEnv.StartCreateInstance (((object) this).GetType (), "(Lnet/sydabex/yasea/SrsEncodeHandler$SrsEncodeListener;)V", __args),
							JniHandleOwnership.TransferLocalRef);
					JNIEnv.FinishCreateInstance (((global::Java.Lang.Object) this).Handle, "(Lnet/sydabex/yasea/SrsEncodeHandler$SrsEncodeListener;)V", __args);
					return;
				}

				// Only the exact type reaches this point. The constructor ID is looked up against
				// class_ref and cached, then the Java object is created and its constructor run in
				// two steps.
				if (id_ctor_Lnet_sydabex_yasea_SrsEncodeHandler_SrsEncodeListener_ == IntPtr.Zero)
					id_ctor_Lnet_sydabex_yasea_SrsEncodeHandler_SrsEncodeListener_ = JNIEnv.GetMethodID (class_ref, "<init>", "(Lnet/sydabex/yasea/SrsEncodeHandler$SrsEncodeListener;)V");
				SetHandle (
						JNIEnv.StartCreateInstance (class_ref, id_ctor_Lnet_sydabex_yasea_SrsEncodeHandler_SrsEncodeListener_, __args),
						JniHandleOwnership.TransferLocalRef);
				JNIEnv.FinishCreateInstance (((global::Java.Lang.Object) this).Handle, class_ref, id_ctor_Lnet_sydabex_yasea_SrsEncodeHandler_SrsEncodeListener_, __args);
			} finally {
				// Keeps the listener wrapper reachable until the JNI call that used its handle has
				// returned, whether or not construction threw.
				global::System.GC.KeepAlive (listener);
			}
		}

		static Delegate? cb_notifyEncodeIllegalArgumentException_Ljava_lang_IllegalArgumentException_;
#pragma warning disable 0169
		/// <summary>
		/// Delegate created once and cached; Java reaches n_NotifyEncodeIllegalArgumentException
		/// through it when a .NET subclass overrides the method.
		/// </summary>
		static Delegate GetNotifyEncodeIllegalArgumentException_Ljava_lang_IllegalArgumentException_Handler ()
		{
			if (cb_notifyEncodeIllegalArgumentException_Ljava_lang_IllegalArgumentException_ == null)
				cb_notifyEncodeIllegalArgumentException_Ljava_lang_IllegalArgumentException_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_V) n_NotifyEncodeIllegalArgumentException_Ljava_lang_IllegalArgumentException_);
			return cb_notifyEncodeIllegalArgumentException_Ljava_lang_IllegalArgumentException_;
		}

		/// <summary>
		/// Called from Java on a .NET peer. The instance and exception handles are borrowed, and
		/// the call goes to the virtual managed method, so an override in a subclass runs.
		/// </summary>
		static void n_NotifyEncodeIllegalArgumentException_Ljava_lang_IllegalArgumentException_ (IntPtr jnienv, IntPtr native__this, IntPtr native_e)
		{
			global::Net.Sydabex.Yasea.SrsEncodeHandler __this = global::Java.Lang.Object.GetObject<global::Net.Sydabex.Yasea.SrsEncodeHandler> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			global::Java.Lang.IllegalArgumentException? e = global::Java.Lang.Object.GetObject<global::Java.Lang.IllegalArgumentException> (native_e, JniHandleOwnership.DoNotTransfer);
			__this.NotifyEncodeIllegalArgumentException (e);
		}
#pragma warning restore 0169

		static IntPtr id_notifyEncodeIllegalArgumentException_Ljava_lang_IllegalArgumentException_;
		[global::Android.Runtime.Register ("notifyEncodeIllegalArgumentException", "(Ljava/lang/IllegalArgumentException;)V", "GetNotifyEncodeIllegalArgumentException_Ljava_lang_IllegalArgumentException_Handler")]
		public virtual unsafe void NotifyEncodeIllegalArgumentException (global::Java.Lang.IllegalArgumentException? e)
		{
			if (id_notifyEncodeIllegalArgumentException_Ljava_lang_IllegalArgumentException_ == IntPtr.Zero)
				id_notifyEncodeIllegalArgumentException_Ljava_lang_IllegalArgumentException_ = JNIEnv.GetMethodID (class_ref, "notifyEncodeIllegalArgumentException", "(Ljava/lang/IllegalArgumentException;)V");
			try {
				JValue* __args = stackalloc JValue [1];
				__args [0] = new JValue (e);
				// For the exact type, this is an ordinary virtual call on the Java object. For a
				// subclass, it is a non-virtual call to the bound class's Java method, resolved
				// against ThresholdClass on each call. For example, a subclass whose override
				// calls base.NotifyEncodeIllegalArgumentException gets the Java body directly,
				// where a virtual call would dispatch back into its own override.
				if (((object) this).GetType () == ThresholdType)
					JNIEnv.CallVoidMethod (((global::Java.Lang.Object) this).Handle, id_notifyEncodeIllegalArgumentException_Ljava_lang_IllegalArgumentException_, __args);
				else
					JNIEnv.CallNonvirtualVoidMethod (((global::Java.Lang.Object) this).Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "notifyEncodeIllegalArgumentException", "(Ljava/lang/IllegalArgumentException;)V"), __args);
			} finally {
				// Keeps the exception wrapper alive until Java has finished using its handle.
				global::System.GC.KeepAlive (e);
			}
		}

		static Delegate? cb_notifyNetworkResume;
#pragma warning disable 0169
		/// <summary>
		/// Delegate created once and cached; Java reaches n_NotifyNetworkResume through it when a
		/// .NET subclass overrides the method.
		/// </summary>
		static Delegate GetNotifyNetworkResumeHandler ()
		{
			if (cb_notifyNetworkResume == null)
				cb_notifyNetworkResume = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_V) n_NotifyNetworkResume);
			return cb_notifyNetworkResume;
		}

		static void n_NotifyNetworkResume (IntPtr jnienv, IntPtr native__this)
		{
			global::Net.Sydabex.Yasea.SrsEncodeHandler __this = global::Java.Lang.Object.GetObject<global::Net.Sydabex.Yasea.SrsEncodeHandler> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			__this.NotifyNetworkResume ();
		}
#pragma warning restore 0169

		static IntPtr id_notifyNetworkResume;
		[global::Android.Runtime.Register ("notifyNetworkResume", "()V", "GetNotifyNetworkResumeHandler")]
		public virtual void NotifyNetworkResume ()
		{
			if (id_notifyNetworkResume == IntPtr.Zero)
				id_notifyNetworkResume = JNIEnv.GetMethodID (class_ref, "notifyNetworkResume", "()V");
			// Same dispatch choice as NotifyEncodeIllegalArgumentException, but with no arguments.
			if (((object) this).GetType () == ThresholdType)
				JNIEnv.CallVoidMethod (((global::Java.Lang.Object) this).Handle, id_notifyNetworkResume);
			else
				JNIEnv.CallNonvirtualVoidMethod (((global::Java.Lang.Object) this).Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "notifyNetworkResume", "()V"));
		}

		static Delegate? cb_notifyNetworkWeak;
#pragma warning disable 0169
		static Delegate GetNotifyNetworkWeakHandler ()
		{
			if (cb_notifyNetworkWeak == null)
				cb_notifyNetworkWeak = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_V) n_NotifyNetworkWeak);
			return cb_notifyNetworkWeak;
		}

		static void n_NotifyNetworkWeak (IntPtr jnienv, IntPtr native__this)
		{
			global::Net.Sydabex.Yasea.SrsEncodeHandler __this = global::Java.Lang.Object.GetObject<global::Net.Sydabex.Yasea.SrsEncodeHandler> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			__this.NotifyNetworkWeak ();
		}
#pragma warning restore 0169

		static IntPtr id_notifyNetworkWeak;
		[global::Android.Runtime.Register ("notifyNetworkWeak", "()V", "GetNotifyNetworkWeakHandler")]
		public virtual void NotifyNetworkWeak ()
		{
			// The cached method ID is used only in the exact-type branch; the subclass branch
			// resolves its own ID against ThresholdClass.
			if (id_notifyNetworkWeak == IntPtr.Zero)
				id_notifyNetworkWeak = JNIEnv.GetMethodID (class_ref, "notifyNetworkWeak", "()V");
			if (((object) this).GetType () == ThresholdType)
				JNIEnv.CallVoidMethod (((global::Java.Lang.Object) this).Handle, id_notifyNetworkWeak);
			else
				JNIEnv.CallNonvirtualVoidMethod (((global::Java.Lang.Object) this).Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "notifyNetworkWeak", "()V"));
		}
	}
}
