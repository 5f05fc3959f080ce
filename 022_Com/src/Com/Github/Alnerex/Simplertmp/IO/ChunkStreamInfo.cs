/*
 * Wraps a Java class so managed code can create instances and call its methods over JNI, and so
 * Java can call back into managed overrides. Each instance member caches its JNI method ID in a
 * static field on first use. It then either calls through that ID or, for a managed subclass,
 * calls the Java implementation non-virtually. Each virtual member is paired with a static handler
 * factory and an n_ callback, which turn a Java call into a call on the managed object.
 * StorePacketChunk adapts a .NET Stream into a Java InputStream for the length of one call.
 */
using System;
using System.IO;
using Android.Runtime;
using Com.Github.Alnerex.Simplertmp.IO;
using Android.App;
using Android.Util;

namespace Com.Github.Alnerex.Simplertmp.IO
{
    [global::Android.Runtime.Register("com/github/alnerex/simplertmp/io/ChunkStreamInfo", DoNotGenerateAcw=true)]
    public class ChunkStreamInfo : global::Java.Lang.Object
    {
        /// <summary>
        /// Holds the Java class reference. FindClass fills it through the ref argument on the first
        /// read of class_ref, so later reads skip the lookup.
        /// </summary>
        internal static IntPtr java_class_handle;
        internal static IntPtr class_ref {
            get {
                return JNIEnv.FindClass ("com/github/alnerex/simplertmp/io/ChunkStreamInfo", ref java_class_handle);
            }
        }

        /// <summary>
        /// Together with ThresholdType this decides dispatch. When the runtime type is exactly
        /// ChunkStreamInfo, calls go through the cached virtual method IDs; otherwise they target
        /// this Java class non-virtually.
        /// </summary>
        protected override IntPtr ThresholdClass {
            get { return class_ref; }
        }

