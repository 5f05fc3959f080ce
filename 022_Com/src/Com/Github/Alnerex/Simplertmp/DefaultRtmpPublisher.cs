/*
 * Wraps a Java RTMP publisher object so C# code can call its methods through JNI, and so Java can
 * call back into C# subclasses that override them. Each instance holds the JNI handle of its Java
 * peer, and each JNI method ID is looked up on first use and cached in a static field. C#-to-Java
 * calls use a virtual JNI call when the object is exactly this class, and a nonvirtual call to the
 * Java implementation when it is a subclass. Java-to-C# calls go through a lazily created delegate
 * to an n_ method, which finds the managed peer and calls its virtual member. Byte arrays are
 * copied into a new Java array for the call and copied back afterwards.
 */
using System;
using Android.Runtime;
using Java.Util.Concurrent.Atomic;

namespace Com.Github.Alnerex.Simplertmp {
	[Register ("com/github/alnerex/simplertmp/DefaultRtmpPublisher", DoNotGenerateAcw = true)]
	public class DefaultRtmpPublisher : Java.Lang.Object, IRtmpPublisher {
		/// <summary>
		/// Global class reference, filled by JNIEnv.FindClass on the first read of class_ref and
		/// reused afterwards.
		/// </summary>
		internal static IntPtr java_class_handle;
		/// <summary>
		/// Each id_ field caches a JNI method ID, where zero means not yet looked up; each cb_
		/// field caches the delegate Java uses to reach an override in C#.
		/// </summary>
		static IntPtr id_ctor_Lcom_github_alnerex_simplertmp_RtmpHandler_;
		static IntPtr id_getServerId;
		static IntPtr id_getServerIpAddr;
		static IntPtr id_getServerPid;
		static Delegate cb_getVideoFrameCacheNumber;
		static IntPtr id_getVideoFrameCacheNumber;
		static Delegate cb_close;
		static IntPtr id_close;
		static Delegate cb_connect_Ljava_lang_String_;
		static IntPtr id_connect_Ljava_lang_String_;
		static Delegate cb_publish_Ljava_lang_String_;
		static IntPtr id_publish_Ljava_lang_String_;
		static Delegate cb_publishAudioData_arrayBII;
		static IntPtr id_publishAudioData_arrayBII;
		static Delegate cb_publishVideoData_arrayBII;
		static IntPtr id_publishVideoData_arrayBII;
		static Delegate cb_setVideoResolution_II;
		static IntPtr id_setVideoResolution_II;

		internal static IntPtr class_ref {
			get { return JNIEnv.FindClass ("com/github/alnerex/simplertmp/DefaultRtmpPublisher", ref java_class_handle); }
		}

		/// <summary>
		/// ThresholdClass and ThresholdType mark this class as the boundary: methods compare
		/// GetType() with ThresholdType to pick virtual or nonvirtual dispatch.
		/// </summary>
		protected override IntPtr ThresholdClass {
			get { return class_ref; }
		}

		protected override Type ThresholdType {
			get { return typeof (DefaultRtmpPublisher); }
		}

		/// <summary>
		/// Wraps an existing Java reference instead of creating one; transfer says whether this
		/// wrapper takes ownership of that reference.
		/// </summary>
		protected DefaultRtmpPublisher (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer)
		{
		}

		[Register (".ctor", "(Lcom/github/alnerex/simplertmp/RtmpHandler;)V", "")]
		public unsafe DefaultRtmpPublisher (RtmpHandler handler) : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			// A non-zero Handle means a Java peer is already attached, so no second Java object is
			// created.
			if (Handle != IntPtr.Zero)
				return;

