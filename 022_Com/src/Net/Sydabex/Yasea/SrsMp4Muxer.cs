/*
 * Wraps a Java MP4 recording muxer for C# over JNI, following the same pattern as the FLV wrapper:
 * lazily cached class and method IDs, arguments packed into stack-allocated JValue arrays, and
 * virtual or nonvirtual dispatch chosen by comparing GetType() with ThresholdType. Each public
 * member also has a handler and n_ callback pair so Java can reach a C# subclass override. The
 * constructor must have created the Java peer before any member is called, since every call goes
 * through Handle. Record is the one member returning a Java boolean, which is passed through as
 * bool.
 */
using System;
using Android.Runtime;
using Java.Interop;

namespace Net.Sydabex.Yasea {
    /// <summary>
    /// Maps this type to the Java class name; with DoNotGenerateAcw=true the existing Java class
    /// itself is used, not a newly produced wrapper.
    /// </summary>
    [Android.Runtime.Register ("net/sydabex/yasea/SrsMp4Muxer", DoNotGenerateAcw=true)]
    public class SrsMp4Muxer : Java.Lang.Object {
        /// <summary>
        /// Class reference shared by every instance, zero until class_ref first resolves it.
        /// </summary>
        internal static nint java_class_handle;
        /// <summary>
        /// Method ID of the Java constructor taking a record handler; filled on first direct
        /// construction only.
        /// </summary>
        private static nint id_ctor_Lnet_sydabex_yasea_SrsRecordHandler_;
        /// <summary>
        /// cb_ fields cache the delegates returned to the runtime when a Java subclass registers
        /// its native methods; the static field keeps each delegate reachable.
        /// </summary>
        private static Delegate cb_addTrack_Landroid_media_MediaFormat_;
        /// <summary>
        /// id_ fields cache JNI method IDs after their first lookup; zero means the lookup has not
        /// happened yet.
        /// </summary>
        private static nint id_addTrack_Landroid_media_MediaFormat_;
        private static Delegate cb_pause;
        private static nint id_pause;
        private static Delegate cb_record_Ljava_io_File_;
        private static nint id_record_Ljava_io_File_;
        private static Delegate cb_resume;
        private static nint id_resume;
        private static Delegate cb_stop;
        private static nint id_stop;
        private static Delegate cb_writeSampleData_ILjava_nio_ByteBuffer_Landroid_media_MediaCodec_BufferInfo_;
        private static nint id_writeSampleData_ILjava_nio_ByteBuffer_Landroid_media_MediaCodec_BufferInfo_;

        /// <summary>
        /// FindClass returns the stored reference if java_class_handle is already set, otherwise
        /// looks the class up and stores it there.
        /// </summary>
        internal static nint class_ref {
            get {
                return Android.Runtime.JNIEnv.FindClass ("net/sydabex/yasea/SrsMp4Muxer", ref java_class_handle);
            }
        }

        /// <summary>
        /// The class whose own method bodies the nonvirtual calls run, bypassing any override in a
        /// subclass.
        /// </summary>
        protected override nint ThresholdClass {
            get {
                return class_ref;
            }
        }

        /// <summary>
        /// Matched against the runtime type in each member to pick virtual or nonvirtual dispatch.
        /// </summary>
        protected override global::System.Type ThresholdType {
            get {
                return typeof (SrsMp4Muxer);
            }
        }

        /// <summary>
        /// Runtime entry for wrapping an existing Java object; whether the reference is copied or
        /// taken depends on transfer.
        /// </summary>
        protected SrsMp4Muxer (nint javaReference, Android.Runtime.JniHandleOwnership transfer) : base (javaReference, transfer) {}

