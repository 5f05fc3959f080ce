/*
 * Wraps a Java RTMP session object so C# can work with it. Through it, C# reads and sets receive
 * and transmit chunk sizes, reads the acknowledgement window size and sets it through a separate
 * method, looks up a ChunkStreamInfo by chunk stream id, and adds and takes invoked command names
 * keyed by transaction id. The Java object holds the state and the wrapper forwards each call.
 * Each member uses a lazily cached JNI method ID and a call that is virtual when this object is
 * exactly RtmpSessionInfo and non-virtual to the Java base method for a C# subclass. It also has a
 * static n_ callback with a cached delegate, so Java can reach a C# override.
 */
using System;
using System.Text;

using Android.Runtime;

namespace Com.Github.Alnerex.Simplertmp.IO {
	// Metadata.xml XPath class reference: path="/api/package[@name='com.github.alnerex.simplertmp.io']/class[@name='RtmpSessionInfo']"
	[global::Android.Runtime.Register ("com/github/alnerex/simplertmp/io/RtmpSessionInfo", DoNotGenerateAcw=true)]
	public class RtmpSessionInfo : global::Java.Lang.Object {
		/// <summary>
		/// Java class reference, filled on first use by JNIEnv.FindClass through its ref argument
		/// and returned by class_ref afterwards.
		/// </summary>
		internal static IntPtr java_class_handle;
		internal static IntPtr class_ref {
			get {
				return JNIEnv.FindClass ("com/github/alnerex/simplertmp/io/RtmpSessionInfo", ref java_class_handle);
			}
		}

		protected override IntPtr ThresholdClass {
			get { return class_ref; }
		}

		protected override global::System.Type ThresholdType {
			get { return typeof (RtmpSessionInfo); }
		}

		/// <summary>
		/// Used by the runtime to wrap a Java object that already exists; transfer says whether
		/// this wrapper takes over the given JNI reference.
		/// </summary>
		protected RtmpSessionInfo (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}

		static IntPtr id_ctor;
		// Metadata.xml XPath constructor reference: path="/api/package[@name='com.github.alnerex.simplertmp.io']/class[@name='RtmpSessionInfo']/constructor[@name='RtmpSessionInfo' and count(parameter)=0]"
		[Register (".ctor", "()V", "")]
		public RtmpSessionInfo ()
			: base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			// Already bound to a Java object, so construction must not make a second one.
			if (Handle != IntPtr.Zero)
				return;

			try {
				// For a C# subclass the Java instance must be of the subclass's own Java type, so
				// it is created from GetType() instead of the cached base constructor ID.
				if (GetType () != typeof (RtmpSessionInfo)) {
					SetHandle (
							global::Android.Runtime.JNIEnv.StartCreateInstance (GetType (), "()V"),
							JniHandleOwnership.TransferLocalRef);
					global::Android.Runtime.JNIEnv.FinishCreateInstance (Handle, "()V");
					return;
				}

				// The constructor ID is looked up once and kept in id_ctor; zero means it has not
				// been looked up yet.
				if (id_ctor == IntPtr.Zero)
					id_ctor = JNIEnv.GetMethodID (class_ref, "<init>", "()V");
				SetHandle (
						global::Android.Runtime.JNIEnv.StartCreateInstance (class_ref, id_ctor),
						JniHandleOwnership.TransferLocalRef);
				// StartCreateInstance allocates the Java object and FinishCreateInstance runs its
				// no-argument constructor. SetHandle must come between them because
				// FinishCreateInstance is given Handle.
				JNIEnv.FinishCreateInstance (Handle, class_ref, id_ctor);
			} finally {
			}
		}

		/// <summary>
		/// Delegate for calls from Java into a C# override of getAcknowledgementWindowSize, built
		/// on first request and then reused.
		/// </summary>
		static Delegate cb_getAcknowledgementWindowSize;
#pragma warning disable 0169
		/// <summary>
		/// Found by name through the third argument of the Register attribute on the getter below.
		/// </summary>
		static Delegate GetGetAcknowledgementWindowSizeHandler ()
		{
			if (cb_getAcknowledgementWindowSize == null)
				cb_getAcknowledgementWindowSize = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, int>) n_GetAcknowledgementWindowSize);
			return cb_getAcknowledgementWindowSize;
		}

		static int n_GetAcknowledgementWindowSize (IntPtr jnienv, IntPtr native__this)
		{
			// DoNotTransfer leaves Java's this reference owned by the JNI caller while GetObject
			// finds or creates the C# peer, whose overridable property is then read.
			global::Com.Github.Alnerex.Simplertmp.IO.RtmpSessionInfo __this = global::Java.Lang.Object.GetObject<global::Com.Github.Alnerex.Simplertmp.IO.RtmpSessionInfo> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return __this.AcknowledgementWindowSize;
		}
