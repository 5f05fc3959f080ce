/*
 * Wraps a Java object that implements the RtmpPublisher interface so managed code can call its
 * getters, connect, publish, data-publishing, resolution and close methods through JNI. The
 * constructor checks the handle's class and stores a global reference to the object's runtime
 * class. Each managed member looks up its Java method ID on that class the first time it runs,
 * caches it per instance, then calls through the object handle. Each static n_ method works the
 * other way: it rewraps a Java "this" handle as the managed interface, calls the matching member
 * and converts the result back to a JNI value. Dispose releases the class reference.
 */
using System;
using Android.Runtime;

namespace Com.Github.Alnerex.Simplertmp
{

	[Register ("com/github/alnerex/simplertmp/RtmpPublisher", DoNotGenerateAcw=true)]
	internal class IRtmpPublisherInvoker : global::Java.Lang.Object, global::Com.Github.Alnerex.Simplertmp.IRtmpPublisher {

		/// <summary>
		/// Resolved once when the type is first used; Validate tests every incoming handle against
		/// this interface class.
		/// </summary>
		static IntPtr java_class_ref = JNIEnv.FindClass ("com/github/alnerex/simplertmp/RtmpPublisher");

		/// <summary>
		/// Gives the base object the stored runtime class reference, so it is the per-instance
		/// class_ref rather than the static interface class.
		/// </summary>
		protected override IntPtr ThresholdClass {
			get { return class_ref; }
		}

		protected override global::System.Type ThresholdType {
			get { return typeof (IRtmpPublisherInvoker); }
		}

		/// <summary>
		/// Global reference to the wrapped object's concrete class; every method-ID lookup below
		/// uses it, so it must stay valid until Dispose.
		/// </summary>
		IntPtr class_ref;

		public static global::Com.Github.Alnerex.Simplertmp.IRtmpPublisher? GetObject (IntPtr handle, JniHandleOwnership transfer)
		{
			// The transfer argument decides whether the returned wrapper takes over the caller's
			// JNI reference or only borrows it.
			return global::Java.Lang.Object.GetObject<global::Com.Github.Alnerex.Simplertmp.IRtmpPublisher> (handle, transfer);
		}
	
		/// <summary>
		/// Runs inside the base-constructor call, so an object of the wrong Java class is rejected
		/// before any wrapper state is built.
		/// </summary>
		static IntPtr Validate (IntPtr handle)
		{
			if (!JNIEnv.IsInstanceOf (handle, java_class_ref))
				throw new InvalidCastException (string.Format ("Unable to convert instance of type '{0}' to type '{1}'.",
						JNIEnv.GetClassNameFromInstance (handle), "com.github.alnerex.simplertmp.RtmpPublisher"));
			return handle;
		}

		protected override void Dispose (bool disposing)
		{
			// Zeroing the field after deleting the reference means a second Dispose skips the
			// delete instead of releasing the same global reference twice.
			if (this.class_ref != IntPtr.Zero)
				JNIEnv.DeleteGlobalRef (this.class_ref);
			this.class_ref = IntPtr.Zero;
			base.Dispose (disposing);
		}

		public IRtmpPublisherInvoker (IntPtr handle, JniHandleOwnership transfer) : base (Validate (handle), transfer) {
			// GetObjectClass yields a local reference that is valid only in the current JNI frame,
			// so it is promoted to a global reference and the local one is freed at once.
			IntPtr local_ref = JNIEnv.GetObjectClass (((global::Java.Lang.Object) this).Handle);
			this.class_ref = JNIEnv.NewGlobalRef (local_ref);
			JNIEnv.DeleteLocalRef (local_ref);
		}

