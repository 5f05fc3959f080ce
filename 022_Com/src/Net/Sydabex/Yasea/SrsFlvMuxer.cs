/*
 * Wraps a Java FLV muxer object so C# code can drive it over JNI, and lets a C# subclass override
 * its methods. Each public member looks up its Java method ID once, stores it in a static field,
 * packs its arguments into a stack-allocated JValue array and calls the Java object behind Handle.
 * Java calls a C# override through the matching handler and n_ callback pair, which turns raw JNI
 * references back into C# wrappers before calling the virtual member. All muxing state lives in
 * the Java object; the static caches here hold only class, method and delegate handles shared by
 * every instance.
 */
using System;
using Android.Runtime;
using Java.Interop;

namespace Net.Sydabex.Yasea {
    /// <summary>
    /// Binds this type to the named Java class; DoNotGenerateAcw=true means no Java callable
    /// wrapper is produced for this type itself, so the existing Java class is used as is.
    /// </summary>
    [Android.Runtime.Register ("net/sydabex/yasea/SrsFlvMuxer", DoNotGenerateAcw=true)]
    public class SrsFlvMuxer : Java.Lang.Object {
        /// <summary>
        /// Cached reference to the Java class, zero until class_ref is first read; FindClass fills
        /// it through the ref parameter.
        /// </summary>
        internal static nint java_class_handle;
        /// <summary>
        /// Constructor method ID, looked up only on the first direct construction of this exact
        /// type.
        /// </summary>
        private static nint id_ctor_Lcom_github_alnerex_simplertmp_RtmpHandler_;
        /// <summary>
        /// Each cb_ field holds the delegate its handler method returns; keeping it in a static
        /// field keeps it reachable for as long as Java may call through it, and later
        /// registrations reuse the same delegate.
        /// </summary>
        private static Delegate cb_getVideoFrameCacheNumber;
        /// <summary>
        /// Each id_ field is a JNI method ID looked up lazily on first use and then shared by all
        /// instances; zero means not yet looked up.
        /// </summary>
        private static nint id_getVideoFrameCacheNumber;
        private static Delegate cb_addTrack_Landroid_media_MediaFormat_;
        private static nint id_addTrack_Landroid_media_MediaFormat_;
        private static Delegate cb_setVideoResolution_II;
        private static nint id_setVideoResolution_II;
        private static Delegate cb_start_Ljava_lang_String_;
        private static nint id_start_Ljava_lang_String_;
        private static Delegate cb_stop;
        private static nint id_stop;
        private static Delegate cb_writeSampleData_ILjava_nio_ByteBuffer_Landroid_media_MediaCodec_BufferInfo_;
        private static nint id_writeSampleData_ILjava_nio_ByteBuffer_Landroid_media_MediaCodec_BufferInfo_;

        /// <summary>
        /// Returns the cached class reference once set, otherwise resolves the class by its JNI
        /// name and stores the result in java_class_handle.
        /// </summary>
        internal static nint class_ref {
            get {
                return Android.Runtime.JNIEnv.FindClass ("net/sydabex/yasea/SrsFlvMuxer", ref java_class_handle);
            }
        }

        /// <summary>
        /// Java class whose own implementation the nonvirtual calls below invoke when the object is
        /// a C# subclass.
        /// </summary>
        protected override nint ThresholdClass {
            get {
                return class_ref;
            }
        }

        /// <summary>
        /// Every member compares GetType() with this; equal means the object is exactly this
        /// wrapper type, so an ordinary virtual JNI call cannot loop back into C#.
        /// </summary>
        protected override global::System.Type ThresholdType {
            get {
                return typeof (SrsFlvMuxer);
            }
        }

        /// <summary>
        /// Used by the runtime to wrap a Java reference that already exists; transfer says whether
        /// this wrapper takes ownership of that reference or must copy it.
        /// </summary>
        protected SrsFlvMuxer (nint javaReference, Android.Runtime.JniHandleOwnership transfer) : base (javaReference, transfer) {}

