/*
 * Lets managed code create and drive a Java Android Handler subclass and its nested listener
 * interface through JNI. A managed call to a Notify method looks up the Java method ID once,
 * caches it in a static field and invokes the Java method. When Java calls back, the static n_
 * method named by a Get...Handler connector turns the raw handles into managed objects and
 * forwards them to the virtual managed method. ISrsRecordListenerInvoker lets managed code call a
 * Java-side listener, while ISrsRecordListenerImplementor is a Java-visible listener that turns
 * each callback into a .NET event-handler call carrying one of the EventArgs classes.
 */
using System;
using Android.OS;
using Android.Runtime;

namespace Net.Sydabex.Yasea
{
	/// <summary>
	/// Binds this type to the existing Java class of the given JNI name; DoNotGenerateAcw means no
	/// Java wrapper class is produced for it, so the Java class itself is what gets instantiated
	/// and called.
	/// </summary>
	[Register ("net/sydabex/yasea/SrsRecordHandler", DoNotGenerateAcw = true)]
	public class SrsRecordHandler : global::Android.OS.Handler
	{
		/// <summary>
		/// Cached JNI class reference, zero until class_ref is first read and FindClass fills it
		/// through the ref argument; every method ID in this class is looked up against it.
		/// </summary>
		internal static IntPtr java_class_handle;
		internal static IntPtr class_ref {
			get { return JNIEnv.FindClass ("net/sydabex/yasea/SrsRecordHandler", ref java_class_handle); }
		}

		/// <summary>
		/// ThresholdClass and ThresholdType are compared with GetType() in each Notify method to
		/// choose between a virtual and a non-virtual Java call.
		/// </summary>
		protected override IntPtr ThresholdClass {
			get { return class_ref; }
		}

		protected override Type ThresholdType {
			get { return typeof (SrsRecordHandler); }
		}

		/// <summary>
		/// Used when the runtime wraps a Java instance that already exists; transfer says whether
		/// this wrapper takes over the given reference or leaves it with the caller.
		/// </summary>
		protected SrsRecordHandler (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer)
		{
		}

		/// <summary>
		/// Constructor method ID, looked up only on the first construction of an exact
		/// SrsRecordHandler and reused afterwards.
		/// </summary>
		static IntPtr id_ctor_Lnet_sydabex_yasea_SrsRecordHandler_SrsRecordListener_;
		[Register (".ctor", "(Lnet/sydabex/yasea/SrsRecordHandler$SrsRecordListener;)V", "")]
		public unsafe SrsRecordHandler (ISrsRecordListener listener) : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			// A nonzero Handle means a Java instance is already bound to this managed object, so
			// creating a second one is skipped.
			if (Handle != IntPtr.Zero)
				return;

			try {
				// The single argument array lives on the stack, so it only stays valid until the
				// constructor returns, which is long enough for both create calls.
				JValue* __args = stackalloc JValue [1];
				__args [0] = new JValue (listener);
				// A managed subclass must instantiate the Java type mapped to that subclass rather
				// than SrsRecordHandler, so construction goes by type and signature and no cached
				// ID is used.
				if (GetType () != typeof (SrsRecordHandler)) {
					SetHandle (
							JNIEnv.StartCreateInstance (GetType (), "(Lnet/sydabex/yasea/SrsRecordHandler$SrsRecordListener;)V", __args),
							JniHandleOwnership.TransferLocalRef);
					// FinishCreateInstance runs the Java constructor on the object that
					// StartCreateInstance allocated; the two calls must stay in this order, with
					// SetHandle between them.
					JNIEnv.FinishCreateInstance (Handle, "(Lnet/sydabex/yasea/SrsRecordHandler$SrsRecordListener;)V", __args);
					return;
				}

				// Exact-type path: resolve the constructor ID against class_ref once and reuse it
				// for later instances.
				if (id_ctor_Lnet_sydabex_yasea_SrsRecordHandler_SrsRecordListener_ == IntPtr.Zero)
					id_ctor_Lnet_sydabex_yasea_SrsRecordHandler_SrsRecordListener_ = JNIEnv.GetMethodID (class_ref, "<init>", "(Lnet/sydabex/yasea/SrsRecordHandler$SrsRecordListener;)V");
				SetHandle (
						JNIEnv.StartCreateInstance (class_ref, id_ctor_Lnet_sydabex_yasea_SrsRecordHandler_SrsRecordListener_, __args),
						JniHandleOwnership.TransferLocalRef);
				JNIEnv.FinishCreateInstance (Handle, class_ref, id_ctor_Lnet_sydabex_yasea_SrsRecordHandler_SrsRecordListener_, __args);
			} finally {
				// The JValue holds only the listener's JNI handle, so the managed listener is kept
				// reachable until the Java constructor has returned, even when creation throws.
				GC.KeepAlive (listener);
			}
		}

