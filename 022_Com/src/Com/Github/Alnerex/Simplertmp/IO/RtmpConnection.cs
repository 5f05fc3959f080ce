/*
 * Wraps a Java connection class behind the IRtmpPublisher interface and forwards connect, publish,
 * frame publishing, resolution setting and close to the Java object over JNI. Construction passes
 * an RtmpHandler to the Java constructor, and the resulting wrapper owns the new Java instance.
 * Virtual members cache their method IDs and call the Java method directly for exact instances, or
 * non-virtually for managed subclasses. Each virtual member also has a handler factory and an n_
 * callback through which Java reaches managed overrides. The ServerId, ServerIpAddr and ServerPid
 * getters are not virtual. Strings and byte arrays are copied into Java local references for each
 * call and released afterwards.
 */
using System;
using System.Text;
using Android.Runtime;
using Com.Github.Alnerex.Simplertmp.IO;
using Android.App;
using Android.Util;
using Com.Github.Alnerex.Simplertmp;

namespace Com.Github.Alnerex.Simplertmp.IO
{
    [global::Android.Runtime.Register("com/github/alnerex/simplertmp/io/RtmpConnection", DoNotGenerateAcw=true)]
    public class RtmpConnection : global::Java.Lang.Object, global::Com.Github.Alnerex.Simplertmp.IRtmpPublisher
    {


        /// <summary>
        /// Caches the Java class reference that FindClass fills in on the first access of
        /// class_ref.
        /// </summary>
        internal static IntPtr java_class_handle;
        internal static IntPtr class_ref {
            get {
                return JNIEnv.FindClass ("com/github/alnerex/simplertmp/io/RtmpConnection", ref java_class_handle);
            }
        }

        /// <summary>
        /// ThresholdClass and ThresholdType decide dispatch. Exact RtmpConnection instances call
        /// through cached virtual method IDs. Subclasses call this Java class non-virtually, so a
        /// managed override is not re-entered.
        /// </summary>
        protected override IntPtr ThresholdClass {
            get { return class_ref; }
        }

        protected override global::System.Type ThresholdType {
            get { return typeof (RtmpConnection); }
        }