        /// <summary>
        /// Creates the Java peer that all other members call through; handler is passed to the Java
        /// constructor as its single argument.
        /// </summary>
        [Android.Runtime.RegisterAttribute (".ctor", "(Lcom/github/alnerex/simplertmp/RtmpHandler;)V", "")]
        public unsafe SrsFlvMuxer (global::Com.Github.Alnerex.Simplertmp.RtmpHandler handler) : base (IntPtr.Zero, Android.Runtime.JniHandleOwnership.DoNotTransfer)
        {
            // A non-zero Handle means the Java peer already exists, for example when Java created
            // the object and the runtime is building its C# side, so a second peer must not be
            // made.
            if (Handle != IntPtr.Zero)
                return;

            try {
                // One JValue per Java parameter, on the stack for the duration of the constructor
                // call only.
                var __args = stackalloc Android.Runtime.JValue [1];
                __args [0] = new Android.Runtime.JValue (handler);

                // For a C# subclass the peer must be an instance of the subclass's own Java type,
                // so StartCreateInstance is given the runtime type and finds the constructor by
                // signature there, which lets overrides be routed back to C#.
                if (GetType () != typeof (SrsFlvMuxer)) {
                    SetHandle (Android.Runtime.JNIEnv.StartCreateInstance (GetType (), "(Lcom/github/alnerex/simplertmp/RtmpHandler;)V", __args), Android.Runtime.JniHandleOwnership.TransferLocalRef);
                    Android.Runtime.JNIEnv.FinishCreateInstance (Handle, "(Lcom/github/alnerex/simplertmp/RtmpHandler;)V", __args);
                    return;
                }

                if (id_ctor_Lcom_github_alnerex_simplertmp_RtmpHandler_ == IntPtr.Zero)
                    id_ctor_Lcom_github_alnerex_simplertmp_RtmpHandler_ = JNIEnv.GetMethodID (class_ref, "<init>", "(Lcom/github/alnerex/simplertmp/RtmpHandler;)V");
                // Allocating first and running the Java constructor second lets SetHandle bind
                // this wrapper before the constructor body runs; TransferLocalRef hands the local
                // reference from allocation to the wrapper.
                SetHandle (Android.Runtime.JNIEnv.StartCreateInstance (class_ref, id_ctor_Lcom_github_alnerex_simplertmp_RtmpHandler_, __args), Android.Runtime.JniHandleOwnership.TransferLocalRef);
                JNIEnv.FinishCreateInstance (Handle, class_ref, id_ctor_Lcom_github_alnerex_simplertmp_RtmpHandler_, __args);
            } finally {
                // Keeps handler, and so the Java reference stored in __args[0], alive until the
                // JNI calls that read it have returned.
                GC.KeepAlive (handler);
            }
        }

        /// <summary>
        /// Named by the third argument of the getter's Register attribute; the runtime calls it
        /// when a Java subclass needs a native entry point for getVideoFrameCacheNumber.
        /// </summary>
        static Delegate GetGetVideoFrameCacheNumberHandler ()
        {
            if (cb_getVideoFrameCacheNumber == null)
                cb_getVideoFrameCacheNumber = Android.Runtime.JNINativeWrapper.CreateDelegate (new _JniMarshal_PP_L (n_GetVideoFrameCacheNumber));
            return cb_getVideoFrameCacheNumber;
        }

        /// <summary>
        /// Entry point Java uses when a C# subclass overrides the getter: native__this is mapped
        /// back to its C# wrapper without taking ownership, since the reference belongs to the
        /// calling Java frame, and the result is returned to Java as a new local reference.
        /// </summary>
        static nint n_GetVideoFrameCacheNumber (nint jnienv, nint native__this)
        {
            global::Net.Sydabex.Yasea.SrsFlvMuxer __this = global::Java.Lang.Object.GetObject<global::Net.Sydabex.Yasea.SrsFlvMuxer> (jnienv, native__this, Android.Runtime.JniHandleOwnership.DoNotTransfer)!;
            return global::Android.Runtime.JNIEnv.ToLocalJniHandle (__this.VideoFrameCacheNumber);
        }

        /// <summary>
        /// Each read crosses into Java; the returned wrapper takes over the local reference that
        /// the call produced, so no reference is left behind per read.
        /// </summary>
        public virtual unsafe global::Java.Util.Concurrent.Atomic.AtomicInteger VideoFrameCacheNumber
        {
            [Android.Runtime.RegisterAttribute ("getVideoFrameCacheNumber", "()Ljava/util/concurrent/atomic/AtomicInteger;", "GetGetVideoFrameCacheNumberHandler")]
            get {
                if (id_getVideoFrameCacheNumber == IntPtr.Zero)
                    id_getVideoFrameCacheNumber = JNIEnv.GetMethodID (class_ref, "getVideoFrameCacheNumber", "()Ljava/util/concurrent/atomic/AtomicInteger;");
                try {
                    // For a C# subclass a virtual call could be dispatched back to the subclass's
                    // override, which may be what called this base member, looping forever; the
                    // nonvirtual call on ThresholdClass runs the Java class's own implementation
                    // instead.
                    if (((object)this).GetType () == ThresholdType)
                        return global::Java.Lang.Object.GetObject<global::Java.Util.Concurrent.Atomic.AtomicInteger> (JNIEnv.CallObjectMethod  (((global::Java.Lang.Object) this).Handle, id_getVideoFrameCacheNumber), Android.Runtime.JniHandleOwnership.TransferLocalRef)!;
                    else
                        return global::Java.Lang.Object.GetObject<global::Java.Util.Concurrent.Atomic.AtomicInteger> (JNIEnv.CallNonvirtualObjectMethod  (((global::Java.Lang.Object) this).Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "getVideoFrameCacheNumber", "()Ljava/util/concurrent/atomic/AtomicInteger;")), Android.Runtime.JniHandleOwnership.TransferLocalRef)!;
                } finally {
                }
            }
        }