        /// <summary>
        /// Builds the Java recorder around handler; until this completes Handle is zero and no
        /// member can be used.
        /// </summary>
        [Android.Runtime.RegisterAttribute (".ctor", "(Lnet/sydabex/yasea/SrsRecordHandler;)V", "")]
        public unsafe SrsMp4Muxer (global::Net.Sydabex.Yasea.SrsRecordHandler handler) : base (IntPtr.Zero, Android.Runtime.JniHandleOwnership.DoNotTransfer)
        {
            // Skips construction when a Java peer is already attached, as when the object was
            // created from the Java side.
            if (Handle != IntPtr.Zero)
                return;

            try {
                // Single-slot argument array for the handler reference, released when the
                // constructor returns.
                var __args = stackalloc Android.Runtime.JValue [1];
                __args [0] = new Android.Runtime.JValue (handler);

                // A C# subclass gets a Java peer of its own Java type, located by constructor
                // signature, so its overrides can be called from Java.
                if (GetType () != typeof (SrsMp4Muxer)) {
                    SetHandle (Android.Runtime.JNIEnv.StartCreateInstance (GetType (), "(Lnet/sydabex/yasea/SrsRecordHandler;)V", __args), Android.Runtime.JniHandleOwnership.TransferLocalRef);
                    Android.Runtime.JNIEnv.FinishCreateInstance (Handle, "(Lnet/sydabex/yasea/SrsRecordHandler;)V", __args);
                    return;
                }

                // Direct construction of this exact type uses the cached constructor ID, looking
                // it up only once.
                if (id_ctor_Lnet_sydabex_yasea_SrsRecordHandler_ == IntPtr.Zero)
                    id_ctor_Lnet_sydabex_yasea_SrsRecordHandler_ = JNIEnv.GetMethodID (class_ref, "<init>", "(Lnet/sydabex/yasea/SrsRecordHandler;)V");
                // Allocation and constructor call are separate steps so the wrapper is bound to
                // its handle before the Java constructor body runs; the local reference passes to
                // the wrapper.
                SetHandle (Android.Runtime.JNIEnv.StartCreateInstance (class_ref, id_ctor_Lnet_sydabex_yasea_SrsRecordHandler_, __args), Android.Runtime.JniHandleOwnership.TransferLocalRef);
                JNIEnv.FinishCreateInstance (Handle, class_ref, id_ctor_Lnet_sydabex_yasea_SrsRecordHandler_, __args);
            } finally {
                // Prevents handler from being collected while its reference is still in use by the
                // Java constructor.
                GC.KeepAlive (handler);
            }
        }

        /// <summary>
        /// Returns the wrapped delegate for addTrack, creating it on first request only.
        /// </summary>
        static Delegate GetAddTrack_Landroid_media_MediaFormat_Handler ()
        {
            if (cb_addTrack_Landroid_media_MediaFormat_ == null)
                cb_addTrack_Landroid_media_MediaFormat_ = Android.Runtime.JNINativeWrapper.CreateDelegate (new _JniMarshal_PPL_I (n_AddTrack_Landroid_media_MediaFormat_));
            return cb_addTrack_Landroid_media_MediaFormat_;
        }

        /// <summary>
        /// Java's route into a C# AddTrack override; the format reference is borrowed from the Java
        /// caller, not owned, and may come through as null.
        /// </summary>
        static int n_AddTrack_Landroid_media_MediaFormat_ (nint jnienv, nint native__this, nint native_format)
        {
            global::Net.Sydabex.Yasea.SrsMp4Muxer __this = global::Java.Lang.Object.GetObject<global::Net.Sydabex.Yasea.SrsMp4Muxer> (jnienv, native__this, Android.Runtime.JniHandleOwnership.DoNotTransfer)!;
            global::Android.Media.MediaFormat? format = global::Java.Lang.Object.GetObject<global::Android.Media.MediaFormat> (native_format, Android.Runtime.JniHandleOwnership.DoNotTransfer);
            int __ret = __this.AddTrack (format);
            return __ret;
        }