        /// <summary>
        /// Lets the runtime wrap an existing Java connection; transfer says who owns javaReference.
        /// </summary>
        protected RtmpConnection(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        /// <summary>
        /// Constructor method ID, resolved on the first direct construction and reused afterwards.
        /// </summary>
        static IntPtr id_ctor_Lcom_github_alnerex_simplertmp_RtmpHandler_;
        [Register(".ctor", "(Lcom/github/alnerex/simplertmp/RtmpHandler;)V", "")]
        public unsafe RtmpConnection(global::Com.Github.Alnerex.Simplertmp.RtmpHandler handler) : base(IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
        {
            // If a Java object is already attached, construction stops before any Java instance is
            // created.
            if (Handle != IntPtr.Zero)
            {
                return;
            }
            try
            {
                // The handler is packed once and reused by both creation paths. Its slot must
                // match the single-argument constructor signature.
                JValue* __args = stackalloc JValue[1];
                __args[0] = new JValue(handler);
                // For a managed subclass, the Java peer of that subclass is created by type and
                // signature rather than by this class's cached constructor ID.
                if (GetType() != typeof(RtmpConnection))
                {
                    SetHandle(global::Android.Runtime.JNIEnv.StartCreateInstance(GetType(), "(Lcom/github/alnerex/simplertmp/RtmpHandler;)V", __args), JniHandleOwnership.TransferLocalRef);
                    global::Android.Runtime.JNIEnv.FinishCreateInstance(Handle, "(Lcom/github/alnerex/simplertmp/RtmpHandler;)V", __args);
                    return;
                }

                if (id_ctor_Lcom_github_alnerex_simplertmp_RtmpHandler_ == IntPtr.Zero)
                {
                    id_ctor_Lcom_github_alnerex_simplertmp_RtmpHandler_ = JNIEnv.GetMethodID(class_ref, "<init>", "(Lcom/github/alnerex/simplertmp/RtmpHandler;)V");
                }

                // Allocation and the constructor call are split. The wrapper takes the new local
                // reference before FinishCreateInstance runs the Java constructor with the
                // handler.
                SetHandle(global::Android.Runtime.JNIEnv.StartCreateInstance(class_ref, id_ctor_Lcom_github_alnerex_simplertmp_RtmpHandler_, __args), JniHandleOwnership.TransferLocalRef);
                JNIEnv.FinishCreateInstance(Handle, class_ref, id_ctor_Lcom_github_alnerex_simplertmp_RtmpHandler_, __args);
            }
            finally
            {
                // Keeps the managed handler reachable until the Java constructor has used its
                // reference, including on the subclass path's early return.
                global::System.GC.KeepAlive(handler);
            }
        }


        /// <summary>
        /// This getter and the two below it have no subclass branch and no callback. They always
        /// call the Java method virtually through the cached ID, so a managed subclass cannot
        /// override them.
        /// </summary>
        static IntPtr id_getServerId;
        public int ServerId
        {

            [Register("getServerId", "()I", "")]
            get
            {
                if (id_getServerId == IntPtr.Zero)
                    id_getServerId = JNIEnv.GetMethodID(class_ref, "getServerId", "()I");
                try
                {
                    return JNIEnv.CallIntMethod(Handle, id_getServerId);
                }
                finally
                {
                }
            }
        }

        static IntPtr id_getServerIpAddr;
        public string ServerIpAddr
        {

            [Register("getServerIpAddr", "()Ljava/lang/String;", "")]
            get
            {
                if (id_getServerIpAddr == IntPtr.Zero)
                    id_getServerIpAddr = JNIEnv.GetMethodID(class_ref, "getServerIpAddr", "()Ljava/lang/String;");
                try
                {
                    // GetString converts the returned Java string to a managed string. With
                    // TransferLocalRef, it also releases the local reference.
                    return JNIEnv.GetString(JNIEnv.CallObjectMethod(Handle, id_getServerIpAddr), JniHandleOwnership.TransferLocalRef);
                }
                finally
                {
                }
            }
        }

        static IntPtr id_getServerPid;
        public int ServerPid
        {

            [Register("getServerPid", "()I", "")]
            get
            {
                if (id_getServerPid == IntPtr.Zero)
                    id_getServerPid = JNIEnv.GetMethodID(class_ref, "getServerPid", "()I");
                try
                {
                    return JNIEnv.CallIntMethod(Handle, id_getServerPid);
                }
                finally
                {
                }
            }
        }

        static IntPtr id_getVideoFrameCacheNumber;
        static Delegate cb_getVideoFrameCacheNumber;
        /// <summary>
        /// Virtual, unlike the server getters, so it takes part in the subclass dispatch and
        /// callback scheme.
        /// </summary>
        public unsafe virtual global::Java.Util.Concurrent.Atomic.AtomicInteger VideoFrameCacheNumber
        {
            [Register("getVideoFrameCacheNumber", "()Ljava/util/concurrent/atomic/AtomicInteger;", "GetGetVideoFrameCacheNumberHandler")]
            get
            {
                if (id_getVideoFrameCacheNumber == IntPtr.Zero)
                    id_getVideoFrameCacheNumber = JNIEnv.GetMethodID(class_ref, "getVideoFrameCacheNumber", "()Ljava/util/concurrent/atomic/AtomicInteger;");
                try
                {

                    // Wraps the returned Java AtomicInteger, and the wrapper takes the local
                    // reference. Subclasses call the Java getter non-virtually.
                    if (GetType() == ThresholdType)
                        return global::Java.Lang.Object.GetObject<global::Java.Util.Concurrent.Atomic.AtomicInteger>(JNIEnv.CallObjectMethod(Handle, id_getVideoFrameCacheNumber), JniHandleOwnership.TransferLocalRef);
                    else
                        return global::Java.Lang.Object.GetObject<global::Java.Util.Concurrent.Atomic.AtomicInteger>(JNIEnv.CallNonvirtualObjectMethod(Handle, ThresholdClass, JNIEnv.GetMethodID(ThresholdClass, "getVideoFrameCacheNumber", "()Ljava/util/concurrent/atomic/AtomicInteger;")), JniHandleOwnership.TransferLocalRef);
                }
                finally
                {
                }
            }
        }

        static IntPtr id_close;
        static Delegate cb_close;
        [Register("close", "()V", "GetCloseHandler")]
        public unsafe virtual void Close()
        {
            if (id_close == IntPtr.Zero)
                id_close = JNIEnv.GetMethodID(class_ref, "close", "()V");
            try
            {

                // Subclasses call this class's Java close, so a managed override that calls base
                // reaches the Java body rather than itself.
                if (GetType() == ThresholdType)
                    JNIEnv.CallVoidMethod(Handle, id_close);
                else
                    JNIEnv.CallNonvirtualVoidMethod(Handle, ThresholdClass, JNIEnv.GetMethodID(ThresholdClass, "close", "()V"));
            }
            finally
            {
            }
        }

        static IntPtr id_connect_Ljava_lang_String_;
        static Delegate cb_connect_Ljava_lang_String_;
        [Register("connect", "(Ljava/lang/String;)Z", "GetConnect_Ljava_lang_String_Handler")]
        public unsafe virtual bool Connect(string url)
        {
            if (id_connect_Ljava_lang_String_ == IntPtr.Zero)
                id_connect_Ljava_lang_String_ = JNIEnv.GetMethodID(class_ref, "connect", "(Ljava/lang/String;)Z");
            // Copies the URL into a new Java string local reference. The finally block deletes it
            // after the call returns or throws.
            IntPtr native_url = JNIEnv.NewString(url);
            try
            {
                JValue* __args = stackalloc JValue[1];
                __args[0] = new JValue(native_url);
                bool __rm;
                // The result comes straight from the Java boolean. The subclass branch looks up
                // the method ID on each call instead of using the cached one.
                if (GetType() == ThresholdType)
                    __rm = JNIEnv.CallBooleanMethod(Handle, id_connect_Ljava_lang_String_, __args);
                else
                    __rm = JNIEnv.CallNonvirtualBooleanMethod(Handle, ThresholdClass, JNIEnv.GetMethodID(ThresholdClass, "connect", "(Ljava/lang/String;)Z"), __args);
                return __rm;
            }
            finally
            {
                JNIEnv.DeleteLocalRef(native_url);
            }
        }

        static IntPtr id_publish_Ljava_lang_String_;
        static Delegate cb_publish_Ljava_lang_String_;
        [Register("publish", "(Ljava/lang/String;)Z", "GetPublish_Ljava_lang_String_Handler")]
        public unsafe virtual bool Publish(string type)
        {
            if (id_publish_Ljava_lang_String_ == IntPtr.Zero)
                id_publish_Ljava_lang_String_ = JNIEnv.GetMethodID(class_ref, "publish", "(Ljava/lang/String;)Z");
            // Uses the same string handling as Connect: type becomes a Java string local reference
            // that the finally block frees.
            IntPtr native_type = JNIEnv.NewString(type);
            try
            {
                JValue* __args = stackalloc JValue[1];
                __args[0] = new JValue(native_type);
                bool __rm;
                if (GetType() == ThresholdType)
                    __rm = JNIEnv.CallBooleanMethod(Handle, id_publish_Ljava_lang_String_, __args);
                else
                    __rm = JNIEnv.CallNonvirtualBooleanMethod(Handle, ThresholdClass, JNIEnv.GetMethodID(ThresholdClass, "publish", "(Ljava/lang/String;)Z"), __args);
                return __rm;
            }
            finally
            {
                JNIEnv.DeleteLocalRef(native_type);
            }
        }

        static IntPtr id_publishAudioData_arrayBII;
        static Delegate cb_publishAudioData_arrayBII;
        [Register("publishAudioData", "([BII)V", "GetPublishAudioData_arrayBIIHandler")]
        public unsafe virtual void PublishAudioData(byte[] data, int size, int dts)
        {
            if (id_publishAudioData_arrayBII == IntPtr.Zero)
                id_publishAudioData_arrayBII = JNIEnv.GetMethodID(class_ref, "publishAudioData", "([BII)V");
            // NewArray copies the managed bytes into a fresh Java byte array for this call. size
            // and dts are passed as given, with no check here against data.Length.
            IntPtr native_data = JNIEnv.NewArray(data);
            try
            {
                // The argument slots follow the ([BII)V signature order: array, size, dts.
                JValue* __args = stackalloc JValue[3];
                __args[0] = new JValue(native_data);
                __args[1] = new JValue(size);
                __args[2] = new JValue(dts);
                if (GetType() == ThresholdType)
                    JNIEnv.CallVoidMethod(Handle, id_publishAudioData_arrayBII, __args);
                else
                    JNIEnv.CallNonvirtualVoidMethod(Handle, ThresholdClass, JNIEnv.GetMethodID(ThresholdClass, "publishAudioData", "([BII)V"), __args);
            }
            finally
            {
                // After the call, the Java array is copied back into data so any change the Java
                // side made is visible to the caller, and then the local reference is freed. When
                // data is null, both steps are skipped.
                if (data != null)
                {
                    JNIEnv.CopyArray(native_data, data);
                    JNIEnv.DeleteLocalRef(native_data);
                }

                // Keeps data reachable until the copy-back has finished.
                global::System.GC.KeepAlive(data);
            }
        }

        static IntPtr id_publishVideoData_arrayBII;
        static Delegate cb_publishVideoData_arrayBII;
        [Register("publishVideoData", "([BII)V", "GetPublishVideoData_arrayBIIHandler")]
        public unsafe virtual void PublishVideoData(byte[] data, int size, int dts)
        {
            if (id_publishVideoData_arrayBII == IntPtr.Zero)
                id_publishVideoData_arrayBII = JNIEnv.GetMethodID(class_ref, "publishVideoData", "([BII)V");
            // Video frames use the same array copy-in as PublishAudioData; only the Java method
            // differs.
            IntPtr native_data = JNIEnv.NewArray(data);
            try
            {
                JValue* __args = stackalloc JValue[3];
                __args[0] = new JValue(native_data);
                __args[1] = new JValue(size);
                __args[2] = new JValue(dts);
                if (GetType() == ThresholdType)
                    JNIEnv.CallVoidMethod(Handle, id_publishVideoData_arrayBII, __args);
                else
                    JNIEnv.CallNonvirtualVoidMethod(Handle, ThresholdClass, JNIEnv.GetMethodID(ThresholdClass, "publishVideoData", "([BII)V"), __args);
            }
            finally
            {
                // Uses the same copy-back and release as the audio path, skipped when data is
                // null.
                if (data != null)
                {
                    JNIEnv.CopyArray(native_data, data);
                    JNIEnv.DeleteLocalRef(native_data);
                }

                global::System.GC.KeepAlive(data);
            }
        }

        static IntPtr id_setVideoResolution_II;
        static Delegate cb_setVideoResolution_II;
        [Register("setVideoResolution", "(II)V", "GetSetVideoResolution_IIHandler")]
        public unsafe virtual void SetVideoResolution(int width, int height)
        {
            if (id_setVideoResolution_II == IntPtr.Zero)
                id_setVideoResolution_II = JNIEnv.GetMethodID(class_ref, "setVideoResolution", "(II)V");
            try
            {
                // Width goes first, then height, as in the (II)V signature.
                JValue* __args = stackalloc JValue[2];
                __args[0] = new JValue(width);
                __args[1] = new JValue(height);
                if (GetType() == ThresholdType)
                    JNIEnv.CallVoidMethod(Handle, id_setVideoResolution_II, __args);
                else
                    JNIEnv.CallNonvirtualVoidMethod(Handle, ThresholdClass, JNIEnv.GetMethodID(ThresholdClass, "setVideoResolution", "(II)V"), __args);
            }
            finally
            {
            }
        }

        /// <summary>
        /// Caches the callback delegate that the runtime binds to getVideoFrameCacheNumber for
        /// managed subclasses.
        /// </summary>
        private static Delegate GetGetVideoFrameCacheNumberHandler()
        {
            if (cb_getVideoFrameCacheNumber == null)
                cb_getVideoFrameCacheNumber = JNINativeWrapper.CreateDelegate((_JniMarshal_PP_L)n_GetVideoFrameCacheNumber);
            return cb_getVideoFrameCacheNumber;
        }

        private static IntPtr n_GetVideoFrameCacheNumber(IntPtr jnienv, IntPtr native__this)
        {
            // Borrows the Java this reference (DoNotTransfer) and resolves it to the managed peer,
            // so the virtual property runs an override if present. Its result goes back to Java as
            // a new local reference.
            Com.Github.Alnerex.Simplertmp.IO.RtmpConnection __this = global::Java.Lang.Object.GetObject<Com.Github.Alnerex.Simplertmp.IO.RtmpConnection>(jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            return JNIEnv.ToLocalJniHandle(__this.VideoFrameCacheNumber);
        }

        private static Delegate GetCloseHandler()
        {
            // Creates the close callback delegate once; later registrations reuse it.
            if (cb_close == null)
                cb_close = JNINativeWrapper.CreateDelegate((_JniMarshal_PP_V)n_Close);
            return cb_close;
        }

        private static void n_Close(IntPtr jnienv, IntPtr native__this)
        {
            Com.Github.Alnerex.Simplertmp.IO.RtmpConnection __this = global::Java.Lang.Object.GetObject<Com.Github.Alnerex.Simplertmp.IO.RtmpConnection>(jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            __this.Close();
        }

        private static Delegate GetConnect_Ljava_lang_String_Handler()
        {
            if (cb_connect_Ljava_lang_String_ == null)
                cb_connect_Ljava_lang_String_ = JNINativeWrapper.CreateDelegate((_JniMarshal_PPL_Z)n_Connect_Ljava_lang_String_);
            return cb_connect_Ljava_lang_String_;
        }

        private static bool n_Connect_Ljava_lang_String_(IntPtr jnienv, IntPtr native__this, IntPtr native_url)
        {
            Com.Github.Alnerex.Simplertmp.IO.RtmpConnection __this = global::Java.Lang.Object.GetObject<Com.Github.Alnerex.Simplertmp.IO.RtmpConnection>(jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            // Reads the Java URL string into a managed string without taking ownership of its
            // reference, then passes it to the virtual Connect.
            string url = JNIEnv.GetString(native_url, JniHandleOwnership.DoNotTransfer);
            bool __ret = __this.Connect(url);
            return __ret;
        }

        private static Delegate GetPublish_Ljava_lang_String_Handler()
        {
            if (cb_publish_Ljava_lang_String_ == null)
                cb_publish_Ljava_lang_String_ = JNINativeWrapper.CreateDelegate((_JniMarshal_PPL_Z)n_Publish_Ljava_lang_String_);
            return cb_publish_Ljava_lang_String_;
        }

        private static bool n_Publish_Ljava_lang_String_(IntPtr jnienv, IntPtr native__this, IntPtr native_type)
        {
            Com.Github.Alnerex.Simplertmp.IO.RtmpConnection __this = global::Java.Lang.Object.GetObject<Com.Github.Alnerex.Simplertmp.IO.RtmpConnection>(jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            // Reads the publish type the same way as the URL in the connect callback, and returns
            // the managed result unchanged.
            string type = JNIEnv.GetString(native_type, JniHandleOwnership.DoNotTransfer);
            bool __ret = __this.Publish(type);
            return __ret;
        }

        private static Delegate GetPublishAudioData_arrayBIIHandler()
        {
            if (cb_publishAudioData_arrayBII == null)
                cb_publishAudioData_arrayBII = JNINativeWrapper.CreateDelegate((_JniMarshal_PPLII_V)n_PublishAudioData_arrayBII);
            return cb_publishAudioData_arrayBII;
        }

        private static void n_PublishAudioData_arrayBII(IntPtr jnienv, IntPtr native__this, IntPtr native_data, int size, int dts)
        {
            Com.Github.Alnerex.Simplertmp.IO.RtmpConnection __this = global::Java.Lang.Object.GetObject<Com.Github.Alnerex.Simplertmp.IO.RtmpConnection>(jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            // GetArray copies the Java array into a new managed array. After the managed call,
            // changes are copied back into the Java array so the Java caller sees them.
            byte[] data = (byte[])JNIEnv.GetArray(native_data, JniHandleOwnership.DoNotTransfer, typeof(byte));
            __this.PublishAudioData(data, size, dts);
            if (data != null)
                JNIEnv.CopyArray(data, native_data);
        }

        private static Delegate GetPublishVideoData_arrayBIIHandler()
        {
            if (cb_publishVideoData_arrayBII == null)
                cb_publishVideoData_arrayBII = JNINativeWrapper.CreateDelegate((_JniMarshal_PPLII_V)n_PublishVideoData_arrayBII);
            return cb_publishVideoData_arrayBII;
        }

        private static void n_PublishVideoData_arrayBII(IntPtr jnienv, IntPtr native__this, IntPtr native_data, int size, int dts)
        {
            Com.Github.Alnerex.Simplertmp.IO.RtmpConnection __this = global::Java.Lang.Object.GetObject<Com.Github.Alnerex.Simplertmp.IO.RtmpConnection>(jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            // Uses the same copy-in and copy-back as the audio callback.
            byte[] data = (byte[])JNIEnv.GetArray(native_data, JniHandleOwnership.DoNotTransfer, typeof(byte));
            __this.PublishVideoData(data, size, dts);
            if (data != null)
                JNIEnv.CopyArray(data, native_data);
        }

        private static Delegate GetSetVideoResolution_IIHandler()
        {
            if (cb_setVideoResolution_II == null)
                cb_setVideoResolution_II = JNINativeWrapper.CreateDelegate((_JniMarshal_PPII_V)n_SetVideoResolution_II);
            return cb_setVideoResolution_II;
        }

        private static void n_SetVideoResolution_II(IntPtr jnienv, IntPtr native__this, int width, int height)
        {
            Com.Github.Alnerex.Simplertmp.IO.RtmpConnection __this = global::Java.Lang.Object.GetObject<Com.Github.Alnerex.Simplertmp.IO.RtmpConnection>(jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            // Forwards both ints unchanged to the virtual SetVideoResolution, so an override
            // receives them.
            __this.SetVideoResolution(width, height);
        }

    }
}