		static Delegate? cb_getServerId;
#pragma warning disable 0169
		static Delegate GetGetServerIdHandler ()
		{
			// The delegate is built on first request and reused, so repeated registrations share
			// one wrapper around n_GetServerId.
			if (cb_getServerId == null)
				cb_getServerId = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_I) n_GetServerId);
			return cb_getServerId;
		}

		static int n_GetServerId (IntPtr jnienv, IntPtr native__this)
		{
			// DoNotTransfer borrows the caller's reference, leaving its release to the Java side.
			global::Com.Github.Alnerex.Simplertmp.IRtmpPublisher __this = global::Java.Lang.Object.GetObject<global::Com.Github.Alnerex.Simplertmp.IRtmpPublisher> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			return __this.ServerId;
		}
#pragma warning restore 0169

		IntPtr id_getServerId;
		public int ServerId {
			get {
				// The method ID is looked up with the JNI signature "()I" on the first read and
				// reused on later reads of this instance.
				if (id_getServerId == IntPtr.Zero)
					id_getServerId = JNIEnv.GetMethodID (class_ref, "getServerId", "()I");
				return JNIEnv.CallIntMethod (((global::Java.Lang.Object) this).Handle, id_getServerId);
			}
		}

		static Delegate? cb_getServerIpAddr;
#pragma warning disable 0169
		static Delegate GetGetServerIpAddrHandler ()
		{
			if (cb_getServerIpAddr == null)
				cb_getServerIpAddr = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_L) n_GetServerIpAddr);
			return cb_getServerIpAddr;
		}

		static IntPtr n_GetServerIpAddr (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Github.Alnerex.Simplertmp.IRtmpPublisher __this = global::Java.Lang.Object.GetObject<global::Com.Github.Alnerex.Simplertmp.IRtmpPublisher> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			// Converts the managed string into a new Java string reference that is handed back as
			// the call's result.
			return JNIEnv.NewString (__this.ServerIpAddr);
		}
#pragma warning restore 0169

		IntPtr id_getServerIpAddr;
		public string? ServerIpAddr {
			get {
				if (id_getServerIpAddr == IntPtr.Zero)
					id_getServerIpAddr = JNIEnv.GetMethodID (class_ref, "getServerIpAddr", "()Ljava/lang/String;");
				// CallObjectMethod returns a local reference; TransferLocalRef lets GetString
				// convert it and release it, and a null Java string comes back as null.
				return JNIEnv.GetString (JNIEnv.CallObjectMethod (((global::Java.Lang.Object) this).Handle, id_getServerIpAddr), JniHandleOwnership.TransferLocalRef);
			}
		}

		static Delegate? cb_getServerPid;
#pragma warning disable 0169
		static Delegate GetGetServerPidHandler ()
		{
			if (cb_getServerPid == null)
				cb_getServerPid = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_I) n_GetServerPid);
			return cb_getServerPid;
		}

		static int n_GetServerPid (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Github.Alnerex.Simplertmp.IRtmpPublisher __this = global::Java.Lang.Object.GetObject<global::Com.Github.Alnerex.Simplertmp.IRtmpPublisher> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			return __this.ServerPid;
		}
#pragma warning restore 0169

		IntPtr id_getServerPid;
		public int ServerPid {
			get {
				if (id_getServerPid == IntPtr.Zero)
					id_getServerPid = JNIEnv.GetMethodID (class_ref, "getServerPid", "()I");
				return JNIEnv.CallIntMethod (((global::Java.Lang.Object) this).Handle, id_getServerPid);
			}
		}

		static Delegate? cb_getVideoFrameCacheNumber;
#pragma warning disable 0169
		static Delegate GetGetVideoFrameCacheNumberHandler ()
		{
			if (cb_getVideoFrameCacheNumber == null)
				cb_getVideoFrameCacheNumber = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_L) n_GetVideoFrameCacheNumber);
			return cb_getVideoFrameCacheNumber;
		}

		static IntPtr n_GetVideoFrameCacheNumber (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Github.Alnerex.Simplertmp.IRtmpPublisher __this = global::Java.Lang.Object.GetObject<global::Com.Github.Alnerex.Simplertmp.IRtmpPublisher> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			// Returns a local JNI handle for the counter's Java peer rather than a copy of its
			// value.
			return JNIEnv.ToLocalJniHandle (__this.VideoFrameCacheNumber);
		}