        /// <summary>
        /// Handler for addTrack, returning one cached delegate; JNINativeWrapper wraps n_AddTrack
        /// so a C# exception is passed to Java rather than crossing the native boundary unhandled.
        /// </summary>
        static Delegate GetAddTrack_Landroid_media_MediaFormat_Handler ()
        {
            if (cb_addTrack_Landroid_media_MediaFormat_ == null)
                cb_addTrack_Landroid_media_MediaFormat_ = Android.Runtime.JNINativeWrapper.CreateDelegate (new _JniMarshal_PPL_I (n_AddTrack_Landroid_media_MediaFormat_));
            return cb_addTrack_Landroid_media_MediaFormat_;
        }

        /// <summary>
        /// A null Java format reaches AddTrack as null; the int result goes back to Java unchanged.
        /// </summary>
        static int n_AddTrack_Landroid_media_MediaFormat_ (nint jnienv, nint native__this, nint native_format)
        {
            global::Net.Sydabex.Yasea.SrsFlvMuxer __this = global::Java.Lang.Object.GetObject<global::Net.Sydabex.Yasea.SrsFlvMuxer> (jnienv, native__this, Android.Runtime.JniHandleOwnership.DoNotTransfer)!;
            global::Android.Media.MediaFormat? format = global::Java.Lang.Object.GetObject<global::Android.Media.MediaFormat> (native_format, Android.Runtime.JniHandleOwnership.DoNotTransfer);
            int __ret = __this.AddTrack (format);
            return __ret;
        }