#pragma warning restore 0169

		static IntPtr id_getAcknowledgementWindowSize;
		// Metadata.xml XPath method reference: path="/api/package[@name='com.github.alnerex.simplertmp.io']/class[@name='RtmpSessionInfo']/method[@name='getAcknowledgementWindowSize' and count(parameter)=0]"
		public virtual unsafe int AcknowledgementWindowSize {
			[Register ("getAcknowledgementWindowSize", "()I", "GetGetAcknowledgementWindowSizeHandler")]
			get {
				// The method ID is resolved once against class_ref and cached; zero means not
				// resolved yet.
				if (id_getAcknowledgementWindowSize == IntPtr.Zero)
					id_getAcknowledgementWindowSize = JNIEnv.GetMethodID (class_ref, "getAcknowledgementWindowSize", "()I");
				try {

					// When the runtime type is exactly RtmpSessionInfo, a normal virtual Java call
					// is made. For a C# subclass, a virtual call could dispatch back into the C#
					// override and recurse, so the Java base method is called non-virtually on
					// ThresholdClass, with its method ID looked up again on every call.
					if (GetType () == ThresholdType)
						return JNIEnv.CallIntMethod  (Handle, id_getAcknowledgementWindowSize);
					else
						return JNIEnv.CallNonvirtualIntMethod  (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "getAcknowledgementWindowSize", "()I"));
				} finally {
				}
			}
		}

		/// <summary>
		/// Cached delegate for Java calls into a C# override of getRxChunkSize, created on first
		/// request.
		/// </summary>
		static Delegate cb_getRxChunkSize;
#pragma warning disable 0169
		static Delegate GetGetRxChunkSizeHandler ()
		{
			if (cb_getRxChunkSize == null)
				cb_getRxChunkSize = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, int>) n_GetRxChunkSize);
			return cb_getRxChunkSize;
		}

		static int n_GetRxChunkSize (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Github.Alnerex.Simplertmp.IO.RtmpSessionInfo __this = global::Java.Lang.Object.GetObject<global::Com.Github.Alnerex.Simplertmp.IO.RtmpSessionInfo> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return __this.RxChunkSize;
		}
#pragma warning restore 0169

		static Delegate cb_setRxChunkSize_I;
#pragma warning disable 0169
		static Delegate GetSetRxChunkSize_IHandler ()
		{
			if (cb_setRxChunkSize_I == null)
				cb_setRxChunkSize_I = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, int>) n_SetRxChunkSize_I);
			return cb_setRxChunkSize_I;
		}

		/// <summary>
		/// A Java call to setRxChunkSize on a C# subclass arrives here, and the int goes straight
		/// to the managed setter.
		/// </summary>
		static void n_SetRxChunkSize_I (IntPtr jnienv, IntPtr native__this, int chunkSize)
		{
			global::Com.Github.Alnerex.Simplertmp.IO.RtmpSessionInfo __this = global::Java.Lang.Object.GetObject<global::Com.Github.Alnerex.Simplertmp.IO.RtmpSessionInfo> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			__this.RxChunkSize = chunkSize;
		}