        protected override global::System.Type ThresholdType {
            get { return typeof (ChunkStreamInfo); }
        }
        /// <summary>
        /// Used by the runtime to wrap a Java object that already exists. transfer says whether
        /// this wrapper takes over the given reference or leaves it with the caller.
        /// </summary>
        protected ChunkStreamInfo(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        /// <summary>
        /// Constructor method ID. It stays zero until the first direct construction of
        /// ChunkStreamInfo looks it up.
        /// </summary>
        static IntPtr id_ctor;
        [Register (".ctor", "()V", "")]
        public ChunkStreamInfo () : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
        {
            // If a Java object is already attached to this wrapper, the constructor stops here
            // instead of creating a second Java instance.
            if (Handle != IntPtr.Zero)
            {
                return;
            }
            try
            {
                // A managed subclass needs its own Java peer type. Creation therefore goes by the
                // subclass type and the no-argument signature, not by this class's cached
                // constructor ID.
                if (GetType() != typeof(ChunkStreamInfo))
                {
                    SetHandle(global::Android.Runtime.JNIEnv.StartCreateInstance(GetType(), "()V"), JniHandleOwnership.TransferLocalRef);
                    global::Android.Runtime.JNIEnv.FinishCreateInstance(Handle, "()V");
                    return;
                }
                if (id_ctor == IntPtr.Zero)
                {
                    id_ctor = JNIEnv.GetMethodID(class_ref, "<init>", "()V");
                }

                // StartCreateInstance allocates the object and the wrapper takes ownership of the
                // new local reference. FinishCreateInstance then runs the Java constructor on it,
                // so the two calls must stay in this order.
                SetHandle(global::Android.Runtime.JNIEnv.StartCreateInstance(class_ref, id_ctor), JniHandleOwnership.TransferLocalRef);
                JNIEnv.FinishCreateInstance(Handle, class_ref, id_ctor);
            }
            finally
            {
            }
        }


        /// <summary>
        /// Each Register attribute names the Java static field that the constant beside it mirrors.
        /// These are C# const values (7, 3, 4, 5, 2 and 6), so they are copied into calling code
        /// when that code is built. A change on the Java side is not seen until these values change
        /// and callers are rebuilt.
        /// </summary>
        [global::Android.Runtime.Register("RTMP_CID_AUDIO")]
        public const sbyte RtmpCidAudio = (sbyte)7;

        [global::Android.Runtime.Register("RTMP_CID_OVER_CONNECTION")]
        public const sbyte RtmpCidOverConnection = (sbyte)3;

        [global::Android.Runtime.Register("RTMP_CID_OVER_CONNECTION2")]
        public const sbyte RtmpCidOverConnection2 = (sbyte)4;

        [global::Android.Runtime.Register("RTMP_CID_OVER_STREAM")]
        public const sbyte RtmpCidOverStream = (sbyte)5;

        [global::Android.Runtime.Register("RTMP_CID_PROTOCOL_CONTROL")]
        public const sbyte RtmpCidProtocolControl = (sbyte)2;

        [global::Android.Runtime.Register("RTMP_CID_VIDEO")]
        public const sbyte RtmpCidVideo = (sbyte)6;

        /// <summary>
        /// The method ID is looked up once and reused. The delegate is created on demand by
        /// GetGetStoredPacketInputStreamHandler when Java needs to reach a managed override.
        /// </summary>
        static IntPtr id_getStoredPacketInputStream;
        static Delegate cb_getStoredPacketInputStream;
        public unsafe virtual global::Java.IO.ByteArrayInputStream StoredPacketInputStream
        {
            [Register("getStoredPacketInputStream", "()Ljava/io/ByteArrayInputStream;", "GetGetStoredPacketInputStreamHandler")]
            get
            {
                if (id_getStoredPacketInputStream == IntPtr.Zero)
                    id_getStoredPacketInputStream = JNIEnv.GetMethodID(class_ref, "getStoredPacketInputStream", "()Ljava/io/ByteArrayInputStream;");
                try
                {

                    // From a managed subclass, a virtual Java call would dispatch back into the
                    // managed override and recurse. Subclasses therefore call this class's Java
                    // implementation non-virtually, with the method ID looked up on every call
                    // instead of cached. The returned local reference is handed to the wrapper,
                    // which then owns it.
                    if (GetType() == ThresholdType)
                        return global::Java.Lang.Object.GetObject<global::Java.IO.ByteArrayInputStream>(JNIEnv.CallObjectMethod(Handle, id_getStoredPacketInputStream), JniHandleOwnership.TransferLocalRef);
                    else
                        return global::Java.Lang.Object.GetObject<global::Java.IO.ByteArrayInputStream>(JNIEnv.CallNonvirtualObjectMethod(Handle, ThresholdClass, JNIEnv.GetMethodID(ThresholdClass, "getStoredPacketInputStream", "()Ljava/io/ByteArrayInputStream;")), JniHandleOwnership.TransferLocalRef);
                }
                finally
                {
                }
            }
        }

        static IntPtr id_clearStoredChunks;
        static Delegate cb_clearStoredChunks;
        [Register("clearStoredChunks", "()V", "GetClearStoredChunksHandler")]
        public unsafe virtual void ClearStoredChunks()
        {
            if (id_clearStoredChunks == IntPtr.Zero)
                id_clearStoredChunks = JNIEnv.GetMethodID(class_ref, "clearStoredChunks", "()V");
            try
            {

                // Uses the same dispatch rule as StoredPacketInputStream: a direct virtual call
                // for exact instances and a non-virtual call to the Java body for subclasses.
                if (GetType() == ThresholdType)
                    JNIEnv.CallVoidMethod(Handle, id_clearStoredChunks);
                else
                    JNIEnv.CallNonvirtualVoidMethod(Handle, ThresholdClass, JNIEnv.GetMethodID(ThresholdClass, "clearStoredChunks", "()V"));
            }
            finally
            {
            }
        }

        static IntPtr id_markAbsoluteTimestampTx;
        static Delegate cb_markAbsoluteTimestampTx;
        [Register("markAbsoluteTimestampTx", "()J", "GetMarkAbsoluteTimestampTxHandler")]
        public unsafe virtual long MarkAbsoluteTimestampTx()
        {
            if (id_markAbsoluteTimestampTx == IntPtr.Zero)
                id_markAbsoluteTimestampTx = JNIEnv.GetMethodID(class_ref, "markAbsoluteTimestampTx", "()J");
            try
            {

                // The Java long is returned unchanged. The subclass branch again bypasses managed
                // overrides to reach the Java body.
                if (GetType() == ThresholdType)
                    return JNIEnv.CallLongMethod(Handle, id_markAbsoluteTimestampTx);
                else
                    return JNIEnv.CallNonvirtualLongMethod(Handle, ThresholdClass, JNIEnv.GetMethodID(ThresholdClass, "markAbsoluteTimestampTx", "()J"));
            }
            finally
            {
            }
        }

        static IntPtr id_markDeltaTimestampTx;
        static Delegate cb_markDeltaTimestampTx;
        [Register("markDeltaTimestampTx", "()J", "GetMarkDeltaTimestampTxHandler")]
        public unsafe virtual long MarkDeltaTimestampTx()
        {
            if (id_markDeltaTimestampTx == IntPtr.Zero)
                id_markDeltaTimestampTx = JNIEnv.GetMethodID(class_ref, "markDeltaTimestampTx", "()J");
            try
            {

                // Differs from MarkAbsoluteTimestampTx only in the Java method it resolves.
                if (GetType() == ThresholdType)
                    return JNIEnv.CallLongMethod(Handle, id_markDeltaTimestampTx);
                else
                    return JNIEnv.CallNonvirtualLongMethod(Handle, ThresholdClass, JNIEnv.GetMethodID(ThresholdClass, "markDeltaTimestampTx", "()J"));
            }
            finally
            {
            }
        }

        static IntPtr id_markSessionTimestampTx;
        [Register("markSessionTimestampTx", "()V", "")]
        public static unsafe void MarkSessionTimestampTx()
        {
            if (id_markSessionTimestampTx == IntPtr.Zero)
                id_markSessionTimestampTx = JNIEnv.GetStaticMethodID(class_ref, "markSessionTimestampTx", "()V");
            try
            {
                JNIEnv.CallStaticVoidMethod(class_ref, id_markSessionTimestampTx);
            }
            finally
            {
            }
        }

        static IntPtr id_storePacketChunk_Ljava_io_InputStream_I;
        static Delegate cb_storePacketChunk_Ljava_io_InputStream_I;
        [Register("storePacketChunk", "(Ljava/io/InputStream;I)Z", "GetStorePacketChunk_Ljava_io_InputStream_IHandler")]
        public unsafe virtual bool StorePacketChunk(global::System.IO.Stream @in, int chunkSize)
        {
            if (id_storePacketChunk_Ljava_io_InputStream_I == IntPtr.Zero)
                id_storePacketChunk_Ljava_io_InputStream_I = JNIEnv.GetMethodID(class_ref, "storePacketChunk", "(Ljava/io/InputStream;I)Z");
            // Wraps the managed stream as a Java InputStream local reference so the Java method
            // can read from it. The finally block releases that reference whether or not the call
            // throws.
            global::System.IntPtr native__in = global::Android.Runtime.InputStreamAdapter.ToLocalJniHandle(@in);
            bool __rm;
            try
            {
                // The argument slots must follow the JNI signature order: the stream first, then
                // chunkSize.
                JValue* __args = stackalloc JValue[2];
                __args[0] = new JValue(native__in);
                __args[1] = new JValue(chunkSize);
                if (GetType() == ThresholdType)
                    __rm = JNIEnv.CallBooleanMethod(Handle, id_storePacketChunk_Ljava_io_InputStream_I, __args);
                else
                    __rm = JNIEnv.CallNonvirtualBooleanMethod(Handle, ThresholdClass, JNIEnv.GetMethodID(ThresholdClass, "storePacketChunk", "(Ljava/io/InputStream;I)Z"), __args);
            }
            finally
            {
                JNIEnv.DeleteLocalRef(native__in);
            }

            // Keeps the managed stream reachable until the Java call has returned. The Java side
            // reads it through the adapter, not through a managed reference.
            global::System.GC.KeepAlive(@in);
            return __rm;
        }

        /// <summary>
        /// Creates the JNI callback delegate once and caches it. Its name matches the third
        /// Register argument on the getter, which is how the runtime finds it when binding native
        /// methods for a managed subclass.
        /// </summary>
        private static Delegate GetGetStoredPacketInputStreamHandler()
        {
            if (cb_getStoredPacketInputStream == null)
                cb_getStoredPacketInputStream = JNINativeWrapper.CreateDelegate((_JniMarshal_PP_L)n_GetStoredPacketInputStream);
            return cb_getStoredPacketInputStream;
        }

        private static IntPtr n_GetStoredPacketInputStream(IntPtr jnienv, IntPtr native__this)
        {
            // The reference belongs to the JNI call, hence DoNotTransfer. It resolves to the
            // existing managed peer, so the virtual property runs any managed override.
            Com.Github.Alnerex.Simplertmp.IO.ChunkStreamInfo __this = global::Java.Lang.Object.GetObject<Com.Github.Alnerex.Simplertmp.IO.ChunkStreamInfo>(jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            // Converts the managed result into a new local reference, which Java then owns.
            return JNIEnv.ToLocalJniHandle(__this.StoredPacketInputStream);
        }

        private static Delegate GetClearStoredChunksHandler()
        {
            if (cb_clearStoredChunks == null)
                cb_clearStoredChunks = JNINativeWrapper.CreateDelegate((_JniMarshal_PP_V)n_ClearStoredChunks);
            return cb_clearStoredChunks;
        }

        private static void n_ClearStoredChunks(IntPtr jnienv, IntPtr native__this)
        {
            Com.Github.Alnerex.Simplertmp.IO.ChunkStreamInfo __this = global::Java.Lang.Object.GetObject<Com.Github.Alnerex.Simplertmp.IO.ChunkStreamInfo>(jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            __this.ClearStoredChunks();
        }

        private static Delegate GetMarkAbsoluteTimestampTxHandler()
        {
            if (cb_markAbsoluteTimestampTx == null)
                cb_markAbsoluteTimestampTx = JNINativeWrapper.CreateDelegate((_JniMarshal_PP_J)n_MarkAbsoluteTimestampTx);
            return cb_markAbsoluteTimestampTx;
        }

        private static long n_MarkAbsoluteTimestampTx(IntPtr jnienv, IntPtr native__this)
        {
            Com.Github.Alnerex.Simplertmp.IO.ChunkStreamInfo __this = global::Java.Lang.Object.GetObject<Com.Github.Alnerex.Simplertmp.IO.ChunkStreamInfo>(jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            return __this.MarkAbsoluteTimestampTx();
        }

        private static Delegate GetMarkDeltaTimestampTxHandler()
        {
            if (cb_markDeltaTimestampTx == null)
                cb_markDeltaTimestampTx = JNINativeWrapper.CreateDelegate((_JniMarshal_PP_J)n_MarkDeltaTimestampTx);
            return cb_markDeltaTimestampTx;
        }

        private static long n_MarkDeltaTimestampTx(IntPtr jnienv, IntPtr native__this)
        {
            Com.Github.Alnerex.Simplertmp.IO.ChunkStreamInfo __this = global::Java.Lang.Object.GetObject<Com.Github.Alnerex.Simplertmp.IO.ChunkStreamInfo>(jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            return __this.MarkDeltaTimestampTx();
        }

        private static Delegate GetStorePacketChunk_Ljava_io_InputStream_IHandler()
        {
            if (cb_storePacketChunk_Ljava_io_InputStream_I == null)
                cb_storePacketChunk_Ljava_io_InputStream_I = JNINativeWrapper.CreateDelegate((_JniMarshal_PPLI_Z)n_StorePacketChunk_Ljava_io_InputStream_I);
            return cb_storePacketChunk_Ljava_io_InputStream_I;
        }

        private static bool n_StorePacketChunk_Ljava_io_InputStream_I(IntPtr jnienv, IntPtr native__this, IntPtr native__in, int chunkSize)
        {
            Com.Github.Alnerex.Simplertmp.IO.ChunkStreamInfo __this = global::Java.Lang.Object.GetObject<Com.Github.Alnerex.Simplertmp.IO.ChunkStreamInfo>(jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            // Exposes the Java InputStream to managed code as a Stream, leaving the reference with
            // the caller. The bool result passes straight back to Java.
            global::System.IO.Stream @in = global::Android.Runtime.InputStreamInvoker.FromJniHandle(native__in, JniHandleOwnership.DoNotTransfer);
            bool __ret = __this.StorePacketChunk(@in, chunkSize);
            return __ret;
        }
    }
}