#pragma warning restore 0169

		IntPtr id_getVideoFrameCacheNumber;
		public global::Java.Util.Concurrent.Atomic.AtomicInteger? VideoFrameCacheNumber {
			get {
				if (id_getVideoFrameCacheNumber == IntPtr.Zero)
					id_getVideoFrameCacheNumber = JNIEnv.GetMethodID (class_ref, "getVideoFrameCacheNumber", "()Ljava/util/concurrent/atomic/AtomicInteger;");
				// The result wraps the live Java AtomicInteger, so later changes made by the
				// publisher show through this wrapper without reading the property again.
				return global::Java.Lang.Object.GetObject<global::Java.Util.Concurrent.Atomic.AtomicInteger> (JNIEnv.CallObjectMethod (((global::Java.Lang.Object) this).Handle, id_getVideoFrameCacheNumber), JniHandleOwnership.TransferLocalRef);
			}
		}

		static Delegate? cb_close;
#pragma warning disable 0169
		static Delegate GetCloseHandler ()
		{
			if (cb_close == null)
				cb_close = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_V) n_Close);
			return cb_close;
		}

		static void n_Close (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Github.Alnerex.Simplertmp.IRtmpPublisher __this = global::Java.Lang.Object.GetObject<global::Com.Github.Alnerex.Simplertmp.IRtmpPublisher> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			__this.Close ();
		}
#pragma warning restore 0169

		IntPtr id_close;
		/// <summary>
		/// Takes no arguments and discards nothing; any effect is whatever the Java close method
		/// does.
		/// </summary>
		public unsafe void Close ()
		{
			if (id_close == IntPtr.Zero)
				id_close = JNIEnv.GetMethodID (class_ref, "close", "()V");
			JNIEnv.CallVoidMethod (((global::Java.Lang.Object) this).Handle, id_close);
		}

		static Delegate? cb_connect_Ljava_lang_String_;
#pragma warning disable 0169
		static Delegate GetConnect_Ljava_lang_String_Handler ()
		{
			if (cb_connect_Ljava_lang_String_ == null)
				cb_connect_Ljava_lang_String_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_Z) n_Connect_Ljava_lang_String_);
			return cb_connect_Ljava_lang_String_;
		}

		/// <summary>
		/// The string argument is borrowed, converted to a managed copy and passed to Connect; the
		/// boolean result is returned to Java as is.
		/// </summary>
		static bool n_Connect_Ljava_lang_String_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			global::Com.Github.Alnerex.Simplertmp.IRtmpPublisher __this = global::Java.Lang.Object.GetObject<global::Com.Github.Alnerex.Simplertmp.IRtmpPublisher> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			string? p0 = JNIEnv.GetString (native_p0, JniHandleOwnership.DoNotTransfer);
			bool __ret = __this.Connect (p0);
			return __ret;
		}
#pragma warning restore 0169

		IntPtr id_connect_Ljava_lang_String_;
		public unsafe bool Connect (string? p0)
		{
			if (id_connect_Ljava_lang_String_ == IntPtr.Zero)
				id_connect_Ljava_lang_String_ = JNIEnv.GetMethodID (class_ref, "connect", "(Ljava/lang/String;)Z");
			// Makes a new Java string from p0, then passes it through a one-slot argument buffer
			// on the stack, which is released when the method returns.
			IntPtr native_p0 = JNIEnv.NewString (p0);
			JValue* __args = stackalloc JValue [1];
			__args [0] = new JValue (native_p0);
			var __rm = JNIEnv.CallBooleanMethod (((global::Java.Lang.Object) this).Handle, id_connect_Ljava_lang_String_, __args);
			// Frees the temporary Java string as soon as the call returns, so repeated connects do
			// not fill the local reference table.
			JNIEnv.DeleteLocalRef (native_p0);
			return __rm;
		}

		static Delegate? cb_publish_Ljava_lang_String_;