#pragma warning restore 0169

		/// <summary>
		/// Separate cached IDs for getter and setter, each filled on its own first use.
		/// </summary>
		static IntPtr id_getRxChunkSize;
		static IntPtr id_setRxChunkSize_I;
		// Metadata.xml XPath method reference: path="/api/package[@name='com.github.alnerex.simplertmp.io']/class[@name='RtmpSessionInfo']/method[@name='getRxChunkSize' and count(parameter)=0]"
		public virtual unsafe int RxChunkSize {
			[Register ("getRxChunkSize", "()I", "GetGetRxChunkSizeHandler")]
			get {
				if (id_getRxChunkSize == IntPtr.Zero)
					id_getRxChunkSize = JNIEnv.GetMethodID (class_ref, "getRxChunkSize", "()I");
				try {

					if (GetType () == ThresholdType)
						return JNIEnv.CallIntMethod  (Handle, id_getRxChunkSize);
					else
						return JNIEnv.CallNonvirtualIntMethod  (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "getRxChunkSize", "()I"));
				} finally {
				}
			}
			[Register ("setRxChunkSize", "(I)V", "GetSetRxChunkSize_IHandler")]
			set {
				if (id_setRxChunkSize_I == IntPtr.Zero)
					id_setRxChunkSize_I = JNIEnv.GetMethodID (class_ref, "setRxChunkSize", "(I)V");
				try {
					// The single int argument is packed into a one-element JValue array on the
					// stack for the JNI call.
					JValue* __args = stackalloc JValue [1];
					__args [0] = new JValue (value);
					// Same virtual versus non-virtual choice as the getter, so a subclass override
					// calling base reaches the Java setter.
					if (GetType () == ThresholdType)
						JNIEnv.CallVoidMethod  (Handle, id_setRxChunkSize_I, __args);
					else
						JNIEnv.CallNonvirtualVoidMethod  (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "setRxChunkSize", "(I)V"), __args);
				} finally {
				}
			}
		}

		/// <summary>
		/// The transmit chunk size follows the same pattern as RxChunkSize, with its own delegates
		/// and IDs.
		/// </summary>
		static Delegate cb_getTxChunkSize;
#pragma warning disable 0169
		static Delegate GetGetTxChunkSizeHandler ()
		{
			if (cb_getTxChunkSize == null)
				cb_getTxChunkSize = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, int>) n_GetTxChunkSize);
			return cb_getTxChunkSize;
		}

		static int n_GetTxChunkSize (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Github.Alnerex.Simplertmp.IO.RtmpSessionInfo __this = global::Java.Lang.Object.GetObject<global::Com.Github.Alnerex.Simplertmp.IO.RtmpSessionInfo> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return __this.TxChunkSize;
		}
#pragma warning restore 0169

		static Delegate cb_setTxChunkSize_I;
#pragma warning disable 0169
		static Delegate GetSetTxChunkSize_IHandler ()
		{
			if (cb_setTxChunkSize_I == null)
				cb_setTxChunkSize_I = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, int>) n_SetTxChunkSize_I);
			return cb_setTxChunkSize_I;
		}

		/// <summary>
		/// A Java call to setTxChunkSize on a C# subclass arrives here and is forwarded to the
		/// managed setter.
		/// </summary>
		static void n_SetTxChunkSize_I (IntPtr jnienv, IntPtr native__this, int chunkSize)
		{
			global::Com.Github.Alnerex.Simplertmp.IO.RtmpSessionInfo __this = global::Java.Lang.Object.GetObject<global::Com.Github.Alnerex.Simplertmp.IO.RtmpSessionInfo> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			__this.TxChunkSize = chunkSize;
		}
#pragma warning restore 0169

		/// <summary>
		/// Getter and setter IDs are cached independently; zero means not yet looked up.
		/// </summary>
		static IntPtr id_getTxChunkSize;
		static IntPtr id_setTxChunkSize_I;
		// Metadata.xml XPath method reference: path="/api/package[@name='com.github.alnerex.simplertmp.io']/class[@name='RtmpSessionInfo']/method[@name='getTxChunkSize' and count(parameter)=0]"
		public virtual unsafe int TxChunkSize {
			[Register ("getTxChunkSize", "()I", "GetGetTxChunkSizeHandler")]
			get {
				if (id_getTxChunkSize == IntPtr.Zero)
					id_getTxChunkSize = JNIEnv.GetMethodID (class_ref, "getTxChunkSize", "()I");
				try {

					if (GetType () == ThresholdType)
						return JNIEnv.CallIntMethod  (Handle, id_getTxChunkSize);
					else
						return JNIEnv.CallNonvirtualIntMethod  (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "getTxChunkSize", "()I"));
				} finally {
				}
			}
			[Register ("setTxChunkSize", "(I)V", "GetSetTxChunkSize_IHandler")]
			set {
				if (id_setTxChunkSize_I == IntPtr.Zero)
					id_setTxChunkSize_I = JNIEnv.GetMethodID (class_ref, "setTxChunkSize", "(I)V");
				try {
					JValue* __args = stackalloc JValue [1];
					__args [0] = new JValue (value);
					// A subclass gets the non-virtual call so the Java base setter runs instead of
					// looping back into the override.
					if (GetType () == ThresholdType)
						JNIEnv.CallVoidMethod  (Handle, id_setTxChunkSize_I, __args);
					else
						JNIEnv.CallNonvirtualVoidMethod  (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "setTxChunkSize", "(I)V"), __args);
				} finally {
				}
			}
		}

		/// <summary>
		/// Delegate for Java calls into a C# override of addInvokedCommand, created once on first
		/// request.
		/// </summary>
		static Delegate cb_addInvokedCommand_ILjava_lang_String_;