			try {
				JValue* args = stackalloc JValue [1];
				args [0] = new JValue (handler);
				// For a C# subclass, the instance is created from the subclass's own type with the
				// same constructor signature, so the Java object matches the subclass's Java type
				// and Java calls can be routed back to its overrides.
				if (GetType () != typeof (DefaultRtmpPublisher)) {
					SetHandle (
						JNIEnv.StartCreateInstance (GetType (), "(Lcom/github/alnerex/simplertmp/RtmpHandler;)V", args),
						JniHandleOwnership.TransferLocalRef);
					JNIEnv.FinishCreateInstance (Handle, "(Lcom/github/alnerex/simplertmp/RtmpHandler;)V", args);
					return;
				}

				if (id_ctor_Lcom_github_alnerex_simplertmp_RtmpHandler_ == IntPtr.Zero)
					id_ctor_Lcom_github_alnerex_simplertmp_RtmpHandler_ = JNIEnv.GetMethodID (class_ref, "<init>", "(Lcom/github/alnerex/simplertmp/RtmpHandler;)V");
				SetHandle (
					JNIEnv.StartCreateInstance (class_ref, id_ctor_Lcom_github_alnerex_simplertmp_RtmpHandler_, args),
					JniHandleOwnership.TransferLocalRef);
				JNIEnv.FinishCreateInstance (Handle, class_ref, id_ctor_Lcom_github_alnerex_simplertmp_RtmpHandler_, args);
			} finally {
				// Only the handler's handle sits in args, so this keeps the managed handler
				// reachable until the JNI constructor call has returned.
				GC.KeepAlive (handler);
			}
		}

		/// <summary>
		/// ServerId, ServerIpAddr and ServerPid are not virtual and have no callback, so they
		/// always make a plain virtual JNI call on the Java object.
		/// </summary>
		public int ServerId {
			[Register ("getServerId", "()I", "")]
			get {
				if (id_getServerId == IntPtr.Zero)
					id_getServerId = JNIEnv.GetMethodID (class_ref, "getServerId", "()I");
				return JNIEnv.CallIntMethod (Handle, id_getServerId);
			}
		}

		public string ServerIpAddr {
			[Register ("getServerIpAddr", "()Ljava/lang/String;", "")]
			get {
				if (id_getServerIpAddr == IntPtr.Zero)
					id_getServerIpAddr = JNIEnv.GetMethodID (class_ref, "getServerIpAddr", "()Ljava/lang/String;");
				// The returned local reference is handed to GetString with TransferLocalRef, so it
				// is released after the string is read.
				return JNIEnv.GetString (JNIEnv.CallObjectMethod (Handle, id_getServerIpAddr), JniHandleOwnership.TransferLocalRef);
			}
		}

		public int ServerPid {
			[Register ("getServerPid", "()I", "")]
			get {
				if (id_getServerPid == IntPtr.Zero)
					id_getServerPid = JNIEnv.GetMethodID (class_ref, "getServerPid", "()I");
				return JNIEnv.CallIntMethod (Handle, id_getServerPid);
			}
		}

		/// <summary>
		/// Named in the Register attribute below; the delegate is created once and kept in a static
		/// field so it stays reachable while Java can still call it.
		/// </summary>
		static Delegate GetGetVideoFrameCacheNumberHandler ()
		{
			if (cb_getVideoFrameCacheNumber == null)
				cb_getVideoFrameCacheNumber = JNINativeWrapper.CreateDelegate (new _JniMarshal_PP_L (n_GetVideoFrameCacheNumber));
			return cb_getVideoFrameCacheNumber;
		}

		/// <summary>
		/// Runs when Java calls getVideoFrameCacheNumber on an object backed by a C# subclass; it
		/// finds the managed peer without taking ownership of native__this and returns the result
		/// as a new local reference.
		/// </summary>
		static IntPtr n_GetVideoFrameCacheNumber (IntPtr jnienv, IntPtr native__this)
		{
			var publisher = Java.Lang.Object.GetObject<DefaultRtmpPublisher> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return JNIEnv.ToLocalJniHandle (publisher.VideoFrameCacheNumber);
		}