        /// <summary>
        /// Returns whatever int the Java addTrack produces; this wrapper neither checks nor stores
        /// it.
        /// </summary>
        [Android.Runtime.RegisterAttribute ("addTrack", "(Landroid/media/MediaFormat;)I", "GetAddTrack_Landroid_media_MediaFormat_Handler")]
        public virtual unsafe int AddTrack (global::Android.Media.MediaFormat? format)
        {
            if (id_addTrack_Landroid_media_MediaFormat_ == IntPtr.Zero)
                id_addTrack_Landroid_media_MediaFormat_ = JNIEnv.GetMethodID (class_ref, "addTrack", "(Landroid/media/MediaFormat;)I");
            try {
                var __args = stackalloc Android.Runtime.JValue [1];
                __args [0] = new Android.Runtime.JValue (format);
                global::System.Int32 __ret;
                if (((object)this).GetType () == ThresholdType)
                    __ret = JNIEnv.CallIntMethod  (((global::Java.Lang.Object) this).Handle, id_addTrack_Landroid_media_MediaFormat_, __args);
                else
                    __ret = JNIEnv.CallNonvirtualIntMethod  (((global::Java.Lang.Object) this).Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "addTrack", "(Landroid/media/MediaFormat;)I"), __args);
                return __ret;
            } finally {
                // format must stay reachable until the Java call returns, since its Java reference
                // is in __args.
                GC.KeepAlive (format);
            }
        }

        static Delegate GetSetVideoResolution_IIHandler ()
        {
            if (cb_setVideoResolution_II == null)
                cb_setVideoResolution_II = Android.Runtime.JNINativeWrapper.CreateDelegate (new _JniMarshal_PPII_V (n_SetVideoResolution_II));
            return cb_setVideoResolution_II;
        }

        /// <summary>
        /// Width and height are plain ints, copied straight into the call, so no conversion or
        /// keep-alive is needed for them.
        /// </summary>
        static void n_SetVideoResolution_II (nint jnienv, nint native__this, int width, int height)
        {
            global::Net.Sydabex.Yasea.SrsFlvMuxer __this = global::Java.Lang.Object.GetObject<global::Net.Sydabex.Yasea.SrsFlvMuxer> (jnienv, native__this, Android.Runtime.JniHandleOwnership.DoNotTransfer)!;
            __this.SetVideoResolution (width, height);
        }

        [Android.Runtime.RegisterAttribute ("setVideoResolution", "(II)V", "GetSetVideoResolution_IIHandler")]
        public virtual unsafe void SetVideoResolution (int width, int height)
        {
            if (id_setVideoResolution_II == IntPtr.Zero)
                id_setVideoResolution_II = JNIEnv.GetMethodID (class_ref, "setVideoResolution", "(II)V");
            try {
                var __args = stackalloc Android.Runtime.JValue [2];
                __args [0] = new Android.Runtime.JValue (width);
                __args [1] = new Android.Runtime.JValue (height);
                if (((object)this).GetType () == ThresholdType)
                    JNIEnv.CallVoidMethod  (((global::Java.Lang.Object) this).Handle, id_setVideoResolution_II, __args);
                else
                    JNIEnv.CallNonvirtualVoidMethod  (((global::Java.Lang.Object) this).Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "setVideoResolution", "(II)V"), __args);
            } finally {
            }
        }

        static Delegate GetStart_Ljava_lang_String_Handler ()
        {
            if (cb_start_Ljava_lang_String_ == null)
                cb_start_Ljava_lang_String_ = Android.Runtime.JNINativeWrapper.CreateDelegate (new _JniMarshal_PPL_V (n_Start_Ljava_lang_String_));
            return cb_start_Ljava_lang_String_;
        }

        static void n_Start_Ljava_lang_String_ (nint jnienv, nint native__this, nint native_rtmpUrl)
        {
            global::Net.Sydabex.Yasea.SrsFlvMuxer __this = global::Java.Lang.Object.GetObject<global::Net.Sydabex.Yasea.SrsFlvMuxer> (jnienv, native__this, Android.Runtime.JniHandleOwnership.DoNotTransfer)!;
            // Converts the Java string into a C# string without freeing the caller's reference; a
            // null Java string gives null.
            string? rtmpUrl = Android.Runtime.JNIEnv.GetString (native_rtmpUrl, Android.Runtime.JniHandleOwnership.DoNotTransfer);
            __this.Start (rtmpUrl);
        }

        [Android.Runtime.RegisterAttribute ("start", "(Ljava/lang/String;)V", "GetStart_Ljava_lang_String_Handler")]
        public virtual unsafe void Start (string? rtmpUrl)
        {
            if (id_start_Ljava_lang_String_ == IntPtr.Zero)
                id_start_Ljava_lang_String_ = JNIEnv.GetMethodID (class_ref, "start", "(Ljava/lang/String;)V");
            // Creates a local Java string for the URL, which the finally block deletes so repeated
            // calls do not fill the JNI local reference table.
            IntPtr native_rtmpUrl = Android.Runtime.JNIEnv.NewString (rtmpUrl);
            try {
                var __args = stackalloc Android.Runtime.JValue [1];
                __args [0] = new Android.Runtime.JValue (native_rtmpUrl);
                if (((object)this).GetType () == ThresholdType)
                    JNIEnv.CallVoidMethod  (((global::Java.Lang.Object) this).Handle, id_start_Ljava_lang_String_, __args);
                else
                    JNIEnv.CallNonvirtualVoidMethod  (((global::Java.Lang.Object) this).Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "start", "(Ljava/lang/String;)V"), __args);
            } finally {
                Android.Runtime.JNIEnv.DeleteLocalRef (native_rtmpUrl);
            }
        }

        static Delegate GetStopHandler ()
        {
            if (cb_stop == null)
                cb_stop = Android.Runtime.JNINativeWrapper.CreateDelegate (new _JniMarshal_PP_V (n_Stop));
            return cb_stop;
        }

        static void n_Stop (nint jnienv, nint native__this)
        {
            global::Net.Sydabex.Yasea.SrsFlvMuxer __this = global::Java.Lang.Object.GetObject<global::Net.Sydabex.Yasea.SrsFlvMuxer> (jnienv, native__this, Android.Runtime.JniHandleOwnership.DoNotTransfer)!;
            __this.Stop ();
        }

        /// <summary>
        /// Takes no arguments, so the JNI call overloads without an argument array are used.
        /// </summary>
        [Android.Runtime.RegisterAttribute ("stop", "()V", "GetStopHandler")]
        public virtual void Stop ()
        {
            if (id_stop == IntPtr.Zero)
                id_stop = JNIEnv.GetMethodID (class_ref, "stop", "()V");
            try {
                if (((object)this).GetType () == ThresholdType)
                    JNIEnv.CallVoidMethod  (((global::Java.Lang.Object) this).Handle, id_stop);
                else
                    JNIEnv.CallNonvirtualVoidMethod  (((global::Java.Lang.Object) this).Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "stop", "()V"));
            } finally {
            }
        }

        static Delegate GetWriteSampleData_ILjava_nio_ByteBuffer_Landroid_media_MediaCodec_BufferInfo_Handler ()
        {
            if (cb_writeSampleData_ILjava_nio_ByteBuffer_Landroid_media_MediaCodec_BufferInfo_ == null)
                cb_writeSampleData_ILjava_nio_ByteBuffer_Landroid_media_MediaCodec_BufferInfo_ = Android.Runtime.JNINativeWrapper.CreateDelegate (new _JniMarshal_PPILL_V (n_WriteSampleData_ILjava_nio_ByteBuffer_Landroid_media_MediaCodec_BufferInfo_));
            return cb_writeSampleData_ILjava_nio_ByteBuffer_Landroid_media_MediaCodec_BufferInfo_;
        }

        /// <summary>
        /// trackIndex arrives as a raw int; both object arguments are wrapped without ownership, so
        /// either may be null if Java passed null.
        /// </summary>
        static void n_WriteSampleData_ILjava_nio_ByteBuffer_Landroid_media_MediaCodec_BufferInfo_ (nint jnienv, nint native__this, int trackIndex, nint native_byteBuf, nint native_bufferInfo)
        {
            global::Net.Sydabex.Yasea.SrsFlvMuxer __this = global::Java.Lang.Object.GetObject<global::Net.Sydabex.Yasea.SrsFlvMuxer> (jnienv, native__this, Android.Runtime.JniHandleOwnership.DoNotTransfer)!;
            global::Java.Nio.ByteBuffer? byteBuf = global::Java.Lang.Object.GetObject<global::Java.Nio.ByteBuffer> (native_byteBuf, Android.Runtime.JniHandleOwnership.DoNotTransfer);
            global::Android.Media.MediaCodec.BufferInfo? bufferInfo = global::Java.Lang.Object.GetObject<global::Android.Media.MediaCodec.BufferInfo> (native_bufferInfo, Android.Runtime.JniHandleOwnership.DoNotTransfer);
            __this.WriteSampleData (trackIndex, byteBuf, bufferInfo);
        }

        [Android.Runtime.RegisterAttribute ("writeSampleData", "(ILjava/nio/ByteBuffer;Landroid/media/MediaCodec$BufferInfo;)V", "GetWriteSampleData_ILjava_nio_ByteBuffer_Landroid_media_MediaCodec_BufferInfo_Handler")]
        public virtual unsafe void WriteSampleData (int trackIndex, global::Java.Nio.ByteBuffer? byteBuf, global::Android.Media.MediaCodec.BufferInfo? bufferInfo)
        {
            if (id_writeSampleData_ILjava_nio_ByteBuffer_Landroid_media_MediaCodec_BufferInfo_ == IntPtr.Zero)
                id_writeSampleData_ILjava_nio_ByteBuffer_Landroid_media_MediaCodec_BufferInfo_ = JNIEnv.GetMethodID (class_ref, "writeSampleData", "(ILjava/nio/ByteBuffer;Landroid/media/MediaCodec$BufferInfo;)V");
            try {
                var __args = stackalloc Android.Runtime.JValue [3];
                __args [0] = new Android.Runtime.JValue (trackIndex);
                __args [1] = new Android.Runtime.JValue (byteBuf);
                __args [2] = new Android.Runtime.JValue (bufferInfo);
                if (((object)this).GetType () == ThresholdType)
                    JNIEnv.CallVoidMethod  (((global::Java.Lang.Object) this).Handle, id_writeSampleData_ILjava_nio_ByteBuffer_Landroid_media_MediaCodec_BufferInfo_, __args);
                else
                    JNIEnv.CallNonvirtualVoidMethod  (((global::Java.Lang.Object) this).Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "writeSampleData", "(ILjava/nio/ByteBuffer;Landroid/media/MediaCodec$BufferInfo;)V"), __args);
            } finally {
                // Both buffers are kept alive until the Java call returns; trackIndex, a value
                // copy, needs no such care.
                GC.KeepAlive (byteBuf);
                GC.KeepAlive (bufferInfo);
            }
        }

    }
}