#pragma warning disable 0169
		static Delegate GetAddInvokedCommand_ILjava_lang_String_Handler ()
		{
			if (cb_addInvokedCommand_ILjava_lang_String_ == null)
				cb_addInvokedCommand_ILjava_lang_String_ = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, int, IntPtr, IntPtr>) n_AddInvokedCommand_ILjava_lang_String_);
			return cb_addInvokedCommand_ILjava_lang_String_;
		}

		static IntPtr n_AddInvokedCommand_ILjava_lang_String_ (IntPtr jnienv, IntPtr native__this, int transactionId, IntPtr native_commandName)
		{
			global::Com.Github.Alnerex.Simplertmp.IO.RtmpSessionInfo __this = global::Java.Lang.Object.GetObject<global::Com.Github.Alnerex.Simplertmp.IO.RtmpSessionInfo> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			// The caller keeps ownership of the Java string (DoNotTransfer); the ! only silences
			// the nullable warning and checks nothing at runtime.
			string commandName = JNIEnv.GetString (native_commandName, JniHandleOwnership.DoNotTransfer)!;
			// The managed result goes back to Java as a new local string reference, which the JNI
			// caller then owns.
			IntPtr __ret = JNIEnv.NewString (__this.AddInvokedCommand (transactionId, commandName));
			return __ret;
		}
#pragma warning restore 0169

		static IntPtr id_addInvokedCommand_ILjava_lang_String_;
		// Metadata.xml XPath method reference: path="/api/package[@name='com.github.alnerex.simplertmp.io']/class[@name='RtmpSessionInfo']/method[@name='addInvokedCommand' and count(parameter)=2 and parameter[1][@type='int'] and parameter[2][@type='java.lang.String']]"
		[Register ("addInvokedCommand", "(ILjava/lang/String;)Ljava/lang/String;", "GetAddInvokedCommand_ILjava_lang_String_Handler")]
		public virtual unsafe string AddInvokedCommand (int transactionId, string commandName)
		{
			if (id_addInvokedCommand_ILjava_lang_String_ == IntPtr.Zero)
				id_addInvokedCommand_ILjava_lang_String_ = JNIEnv.GetMethodID (class_ref, "addInvokedCommand", "(ILjava/lang/String;)Ljava/lang/String;");
			// A Java copy of commandName is made before the call and deleted in the finally block,
			// so this local reference is released even if the call throws.
			IntPtr native_commandName = JNIEnv.NewString (commandName);
			try {
				// Argument order in __args follows the Java signature: the int transaction id
				// first, then the string.
				JValue* __args = stackalloc JValue [2];
				__args [0] = new JValue (transactionId);
				__args [1] = new JValue (native_commandName);
				 string __ret;
				// The returned Java string is converted to a managed string and its local
				// reference released (TransferLocalRef); a subclass takes the non-virtual path
				// used by the properties.
				if (GetType () == ThresholdType)
					__ret = JNIEnv.GetString (JNIEnv.CallObjectMethod  (Handle, id_addInvokedCommand_ILjava_lang_String_, __args), JniHandleOwnership.TransferLocalRef)!;
				else
					__ret = JNIEnv.GetString (JNIEnv.CallNonvirtualObjectMethod  (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "addInvokedCommand", "(ILjava/lang/String;)Ljava/lang/String;"), __args), JniHandleOwnership.TransferLocalRef)!;
				return __ret;
			} finally {
				JNIEnv.DeleteLocalRef (native_commandName);
			}
		}

		/// <summary>
		/// Delegate for Java calls into a C# override of getChunkStreamInfo, built once on first
		/// request.
		/// </summary>
		static Delegate cb_getChunkStreamInfo_I;