		public virtual AtomicInteger VideoFrameCacheNumber {
			[Register ("getVideoFrameCacheNumber", "()Ljava/util/concurrent/atomic/AtomicInteger;", "GetGetVideoFrameCacheNumberHandler")]
			get {
				if (id_getVideoFrameCacheNumber == IntPtr.Zero)
					id_getVideoFrameCacheNumber = JNIEnv.GetMethodID (class_ref, "getVideoFrameCacheNumber", "()Ljava/util/concurrent/atomic/AtomicInteger;");
				// Example: if MyPublisher overrides this property and calls base, GetType() is
				// MyPublisher, not ThresholdType, so the nonvirtual call runs Java's own getter
				// instead of dispatching back through n_GetVideoFrameCacheNumber into the override
				// and looping forever.
				if (GetType () == ThresholdType)
					return Java.Lang.Object.GetObject<AtomicInteger> (JNIEnv.CallObjectMethod (Handle, id_getVideoFrameCacheNumber), JniHandleOwnership.TransferLocalRef);
				// The method ID on this path is looked up again on every call instead of being
				// cached.
				return Java.Lang.Object.GetObject<AtomicInteger> (
					JNIEnv.CallNonvirtualObjectMethod (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "getVideoFrameCacheNumber", "()Ljava/util/concurrent/atomic/AtomicInteger;")),
					JniHandleOwnership.TransferLocalRef);
			}
		}

		static Delegate GetCloseHandler ()
		{
			if (cb_close == null)
				cb_close = JNINativeWrapper.CreateDelegate (new _JniMarshal_PP_V (n_Close));
			return cb_close;
		}

		/// <summary>
		/// Bridges Java's close() to the managed Close, so a C# override runs when Java code closes
		/// the publisher.
		/// </summary>
		static void n_Close (IntPtr jnienv, IntPtr native__this)
		{
			var publisher = Java.Lang.Object.GetObject<DefaultRtmpPublisher> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			publisher.Close ();
		}

		[Register ("close", "()V", "GetCloseHandler")]
		public virtual void Close ()
		{
			if (id_close == IntPtr.Zero)
				id_close = JNIEnv.GetMethodID (class_ref, "close", "()V");
			// Same dispatch rule as VideoFrameCacheNumber: a virtual call for this exact class and
			// a nonvirtual call for subclasses, so an override calling base.Close() reaches the
			// Java close without recursing.
			if (GetType () == ThresholdType)
				JNIEnv.CallVoidMethod (Handle, id_close);
			else
				JNIEnv.CallNonvirtualVoidMethod (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "close", "()V"));
		}

		static Delegate GetConnect_Ljava_lang_String_Handler ()
		{
			if (cb_connect_Ljava_lang_String_ == null)
				cb_connect_Ljava_lang_String_ = JNINativeWrapper.CreateDelegate (new _JniMarshal_PPL_Z (n_Connect_Ljava_lang_String_));
			return cb_connect_Ljava_lang_String_;
		}

		/// <summary>
		/// The jstring belongs to the Java caller, so it is read with DoNotTransfer and not deleted
		/// here.
		/// </summary>
		static bool n_Connect_Ljava_lang_String_ (IntPtr jnienv, IntPtr native__this, IntPtr native_url)
		{
			var publisher = Java.Lang.Object.GetObject<DefaultRtmpPublisher> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			string url = JNIEnv.GetString (native_url, JniHandleOwnership.DoNotTransfer);
			return publisher.Connect (url);
		}

		[Register ("connect", "(Ljava/lang/String;)Z", "GetConnect_Ljava_lang_String_Handler")]
		public virtual unsafe bool Connect (string url)
		{
			if (id_connect_Ljava_lang_String_ == IntPtr.Zero)
				id_connect_Ljava_lang_String_ = JNIEnv.GetMethodID (class_ref, "connect", "(Ljava/lang/String;)Z");
			// NewString creates a local reference that the finally block deletes, whether the call
			// returns or throws.
			IntPtr native_url = JNIEnv.NewString (url);
			try {
				JValue* args = stackalloc JValue [1];
				args [0] = new JValue (native_url);
				if (GetType () == ThresholdType)
					return JNIEnv.CallBooleanMethod (Handle, id_connect_Ljava_lang_String_, args);
				return JNIEnv.CallNonvirtualBooleanMethod (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "connect", "(Ljava/lang/String;)Z"), args);
			} finally {
				JNIEnv.DeleteLocalRef (native_url);
			}
		}

		static Delegate GetPublish_Ljava_lang_String_Handler ()
		{
			if (cb_publish_Ljava_lang_String_ == null)
				cb_publish_Ljava_lang_String_ = JNINativeWrapper.CreateDelegate (new _JniMarshal_PPL_Z (n_Publish_Ljava_lang_String_));
			return cb_publish_Ljava_lang_String_;
		}

		/// <summary>
		/// Passes Java's publish(String) through to the managed Publish so a subclass override sees
		/// the call.
		/// </summary>
		static bool n_Publish_Ljava_lang_String_ (IntPtr jnienv, IntPtr native__this, IntPtr native_publishType)
		{
			var publisher = Java.Lang.Object.GetObject<DefaultRtmpPublisher> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			string publishType = JNIEnv.GetString (native_publishType, JniHandleOwnership.DoNotTransfer);
			return publisher.Publish (publishType);
		}

		[Register ("publish", "(Ljava/lang/String;)Z", "GetPublish_Ljava_lang_String_Handler")]
		public virtual unsafe bool Publish (string publishType)
		{
			if (id_publish_Ljava_lang_String_ == IntPtr.Zero)
				id_publish_Ljava_lang_String_ = JNIEnv.GetMethodID (class_ref, "publish", "(Ljava/lang/String;)Z");
			IntPtr native_publishType = JNIEnv.NewString (publishType);
			try {
				JValue* args = stackalloc JValue [1];
				args [0] = new JValue (native_publishType);
				if (GetType () == ThresholdType)
					return JNIEnv.CallBooleanMethod (Handle, id_publish_Ljava_lang_String_, args);
				return JNIEnv.CallNonvirtualBooleanMethod (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "publish", "(Ljava/lang/String;)Z"), args);
			} finally {
				JNIEnv.DeleteLocalRef (native_publishType);
			}
		}

		static Delegate GetPublishAudioData_arrayBIIHandler ()
		{
			if (cb_publishAudioData_arrayBII == null)
				cb_publishAudioData_arrayBII = JNINativeWrapper.CreateDelegate (new _JniMarshal_PPLII_V (n_PublishAudioData_arrayBII));
			return cb_publishAudioData_arrayBII;
		}

		/// <summary>
		/// Java's array is copied into a new managed array for the override. Any changes are then
		/// copied back so the Java caller sees them; size and dts pass through unchanged.
		/// </summary>
		static void n_PublishAudioData_arrayBII (IntPtr jnienv, IntPtr native__this, IntPtr native_data, int size, int dts)
		{
			var publisher = Java.Lang.Object.GetObject<DefaultRtmpPublisher> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			var data = (byte[]) JNIEnv.GetArray (native_data, JniHandleOwnership.DoNotTransfer, typeof (byte));
			publisher.PublishAudioData (data, size, dts);
			if (data != null)
				JNIEnv.CopyArray (data, native_data);
		}

		[Register ("publishAudioData", "([BII)V", "GetPublishAudioData_arrayBIIHandler")]
		public virtual unsafe void PublishAudioData (byte[] data, int size, int dts)
		{
			if (id_publishAudioData_arrayBII == IntPtr.Zero)
				id_publishAudioData_arrayBII = JNIEnv.GetMethodID (class_ref, "publishAudioData", "([BII)V");
			// The managed bytes are copied into a new Java array for the call, and the finally
			// block copies the Java array back into data afterwards.
			IntPtr native_data = JNIEnv.NewArray (data);
			try {
				JValue* args = stackalloc JValue [3];
				args [0] = new JValue (native_data);
				args [1] = new JValue (size);
				args [2] = new JValue (dts);
				if (GetType () == ThresholdType)
					JNIEnv.CallVoidMethod (Handle, id_publishAudioData_arrayBII, args);
				else
					JNIEnv.CallNonvirtualVoidMethod (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "publishAudioData", "([BII)V"), args);
			} finally {
				// The copy-back and the deletion of the local reference happen only for a non-null
				// array.
				if (data != null) {
					JNIEnv.CopyArray (native_data, data);
					JNIEnv.DeleteLocalRef (native_data);
				}
				// Keeps data reachable until the JNI call and the copy-back have finished.
				GC.KeepAlive (data);
			}
		}

		static Delegate GetPublishVideoData_arrayBIIHandler ()
		{
			if (cb_publishVideoData_arrayBII == null)
				cb_publishVideoData_arrayBII = JNINativeWrapper.CreateDelegate (new _JniMarshal_PPLII_V (n_PublishVideoData_arrayBII));
			return cb_publishVideoData_arrayBII;
		}

		/// <summary>
		/// Mirrors the audio callback: copy in, call the override, copy changes back into the Java
		/// array.
		/// </summary>
		static void n_PublishVideoData_arrayBII (IntPtr jnienv, IntPtr native__this, IntPtr native_data, int size, int dts)
		{
			var publisher = Java.Lang.Object.GetObject<DefaultRtmpPublisher> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			var data = (byte[]) JNIEnv.GetArray (native_data, JniHandleOwnership.DoNotTransfer, typeof (byte));
			publisher.PublishVideoData (data, size, dts);
			if (data != null)
				JNIEnv.CopyArray (data, native_data);
		}

		[Register ("publishVideoData", "([BII)V", "GetPublishVideoData_arrayBIIHandler")]
		public virtual unsafe void PublishVideoData (byte[] data, int size, int dts)
		{
			if (id_publishVideoData_arrayBII == IntPtr.Zero)
				id_publishVideoData_arrayBII = JNIEnv.GetMethodID (class_ref, "publishVideoData", "([BII)V");
			// Same array handling as PublishAudioData: copy out, call, copy back, then free the
			// local reference in finally.
			IntPtr native_data = JNIEnv.NewArray (data);
			try {
				JValue* args = stackalloc JValue [3];
				args [0] = new JValue (native_data);
				args [1] = new JValue (size);
				args [2] = new JValue (dts);
				if (GetType () == ThresholdType)
					JNIEnv.CallVoidMethod (Handle, id_publishVideoData_arrayBII, args);
				else
					JNIEnv.CallNonvirtualVoidMethod (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "publishVideoData", "([BII)V"), args);
			} finally {
				if (data != null) {
					JNIEnv.CopyArray (native_data, data);
					JNIEnv.DeleteLocalRef (native_data);
				}
				GC.KeepAlive (data);
			}
		}

		static Delegate GetSetVideoResolution_IIHandler ()
		{
			if (cb_setVideoResolution_II == null)
				cb_setVideoResolution_II = JNINativeWrapper.CreateDelegate (new _JniMarshal_PPII_V (n_SetVideoResolution_II));
			return cb_setVideoResolution_II;
		}

		/// <summary>
		/// Passes Java's setVideoResolution through to the managed method so a subclass override
		/// receives width and height.
		/// </summary>
		static void n_SetVideoResolution_II (IntPtr jnienv, IntPtr native__this, int width, int height)
		{
			var publisher = Java.Lang.Object.GetObject<DefaultRtmpPublisher> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			publisher.SetVideoResolution (width, height);
		}

		[Register ("setVideoResolution", "(II)V", "GetSetVideoResolution_IIHandler")]
		public virtual unsafe void SetVideoResolution (int width, int height)
		{
			if (id_setVideoResolution_II == IntPtr.Zero)
				id_setVideoResolution_II = JNIEnv.GetMethodID (class_ref, "setVideoResolution", "(II)V");
			// Only primitive ints are passed, so no local references are created and no
			// try/finally cleanup is needed.
			JValue* args = stackalloc JValue [2];
			args [0] = new JValue (width);
			args [1] = new JValue (height);
			if (GetType () == ThresholdType)
				JNIEnv.CallVoidMethod (Handle, id_setVideoResolution_II, args);
			else
				JNIEnv.CallNonvirtualVoidMethod (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "setVideoResolution", "(II)V"), args);
		}
	}
}