#pragma warning disable 0169
		static Delegate GetPublish_Ljava_lang_String_Handler ()
		{
			if (cb_publish_Ljava_lang_String_ == null)
				cb_publish_Ljava_lang_String_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_Z) n_Publish_Ljava_lang_String_);
			return cb_publish_Ljava_lang_String_;
		}

		static bool n_Publish_Ljava_lang_String_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			global::Com.Github.Alnerex.Simplertmp.IRtmpPublisher __this = global::Java.Lang.Object.GetObject<global::Com.Github.Alnerex.Simplertmp.IRtmpPublisher> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			string? p0 = JNIEnv.GetString (native_p0, JniHandleOwnership.DoNotTransfer);
			bool __ret = __this.Publish (p0);
			return __ret;
		}
#pragma warning restore 0169

		IntPtr id_publish_Ljava_lang_String_;
		/// <summary>
		/// Same marshalling as Connect: create a Java string, call with one argument, delete the
		/// local reference, return the boolean.
		/// </summary>
		public unsafe bool Publish (string? p0)
		{
			if (id_publish_Ljava_lang_String_ == IntPtr.Zero)
				id_publish_Ljava_lang_String_ = JNIEnv.GetMethodID (class_ref, "publish", "(Ljava/lang/String;)Z");
			IntPtr native_p0 = JNIEnv.NewString (p0);
			JValue* __args = stackalloc JValue [1];
			__args [0] = new JValue (native_p0);
			var __rm = JNIEnv.CallBooleanMethod (((global::Java.Lang.Object) this).Handle, id_publish_Ljava_lang_String_, __args);
			JNIEnv.DeleteLocalRef (native_p0);
			return __rm;
		}

		static Delegate? cb_publishAudioData_arrayBII;
#pragma warning disable 0169
		static Delegate GetPublishAudioData_arrayBIIHandler ()
		{
			if (cb_publishAudioData_arrayBII == null)
				cb_publishAudioData_arrayBII = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPLII_V) n_PublishAudioData_arrayBII);
			return cb_publishAudioData_arrayBII;
		}

		static void n_PublishAudioData_arrayBII (IntPtr jnienv, IntPtr native__this, IntPtr native_p0, int p1, int p2)
		{
			global::Com.Github.Alnerex.Simplertmp.IRtmpPublisher __this = global::Java.Lang.Object.GetObject<global::Com.Github.Alnerex.Simplertmp.IRtmpPublisher> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			// GetArray copies the Java bytes into a new managed array; after the call the managed
			// contents are copied back so the Java caller sees any writes.
			byte[]? p0 = (byte[]?) JNIEnv.GetArray (native_p0, JniHandleOwnership.DoNotTransfer, typeof (byte));
			__this.PublishAudioData (p0, p1, p2);
			if (p0 != null)
				JNIEnv.CopyArray (p0, native_p0);
		}
#pragma warning restore 0169

		IntPtr id_publishAudioData_arrayBII;
		/// <summary>
		/// The byte array crosses the boundary by copying: for a 1024-byte p0, NewArray copies 1024
		/// bytes into a new Java array, and CopyArray copies 1024 bytes back after the call. p1 and
		/// p2 are passed through unchanged.
		/// </summary>
		public unsafe void PublishAudioData (byte[]? p0, int p1, int p2)
		{
			if (id_publishAudioData_arrayBII == IntPtr.Zero)
				id_publishAudioData_arrayBII = JNIEnv.GetMethodID (class_ref, "publishAudioData", "([BII)V");
			IntPtr native_p0 = JNIEnv.NewArray (p0);
			JValue* __args = stackalloc JValue [3];
			__args [0] = new JValue (native_p0);
			__args [1] = new JValue (p1);
			__args [2] = new JValue (p2);
			JNIEnv.CallVoidMethod (((global::Java.Lang.Object) this).Handle, id_publishAudioData_arrayBII, __args);
			// When p0 is null there is no Java array to copy from or release, so both steps are
			// skipped.
			if (p0 != null) {
				JNIEnv.CopyArray (native_p0, p0);
				JNIEnv.DeleteLocalRef (native_p0);
			}
		}

		static Delegate? cb_publishVideoData_arrayBII;