        /// <summary>
        /// The int comes straight from the Java addTrack; no range or validity check is made here.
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
                // The nonvirtual branch looks the method ID up on ThresholdClass rather than using
                // the cached field, so a subclass calling base reaches the Java implementation
                // instead of its own override.
                if (((object)this).GetType () == ThresholdType)
                    __ret = JNIEnv.CallIntMethod  (((global::Java.Lang.Object) this).Handle, id_addTrack_Landroid_media_MediaFormat_, __args);
                else
                    __ret = JNIEnv.CallNonvirtualIntMethod  (((global::Java.Lang.Object) this).Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "addTrack", "(Landroid/media/MediaFormat;)I"), __args);
                return __ret;
            } finally {
                // Keeps format's Java reference valid for the length of the JNI call.
                GC.KeepAlive (format);
            }
        }

        static Delegate GetPauseHandler ()
        {
            if (cb_pause == null)
                cb_pause = Android.Runtime.JNINativeWrapper.CreateDelegate (new _JniMarshal_PP_V (n_Pause));
            return cb_pause;
        }

        /// <summary>
        /// Maps the Java receiver back to its C# wrapper and forwards to Pause, so a C# override
        /// runs.
        /// </summary>
        static void n_Pause (nint jnienv, nint native__this)
        {
            global::Net.Sydabex.Yasea.SrsMp4Muxer __this = global::Java.Lang.Object.GetObject<global::Net.Sydabex.Yasea.SrsMp4Muxer> (jnienv, native__this, Android.Runtime.JniHandleOwnership.DoNotTransfer)!;
            __this.Pause ();
        }

        /// <summary>
        /// No arguments cross the boundary, so neither an argument array nor a keep-alive is
        /// needed.
        /// </summary>
        [Android.Runtime.RegisterAttribute ("pause", "()V", "GetPauseHandler")]
        public virtual void Pause ()
        {
            if (id_pause == IntPtr.Zero)
                id_pause = JNIEnv.GetMethodID (class_ref, "pause", "()V");
            try {
                if (((object)this).GetType () == ThresholdType)
                    JNIEnv.CallVoidMethod  (((global::Java.Lang.Object) this).Handle, id_pause);
                else
                    JNIEnv.CallNonvirtualVoidMethod  (((global::Java.Lang.Object) this).Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "pause", "()V"));
            } finally {
            }
        }

        static Delegate GetRecord_Ljava_io_File_Handler ()
        {
            if (cb_record_Ljava_io_File_ == null)
                cb_record_Ljava_io_File_ = Android.Runtime.JNINativeWrapper.CreateDelegate (new _JniMarshal_PPL_Z (n_Record_Ljava_io_File_));
            return cb_record_Ljava_io_File_;
        }

        /// <summary>
        /// Converts the borrowed file reference and returns the override's bool to Java as the
        /// method's boolean result.
        /// </summary>
        static bool n_Record_Ljava_io_File_ (nint jnienv, nint native__this, nint native_outputFile)
        {
            global::Net.Sydabex.Yasea.SrsMp4Muxer __this = global::Java.Lang.Object.GetObject<global::Net.Sydabex.Yasea.SrsMp4Muxer> (jnienv, native__this, Android.Runtime.JniHandleOwnership.DoNotTransfer)!;
            global::Java.IO.File? outputFile = global::Java.Lang.Object.GetObject<global::Java.IO.File> (native_outputFile, Android.Runtime.JniHandleOwnership.DoNotTransfer);
            bool __ret = __this.Record (outputFile);
            return __ret;
        }

        /// <summary>
        /// Passes outputFile to the Java record method and returns its boolean; a null outputFile
        /// is sent as a null Java reference.
        /// </summary>
        [Android.Runtime.RegisterAttribute ("record", "(Ljava/io/File;)Z", "GetRecord_Ljava_io_File_Handler")]
        public virtual unsafe bool Record (global::Java.IO.File? outputFile)
        {
            if (id_record_Ljava_io_File_ == IntPtr.Zero)
                id_record_Ljava_io_File_ = JNIEnv.GetMethodID (class_ref, "record", "(Ljava/io/File;)Z");
            try {
                var __args = stackalloc Android.Runtime.JValue [1];
                __args [0] = new Android.Runtime.JValue (outputFile);
                global::System.Boolean __ret;
                if (((object)this).GetType () == ThresholdType)
                    __ret = JNIEnv.CallBooleanMethod  (((global::Java.Lang.Object) this).Handle, id_record_Ljava_io_File_, __args);
                else
                    __ret = JNIEnv.CallNonvirtualBooleanMethod  (((global::Java.Lang.Object) this).Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "record", "(Ljava/io/File;)Z"), __args);
                return __ret;
            } finally {
                // outputFile stays reachable until the call that reads its reference in __args has
                // returned.
                GC.KeepAlive (outputFile);
            }
        }

        static Delegate GetResumeHandler ()
        {
            if (cb_resume == null)
                cb_resume = Android.Runtime.JNINativeWrapper.CreateDelegate (new _JniMarshal_PP_V (n_Resume));
            return cb_resume;
        }

        /// <summary>
        /// Java's route into a C# Resume override; the receiver reference is borrowed from the Java
        /// caller.
        /// </summary>
        static void n_Resume (nint jnienv, nint native__this)
        {
            global::Net.Sydabex.Yasea.SrsMp4Muxer __this = global::Java.Lang.Object.GetObject<global::Net.Sydabex.Yasea.SrsMp4Muxer> (jnienv, native__this, Android.Runtime.JniHandleOwnership.DoNotTransfer)!;
            __this.Resume ();
        }

        [Android.Runtime.RegisterAttribute ("resume", "()V", "GetResumeHandler")]
        public virtual void Resume ()
        {
            if (id_resume == IntPtr.Zero)
                id_resume = JNIEnv.GetMethodID (class_ref, "resume", "()V");
            try {
                if (((object)this).GetType () == ThresholdType)
                    JNIEnv.CallVoidMethod  (((global::Java.Lang.Object) this).Handle, id_resume);
                else
                    JNIEnv.CallNonvirtualVoidMethod  (((global::Java.Lang.Object) this).Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "resume", "()V"));
            } finally {
            }
        }

        /// <summary>
        /// Handler named in Stop's Register attribute, building its delegate only on the first
        /// call.
        /// </summary>
        static Delegate GetStopHandler ()
        {
            if (cb_stop == null)
                cb_stop = Android.Runtime.JNINativeWrapper.CreateDelegate (new _JniMarshal_PP_V (n_Stop));
            return cb_stop;
        }

        static void n_Stop (nint jnienv, nint native__this)
        {
            global::Net.Sydabex.Yasea.SrsMp4Muxer __this = global::Java.Lang.Object.GetObject<global::Net.Sydabex.Yasea.SrsMp4Muxer> (jnienv, native__this, Android.Runtime.JniHandleOwnership.DoNotTransfer)!;
            __this.Stop ();
        }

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
        /// trackIndex is a value copy; the buffer and info objects are wrapped without ownership
        /// and may be null.
        /// </summary>
        static void n_WriteSampleData_ILjava_nio_ByteBuffer_Landroid_media_MediaCodec_BufferInfo_ (nint jnienv, nint native__this, int trackIndex, nint native_byteBuf, nint native_bufferInfo)
        {
            global::Net.Sydabex.Yasea.SrsMp4Muxer __this = global::Java.Lang.Object.GetObject<global::Net.Sydabex.Yasea.SrsMp4Muxer> (jnienv, native__this, Android.Runtime.JniHandleOwnership.DoNotTransfer)!;
            global::Java.Nio.ByteBuffer? byteBuf = global::Java.Lang.Object.GetObject<global::Java.Nio.ByteBuffer> (native_byteBuf, Android.Runtime.JniHandleOwnership.DoNotTransfer);
            global::Android.Media.MediaCodec.BufferInfo? bufferInfo = global::Java.Lang.Object.GetObject<global::Android.Media.MediaCodec.BufferInfo> (native_bufferInfo, Android.Runtime.JniHandleOwnership.DoNotTransfer);
            __this.WriteSampleData (trackIndex, byteBuf, bufferInfo);
        }

        /// <summary>
        /// Forwards a track index, a data buffer and its MediaCodec.BufferInfo to the Java
        /// writeSampleData in that parameter order.
        /// </summary>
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
                // Both object arguments stay alive until the Java call returns, since their
                // references sit in the stack array.
                GC.KeepAlive (byteBuf);
                GC.KeepAlive (bufferInfo);
            }
        }

    }
}