		/// <summary>
		/// Delegate cache for the callback; the connector below creates it on first request and
		/// returns the same delegate on each later request.
		/// </summary>
		static Delegate cb_notifyRecordFinished_Ljava_lang_String_;
		/// <summary>
		/// Named as the connector in the Register attribute on NotifyRecordFinished, so the runtime
		/// calls it when it binds the Java method to managed code for a subclass that overrides it.
		/// </summary>
		static Delegate GetNotifyRecordFinished_Ljava_lang_String_Handler ()
		{
			if (cb_notifyRecordFinished_Ljava_lang_String_ == null)
				cb_notifyRecordFinished_Ljava_lang_String_ = JNINativeWrapper.CreateDelegate (new _JniMarshal_PPL_V (n_NotifyRecordFinished_Ljava_lang_String_));
			return cb_notifyRecordFinished_Ljava_lang_String_;
		}

		/// <summary>
		/// Entry point for Java calls to notifyRecordFinished; the receiver and string handles
		/// belong to the Java caller, hence DoNotTransfer, and the string is copied into a managed
		/// string before the virtual call.
		/// </summary>
		static void n_NotifyRecordFinished_Ljava_lang_String_ (IntPtr jnienv, IntPtr native__this, IntPtr native_msg)
		{
			var __this = global::Java.Lang.Object.GetObject<SrsRecordHandler> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			var msg = JNIEnv.GetString (native_msg, JniHandleOwnership.DoNotTransfer);
			__this.NotifyRecordFinished (msg);
		}