#pragma warning disable 0169
		static Delegate GetGetChunkStreamInfo_IHandler ()
		{
			if (cb_getChunkStreamInfo_I == null)
				cb_getChunkStreamInfo_I = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, int, IntPtr>) n_GetChunkStreamInfo_I);
			return cb_getChunkStreamInfo_I;
		}

		static IntPtr n_GetChunkStreamInfo_I (IntPtr jnienv, IntPtr native__this, int chunkStreamId)
		{
			global::Com.Github.Alnerex.Simplertmp.IO.RtmpSessionInfo __this = global::Java.Lang.Object.GetObject<global::Com.Github.Alnerex.Simplertmp.IO.RtmpSessionInfo> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			// ToLocalJniHandle gives Java a local reference to the Java object behind the managed
			// result.
			return JNIEnv.ToLocalJniHandle (__this.GetChunkStreamInfo (chunkStreamId));
		}
#pragma warning restore 0169

		static IntPtr id_getChunkStreamInfo_I;
		// Metadata.xml XPath method reference: path="/api/package[@name='com.github.alnerex.simplertmp.io']/class[@name='RtmpSessionInfo']/method[@name='getChunkStreamInfo' and count(parameter)=1 and parameter[1][@type='int']]"
		[Register ("getChunkStreamInfo", "(I)Lcom/github/alnerex/simplertmp/io/ChunkStreamInfo;", "GetGetChunkStreamInfo_IHandler")]
		public virtual unsafe global::Com.Github.Alnerex.Simplertmp.IO.ChunkStreamInfo? GetChunkStreamInfo (int chunkStreamId)
		{
			if (id_getChunkStreamInfo_I == IntPtr.Zero)
				id_getChunkStreamInfo_I = JNIEnv.GetMethodID (class_ref, "getChunkStreamInfo", "(I)Lcom/github/alnerex/simplertmp/io/ChunkStreamInfo;");
			try {
				JValue* __args = stackalloc JValue [1];
				__args [0] = new JValue (chunkStreamId);
				// GetObject with TransferLocalRef returns the existing or a new C# ChunkStreamInfo
				// peer for the Java result and takes over its local reference; the return type
				// allows null.
				if (GetType () == ThresholdType)
					return global::Java.Lang.Object.GetObject<global::Com.Github.Alnerex.Simplertmp.IO.ChunkStreamInfo> (JNIEnv.CallObjectMethod  (Handle, id_getChunkStreamInfo_I, __args), JniHandleOwnership.TransferLocalRef);
				else
					return global::Java.Lang.Object.GetObject<global::Com.Github.Alnerex.Simplertmp.IO.ChunkStreamInfo> (JNIEnv.CallNonvirtualObjectMethod  (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "getChunkStreamInfo", "(I)Lcom/github/alnerex/simplertmp/io/ChunkStreamInfo;"), __args), JniHandleOwnership.TransferLocalRef);
			} finally {
			}
		}

		/// <summary>
		/// Delegate for Java calls into a C# override of setAcknowledgmentWindowSize, created on
		/// first request.
		/// </summary>
		static Delegate cb_setAcknowledgmentWindowSize_I;
#pragma warning disable 0169
		static Delegate GetSetAcknowledgmentWindowSize_IHandler ()
		{
			if (cb_setAcknowledgmentWindowSize_I == null)
				cb_setAcknowledgmentWindowSize_I = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, int>) n_SetAcknowledgmentWindowSize_I);
			return cb_setAcknowledgmentWindowSize_I;
		}

		static void n_SetAcknowledgmentWindowSize_I (IntPtr jnienv, IntPtr native__this, int acknowledgementWindowSize)
		{
			global::Com.Github.Alnerex.Simplertmp.IO.RtmpSessionInfo __this = global::Java.Lang.Object.GetObject<global::Com.Github.Alnerex.Simplertmp.IO.RtmpSessionInfo> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			__this.SetAcknowledgmentWindowSize (acknowledgementWindowSize);
		}