#pragma warning disable 0169
		static Delegate GetPublishVideoData_arrayBIIHandler ()
		{
			if (cb_publishVideoData_arrayBII == null)
				cb_publishVideoData_arrayBII = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPLII_V) n_PublishVideoData_arrayBII);
			return cb_publishVideoData_arrayBII;
		}

		static void n_PublishVideoData_arrayBII (IntPtr jnienv, IntPtr native__this, IntPtr native_p0, int p1, int p2)
		{
			global::Com.Github.Alnerex.Simplertmp.IRtmpPublisher __this = global::Java.Lang.Object.GetObject<global::Com.Github.Alnerex.Simplertmp.IRtmpPublisher> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			byte[]? p0 = (byte[]?) JNIEnv.GetArray (native_p0, JniHandleOwnership.DoNotTransfer, typeof (byte));
			// Same round-trip copy as the audio callback, so writes made during PublishVideoData
			// reach the Java array.
			__this.PublishVideoData (p0, p1, p2);
			if (p0 != null)
				JNIEnv.CopyArray (p0, native_p0);
		}
#pragma warning restore 0169

		IntPtr id_publishVideoData_arrayBII;
		/// <summary>
		/// Marshals exactly like PublishAudioData: copy into a new Java byte array, call, copy
		/// back, then delete the local reference when p0 is not null.
		/// </summary>
		public unsafe void PublishVideoData (byte[]? p0, int p1, int p2)
		{
			if (id_publishVideoData_arrayBII == IntPtr.Zero)
				id_publishVideoData_arrayBII = JNIEnv.GetMethodID (class_ref, "publishVideoData", "([BII)V");
			IntPtr native_p0 = JNIEnv.NewArray (p0);
			JValue* __args = stackalloc JValue [3];
			__args [0] = new JValue (native_p0);
			__args [1] = new JValue (p1);
			__args [2] = new JValue (p2);
			JNIEnv.CallVoidMethod (((global::Java.Lang.Object) this).Handle, id_publishVideoData_arrayBII, __args);
			if (p0 != null) {
				JNIEnv.CopyArray (native_p0, p0);
				JNIEnv.DeleteLocalRef (native_p0);
			}
		}

		static Delegate? cb_setVideoResolution_II;
#pragma warning disable 0169
		static Delegate GetSetVideoResolution_IIHandler ()
		{
			if (cb_setVideoResolution_II == null)
				cb_setVideoResolution_II = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPII_V) n_SetVideoResolution_II);
			return cb_setVideoResolution_II;
		}

		/// <summary>
		/// Both integers arrive as plain JNI values and are forwarded in the same order.
		/// </summary>
		static void n_SetVideoResolution_II (IntPtr jnienv, IntPtr native__this, int p0, int p1)
		{
			global::Com.Github.Alnerex.Simplertmp.IRtmpPublisher __this = global::Java.Lang.Object.GetObject<global::Com.Github.Alnerex.Simplertmp.IRtmpPublisher> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			__this.SetVideoResolution (p0, p1);
		}
#pragma warning restore 0169

		IntPtr id_setVideoResolution_II;
		public unsafe void SetVideoResolution (int p0, int p1)
		{
			if (id_setVideoResolution_II == IntPtr.Zero)
				id_setVideoResolution_II = JNIEnv.GetMethodID (class_ref, "setVideoResolution", "(II)V");
			// The two integers are placed in argument slots 0 and 1 to match the "(II)V"
			// signature; swapping them would swap the values the Java method receives.
			JValue* __args = stackalloc JValue [2];
			__args [0] = new JValue (p0);
			__args [1] = new JValue (p1);
			JNIEnv.CallVoidMethod (((global::Java.Lang.Object) this).Handle, id_setVideoResolution_II, __args);
		}

	}
}