		/// <summary>
		/// Method ID cache shared by all instances, since it is resolved against the fixed
		/// class_ref.
		/// </summary>
		static IntPtr id_notifyRecordFinished_Ljava_lang_String_;
		[Register ("notifyRecordFinished", "(Ljava/lang/String;)V", "GetNotifyRecordFinished_Ljava_lang_String_Handler")]
		public virtual unsafe void NotifyRecordFinished (string msg)
		{
			if (id_notifyRecordFinished_Ljava_lang_String_ == IntPtr.Zero)
				id_notifyRecordFinished_Ljava_lang_String_ = JNIEnv.GetMethodID (class_ref, "notifyRecordFinished", "(Ljava/lang/String;)V");
			// NewString creates a local reference for the Java string; the finally block deletes
			// it after the call so local references do not pile up, even when the Java call
			// throws.
			IntPtr native_msg = JNIEnv.NewString (msg);
			try {
				JValue* __args = stackalloc JValue [1];
				__args [0] = new JValue (native_msg);
				// For example, a managed subclass whose override of NotifyRecordFinished calls
				// base reaches this line with GetType() being the subclass, so the Java
				// SrsRecordHandler body is called non-virtually; a virtual call would dispatch
				// back into the managed override and recurse.
				if (GetType () == ThresholdType)
					JNIEnv.CallVoidMethod (Handle, id_notifyRecordFinished_Ljava_lang_String_, __args);
				else
					JNIEnv.CallNonvirtualVoidMethod (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "notifyRecordFinished", "(Ljava/lang/String;)V"), __args);
			} finally {
				JNIEnv.DeleteLocalRef (native_msg);
			}
		}

		/// <summary>
		/// Delegate cache for the IOException callback, filled on the first call of its connector.
		/// </summary>
		static Delegate cb_notifyRecordIOException_Ljava_io_IOException_;
		static Delegate GetNotifyRecordIOException_Ljava_io_IOException_Handler ()
		{
			if (cb_notifyRecordIOException_Ljava_io_IOException_ == null)
				cb_notifyRecordIOException_Ljava_io_IOException_ = JNINativeWrapper.CreateDelegate (new _JniMarshal_PPL_V (n_NotifyRecordIOException_Ljava_io_IOException_));
			return cb_notifyRecordIOException_Ljava_io_IOException_;
		}

		/// <summary>
		/// The exception handle is wrapped as a managed IOException without taking ownership of the
		/// Java caller's reference.
		/// </summary>
		static void n_NotifyRecordIOException_Ljava_io_IOException_ (IntPtr jnienv, IntPtr native__this, IntPtr native_e)
		{
			var __this = global::Java.Lang.Object.GetObject<SrsRecordHandler> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			var e = global::Java.Lang.Object.GetObject<global::Java.IO.IOException> (native_e, JniHandleOwnership.DoNotTransfer);
			__this.NotifyRecordIOException (e);
		}

		static IntPtr id_notifyRecordIOException_Ljava_io_IOException_;
		[Register ("notifyRecordIOException", "(Ljava/io/IOException;)V", "GetNotifyRecordIOException_Ljava_io_IOException_Handler")]
		public virtual unsafe void NotifyRecordIOException (global::Java.IO.IOException e)
		{
			// Exception parameters pass the wrapper's own handle, so no local reference is created
			// here and there is none to delete.
			if (id_notifyRecordIOException_Ljava_io_IOException_ == IntPtr.Zero)
				id_notifyRecordIOException_Ljava_io_IOException_ = JNIEnv.GetMethodID (class_ref, "notifyRecordIOException", "(Ljava/io/IOException;)V");
			try {
				JValue* __args = stackalloc JValue [1];
				__args [0] = new JValue (e);
				if (GetType () == ThresholdType)
					JNIEnv.CallVoidMethod (Handle, id_notifyRecordIOException_Ljava_io_IOException_, __args);
				else
					JNIEnv.CallNonvirtualVoidMethod (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "notifyRecordIOException", "(Ljava/io/IOException;)V"), __args);
			} finally {
				// Keeps the managed exception wrapper reachable until the Java call that reads its
				// handle has returned.
				GC.KeepAlive (e);
			}
		}

		/// <summary>
		/// Delegate cache for the IllegalArgumentException callback, filled on the first call of
		/// its connector.
		/// </summary>
		static Delegate cb_notifyRecordIllegalArgumentException_Ljava_lang_IllegalArgumentException_;
		static Delegate GetNotifyRecordIllegalArgumentException_Ljava_lang_IllegalArgumentException_Handler ()
		{
			if (cb_notifyRecordIllegalArgumentException_Ljava_lang_IllegalArgumentException_ == null)
				cb_notifyRecordIllegalArgumentException_Ljava_lang_IllegalArgumentException_ = JNINativeWrapper.CreateDelegate (new _JniMarshal_PPL_V (n_NotifyRecordIllegalArgumentException_Ljava_lang_IllegalArgumentException_));
			return cb_notifyRecordIllegalArgumentException_Ljava_lang_IllegalArgumentException_;
		}

		/// <summary>
		/// Same pattern as the IOException entry point, wrapping the argument as an
		/// IllegalArgumentException.
		/// </summary>
		static void n_NotifyRecordIllegalArgumentException_Ljava_lang_IllegalArgumentException_ (IntPtr jnienv, IntPtr native__this, IntPtr native_e)
		{
			var __this = global::Java.Lang.Object.GetObject<SrsRecordHandler> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			var e = global::Java.Lang.Object.GetObject<global::Java.Lang.IllegalArgumentException> (native_e, JniHandleOwnership.DoNotTransfer);
			__this.NotifyRecordIllegalArgumentException (e);
		}

		static IntPtr id_notifyRecordIllegalArgumentException_Ljava_lang_IllegalArgumentException_;
		[Register ("notifyRecordIllegalArgumentException", "(Ljava/lang/IllegalArgumentException;)V", "GetNotifyRecordIllegalArgumentException_Ljava_lang_IllegalArgumentException_Handler")]
		public virtual unsafe void NotifyRecordIllegalArgumentException (global::Java.Lang.IllegalArgumentException e)
		{
			if (id_notifyRecordIllegalArgumentException_Ljava_lang_IllegalArgumentException_ == IntPtr.Zero)
				id_notifyRecordIllegalArgumentException_Ljava_lang_IllegalArgumentException_ = JNIEnv.GetMethodID (class_ref, "notifyRecordIllegalArgumentException", "(Ljava/lang/IllegalArgumentException;)V");
			try {
				JValue* __args = stackalloc JValue [1];
				__args [0] = new JValue (e);
				if (GetType () == ThresholdType)
					JNIEnv.CallVoidMethod (Handle, id_notifyRecordIllegalArgumentException_Ljava_lang_IllegalArgumentException_, __args);
				else
					JNIEnv.CallNonvirtualVoidMethod (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "notifyRecordIllegalArgumentException", "(Ljava/lang/IllegalArgumentException;)V"), __args);
			} finally {
				// Keeps the managed exception wrapper reachable until the Java call that reads its
				// handle has returned.
				GC.KeepAlive (e);
			}
		}

		/// <summary>
		/// The pause and resume callbacks take no argument, so their delegates use the two-pointer
		/// marshal shape and build no argument array.
		/// </summary>
		static Delegate cb_notifyRecordPause;
		static Delegate GetNotifyRecordPauseHandler ()
		{
			if (cb_notifyRecordPause == null)
				cb_notifyRecordPause = JNINativeWrapper.CreateDelegate (new _JniMarshal_PP_V (n_NotifyRecordPause));
			return cb_notifyRecordPause;
		}

		/// <summary>
		/// Only the receiver needs converting before the virtual call.
		/// </summary>
		static void n_NotifyRecordPause (IntPtr jnienv, IntPtr native__this)
		{
			var __this = global::Java.Lang.Object.GetObject<SrsRecordHandler> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			__this.NotifyRecordPause ();
		}

		static IntPtr id_notifyRecordPause;
		[Register ("notifyRecordPause", "()V", "GetNotifyRecordPauseHandler")]
		public virtual void NotifyRecordPause ()
		{
			// Same ID caching and virtual or non-virtual choice as the other Notify methods, with
			// no arguments to pass.
			if (id_notifyRecordPause == IntPtr.Zero)
				id_notifyRecordPause = JNIEnv.GetMethodID (class_ref, "notifyRecordPause", "()V");
			if (GetType () == ThresholdType)
				JNIEnv.CallVoidMethod (Handle, id_notifyRecordPause);
			else
				JNIEnv.CallNonvirtualVoidMethod (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "notifyRecordPause", "()V"));
		}

		/// <summary>
		/// Delegate cache for the resume callback, filled on the first call of its connector.
		/// </summary>
		static Delegate cb_notifyRecordResume;
		static Delegate GetNotifyRecordResumeHandler ()
		{
			if (cb_notifyRecordResume == null)
				cb_notifyRecordResume = JNINativeWrapper.CreateDelegate (new _JniMarshal_PP_V (n_NotifyRecordResume));
			return cb_notifyRecordResume;
		}

		/// <summary>
		/// Only the receiver needs converting before the virtual call.
		/// </summary>
		static void n_NotifyRecordResume (IntPtr jnienv, IntPtr native__this)
		{
			var __this = global::Java.Lang.Object.GetObject<SrsRecordHandler> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			__this.NotifyRecordResume ();
		}

		static IntPtr id_notifyRecordResume;
		[Register ("notifyRecordResume", "()V", "GetNotifyRecordResumeHandler")]
		public virtual void NotifyRecordResume ()
		{
			// Same ID caching and virtual or non-virtual choice as NotifyRecordPause.
			if (id_notifyRecordResume == IntPtr.Zero)
				id_notifyRecordResume = JNIEnv.GetMethodID (class_ref, "notifyRecordResume", "()V");
			if (GetType () == ThresholdType)
				JNIEnv.CallVoidMethod (Handle, id_notifyRecordResume);
			else
				JNIEnv.CallNonvirtualVoidMethod (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "notifyRecordResume", "()V"));
		}

		/// <summary>
		/// Delegate cache for the started callback, filled on the first call of its connector.
		/// </summary>
		static Delegate cb_notifyRecordStarted_Ljava_lang_String_;
		static Delegate GetNotifyRecordStarted_Ljava_lang_String_Handler ()
		{
			if (cb_notifyRecordStarted_Ljava_lang_String_ == null)
				cb_notifyRecordStarted_Ljava_lang_String_ = JNINativeWrapper.CreateDelegate (new _JniMarshal_PPL_V (n_NotifyRecordStarted_Ljava_lang_String_));
			return cb_notifyRecordStarted_Ljava_lang_String_;
		}

		/// <summary>
		/// Copies the Java string into a managed string and forwards it to the virtual
		/// NotifyRecordStarted.
		/// </summary>
		static void n_NotifyRecordStarted_Ljava_lang_String_ (IntPtr jnienv, IntPtr native__this, IntPtr native_msg)
		{
			var __this = global::Java.Lang.Object.GetObject<SrsRecordHandler> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			var msg = JNIEnv.GetString (native_msg, JniHandleOwnership.DoNotTransfer);
			__this.NotifyRecordStarted (msg);
		}

		static IntPtr id_notifyRecordStarted_Ljava_lang_String_;
		[Register ("notifyRecordStarted", "(Ljava/lang/String;)V", "GetNotifyRecordStarted_Ljava_lang_String_Handler")]
		public virtual unsafe void NotifyRecordStarted (string msg)
		{
			if (id_notifyRecordStarted_Ljava_lang_String_ == IntPtr.Zero)
				id_notifyRecordStarted_Ljava_lang_String_ = JNIEnv.GetMethodID (class_ref, "notifyRecordStarted", "(Ljava/lang/String;)V");
			// Same local-reference handling as NotifyRecordFinished: created here and deleted in
			// the finally block.
			IntPtr native_msg = JNIEnv.NewString (msg);
			try {
				JValue* __args = stackalloc JValue [1];
				__args [0] = new JValue (native_msg);
				if (GetType () == ThresholdType)
					JNIEnv.CallVoidMethod (Handle, id_notifyRecordStarted_Ljava_lang_String_, __args);
				else
					JNIEnv.CallNonvirtualVoidMethod (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "notifyRecordStarted", "(Ljava/lang/String;)V"), __args);
			} finally {
				JNIEnv.DeleteLocalRef (native_msg);
			}
		}

		/// <summary>
		/// Maps the interface to the nested Java listener interface; the third argument names the
		/// invoker type the runtime uses to wrap Java objects that implement it.
		/// </summary>
		[Register ("net/sydabex/yasea/SrsRecordHandler$SrsRecordListener", "", "Net.Sydabex.Yasea.SrsRecordHandler/ISrsRecordListenerInvoker")]
		public interface ISrsRecordListener : IJavaObject, IDisposable
		{
			/// <summary>
			/// Each connector string names the connector method and the type and assembly that hold
			/// it, so a Java override of onRecordFinished and its siblings is routed through
			/// ISrsRecordListenerInvoker.
			/// </summary>
			[Register ("onRecordFinished", "(Ljava/lang/String;)V", "GetOnRecordFinished_Ljava_lang_String_Handler:Net.Sydabex.Yasea.SrsRecordHandler/ISrsRecordListenerInvoker, Yasea")]
			void OnRecordFinished (string p0);

			[Register ("onRecordIOException", "(Ljava/io/IOException;)V", "GetOnRecordIOException_Ljava_io_IOException_Handler:Net.Sydabex.Yasea.SrsRecordHandler/ISrsRecordListenerInvoker, Yasea")]
			void OnRecordIOException (global::Java.IO.IOException p0);

			[Register ("onRecordIllegalArgumentException", "(Ljava/lang/IllegalArgumentException;)V", "GetOnRecordIllegalArgumentException_Ljava_lang_IllegalArgumentException_Handler:Net.Sydabex.Yasea.SrsRecordHandler/ISrsRecordListenerInvoker, Yasea")]
			void OnRecordIllegalArgumentException (global::Java.Lang.IllegalArgumentException p0);

			[Register ("onRecordPause", "()V", "GetOnRecordPauseHandler:Net.Sydabex.Yasea.SrsRecordHandler/ISrsRecordListenerInvoker, Yasea")]
			void OnRecordPause ();

			[Register ("onRecordResume", "()V", "GetOnRecordResumeHandler:Net.Sydabex.Yasea.SrsRecordHandler/ISrsRecordListenerInvoker, Yasea")]
			void OnRecordResume ();

			[Register ("onRecordStarted", "(Ljava/lang/String;)V", "GetOnRecordStarted_Ljava_lang_String_Handler:Net.Sydabex.Yasea.SrsRecordHandler/ISrsRecordListenerInvoker, Yasea")]
			void OnRecordStarted (string p0);
		}

		[Register ("net/sydabex/yasea/SrsRecordHandler$SrsRecordListener", DoNotGenerateAcw = true)]
		internal class ISrsRecordListenerInvoker : global::Java.Lang.Object, ISrsRecordListener
		{
			/// <summary>
			/// Static reference to the interface itself, used only by Validate; method calls
			/// instead go through the per-instance class_ref below.
			/// </summary>
			static IntPtr java_class_ref = JNIEnv.FindClass ("net/sydabex/yasea/SrsRecordHandler$SrsRecordListener");

			protected override IntPtr ThresholdClass {
				get { return class_ref; }
			}

			protected override Type ThresholdType {
				get { return typeof (ISrsRecordListenerInvoker); }
			}

			/// <summary>
			/// Global reference to the concrete class of the wrapped Java object, so method IDs are
			/// resolved against the real implementation and are cached per instance.
			/// </summary>
			IntPtr class_ref;

			public static ISrsRecordListener GetObject (IntPtr handle, JniHandleOwnership transfer)
			{
				return global::Java.Lang.Object.GetObject<ISrsRecordListener> (handle, transfer);
			}

			/// <summary>
			/// Runs inside the base-constructor argument list, so a handle whose object does not
			/// implement the Java listener interface is rejected with InvalidCastException before
			/// any wrapper state exists.
			/// </summary>
			static IntPtr Validate (IntPtr handle)
			{
				if (!JNIEnv.IsInstanceOf (handle, java_class_ref))
					throw new InvalidCastException (string.Format ("Unable to convert instance of type '{0}' to type '{1}'.",
								JNIEnv.GetClassNameFromInstance (handle), "net.sydabex.yasea.SrsRecordHandler.SrsRecordListener"));
				return handle;
			}

			/// <summary>
			/// Deletes the class global reference and zeroes it, so a second Dispose finds zero and
			/// does not delete it again.
			/// </summary>
			protected override void Dispose (bool disposing)
			{
				if (this.class_ref != IntPtr.Zero)
					JNIEnv.DeleteGlobalRef (this.class_ref);
				this.class_ref = IntPtr.Zero;
				base.Dispose (disposing);
			}

			public ISrsRecordListenerInvoker (IntPtr handle, JniHandleOwnership transfer) : base (Validate (handle), transfer)
			{
				// GetObjectClass returns a local reference that is only valid for the current
				// native frame, so it is promoted to a global reference and the local one is freed
				// at once.
				IntPtr local_ref = JNIEnv.GetObjectClass (Handle);
				this.class_ref = JNIEnv.NewGlobalRef (local_ref);
				JNIEnv.DeleteLocalRef (local_ref);
			}

			static Delegate cb_onRecordFinished_Ljava_lang_String_;
			static Delegate GetOnRecordFinished_Ljava_lang_String_Handler ()
			{
				if (cb_onRecordFinished_Ljava_lang_String_ == null)
					cb_onRecordFinished_Ljava_lang_String_ = JNINativeWrapper.CreateDelegate (new _JniMarshal_PPL_V (n_OnRecordFinished_Ljava_lang_String_));
				return cb_onRecordFinished_Ljava_lang_String_;
			}

			/// <summary>
			/// Java-to-managed path for a listener: the receiver is resolved as ISrsRecordListener,
			/// so the call lands on whichever managed implementation is bound to it.
			/// </summary>
			static void n_OnRecordFinished_Ljava_lang_String_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
			{
				var __this = global::Java.Lang.Object.GetObject<ISrsRecordListener> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
				var p0 = JNIEnv.GetString (native_p0, JniHandleOwnership.DoNotTransfer);
				__this.OnRecordFinished (p0);
			}

			/// <summary>
			/// Per-instance ID, because class_ref differs with the concrete Java class being
			/// wrapped.
			/// </summary>
			IntPtr id_onRecordFinished_Ljava_lang_String_;
			public unsafe void OnRecordFinished (string p0)
			{
				if (id_onRecordFinished_Ljava_lang_String_ == IntPtr.Zero)
					id_onRecordFinished_Ljava_lang_String_ = JNIEnv.GetMethodID (class_ref, "onRecordFinished", "(Ljava/lang/String;)V");
				// The local string reference is deleted after the call returns normally.
				IntPtr native_p0 = JNIEnv.NewString (p0);
				JValue* __args = stackalloc JValue [1];
				__args [0] = new JValue (native_p0);
				JNIEnv.CallVoidMethod (Handle, id_onRecordFinished_Ljava_lang_String_, __args);
				JNIEnv.DeleteLocalRef (native_p0);
			}

			static Delegate cb_onRecordIOException_Ljava_io_IOException_;
			static Delegate GetOnRecordIOException_Ljava_io_IOException_Handler ()
			{
				if (cb_onRecordIOException_Ljava_io_IOException_ == null)
					cb_onRecordIOException_Ljava_io_IOException_ = JNINativeWrapper.CreateDelegate (new _JniMarshal_PPL_V (n_OnRecordIOException_Ljava_io_IOException_));
				return cb_onRecordIOException_Ljava_io_IOException_;
			}

			/// <summary>
			/// Wraps the exception handle without taking ownership, then forwards to the listener.
			/// </summary>
			static void n_OnRecordIOException_Ljava_io_IOException_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
			{
				var __this = global::Java.Lang.Object.GetObject<ISrsRecordListener> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
				var p0 = global::Java.Lang.Object.GetObject<global::Java.IO.IOException> (native_p0, JniHandleOwnership.DoNotTransfer);
				__this.OnRecordIOException (p0);
			}

			IntPtr id_onRecordIOException_Ljava_io_IOException_;
			/// <summary>
			/// Looks up the ID against this instance's class and passes the exception wrapper's
			/// handle directly.
			/// </summary>
			public unsafe void OnRecordIOException (global::Java.IO.IOException p0)
			{
				if (id_onRecordIOException_Ljava_io_IOException_ == IntPtr.Zero)
					id_onRecordIOException_Ljava_io_IOException_ = JNIEnv.GetMethodID (class_ref, "onRecordIOException", "(Ljava/io/IOException;)V");
				JValue* __args = stackalloc JValue [1];
				__args [0] = new JValue (p0);
				JNIEnv.CallVoidMethod (Handle, id_onRecordIOException_Ljava_io_IOException_, __args);
			}

			static Delegate cb_onRecordIllegalArgumentException_Ljava_lang_IllegalArgumentException_;
			static Delegate GetOnRecordIllegalArgumentException_Ljava_lang_IllegalArgumentException_Handler ()
			{
				if (cb_onRecordIllegalArgumentException_Ljava_lang_IllegalArgumentException_ == null)
					cb_onRecordIllegalArgumentException_Ljava_lang_IllegalArgumentException_ = JNINativeWrapper.CreateDelegate (new _JniMarshal_PPL_V (n_OnRecordIllegalArgumentException_Ljava_lang_IllegalArgumentException_));
				return cb_onRecordIllegalArgumentException_Ljava_lang_IllegalArgumentException_;
			}

			/// <summary>
			/// Wraps the exception handle as IllegalArgumentException without taking ownership,
			/// then forwards it.
			/// </summary>
			static void n_OnRecordIllegalArgumentException_Ljava_lang_IllegalArgumentException_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
			{
				var __this = global::Java.Lang.Object.GetObject<ISrsRecordListener> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
				var p0 = global::Java.Lang.Object.GetObject<global::Java.Lang.IllegalArgumentException> (native_p0, JniHandleOwnership.DoNotTransfer);
				__this.OnRecordIllegalArgumentException (p0);
			}

			IntPtr id_onRecordIllegalArgumentException_Ljava_lang_IllegalArgumentException_;
			/// <summary>
			/// Same lookup and direct call as OnRecordIOException.
			/// </summary>
			public unsafe void OnRecordIllegalArgumentException (global::Java.Lang.IllegalArgumentException p0)
			{
				if (id_onRecordIllegalArgumentException_Ljava_lang_IllegalArgumentException_ == IntPtr.Zero)
					id_onRecordIllegalArgumentException_Ljava_lang_IllegalArgumentException_ = JNIEnv.GetMethodID (class_ref, "onRecordIllegalArgumentException", "(Ljava/lang/IllegalArgumentException;)V");
				JValue* __args = stackalloc JValue [1];
				__args [0] = new JValue (p0);
				JNIEnv.CallVoidMethod (Handle, id_onRecordIllegalArgumentException_Ljava_lang_IllegalArgumentException_, __args);
			}

			static Delegate cb_onRecordPause;
			static Delegate GetOnRecordPauseHandler ()
			{
				if (cb_onRecordPause == null)
					cb_onRecordPause = JNINativeWrapper.CreateDelegate (new _JniMarshal_PP_V (n_OnRecordPause));
				return cb_onRecordPause;
			}

			/// <summary>
			/// Only the receiver is converted; no arguments cross the boundary.
			/// </summary>
			static void n_OnRecordPause (IntPtr jnienv, IntPtr native__this)
			{
				var __this = global::Java.Lang.Object.GetObject<ISrsRecordListener> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
				__this.OnRecordPause ();
			}

			IntPtr id_onRecordPause;
			/// <summary>
			/// Resolves the ID once per instance and calls the Java method with no arguments.
			/// </summary>
			public void OnRecordPause ()
			{
				if (id_onRecordPause == IntPtr.Zero)
					id_onRecordPause = JNIEnv.GetMethodID (class_ref, "onRecordPause", "()V");
				JNIEnv.CallVoidMethod (Handle, id_onRecordPause);
			}

			static Delegate cb_onRecordResume;
			static Delegate GetOnRecordResumeHandler ()
			{
				if (cb_onRecordResume == null)
					cb_onRecordResume = JNINativeWrapper.CreateDelegate (new _JniMarshal_PP_V (n_OnRecordResume));
				return cb_onRecordResume;
			}

			/// <summary>
			/// Only the receiver is converted before forwarding to the listener.
			/// </summary>
			static void n_OnRecordResume (IntPtr jnienv, IntPtr native__this)
			{
				var __this = global::Java.Lang.Object.GetObject<ISrsRecordListener> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
				__this.OnRecordResume ();
			}

			IntPtr id_onRecordResume;
			/// <summary>
			/// Resolves the ID once per instance and calls the Java method with no arguments.
			/// </summary>
			public void OnRecordResume ()
			{
				if (id_onRecordResume == IntPtr.Zero)
					id_onRecordResume = JNIEnv.GetMethodID (class_ref, "onRecordResume", "()V");
				JNIEnv.CallVoidMethod (Handle, id_onRecordResume);
			}

			static Delegate cb_onRecordStarted_Ljava_lang_String_;
			static Delegate GetOnRecordStarted_Ljava_lang_String_Handler ()
			{
				if (cb_onRecordStarted_Ljava_lang_String_ == null)
					cb_onRecordStarted_Ljava_lang_String_ = JNINativeWrapper.CreateDelegate (new _JniMarshal_PPL_V (n_OnRecordStarted_Ljava_lang_String_));
				return cb_onRecordStarted_Ljava_lang_String_;
			}

			/// <summary>
			/// Copies the Java string into a managed string before forwarding it to the listener.
			/// </summary>
			static void n_OnRecordStarted_Ljava_lang_String_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
			{
				var __this = global::Java.Lang.Object.GetObject<ISrsRecordListener> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
				var p0 = JNIEnv.GetString (native_p0, JniHandleOwnership.DoNotTransfer);
				__this.OnRecordStarted (p0);
			}

			IntPtr id_onRecordStarted_Ljava_lang_String_;
			/// <summary>
			/// Same string marshaling as OnRecordFinished: a local reference is created for the
			/// call and deleted afterwards.
			/// </summary>
			public unsafe void OnRecordStarted (string p0)
			{
				if (id_onRecordStarted_Ljava_lang_String_ == IntPtr.Zero)
					id_onRecordStarted_Ljava_lang_String_ = JNIEnv.GetMethodID (class_ref, "onRecordStarted", "(Ljava/lang/String;)V");
				IntPtr native_p0 = JNIEnv.NewString (p0);
				JValue* __args = stackalloc JValue [1];
				__args [0] = new JValue (native_p0);
				JNIEnv.CallVoidMethod (Handle, id_onRecordStarted_Ljava_lang_String_, __args);
				JNIEnv.DeleteLocalRef (native_p0);
			}
		}

		/// <summary>
		/// Each EventArgs class carries the single callback argument; pause and resume have no
		/// argument and use plain EventArgs.
		/// </summary>
		public class RecordFinishedEventArgs : EventArgs
		{
			public RecordFinishedEventArgs (string p0)
			{
				this.p0 = p0;
			}

			string p0;
			public string P0 {
				get { return p0; }
			}
		}

		public class RecordIOExceptionEventArgs : EventArgs
		{
			public RecordIOExceptionEventArgs (global::Java.IO.IOException p0)
			{
				this.p0 = p0;
			}

			global::Java.IO.IOException p0;
			public global::Java.IO.IOException P0 {
				get { return p0; }
			}
		}

		public class RecordIllegalArgumentExceptionEventArgs : EventArgs
		{
			public RecordIllegalArgumentExceptionEventArgs (global::Java.Lang.IllegalArgumentException p0)
			{
				this.p0 = p0;
			}

			global::Java.Lang.IllegalArgumentException p0;
			public global::Java.Lang.IllegalArgumentException P0 {
				get { return p0; }
			}
		}

		public class RecordStartedEventArgs : EventArgs
		{
			public RecordStartedEventArgs (string p0)
			{
				this.p0 = p0;
			}

			string p0;
			public string P0 {
				get { return p0; }
			}
		}

		/// <summary>
		/// Unlike the types above, this one has no DoNotGenerateAcw, so a Java class of the given
		/// name exists for it and Java code can hold and call the object as an SrsRecordListener.
		/// </summary>
		[Register ("mono/net/sydabex/yasea/SrsRecordHandler_SrsRecordListenerImplementor")]
		internal sealed class ISrsRecordListenerImplementor : global::Java.Lang.Object, ISrsRecordListener
		{
			/// <summary>
			/// Passed as the sender to every handler invocation, regardless of which callback
			/// fired.
			/// </summary>
			object sender;

			/// <summary>
			/// Allocates the Java peer with its no-argument constructor and hands its local
			/// reference to the base; FinishCreateInstance then runs that constructor before sender
			/// is stored.
			/// </summary>
			public ISrsRecordListenerImplementor (object sender)
				: base (
					JNIEnv.StartCreateInstance ("mono/net/sydabex/yasea/SrsRecordHandler_SrsRecordListenerImplementor", "()V"),
					JniHandleOwnership.TransferLocalRef)
			{
				JNIEnv.FinishCreateInstance (Handle, "()V");
				this.sender = sender;
			}

			/// <summary>
			/// Each callback has its own handler field; when a field is null the matching callback
			/// is dropped.
			/// </summary>
			public EventHandler<RecordFinishedEventArgs> OnRecordFinishedHandler;

			public void OnRecordFinished (string p0)
			{
				// The handler is copied to a local first, so a handler removed between the null
				// check and the call still leaves a non-null delegate to invoke.
				var __h = OnRecordFinishedHandler;
				if (__h != null)
					__h (sender, new RecordFinishedEventArgs (p0));
			}

			/// <summary>
			/// Handler for the IOException callback; its argument reaches subscribers through
			/// RecordIOExceptionEventArgs.P0.
			/// </summary>
			public EventHandler<RecordIOExceptionEventArgs> OnRecordIOExceptionHandler;

			public void OnRecordIOException (global::Java.IO.IOException p0)
			{
				var __h = OnRecordIOExceptionHandler;
				if (__h != null)
					__h (sender, new RecordIOExceptionEventArgs (p0));
			}

			/// <summary>
			/// Handler for the IllegalArgumentException callback; its argument reaches subscribers
			/// through RecordIllegalArgumentExceptionEventArgs.P0.
			/// </summary>
			public EventHandler<RecordIllegalArgumentExceptionEventArgs> OnRecordIllegalArgumentExceptionHandler;

			public void OnRecordIllegalArgumentException (global::Java.Lang.IllegalArgumentException p0)
			{
				var __h = OnRecordIllegalArgumentExceptionHandler;
				if (__h != null)
					__h (sender, new RecordIllegalArgumentExceptionEventArgs (p0));
			}

			/// <summary>
			/// Plain EventHandler, since the pause callback carries no data.
			/// </summary>
			public EventHandler OnRecordPauseHandler;

			public void OnRecordPause ()
			{
				// A fresh, empty EventArgs is built on each invocation.
				var __h = OnRecordPauseHandler;
				if (__h != null)
					__h (sender, new EventArgs ());
			}

			/// <summary>
			/// Plain EventHandler, since the resume callback carries no data.
			/// </summary>
			public EventHandler OnRecordResumeHandler;

			public void OnRecordResume ()
			{
				var __h = OnRecordResumeHandler;
				if (__h != null)
					__h (sender, new EventArgs ());
			}

			/// <summary>
			/// Handler for the started callback; the Java string reaches subscribers through
			/// RecordStartedEventArgs.P0.
			/// </summary>
			public EventHandler<RecordStartedEventArgs> OnRecordStartedHandler;

			public void OnRecordStarted (string p0)
			{
				var __h = OnRecordStartedHandler;
				if (__h != null)
					__h (sender, new RecordStartedEventArgs (p0));
			}

			/// <summary>
			/// Returns true only when all six handler fields are null; for example, with
			/// OnRecordPauseHandler still set and the other five null it returns false, so a caller
			/// can tell whether the implementor still forwards anything.
			/// </summary>
			internal static bool __IsEmpty (ISrsRecordListenerImplementor value)
			{
				return value.OnRecordFinishedHandler == null && value.OnRecordIOExceptionHandler == null && value.OnRecordIllegalArgumentExceptionHandler == null && value.OnRecordPauseHandler == null && value.OnRecordResumeHandler == null && value.OnRecordStartedHandler == null;
			}
		}
	}
}