#pragma warning restore 0169

		/// <summary>
		/// The acknowledgement window size is read through the AcknowledgementWindowSize property
		/// but written only through this method, since the Java getter and setter names do not pair
		/// into one property.
		/// </summary>
		static IntPtr id_setAcknowledgmentWindowSize_I;
		// Metadata.xml XPath method reference: path="/api/package[@name='com.github.alnerex.simplertmp.io']/class[@name='RtmpSessionInfo']/method[@name='setAcknowledgmentWindowSize' and count(parameter)=1 and parameter[1][@type='int']]"
		[Register ("setAcknowledgmentWindowSize", "(I)V", "GetSetAcknowledgmentWindowSize_IHandler")]
		public virtual unsafe void SetAcknowledgmentWindowSize (int acknowledgementWindowSize)
		{
			if (id_setAcknowledgmentWindowSize_I == IntPtr.Zero)
				id_setAcknowledgmentWindowSize_I = JNIEnv.GetMethodID (class_ref, "setAcknowledgmentWindowSize", "(I)V");
			try {
				JValue* __args = stackalloc JValue [1];
				__args [0] = new JValue (acknowledgementWindowSize);
				// For a subclass the Java base method is called non-virtually, as in the other
				// members.
				if (GetType () == ThresholdType)
					JNIEnv.CallVoidMethod  (Handle, id_setAcknowledgmentWindowSize_I, __args);
				else
					JNIEnv.CallNonvirtualVoidMethod  (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "setAcknowledgmentWindowSize", "(I)V"), __args);
			} finally {
			}
		}

		/// <summary>
		/// Delegate for Java calls into a C# override of takeInvokedCommand, created once on first
		/// request.
		/// </summary>
		static Delegate cb_takeInvokedCommand_I;
#pragma warning disable 0169
		static Delegate GetTakeInvokedCommand_IHandler ()
		{
			if (cb_takeInvokedCommand_I == null)
				cb_takeInvokedCommand_I = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, int, IntPtr>) n_TakeInvokedCommand_I);
			return cb_takeInvokedCommand_I;
		}

		static IntPtr n_TakeInvokedCommand_I (IntPtr jnienv, IntPtr native__this, int transactionId)
		{
			global::Com.Github.Alnerex.Simplertmp.IO.RtmpSessionInfo __this = global::Java.Lang.Object.GetObject<global::Com.Github.Alnerex.Simplertmp.IO.RtmpSessionInfo> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			// The managed string result is returned to Java as a new local string reference.
			return JNIEnv.NewString (__this.TakeInvokedCommand (transactionId));
		}
#pragma warning restore 0169

		static IntPtr id_takeInvokedCommand_I;
		// Metadata.xml XPath method reference: path="/api/package[@name='com.github.alnerex.simplertmp.io']/class[@name='RtmpSessionInfo']/method[@name='takeInvokedCommand' and count(parameter)=1 and parameter[1][@type='int']]"
		[Register ("takeInvokedCommand", "(I)Ljava/lang/String;", "GetTakeInvokedCommand_IHandler")]
		public virtual unsafe string? TakeInvokedCommand (int transactionId)
		{
			// The method ID is cached on first use and uses the same int transaction id key as
			// AddInvokedCommand.
			if (id_takeInvokedCommand_I == IntPtr.Zero)
				id_takeInvokedCommand_I = JNIEnv.GetMethodID (class_ref, "takeInvokedCommand", "(I)Ljava/lang/String;");
			try {
				JValue* __args = stackalloc JValue [1];
				__args [0] = new JValue (transactionId);
				// The returned local reference is released once converted to a managed string, and
				// the return type allows null.
				if (GetType () == ThresholdType)
					return JNIEnv.GetString (JNIEnv.CallObjectMethod  (Handle, id_takeInvokedCommand_I, __args), JniHandleOwnership.TransferLocalRef);
				else
					return JNIEnv.GetString (JNIEnv.CallNonvirtualObjectMethod  (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "takeInvokedCommand", "(I)Ljava/lang/String;"), __args), JniHandleOwnership.TransferLocalRef);
			} finally {
			}
		}

	}
}
