/*
 * Exposes a Java RtmpHandler class, a subclass of Android's Handler, and its nested RtmpListener
 * interface to C# through JNI. Calls from C# into the thirteen notify methods resolve a Java
 * method ID once, marshal the argument into a JValue, and invoke the Java method. The reverse path
 * runs through static n_ callbacks that the Android runtime binds to Java native methods; each
 * finds the managed peer and calls the virtual C# method, so overrides run. A listener crosses the
 * boundary in one of three forms: a C# IRtmpListener implementation, IRtmpListenerInvoker wrapping
 * a plain Java listener so C# can call it, or IRtmpListenerImplementor, which turns each callback
 * into an EventHandler call with a sender and an EventArgs payload. RtmpHandler caches method IDs
 * and callback delegates in static fields, while the invoker caches its IDs per instance.
 */
using System;
using Android.Runtime;

namespace Com.Github.Alnerex.Simplertmp {
    /// <summary>
    /// DoNotGenerateAcw=true maps this class to the existing Java class name and tells the build
    /// not to emit a Java callable wrapper for it, because the Java class already exists; C#
    /// subclasses of it still get their own wrappers.
    /// </summary>
    [global::Android.Runtime.Register ("com/github/alnerex/simplertmp/RtmpHandler", DoNotGenerateAcw=true)]
    public class RtmpHandler : global::Android.OS.Handler {

        /// <summary>
        /// Starts as IntPtr.Zero and is filled by the first read of class_ref; every later
        /// FindClass call with this ref returns the cached reference instead of searching again.
        /// </summary>
        internal static IntPtr java_class_handle;
        /// <summary>
        /// All RtmpHandler method-ID lookups and the direct constructor path go through this
        /// property, so the Java class is resolved on first use, not when the C# type loads.
        /// </summary>
        internal static IntPtr class_ref {
            get { return JNIEnv.FindClass ("com/github/alnerex/simplertmp/RtmpHandler", ref java_class_handle); }
        }

        /// <summary>
        /// Paired with ThresholdType: when the runtime type is a C# subclass, each notify method
        /// calls the Java implementation of this class nonvirtually through this class reference.
        /// </summary>
        protected override IntPtr ThresholdClass {
            get { return class_ref; }
        }

        /// <summary>
        /// Each notify method compares GetType() with this; equality means a plain RtmpHandler,
        /// where a virtual Java call is fine, while for a subclass a virtual call would land in the
        /// subclass's Java override and re-enter its C# override.
        /// </summary>
        protected override global::System.Type ThresholdType {
            get { return typeof (RtmpHandler); }
        }

        /// <summary>
        /// Used by the runtime to wrap a Java instance that already exists; transfer tells the
        /// wrapper whether it takes over the passed JNI reference or leaves it with the caller.
        /// </summary>
        protected RtmpHandler (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}

        /// <summary>
        /// Constructor method ID for the one-argument Java constructor, filled on the first direct
        /// RtmpHandler construction and reused for every later one.
        /// </summary>
        static IntPtr id_ctor_Lcom_github_alnerex_simplertmp_RtmpHandler_RtmpListener_;
        /// <summary>
        /// Creates the Java object bound to listener; the base call starts with a zero handle so
        /// this body can decide how the Java instance is made.
        /// </summary>
        [global::Android.Runtime.Register(".ctor", "(Lcom/github/alnerex/simplertmp/RtmpHandler$RtmpListener;)V", "")]
        public unsafe RtmpHandler (global::Com.Github.Alnerex.Simplertmp.RtmpHandler.IRtmpListener listener) : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
        {
            // A nonzero handle at this point means the Java side created the object first and is
            // now activating its managed peer, so making a second Java instance here would orphan
            // one of them.
            if (Handle != IntPtr.Zero)
                return;

            try {
                // One stack slot holds the listener; JValue stores the listener's JNI handle, not
                // the managed object.
                JValue* __args = stackalloc JValue [1];
                __args [0] = new JValue (listener);
                // A C# subclass has its own Java wrapper class, so the instance is created from
                // the runtime type and the signature string rather than from the ID cached for
                // RtmpHandler itself.
                if (GetType () != typeof (RtmpHandler)) {
                    // TransferLocalRef makes the wrapper take ownership of the local reference
                    // returned by StartCreateInstance, so nothing else needs to delete it.
                    SetHandle (
                        global::Android.Runtime.JNIEnv.StartCreateInstance (GetType (), "(Lcom/github/alnerex/simplertmp/RtmpHandler$RtmpListener;)V", __args),
                        JniHandleOwnership.TransferLocalRef);
                    // Start allocates the Java object and sets the handle; Finish then runs the
                    // Java constructor, so a callback made by that constructor can already find
                    // this managed peer.
                    global::Android.Runtime.JNIEnv.FinishCreateInstance (Handle, "(Lcom/github/alnerex/simplertmp/RtmpHandler$RtmpListener;)V", __args);
                    return;
                }

                // Direct path for exactly RtmpHandler: the constructor ID is resolved once and
                // cached in the static field.
                if (id_ctor_Lcom_github_alnerex_simplertmp_RtmpHandler_RtmpListener_ == IntPtr.Zero)
                    id_ctor_Lcom_github_alnerex_simplertmp_RtmpHandler_RtmpListener_ = JNIEnv.GetMethodID (class_ref, "<init>", "(Lcom/github/alnerex/simplertmp/RtmpHandler$RtmpListener;)V");
                // Same allocate-then-construct order as the subclass path, but addressed by class
                // reference and method ID instead of by type and signature string.
                SetHandle (global::Android.Runtime.JNIEnv.StartCreateInstance (class_ref, id_ctor_Lcom_github_alnerex_simplertmp_RtmpHandler_RtmpListener_, __args), JniHandleOwnership.TransferLocalRef);
                JNIEnv.FinishCreateInstance (Handle, class_ref, id_ctor_Lcom_github_alnerex_simplertmp_RtmpHandler_RtmpListener_, __args);
            } finally {
                // Keeps listener reachable until both JNI calls return, since the only use the
                // collector could miss is the raw handle copied into __args.
                GC.KeepAlive (listener);
            }
        }

        
        /// <summary>
        /// Cached connector delegate for the audio-bitrate callback; it stays null until the
        /// runtime first asks for it.
        /// </summary>
        static Delegate cb_notifyRtmpAudioBitrateChanged_D;
        /// <summary>
        /// Connector named in the Register attribute of NotifyRtmpAudioBitrateChanged; the runtime
        /// calls it when a C# subclass's Java wrapper registers its native methods and binds the
        /// returned delegate to the Java method.
        /// </summary>
        static Delegate GetNotifyRtmpAudioBitrateChanged_DHandler ()
        {
            // CreateDelegate wraps n_NotifyRtmpAudioBitrateChanged_D with the runtime's exception
            // handling; the cast picks a delegate type matching two pointers plus a double,
            // returning void.
            if (cb_notifyRtmpAudioBitrateChanged_D == null)
                cb_notifyRtmpAudioBitrateChanged_D = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPD_V) n_NotifyRtmpAudioBitrateChanged_D);
            return cb_notifyRtmpAudioBitrateChanged_D;
        }

        /// <summary>
        /// Java-to-C# entry: turns native__this back into the managed RtmpHandler and calls the
        /// virtual method, so a subclass override receives the bitrate from Java.
        /// </summary>
        static void n_NotifyRtmpAudioBitrateChanged_D (IntPtr jnienv, IntPtr native__this, double bitrate)
        {
            // DoNotTransfer because the reference belongs to the Java caller's frame; the lookup
            // must neither take it over nor free it.
            global::Com.Github.Alnerex.Simplertmp.RtmpHandler __this = global::Java.Lang.Object.GetObject<global::Com.Github.Alnerex.Simplertmp.RtmpHandler> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            __this.NotifyRtmpAudioBitrateChanged (bitrate);
        }

        /// <summary>
        /// One ID serves every instance, since it is resolved against this class's reference rather
        /// than the object's runtime class.
        /// </summary>
        static IntPtr id_notifyRtmpAudioBitrateChanged_D;
        /// <summary>
        /// Sends the bitrate to the Java method of the same name; a subclass that overrides this
        /// and calls base reaches the Java code without coming back into its own override.
        /// </summary>
        [global::Android.Runtime.Register ("notifyRtmpAudioBitrateChanged", "(D)V", "GetNotifyRtmpAudioBitrateChanged_DHandler")]
        public virtual unsafe void NotifyRtmpAudioBitrateChanged (double bitrate)
        {
            // IntPtr.Zero marks an unresolved method; the lookup runs on the first call only.
            if (id_notifyRtmpAudioBitrateChanged_D == IntPtr.Zero)
                id_notifyRtmpAudioBitrateChanged_D = JNIEnv.GetMethodID (class_ref, "notifyRtmpAudioBitrateChanged", "(D)V");
            try {
                JValue* __args = stackalloc JValue [1];
                __args [0] = new JValue (bitrate);
                // Example: for a C# subclass MyHandler, GetType() is MyHandler while ThresholdType
                // stays RtmpHandler, so the else branch runs a nonvirtual call whose method ID is
                // looked up on every call rather than cached.
                if (GetType () == ThresholdType)
                    JNIEnv.CallVoidMethod  (Handle, id_notifyRtmpAudioBitrateChanged_D, __args);
                else
                    JNIEnv.CallNonvirtualVoidMethod  (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "notifyRtmpAudioBitrateChanged", "(D)V"), __args);
            } finally {
            }
        }

        /// <summary>
        /// Cached connector delegate for the no-argument audio-streaming callback, created on first
        /// request.
        /// </summary>
        static Delegate cb_notifyRtmpAudioStreaming;
        /// <summary>
        /// Connector the runtime calls for notifyRtmpAudioStreaming; the delegate type matches a
        /// callback with only the environment and this pointers.
        /// </summary>
        static Delegate GetNotifyRtmpAudioStreamingHandler ()
        {
            if (cb_notifyRtmpAudioStreaming == null)
                cb_notifyRtmpAudioStreaming = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_V) n_NotifyRtmpAudioStreaming);
            return cb_notifyRtmpAudioStreaming;
        }

        /// <summary>
        /// Java-to-C# entry for audio streaming; with no argument to convert, it only finds the
        /// peer and calls the virtual method.
        /// </summary>
        static void n_NotifyRtmpAudioStreaming (IntPtr jnienv, IntPtr native__this)
        {
            global::Com.Github.Alnerex.Simplertmp.RtmpHandler __this = global::Java.Lang.Object.GetObject<global::Com.Github.Alnerex.Simplertmp.RtmpHandler> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            __this.NotifyRtmpAudioStreaming ();
        }

        /// <summary>
        /// Cached ID for the "()V" method; no argument array is needed, so the JNI call overloads
        /// without JValue are used below.
        /// </summary>
        static IntPtr id_notifyRtmpAudioStreaming;
        [global::Android.Runtime.Register ("notifyRtmpAudioStreaming", "()V", "GetNotifyRtmpAudioStreamingHandler")]
        public virtual unsafe void NotifyRtmpAudioStreaming ()
        {
            if (id_notifyRtmpAudioStreaming == IntPtr.Zero)
                id_notifyRtmpAudioStreaming = JNIEnv.GetMethodID (class_ref, "notifyRtmpAudioStreaming", "()V");
            try {

                // Same dispatch choice as the bitrate method: virtual for RtmpHandler itself,
                // nonvirtual through ThresholdClass for subclasses.
                if (GetType () == ThresholdType)
                    JNIEnv.CallVoidMethod  (Handle, id_notifyRtmpAudioStreaming);
                else
                    JNIEnv.CallNonvirtualVoidMethod  (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "notifyRtmpAudioStreaming", "()V"));
            } finally {
            }
        }

        /// <summary>
        /// Cached connector for the string-taking connected callback.
        /// </summary>
        static Delegate cb_notifyRtmpConnected_Ljava_lang_String_;
        /// <summary>
        /// The cast selects a delegate type for two pointers plus one object reference, matching
        /// n_NotifyRtmpConnected_Ljava_lang_String_.
        /// </summary>
        static Delegate GetNotifyRtmpConnected_Ljava_lang_String_Handler ()
        {
            if (cb_notifyRtmpConnected_Ljava_lang_String_ == null)
                cb_notifyRtmpConnected_Ljava_lang_String_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_V) n_NotifyRtmpConnected_Ljava_lang_String_);
            return cb_notifyRtmpConnected_Ljava_lang_String_;
        }

        /// <summary>
        /// The message arrives as a JNI string reference and is copied into a managed string before
        /// the override sees it.
        /// </summary>
        static void n_NotifyRtmpConnected_Ljava_lang_String_ (IntPtr jnienv, IntPtr native__this, IntPtr native_msg)
        {
            global::Com.Github.Alnerex.Simplertmp.RtmpHandler __this = global::Java.Lang.Object.GetObject<global::Com.Github.Alnerex.Simplertmp.RtmpHandler> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            // DoNotTransfer leaves the Java string reference with the caller, which frees it when
            // the native call returns.
            string msg = JNIEnv.GetString (native_msg, JniHandleOwnership.DoNotTransfer);
            __this.NotifyRtmpConnected (msg);
        }

        /// <summary>
        /// Static ID for notifyRtmpConnected, resolved against this class on the first call.
        /// </summary>
        static IntPtr id_notifyRtmpConnected_Ljava_lang_String_;
        [global::Android.Runtime.Register ("notifyRtmpConnected", "(Ljava/lang/String;)V", "GetNotifyRtmpConnected_Ljava_lang_String_Handler")]
        public virtual unsafe void NotifyRtmpConnected (string msg)
        {
            if (id_notifyRtmpConnected_Ljava_lang_String_ == IntPtr.Zero)
                id_notifyRtmpConnected_Ljava_lang_String_ = JNIEnv.GetMethodID (class_ref, "notifyRtmpConnected", "(Ljava/lang/String;)V");
            // NewString creates a local Java string reference owned by this method; local
            // references fill a limited per-frame table, so it is released in the finally block.
            IntPtr native_msg = JNIEnv.NewString (msg);
            try {
                JValue* __args = stackalloc JValue [1];
                __args [0] = new JValue (native_msg);
                // Dispatch by runtime type, as in the other notify methods, with the string
                // reference as the single argument.
                if (GetType () == ThresholdType)
                    JNIEnv.CallVoidMethod  (Handle, id_notifyRtmpConnected_Ljava_lang_String_, __args);
                else
                    JNIEnv.CallNonvirtualVoidMethod  (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "notifyRtmpConnected", "(Ljava/lang/String;)V"), __args);
            } finally {
                // Runs after either branch and also when the Java call throws, so each NewString
                // is matched by one DeleteLocalRef.
                JNIEnv.DeleteLocalRef (native_msg);
            }
        }

        /// <summary>
        /// Cached connector for the connecting callback, which also carries a string message.
        /// </summary>
        static Delegate cb_notifyRtmpConnecting_Ljava_lang_String_;
        /// <summary>
        /// Returns the same delegate on every call after the first, so the runtime binds one
        /// wrapper for all instances.
        /// </summary>
        static Delegate GetNotifyRtmpConnecting_Ljava_lang_String_Handler ()
        {
            if (cb_notifyRtmpConnecting_Ljava_lang_String_ == null)
                cb_notifyRtmpConnecting_Ljava_lang_String_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_V) n_NotifyRtmpConnecting_Ljava_lang_String_);
            return cb_notifyRtmpConnecting_Ljava_lang_String_;
        }

        /// <summary>
        /// Mirrors the connected callback: finds the peer, copies the Java string into a managed
        /// one, and calls the virtual method.
        /// </summary>
        static void n_NotifyRtmpConnecting_Ljava_lang_String_ (IntPtr jnienv, IntPtr native__this, IntPtr native_msg)
        {
            global::Com.Github.Alnerex.Simplertmp.RtmpHandler __this = global::Java.Lang.Object.GetObject<global::Com.Github.Alnerex.Simplertmp.RtmpHandler> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            // The Java string stays owned by the caller; only its characters are copied.
            string msg = JNIEnv.GetString (native_msg, JniHandleOwnership.DoNotTransfer);
            __this.NotifyRtmpConnecting (msg);
        }

        static IntPtr id_notifyRtmpConnecting_Ljava_lang_String_;
        [global::Android.Runtime.Register ("notifyRtmpConnecting", "(Ljava/lang/String;)V", "GetNotifyRtmpConnecting_Ljava_lang_String_Handler")]
        public virtual unsafe void NotifyRtmpConnecting (string msg)
        {
            // ID resolved once on the first call; later calls reuse it for every instance.
            if (id_notifyRtmpConnecting_Ljava_lang_String_ == IntPtr.Zero)
                id_notifyRtmpConnecting_Ljava_lang_String_ = JNIEnv.GetMethodID (class_ref, "notifyRtmpConnecting", "(Ljava/lang/String;)V");
            // Marshals msg the same way as NotifyRtmpConnected: a local Java string that the
            // finally block deletes.
            IntPtr native_msg = JNIEnv.NewString (msg);
            try {
                JValue* __args = stackalloc JValue [1];
                __args [0] = new JValue (native_msg);
                if (GetType () == ThresholdType)
                    JNIEnv.CallVoidMethod  (Handle, id_notifyRtmpConnecting_Ljava_lang_String_, __args);
                else
                    JNIEnv.CallNonvirtualVoidMethod  (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "notifyRtmpConnecting", "(Ljava/lang/String;)V"), __args);
            } finally {
                // Frees the local string whichever dispatch branch ran and even if the Java method
                // throws.
                JNIEnv.DeleteLocalRef (native_msg);
            }
        }

        /// <summary>
        /// Cached connector for the disconnected callback, which carries no data.
        /// </summary>
        static Delegate cb_notifyRtmpDisconnected;
        static Delegate GetNotifyRtmpDisconnectedHandler ()
        {
            if (cb_notifyRtmpDisconnected == null)
                cb_notifyRtmpDisconnected = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_V) n_NotifyRtmpDisconnected);
            return cb_notifyRtmpDisconnected;
        }

        /// <summary>
        /// Java-to-C# entry for disconnect; forwards to the virtual method on the managed peer.
        /// </summary>
        static void n_NotifyRtmpDisconnected (IntPtr jnienv, IntPtr native__this)
        {
            global::Com.Github.Alnerex.Simplertmp.RtmpHandler __this = global::Java.Lang.Object.GetObject<global::Com.Github.Alnerex.Simplertmp.RtmpHandler> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            __this.NotifyRtmpDisconnected ();
        }

        static IntPtr id_notifyRtmpDisconnected;
        [global::Android.Runtime.Register ("notifyRtmpDisconnected", "()V", "GetNotifyRtmpDisconnectedHandler")]
        public virtual unsafe void NotifyRtmpDisconnected ()
        {
            // Cached ID for the "()V" disconnected method.
            if (id_notifyRtmpDisconnected == IntPtr.Zero)
                id_notifyRtmpDisconnected = JNIEnv.GetMethodID (class_ref, "notifyRtmpDisconnected", "()V");
            try {

                // Virtual call for RtmpHandler itself, nonvirtual through ThresholdClass for
                // subclasses, so an override calling base does not loop.
                if (GetType () == ThresholdType)
                    JNIEnv.CallVoidMethod  (Handle, id_notifyRtmpDisconnected);
                else
                    JNIEnv.CallNonvirtualVoidMethod  (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "notifyRtmpDisconnected", "()V"));
            } finally {
            }
        }

        /// <summary>
        /// Cached connector for the IOException callback.
        /// </summary>
        static Delegate cb_notifyRtmpIOException_Ljava_io_IOException_;
        static Delegate GetNotifyRtmpIOException_Ljava_io_IOException_Handler ()
        {
            if (cb_notifyRtmpIOException_Ljava_io_IOException_ == null)
                cb_notifyRtmpIOException_Ljava_io_IOException_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_V) n_NotifyRtmpIOException_Ljava_io_IOException_);
            return cb_notifyRtmpIOException_Ljava_io_IOException_;
        }

        /// <summary>
        /// The exception arrives as a JNI reference and is turned into a managed
        /// Java.IO.IOException before the virtual method is called.
        /// </summary>
        static void n_NotifyRtmpIOException_Ljava_io_IOException_ (IntPtr jnienv, IntPtr native__this, IntPtr native_e)
        {
            global::Com.Github.Alnerex.Simplertmp.RtmpHandler __this = global::Java.Lang.Object.GetObject<global::Com.Github.Alnerex.Simplertmp.RtmpHandler> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            // GetObject returns the managed peer for the Java exception, creating a wrapper if
            // none exists, without taking over the caller's reference.
            global::Java.IO.IOException e = global::Java.Lang.Object.GetObject<global::Java.IO.IOException> (native_e, JniHandleOwnership.DoNotTransfer);
            __this.NotifyRtmpIOException (e);
        }

        static IntPtr id_notifyRtmpIOException_Ljava_io_IOException_;
        [global::Android.Runtime.Register ("notifyRtmpIOException", "(Ljava/io/IOException;)V", "GetNotifyRtmpIOException_Ljava_io_IOException_Handler")]
        public virtual unsafe void NotifyRtmpIOException (global::Java.IO.IOException e)
        {
            // ID for the IOException-taking Java method, resolved once against this class.
            if (id_notifyRtmpIOException_Ljava_io_IOException_ == IntPtr.Zero)
                id_notifyRtmpIOException_Ljava_io_IOException_ = JNIEnv.GetMethodID (class_ref, "notifyRtmpIOException", "(Ljava/io/IOException;)V");
            try {
                JValue* __args = stackalloc JValue [1];
                // JValue stores the exception's JNI handle, so the Java method receives the same
                // Java object the C# wrapper stands for.
                __args [0] = new JValue (e);
                if (GetType () == ThresholdType)
                    JNIEnv.CallVoidMethod  (Handle, id_notifyRtmpIOException_Ljava_io_IOException_, __args);
                else
                    JNIEnv.CallNonvirtualVoidMethod  (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "notifyRtmpIOException", "(Ljava/io/IOException;)V"), __args);
            } finally {
                // Keeps e alive until the JNI call returns, since only its handle was placed in
                // __args.
                GC.KeepAlive (e);
            }
        }

        /// <summary>
        /// Cached connector for the IllegalArgumentException callback.
        /// </summary>
        static Delegate cb_notifyRtmpIllegalArgumentException_Ljava_lang_IllegalArgumentException_;
        static Delegate GetNotifyRtmpIllegalArgumentException_Ljava_lang_IllegalArgumentException_Handler ()
        {
            if (cb_notifyRtmpIllegalArgumentException_Ljava_lang_IllegalArgumentException_ == null)
                cb_notifyRtmpIllegalArgumentException_Ljava_lang_IllegalArgumentException_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_V) n_NotifyRtmpIllegalArgumentException_Ljava_lang_IllegalArgumentException_);
            return cb_notifyRtmpIllegalArgumentException_Ljava_lang_IllegalArgumentException_;
        }

        /// <summary>
        /// Finds the managed handler and a managed wrapper for the exception, then calls the
        /// virtual method.
        /// </summary>
        static void n_NotifyRtmpIllegalArgumentException_Ljava_lang_IllegalArgumentException_ (IntPtr jnienv, IntPtr native__this, IntPtr native_e)
        {
            global::Com.Github.Alnerex.Simplertmp.RtmpHandler __this = global::Java.Lang.Object.GetObject<global::Com.Github.Alnerex.Simplertmp.RtmpHandler> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            // Wraps the incoming Java exception as Java.Lang.IllegalArgumentException; the caller
            // keeps ownership of the reference.
            global::Java.Lang.IllegalArgumentException e = global::Java.Lang.Object.GetObject<global::Java.Lang.IllegalArgumentException> (native_e, JniHandleOwnership.DoNotTransfer);
            __this.NotifyRtmpIllegalArgumentException (e);
        }

        static IntPtr id_notifyRtmpIllegalArgumentException_Ljava_lang_IllegalArgumentException_;
        [global::Android.Runtime.Register ("notifyRtmpIllegalArgumentException", "(Ljava/lang/IllegalArgumentException;)V", "GetNotifyRtmpIllegalArgumentException_Ljava_lang_IllegalArgumentException_Handler")]
        public virtual unsafe void NotifyRtmpIllegalArgumentException (global::Java.Lang.IllegalArgumentException e)
        {
            // ID for this exception-taking method, resolved once with the full exception type in
            // the signature.
            if (id_notifyRtmpIllegalArgumentException_Ljava_lang_IllegalArgumentException_ == IntPtr.Zero)
                id_notifyRtmpIllegalArgumentException_Ljava_lang_IllegalArgumentException_ = JNIEnv.GetMethodID (class_ref, "notifyRtmpIllegalArgumentException", "(Ljava/lang/IllegalArgumentException;)V");
            try {
                JValue* __args = stackalloc JValue [1];
                // The exception is passed by handle, the same way as in the IOException method.
                __args [0] = new JValue (e);
                if (GetType () == ThresholdType)
                    JNIEnv.CallVoidMethod  (Handle, id_notifyRtmpIllegalArgumentException_Ljava_lang_IllegalArgumentException_, __args);
                else
                    JNIEnv.CallNonvirtualVoidMethod  (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "notifyRtmpIllegalArgumentException", "(Ljava/lang/IllegalArgumentException;)V"), __args);
            } finally {
                // Prevents the wrapper from being collected while Java still uses the handle in
                // __args.
                GC.KeepAlive (e);
            }
        }

        /// <summary>
        /// Cached connector for the IllegalStateException callback.
        /// </summary>
        static Delegate cb_notifyRtmpIllegalStateException_Ljava_lang_IllegalStateException_;
        static Delegate GetNotifyRtmpIllegalStateException_Ljava_lang_IllegalStateException_Handler ()
        {
            if (cb_notifyRtmpIllegalStateException_Ljava_lang_IllegalStateException_ == null)
                cb_notifyRtmpIllegalStateException_Ljava_lang_IllegalStateException_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_V) n_NotifyRtmpIllegalStateException_Ljava_lang_IllegalStateException_);
            return cb_notifyRtmpIllegalStateException_Ljava_lang_IllegalStateException_;
        }

        /// <summary>
        /// Java-to-C# entry for IllegalStateException, same shape as the other exception callbacks.
        /// </summary>
        static void n_NotifyRtmpIllegalStateException_Ljava_lang_IllegalStateException_ (IntPtr jnienv, IntPtr native__this, IntPtr native_e)
        {
            global::Com.Github.Alnerex.Simplertmp.RtmpHandler __this = global::Java.Lang.Object.GetObject<global::Com.Github.Alnerex.Simplertmp.RtmpHandler> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            // Peer lookup for the exception object, leaving the JNI reference with the caller.
            global::Java.Lang.IllegalStateException e = global::Java.Lang.Object.GetObject<global::Java.Lang.IllegalStateException> (native_e, JniHandleOwnership.DoNotTransfer);
            __this.NotifyRtmpIllegalStateException (e);
        }

        static IntPtr id_notifyRtmpIllegalStateException_Ljava_lang_IllegalStateException_;
        [global::Android.Runtime.Register ("notifyRtmpIllegalStateException", "(Ljava/lang/IllegalStateException;)V", "GetNotifyRtmpIllegalStateException_Ljava_lang_IllegalStateException_Handler")]
        public virtual unsafe void NotifyRtmpIllegalStateException (global::Java.Lang.IllegalStateException e)
        {
            // Signature names java/lang/IllegalStateException, so the ID matches only that
            // overload.
            if (id_notifyRtmpIllegalStateException_Ljava_lang_IllegalStateException_ == IntPtr.Zero)
                id_notifyRtmpIllegalStateException_Ljava_lang_IllegalStateException_ = JNIEnv.GetMethodID (class_ref, "notifyRtmpIllegalStateException", "(Ljava/lang/IllegalStateException;)V");
            try {
                JValue* __args = stackalloc JValue [1];
                // Single argument slot holding the exception's handle.
                __args [0] = new JValue (e);
                if (GetType () == ThresholdType)
                    JNIEnv.CallVoidMethod  (Handle, id_notifyRtmpIllegalStateException_Ljava_lang_IllegalStateException_, __args);
                else
                    JNIEnv.CallNonvirtualVoidMethod  (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "notifyRtmpIllegalStateException", "(Ljava/lang/IllegalStateException;)V"), __args);
            } finally {
                // Keeps e reachable until the Java call has finished with it.
                GC.KeepAlive (e);
            }
        }

        /// <summary>
        /// Cached connector for the SocketException callback.
        /// </summary>
        static Delegate cb_notifyRtmpSocketException_Ljava_net_SocketException_;
        static Delegate GetNotifyRtmpSocketException_Ljava_net_SocketException_Handler ()
        {
            if (cb_notifyRtmpSocketException_Ljava_net_SocketException_ == null)
                cb_notifyRtmpSocketException_Ljava_net_SocketException_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_V) n_NotifyRtmpSocketException_Ljava_net_SocketException_);
            return cb_notifyRtmpSocketException_Ljava_net_SocketException_;
        }

        /// <summary>
        /// Java-to-C# entry for socket failures: peer lookup, exception wrapping, then the virtual
        /// call.
        /// </summary>
        static void n_NotifyRtmpSocketException_Ljava_net_SocketException_ (IntPtr jnienv, IntPtr native__this, IntPtr native_e)
        {
            global::Com.Github.Alnerex.Simplertmp.RtmpHandler __this = global::Java.Lang.Object.GetObject<global::Com.Github.Alnerex.Simplertmp.RtmpHandler> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            // Wraps the Java SocketException in its managed type without taking the caller's
            // reference.
            global::Java.Net.SocketException e = global::Java.Lang.Object.GetObject<global::Java.Net.SocketException> (native_e, JniHandleOwnership.DoNotTransfer);
            __this.NotifyRtmpSocketException (e);
        }

        static IntPtr id_notifyRtmpSocketException_Ljava_net_SocketException_;
        [global::Android.Runtime.Register ("notifyRtmpSocketException", "(Ljava/net/SocketException;)V", "GetNotifyRtmpSocketException_Ljava_net_SocketException_Handler")]
        public virtual unsafe void NotifyRtmpSocketException (global::Java.Net.SocketException e)
        {
            // ID for notifyRtmpSocketException, resolved once against this class.
            if (id_notifyRtmpSocketException_Ljava_net_SocketException_ == IntPtr.Zero)
                id_notifyRtmpSocketException_Ljava_net_SocketException_ = JNIEnv.GetMethodID (class_ref, "notifyRtmpSocketException", "(Ljava/net/SocketException;)V");
            try {
                JValue* __args = stackalloc JValue [1];
                // The SocketException travels to Java by handle.
                __args [0] = new JValue (e);
                if (GetType () == ThresholdType)
                    JNIEnv.CallVoidMethod  (Handle, id_notifyRtmpSocketException_Ljava_net_SocketException_, __args);
                else
                    JNIEnv.CallNonvirtualVoidMethod  (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "notifyRtmpSocketException", "(Ljava/net/SocketException;)V"), __args);
            } finally {
                // Holds e alive across the JNI call, as in the other exception methods.
                GC.KeepAlive (e);
            }
        }

        /// <summary>
        /// Cached connector for the stopped callback, which carries no data.
        /// </summary>
        static Delegate cb_notifyRtmpStopped;
        static Delegate GetNotifyRtmpStoppedHandler ()
        {
            if (cb_notifyRtmpStopped == null)
                cb_notifyRtmpStopped = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_V) n_NotifyRtmpStopped);
            return cb_notifyRtmpStopped;
        }

        /// <summary>
        /// Java-to-C# entry for stop; forwards to the virtual method on the peer.
        /// </summary>
        static void n_NotifyRtmpStopped (IntPtr jnienv, IntPtr native__this)
        {
            global::Com.Github.Alnerex.Simplertmp.RtmpHandler __this = global::Java.Lang.Object.GetObject<global::Com.Github.Alnerex.Simplertmp.RtmpHandler> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            __this.NotifyRtmpStopped ();
        }

        static IntPtr id_notifyRtmpStopped;
        [global::Android.Runtime.Register ("notifyRtmpStopped", "()V", "GetNotifyRtmpStoppedHandler")]
        public virtual unsafe void NotifyRtmpStopped ()
        {
            // Cached ID for the "()V" stopped method.
            if (id_notifyRtmpStopped == IntPtr.Zero)
                id_notifyRtmpStopped = JNIEnv.GetMethodID (class_ref, "notifyRtmpStopped", "()V");
            try {

                // Dispatch by runtime type, with no argument array.
                if (GetType () == ThresholdType)
                    JNIEnv.CallVoidMethod  (Handle, id_notifyRtmpStopped);
                else
                    JNIEnv.CallNonvirtualVoidMethod  (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "notifyRtmpStopped", "()V"));
            } finally {
            }
        }

        /// <summary>
        /// Cached connector for the video-bitrate callback, which carries a double.
        /// </summary>
        static Delegate cb_notifyRtmpVideoBitrateChanged_D;
        static Delegate GetNotifyRtmpVideoBitrateChanged_DHandler ()
        {
            if (cb_notifyRtmpVideoBitrateChanged_D == null)
                cb_notifyRtmpVideoBitrateChanged_D = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPD_V) n_NotifyRtmpVideoBitrateChanged_D);
            return cb_notifyRtmpVideoBitrateChanged_D;
        }

        /// <summary>
        /// Java-to-C# entry: forwards the video bitrate to the virtual method on the managed peer.
        /// </summary>
        static void n_NotifyRtmpVideoBitrateChanged_D (IntPtr jnienv, IntPtr native__this, double bitrate)
        {
            global::Com.Github.Alnerex.Simplertmp.RtmpHandler __this = global::Java.Lang.Object.GetObject<global::Com.Github.Alnerex.Simplertmp.RtmpHandler> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            __this.NotifyRtmpVideoBitrateChanged (bitrate);
        }

        static IntPtr id_notifyRtmpVideoBitrateChanged_D;
        [global::Android.Runtime.Register ("notifyRtmpVideoBitrateChanged", "(D)V", "GetNotifyRtmpVideoBitrateChanged_DHandler")]
        public virtual unsafe void NotifyRtmpVideoBitrateChanged (double bitrate)
        {
            // ID for the "(D)V" video-bitrate method, resolved once.
            if (id_notifyRtmpVideoBitrateChanged_D == IntPtr.Zero)
                id_notifyRtmpVideoBitrateChanged_D = JNIEnv.GetMethodID (class_ref, "notifyRtmpVideoBitrateChanged", "(D)V");
            try {
                JValue* __args = stackalloc JValue [1];
                // The double is copied into the JValue by value, so no KeepAlive is needed.
                __args [0] = new JValue (bitrate);
                if (GetType () == ThresholdType)
                    JNIEnv.CallVoidMethod  (Handle, id_notifyRtmpVideoBitrateChanged_D, __args);
                else
                    JNIEnv.CallNonvirtualVoidMethod  (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "notifyRtmpVideoBitrateChanged", "(D)V"), __args);
            } finally {
            }
        }

        /// <summary>
        /// Cached connector for the frame-rate callback, which carries a double.
        /// </summary>
        static Delegate cb_notifyRtmpVideoFpsChanged_D;
        static Delegate GetNotifyRtmpVideoFpsChanged_DHandler ()
        {
            if (cb_notifyRtmpVideoFpsChanged_D == null)
                cb_notifyRtmpVideoFpsChanged_D = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPD_V) n_NotifyRtmpVideoFpsChanged_D);
            return cb_notifyRtmpVideoFpsChanged_D;
        }

        /// <summary>
        /// Java-to-C# entry: forwards fps to the virtual method so a subclass override receives it.
        /// </summary>
        static void n_NotifyRtmpVideoFpsChanged_D (IntPtr jnienv, IntPtr native__this, double fps)
        {
            global::Com.Github.Alnerex.Simplertmp.RtmpHandler __this = global::Java.Lang.Object.GetObject<global::Com.Github.Alnerex.Simplertmp.RtmpHandler> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            __this.NotifyRtmpVideoFpsChanged (fps);
        }

        static IntPtr id_notifyRtmpVideoFpsChanged_D;
        [global::Android.Runtime.Register ("notifyRtmpVideoFpsChanged", "(D)V", "GetNotifyRtmpVideoFpsChanged_DHandler")]
        public virtual unsafe void NotifyRtmpVideoFpsChanged (double fps)
        {
            // ID for the "(D)V" frame-rate method, resolved once.
            if (id_notifyRtmpVideoFpsChanged_D == IntPtr.Zero)
                id_notifyRtmpVideoFpsChanged_D = JNIEnv.GetMethodID (class_ref, "notifyRtmpVideoFpsChanged", "(D)V");
            try {
                JValue* __args = stackalloc JValue [1];
                // Passed by value, like the bitrate methods.
                __args [0] = new JValue (fps);
                if (GetType () == ThresholdType)
                    JNIEnv.CallVoidMethod  (Handle, id_notifyRtmpVideoFpsChanged_D, __args);
                else
                    JNIEnv.CallNonvirtualVoidMethod  (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "notifyRtmpVideoFpsChanged", "(D)V"), __args);
            } finally {
            }
        }

        /// <summary>
        /// Cached connector for the video-streaming callback, which carries no data.
        /// </summary>
        static Delegate cb_notifyRtmpVideoStreaming;
        static Delegate GetNotifyRtmpVideoStreamingHandler ()
        {
            if (cb_notifyRtmpVideoStreaming == null)
                cb_notifyRtmpVideoStreaming = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_V) n_NotifyRtmpVideoStreaming);
            return cb_notifyRtmpVideoStreaming;
        }

        /// <summary>
        /// Java-to-C# entry for video streaming; peer lookup then the virtual call.
        /// </summary>
        static void n_NotifyRtmpVideoStreaming (IntPtr jnienv, IntPtr native__this)
        {
            global::Com.Github.Alnerex.Simplertmp.RtmpHandler __this = global::Java.Lang.Object.GetObject<global::Com.Github.Alnerex.Simplertmp.RtmpHandler> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            __this.NotifyRtmpVideoStreaming ();
        }

        static IntPtr id_notifyRtmpVideoStreaming;
        [global::Android.Runtime.Register ("notifyRtmpVideoStreaming", "()V", "GetNotifyRtmpVideoStreamingHandler")]
        public virtual unsafe void NotifyRtmpVideoStreaming ()
        {
            // Cached ID for the "()V" video-streaming method.
            if (id_notifyRtmpVideoStreaming == IntPtr.Zero)
                id_notifyRtmpVideoStreaming = JNIEnv.GetMethodID (class_ref, "notifyRtmpVideoStreaming", "()V");
            try {

                // Virtual or nonvirtual by runtime type, same rule as every other notify method
                // here.
                if (GetType () == ThresholdType)
                    JNIEnv.CallVoidMethod  (Handle, id_notifyRtmpVideoStreaming);
                else
                    JNIEnv.CallNonvirtualVoidMethod  (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "notifyRtmpVideoStreaming", "()V"));
            } finally {
            }
        }

        /// <summary>
        /// Registered under the listener interface's Java name without a callable wrapper; it
        /// stands in for a Java object that implements RtmpListener but has no C# peer, so C# can
        /// call it through IRtmpListener.
        /// </summary>
        [global::Android.Runtime.Register ("com/github/alnerex/simplertmp/RtmpHandler$RtmpListener", DoNotGenerateAcw=true)]
        internal class IRtmpListenerInvoker : global::Java.Lang.Object, global::Com.Github.Alnerex.Simplertmp.RtmpHandler.IRtmpListener {
            /// <summary>
            /// Global reference to the wrapped object's own runtime class, not to the interface;
            /// method IDs are resolved against it.
            /// </summary>
            IntPtr class_ref;

            /// <summary>
            /// Interface class reference, resolved once during type initialization and used only by
            /// Validate.
            /// </summary>
            static IntPtr java_class_ref = JNIEnv.FindClass ("com/github/alnerex/simplertmp/RtmpHandler$RtmpListener");

            /// <summary>
            /// Points the base type at the wrapped object's runtime class.
            /// </summary>
            protected override IntPtr ThresholdClass {
                get { return class_ref; }
            }

            protected override global::System.Type ThresholdType {
                get { return typeof (IRtmpListenerInvoker); }
            }

            /// <summary>
            /// Hides the inherited GetObject with an interface-typed result, returning an existing
            /// peer or a new wrapper for handle.
            /// </summary>
            public static new global::Com.Github.Alnerex.Simplertmp.RtmpHandler.IRtmpListener GetObject (IntPtr handle, JniHandleOwnership transfer)
            {
                return global::Java.Lang.Object.GetObject<global::Com.Github.Alnerex.Simplertmp.RtmpHandler.IRtmpListener> (handle, transfer);
            }

            /// <summary>
            /// Runs inside the base constructor call, before the handle is taken, so a Java object
            /// that does not implement RtmpListener fails with InvalidCastException naming both
            /// types instead of failing later at a method call.
            /// </summary>
            static IntPtr Validate (IntPtr handle)
            {
                if (!JNIEnv.IsInstanceOf (handle, java_class_ref))
                    throw new InvalidCastException (string.Format ("Unable to convert instance of type '{0}' to type '{1}'.",
                                JNIEnv.GetClassNameFromInstance (handle), "com.github.alnerex.simplertmp.RtmpHandler.RtmpListener"));
                return handle;
            }

            /// <summary>
            /// Releases the global class reference before base disposal; zeroing it makes a
            /// repeated Dispose skip the delete.
            /// </summary>
            protected override void Dispose (bool disposing)
            {
                if (this.class_ref != IntPtr.Zero)
                    JNIEnv.DeleteGlobalRef (this.class_ref);
                this.class_ref = IntPtr.Zero;
                base.Dispose (disposing);
            }

            /// <summary>
            /// GetObjectClass returns a local reference valid only in the current native frame, so
            /// it is promoted to a global reference held for the invoker's lifetime and the local
            /// one is freed at once.
            /// </summary>
            public IRtmpListenerInvoker (IntPtr handle, JniHandleOwnership transfer) : base (Validate (handle), transfer)
            {
                IntPtr local_ref = JNIEnv.GetObjectClass (Handle);
                this.class_ref = JNIEnv.NewGlobalRef (local_ref);
                JNIEnv.DeleteLocalRef (local_ref);
            }

            /// <summary>
            /// Connector for onRtmpAudioBitrateChanged; the interface's Register attributes name
            /// connectors on this type, so the runtime comes here for C# classes that implement
            /// IRtmpListener.
            /// </summary>
            static Delegate cb_onRtmpAudioBitrateChanged_D;
            static Delegate GetOnRtmpAudioBitrateChanged_DHandler ()
            {
                if (cb_onRtmpAudioBitrateChanged_D == null)
                    cb_onRtmpAudioBitrateChanged_D = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPD_V) n_OnRtmpAudioBitrateChanged_D);
                return cb_onRtmpAudioBitrateChanged_D;
            }

            /// <summary>
            /// Java-to-C# entry: finds the C# IRtmpListener behind native__this and forwards p0 to
            /// its method.
            /// </summary>
            static void n_OnRtmpAudioBitrateChanged_D (IntPtr jnienv, IntPtr native__this, double p0)
            {
                global::Com.Github.Alnerex.Simplertmp.RtmpHandler.IRtmpListener __this = global::Java.Lang.Object.GetObject<global::Com.Github.Alnerex.Simplertmp.RtmpHandler.IRtmpListener> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
                __this.OnRtmpAudioBitrateChanged (p0);
            }

            /// <summary>
            /// Per-instance ID, because class_ref is the wrapped object's own class and can differ
            /// between invokers.
            /// </summary>
            IntPtr id_onRtmpAudioBitrateChanged_D;
            /// <summary>
            /// Always a virtual call: the target is a Java implementation, so its own version of
            /// the interface method runs.
            /// </summary>
            public unsafe void OnRtmpAudioBitrateChanged (double p0)
            {
                if (id_onRtmpAudioBitrateChanged_D == IntPtr.Zero)
                    id_onRtmpAudioBitrateChanged_D = JNIEnv.GetMethodID (class_ref, "onRtmpAudioBitrateChanged", "(D)V");
                JValue* __args = stackalloc JValue [1];
                __args [0] = new JValue (p0);
                JNIEnv.CallVoidMethod (Handle, id_onRtmpAudioBitrateChanged_D, __args);
            }

            /// <summary>
            /// Connector for onRtmpAudioStreaming on C# listener implementations.
            /// </summary>
            static Delegate cb_onRtmpAudioStreaming;
            static Delegate GetOnRtmpAudioStreamingHandler ()
            {
                if (cb_onRtmpAudioStreaming == null)
                    cb_onRtmpAudioStreaming = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_V) n_OnRtmpAudioStreaming);
                return cb_onRtmpAudioStreaming;
            }

            /// <summary>
            /// Forwards the no-argument audio-streaming callback to the managed listener.
            /// </summary>
            static void n_OnRtmpAudioStreaming (IntPtr jnienv, IntPtr native__this)
            {
                global::Com.Github.Alnerex.Simplertmp.RtmpHandler.IRtmpListener __this = global::Java.Lang.Object.GetObject<global::Com.Github.Alnerex.Simplertmp.RtmpHandler.IRtmpListener> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
                __this.OnRtmpAudioStreaming ();
            }

            /// <summary>
            /// Per-instance ID for the "()V" audio-streaming method.
            /// </summary>
            IntPtr id_onRtmpAudioStreaming;
            public void OnRtmpAudioStreaming ()
            {
                if (id_onRtmpAudioStreaming == IntPtr.Zero)
                    id_onRtmpAudioStreaming = JNIEnv.GetMethodID (class_ref, "onRtmpAudioStreaming", "()V");
                JNIEnv.CallVoidMethod (Handle, id_onRtmpAudioStreaming);
            }

            /// <summary>
            /// Connector for the string-carrying onRtmpConnected callback.
            /// </summary>
            static Delegate cb_onRtmpConnected_Ljava_lang_String_;
            static Delegate GetOnRtmpConnected_Ljava_lang_String_Handler ()
            {
                if (cb_onRtmpConnected_Ljava_lang_String_ == null)
                    cb_onRtmpConnected_Ljava_lang_String_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_V) n_OnRtmpConnected_Ljava_lang_String_);
                return cb_onRtmpConnected_Ljava_lang_String_;
            }

            /// <summary>
            /// Copies the Java string into a managed string before calling the C# listener.
            /// </summary>
            static void n_OnRtmpConnected_Ljava_lang_String_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
            {
                global::Com.Github.Alnerex.Simplertmp.RtmpHandler.IRtmpListener __this = global::Java.Lang.Object.GetObject<global::Com.Github.Alnerex.Simplertmp.RtmpHandler.IRtmpListener> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
                string p0 = JNIEnv.GetString (native_p0, JniHandleOwnership.DoNotTransfer);
                __this.OnRtmpConnected (p0);
            }

            /// <summary>
            /// Per-instance ID for onRtmpConnected, resolved against the wrapped object's class.
            /// </summary>
            IntPtr id_onRtmpConnected_Ljava_lang_String_;
            public unsafe void OnRtmpConnected (string p0)
            {
                if (id_onRtmpConnected_Ljava_lang_String_ == IntPtr.Zero)
                    id_onRtmpConnected_Ljava_lang_String_ = JNIEnv.GetMethodID (class_ref, "onRtmpConnected", "(Ljava/lang/String;)V");
                // Creates a local Java string for the call; it is deleted right after
                // CallVoidMethod returns.
                IntPtr native_p0 = JNIEnv.NewString (p0);
                JValue* __args = stackalloc JValue [1];
                __args [0] = new JValue (native_p0);
                JNIEnv.CallVoidMethod (Handle, id_onRtmpConnected_Ljava_lang_String_, __args);
                JNIEnv.DeleteLocalRef (native_p0);
            }

            /// <summary>
            /// Connector for the string-carrying onRtmpConnecting callback.
            /// </summary>
            static Delegate cb_onRtmpConnecting_Ljava_lang_String_;
            static Delegate GetOnRtmpConnecting_Ljava_lang_String_Handler ()
            {
                if (cb_onRtmpConnecting_Ljava_lang_String_ == null)
                    cb_onRtmpConnecting_Ljava_lang_String_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_V) n_OnRtmpConnecting_Ljava_lang_String_);
                return cb_onRtmpConnecting_Ljava_lang_String_;
            }

            /// <summary>
            /// Same shape as the connected entry: peer lookup, string copy, interface call.
            /// </summary>
            static void n_OnRtmpConnecting_Ljava_lang_String_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
            {
                global::Com.Github.Alnerex.Simplertmp.RtmpHandler.IRtmpListener __this = global::Java.Lang.Object.GetObject<global::Com.Github.Alnerex.Simplertmp.RtmpHandler.IRtmpListener> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
                string p0 = JNIEnv.GetString (native_p0, JniHandleOwnership.DoNotTransfer);
                __this.OnRtmpConnecting (p0);
            }

            /// <summary>
            /// Per-instance ID for onRtmpConnecting.
            /// </summary>
            IntPtr id_onRtmpConnecting_Ljava_lang_String_;
            public unsafe void OnRtmpConnecting (string p0)
            {
                if (id_onRtmpConnecting_Ljava_lang_String_ == IntPtr.Zero)
                    id_onRtmpConnecting_Ljava_lang_String_ = JNIEnv.GetMethodID (class_ref, "onRtmpConnecting", "(Ljava/lang/String;)V");
                // Local Java string created for the call and deleted immediately after it.
                IntPtr native_p0 = JNIEnv.NewString (p0);
                JValue* __args = stackalloc JValue [1];
                __args [0] = new JValue (native_p0);
                JNIEnv.CallVoidMethod (Handle, id_onRtmpConnecting_Ljava_lang_String_, __args);
                JNIEnv.DeleteLocalRef (native_p0);
            }

            /// <summary>
            /// Connector for onRtmpDisconnected on C# listener implementations.
            /// </summary>
            static Delegate cb_onRtmpDisconnected;
            static Delegate GetOnRtmpDisconnectedHandler ()
            {
                if (cb_onRtmpDisconnected == null)
                    cb_onRtmpDisconnected = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_V) n_OnRtmpDisconnected);
                return cb_onRtmpDisconnected;
            }

            /// <summary>
            /// Forwards the disconnect callback to the managed listener.
            /// </summary>
            static void n_OnRtmpDisconnected (IntPtr jnienv, IntPtr native__this)
            {
                global::Com.Github.Alnerex.Simplertmp.RtmpHandler.IRtmpListener __this = global::Java.Lang.Object.GetObject<global::Com.Github.Alnerex.Simplertmp.RtmpHandler.IRtmpListener> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
                __this.OnRtmpDisconnected ();
            }

            /// <summary>
            /// Per-instance ID for the "()V" disconnected method.
            /// </summary>
            IntPtr id_onRtmpDisconnected;
            public void OnRtmpDisconnected ()
            {
                if (id_onRtmpDisconnected == IntPtr.Zero)
                    id_onRtmpDisconnected = JNIEnv.GetMethodID (class_ref, "onRtmpDisconnected", "()V");
                JNIEnv.CallVoidMethod (Handle, id_onRtmpDisconnected);
            }

            /// <summary>
            /// Connector for the IOException-carrying listener callback.
            /// </summary>
            static Delegate cb_onRtmpIOException_Ljava_io_IOException_;
            static Delegate GetOnRtmpIOException_Ljava_io_IOException_Handler ()
            {
                if (cb_onRtmpIOException_Ljava_io_IOException_ == null)
                    cb_onRtmpIOException_Ljava_io_IOException_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_V) n_OnRtmpIOException_Ljava_io_IOException_);
                return cb_onRtmpIOException_Ljava_io_IOException_;
            }

            /// <summary>
            /// Wraps the Java exception in its managed type and passes it to the C# listener.
            /// </summary>
            static void n_OnRtmpIOException_Ljava_io_IOException_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
            {
                global::Com.Github.Alnerex.Simplertmp.RtmpHandler.IRtmpListener __this = global::Java.Lang.Object.GetObject<global::Com.Github.Alnerex.Simplertmp.RtmpHandler.IRtmpListener> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
                global::Java.IO.IOException p0 = global::Java.Lang.Object.GetObject<global::Java.IO.IOException> (native_p0, JniHandleOwnership.DoNotTransfer);
                __this.OnRtmpIOException (p0);
            }

            /// <summary>
            /// Per-instance ID for onRtmpIOException.
            /// </summary>
            IntPtr id_onRtmpIOException_Ljava_io_IOException_;
            public unsafe void OnRtmpIOException (global::Java.IO.IOException p0)
            {
                if (id_onRtmpIOException_Ljava_io_IOException_ == IntPtr.Zero)
                    id_onRtmpIOException_Ljava_io_IOException_ = JNIEnv.GetMethodID (class_ref, "onRtmpIOException", "(Ljava/io/IOException;)V");
                JValue* __args = stackalloc JValue [1];
                // The exception is passed to Java by its JNI handle.
                __args [0] = new JValue (p0);
                JNIEnv.CallVoidMethod (Handle, id_onRtmpIOException_Ljava_io_IOException_, __args);
            }

            /// <summary>
            /// Connector for the IllegalArgumentException-carrying listener callback.
            /// </summary>
            static Delegate cb_onRtmpIllegalArgumentException_Ljava_lang_IllegalArgumentException_;
            static Delegate GetOnRtmpIllegalArgumentException_Ljava_lang_IllegalArgumentException_Handler ()
            {
                if (cb_onRtmpIllegalArgumentException_Ljava_lang_IllegalArgumentException_ == null)
                    cb_onRtmpIllegalArgumentException_Ljava_lang_IllegalArgumentException_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_V) n_OnRtmpIllegalArgumentException_Ljava_lang_IllegalArgumentException_);
                return cb_onRtmpIllegalArgumentException_Ljava_lang_IllegalArgumentException_;
            }

            /// <summary>
            /// Peer lookup for both the listener and the exception, then the interface call.
            /// </summary>
            static void n_OnRtmpIllegalArgumentException_Ljava_lang_IllegalArgumentException_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
            {
                global::Com.Github.Alnerex.Simplertmp.RtmpHandler.IRtmpListener __this = global::Java.Lang.Object.GetObject<global::Com.Github.Alnerex.Simplertmp.RtmpHandler.IRtmpListener> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
                global::Java.Lang.IllegalArgumentException p0 = global::Java.Lang.Object.GetObject<global::Java.Lang.IllegalArgumentException> (native_p0, JniHandleOwnership.DoNotTransfer);
                __this.OnRtmpIllegalArgumentException (p0);
            }

            /// <summary>
            /// Per-instance ID for onRtmpIllegalArgumentException.
            /// </summary>
            IntPtr id_onRtmpIllegalArgumentException_Ljava_lang_IllegalArgumentException_;
            public unsafe void OnRtmpIllegalArgumentException (global::Java.Lang.IllegalArgumentException p0)
            {
                if (id_onRtmpIllegalArgumentException_Ljava_lang_IllegalArgumentException_ == IntPtr.Zero)
                    id_onRtmpIllegalArgumentException_Ljava_lang_IllegalArgumentException_ = JNIEnv.GetMethodID (class_ref, "onRtmpIllegalArgumentException", "(Ljava/lang/IllegalArgumentException;)V");
                JValue* __args = stackalloc JValue [1];
                __args [0] = new JValue (p0);
                JNIEnv.CallVoidMethod (Handle, id_onRtmpIllegalArgumentException_Ljava_lang_IllegalArgumentException_, __args);
            }

            /// <summary>
            /// Connector for the IllegalStateException-carrying listener callback.
            /// </summary>
            static Delegate cb_onRtmpIllegalStateException_Ljava_lang_IllegalStateException_;
            static Delegate GetOnRtmpIllegalStateException_Ljava_lang_IllegalStateException_Handler ()
            {
                if (cb_onRtmpIllegalStateException_Ljava_lang_IllegalStateException_ == null)
                    cb_onRtmpIllegalStateException_Ljava_lang_IllegalStateException_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_V) n_OnRtmpIllegalStateException_Ljava_lang_IllegalStateException_);
                return cb_onRtmpIllegalStateException_Ljava_lang_IllegalStateException_;
            }

            /// <summary>
            /// Forwards the wrapped IllegalStateException to the C# listener.
            /// </summary>
            static void n_OnRtmpIllegalStateException_Ljava_lang_IllegalStateException_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
            {
                global::Com.Github.Alnerex.Simplertmp.RtmpHandler.IRtmpListener __this = global::Java.Lang.Object.GetObject<global::Com.Github.Alnerex.Simplertmp.RtmpHandler.IRtmpListener> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
                global::Java.Lang.IllegalStateException p0 = global::Java.Lang.Object.GetObject<global::Java.Lang.IllegalStateException> (native_p0, JniHandleOwnership.DoNotTransfer);
                __this.OnRtmpIllegalStateException (p0);
            }

            /// <summary>
            /// Per-instance ID for onRtmpIllegalStateException.
            /// </summary>
            IntPtr id_onRtmpIllegalStateException_Ljava_lang_IllegalStateException_;
            public unsafe void OnRtmpIllegalStateException (global::Java.Lang.IllegalStateException p0)
            {
                if (id_onRtmpIllegalStateException_Ljava_lang_IllegalStateException_ == IntPtr.Zero)
                    id_onRtmpIllegalStateException_Ljava_lang_IllegalStateException_ = JNIEnv.GetMethodID (class_ref, "onRtmpIllegalStateException", "(Ljava/lang/IllegalStateException;)V");
                JValue* __args = stackalloc JValue [1];
                __args [0] = new JValue (p0);
                JNIEnv.CallVoidMethod (Handle, id_onRtmpIllegalStateException_Ljava_lang_IllegalStateException_, __args);
            }

            /// <summary>
            /// Connector for the SocketException-carrying listener callback.
            /// </summary>
            static Delegate cb_onRtmpSocketException_Ljava_net_SocketException_;
            static Delegate GetOnRtmpSocketException_Ljava_net_SocketException_Handler ()
            {
                if (cb_onRtmpSocketException_Ljava_net_SocketException_ == null)
                    cb_onRtmpSocketException_Ljava_net_SocketException_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_V) n_OnRtmpSocketException_Ljava_net_SocketException_);
                return cb_onRtmpSocketException_Ljava_net_SocketException_;
            }

            /// <summary>
            /// Forwards the wrapped SocketException to the C# listener.
            /// </summary>
            static void n_OnRtmpSocketException_Ljava_net_SocketException_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
            {
                global::Com.Github.Alnerex.Simplertmp.RtmpHandler.IRtmpListener __this = global::Java.Lang.Object.GetObject<global::Com.Github.Alnerex.Simplertmp.RtmpHandler.IRtmpListener> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
                global::Java.Net.SocketException p0 = global::Java.Lang.Object.GetObject<global::Java.Net.SocketException> (native_p0, JniHandleOwnership.DoNotTransfer);
                __this.OnRtmpSocketException (p0);
            }

            /// <summary>
            /// Per-instance ID for onRtmpSocketException.
            /// </summary>
            IntPtr id_onRtmpSocketException_Ljava_net_SocketException_;
            public unsafe void OnRtmpSocketException (global::Java.Net.SocketException p0)
            {
                if (id_onRtmpSocketException_Ljava_net_SocketException_ == IntPtr.Zero)
                    id_onRtmpSocketException_Ljava_net_SocketException_ = JNIEnv.GetMethodID (class_ref, "onRtmpSocketException", "(Ljava/net/SocketException;)V");
                JValue* __args = stackalloc JValue [1];
                __args [0] = new JValue (p0);
                JNIEnv.CallVoidMethod (Handle, id_onRtmpSocketException_Ljava_net_SocketException_, __args);
            }

            /// <summary>
            /// Connector for onRtmpStopped on C# listener implementations.
            /// </summary>
            static Delegate cb_onRtmpStopped;
            static Delegate GetOnRtmpStoppedHandler ()
            {
                if (cb_onRtmpStopped == null)
                    cb_onRtmpStopped = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_V) n_OnRtmpStopped);
                return cb_onRtmpStopped;
            }

            /// <summary>
            /// Forwards the stop callback to the managed listener.
            /// </summary>
            static void n_OnRtmpStopped (IntPtr jnienv, IntPtr native__this)
            {
                global::Com.Github.Alnerex.Simplertmp.RtmpHandler.IRtmpListener __this = global::Java.Lang.Object.GetObject<global::Com.Github.Alnerex.Simplertmp.RtmpHandler.IRtmpListener> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
                __this.OnRtmpStopped ();
            }

            /// <summary>
            /// Per-instance ID for the "()V" stopped method.
            /// </summary>
            IntPtr id_onRtmpStopped;
            public void OnRtmpStopped ()
            {
                if (id_onRtmpStopped == IntPtr.Zero)
                    id_onRtmpStopped = JNIEnv.GetMethodID (class_ref, "onRtmpStopped", "()V");
                JNIEnv.CallVoidMethod (Handle, id_onRtmpStopped);
            }

            /// <summary>
            /// Connector for the double-carrying video-bitrate callback.
            /// </summary>
            static Delegate cb_onRtmpVideoBitrateChanged_D;
            static Delegate GetOnRtmpVideoBitrateChanged_DHandler ()
            {
                if (cb_onRtmpVideoBitrateChanged_D == null)
                    cb_onRtmpVideoBitrateChanged_D = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPD_V) n_OnRtmpVideoBitrateChanged_D);
                return cb_onRtmpVideoBitrateChanged_D;
            }

            /// <summary>
            /// Forwards the video bitrate to the C# listener unchanged.
            /// </summary>
            static void n_OnRtmpVideoBitrateChanged_D (IntPtr jnienv, IntPtr native__this, double p0)
            {
                global::Com.Github.Alnerex.Simplertmp.RtmpHandler.IRtmpListener __this = global::Java.Lang.Object.GetObject<global::Com.Github.Alnerex.Simplertmp.RtmpHandler.IRtmpListener> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
                __this.OnRtmpVideoBitrateChanged (p0);
            }

            /// <summary>
            /// Per-instance ID for onRtmpVideoBitrateChanged.
            /// </summary>
            IntPtr id_onRtmpVideoBitrateChanged_D;
            public unsafe void OnRtmpVideoBitrateChanged (double p0)
            {
                if (id_onRtmpVideoBitrateChanged_D == IntPtr.Zero)
                    id_onRtmpVideoBitrateChanged_D = JNIEnv.GetMethodID (class_ref, "onRtmpVideoBitrateChanged", "(D)V");
                JValue* __args = stackalloc JValue [1];
                __args [0] = new JValue (p0);
                JNIEnv.CallVoidMethod (Handle, id_onRtmpVideoBitrateChanged_D, __args);
            }

            /// <summary>
            /// Connector for the double-carrying frame-rate callback.
            /// </summary>
            static Delegate cb_onRtmpVideoFpsChanged_D;
            static Delegate GetOnRtmpVideoFpsChanged_DHandler ()
            {
                if (cb_onRtmpVideoFpsChanged_D == null)
                    cb_onRtmpVideoFpsChanged_D = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPD_V) n_OnRtmpVideoFpsChanged_D);
                return cb_onRtmpVideoFpsChanged_D;
            }

            /// <summary>
            /// Forwards the frame rate to the C# listener unchanged.
            /// </summary>
            static void n_OnRtmpVideoFpsChanged_D (IntPtr jnienv, IntPtr native__this, double p0)
            {
                global::Com.Github.Alnerex.Simplertmp.RtmpHandler.IRtmpListener __this = global::Java.Lang.Object.GetObject<global::Com.Github.Alnerex.Simplertmp.RtmpHandler.IRtmpListener> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
                __this.OnRtmpVideoFpsChanged (p0);
            }

            /// <summary>
            /// Per-instance ID for onRtmpVideoFpsChanged.
            /// </summary>
            IntPtr id_onRtmpVideoFpsChanged_D;
            public unsafe void OnRtmpVideoFpsChanged (double p0)
            {
                if (id_onRtmpVideoFpsChanged_D == IntPtr.Zero)
                    id_onRtmpVideoFpsChanged_D = JNIEnv.GetMethodID (class_ref, "onRtmpVideoFpsChanged", "(D)V");
                JValue* __args = stackalloc JValue [1];
                __args [0] = new JValue (p0);
                JNIEnv.CallVoidMethod (Handle, id_onRtmpVideoFpsChanged_D, __args);
            }

            /// <summary>
            /// Connector for onRtmpVideoStreaming on C# listener implementations.
            /// </summary>
            static Delegate cb_onRtmpVideoStreaming;
            static Delegate GetOnRtmpVideoStreamingHandler ()
            {
                if (cb_onRtmpVideoStreaming == null)
                    cb_onRtmpVideoStreaming = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_V) n_OnRtmpVideoStreaming);
                return cb_onRtmpVideoStreaming;
            }

            /// <summary>
            /// Forwards the video-streaming callback to the managed listener.
            /// </summary>
            static void n_OnRtmpVideoStreaming (IntPtr jnienv, IntPtr native__this)
            {
                global::Com.Github.Alnerex.Simplertmp.RtmpHandler.IRtmpListener __this = global::Java.Lang.Object.GetObject<global::Com.Github.Alnerex.Simplertmp.RtmpHandler.IRtmpListener> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
                __this.OnRtmpVideoStreaming ();
            }

            /// <summary>
            /// Per-instance ID for the "()V" video-streaming method.
            /// </summary>
            IntPtr id_onRtmpVideoStreaming;
            public void OnRtmpVideoStreaming ()
            {
                if (id_onRtmpVideoStreaming == IntPtr.Zero)
                    id_onRtmpVideoStreaming = JNIEnv.GetMethodID (class_ref, "onRtmpVideoStreaming", "()V");
                JNIEnv.CallVoidMethod (Handle, id_onRtmpVideoStreaming);
            }

        }

        /// <summary>
        /// Payload for the audio-bitrate event; the value is fixed at construction and read through
        /// P0.
        /// </summary>
        public class RtmpAudioBitrateChangedEventArgs : global::System.EventArgs {
            public RtmpAudioBitrateChangedEventArgs (double p0)
            {
                this.p0 = p0;
            }

            double p0;
            public double P0 {
                get { return p0; }
            }
        }

        /// <summary>
        /// Payload for the connected event, carrying the message string as passed to the listener.
        /// </summary>
        public class RtmpConnectedEventArgs : global::System.EventArgs {
            public RtmpConnectedEventArgs (string p0)
            {
                this.p0 = p0;
            }

            string p0;
            public string P0 {
                get { return p0; }
            }
        }

        /// <summary>
        /// Payload for the connecting event, carrying the message string unchanged.
        /// </summary>
        public class RtmpConnectingEventArgs : global::System.EventArgs {
            public RtmpConnectingEventArgs (string p0)
            {
                this.p0 = p0;
            }

            string p0;
            public string P0 {
                get { return p0; }
            }
        }

        /// <summary>
        /// Payload for the IOException event; P0 is the managed wrapper for the Java exception.
        /// </summary>
        public class RtmpIOExceptionEventArgs : global::System.EventArgs {
            public RtmpIOExceptionEventArgs (global::Java.IO.IOException p0)
            {
                this.p0 = p0;
            }

            global::Java.IO.IOException p0;
            public global::Java.IO.IOException P0 {
                get { return p0; }
            }
        }

        /// <summary>
        /// Payload for the IllegalArgumentException event; P0 holds the wrapped exception.
        /// </summary>
        public class RtmpIllegalArgumentExceptionEventArgs : global::System.EventArgs {
            public RtmpIllegalArgumentExceptionEventArgs (global::Java.Lang.IllegalArgumentException p0)
            {
                this.p0 = p0;
            }

            global::Java.Lang.IllegalArgumentException p0;
            public global::Java.Lang.IllegalArgumentException P0 {
                get { return p0; }
            }
        }

        /// <summary>
        /// Payload for the IllegalStateException event; P0 holds the wrapped exception.
        /// </summary>
        public class RtmpIllegalStateExceptionEventArgs : global::System.EventArgs {
            public RtmpIllegalStateExceptionEventArgs (global::Java.Lang.IllegalStateException p0)
            {
                this.p0 = p0;
            }

            global::Java.Lang.IllegalStateException p0;
            public global::Java.Lang.IllegalStateException P0 {
                get { return p0; }
            }
        }

        /// <summary>
        /// Payload for the SocketException event; P0 holds the wrapped exception.
        /// </summary>
        public class RtmpSocketExceptionEventArgs : global::System.EventArgs {
            public RtmpSocketExceptionEventArgs (global::Java.Net.SocketException p0)
            {
                this.p0 = p0;
            }

            global::Java.Net.SocketException p0;
            public global::Java.Net.SocketException P0 {
                get { return p0; }
            }
        }

        /// <summary>
        /// Payload for the video-bitrate event; P0 is the double from the callback.
        /// </summary>
        public class RtmpVideoBitrateChangedEventArgs : global::System.EventArgs {
            public RtmpVideoBitrateChangedEventArgs (double p0)
            {
                this.p0 = p0;
            }

            double p0;
            public double P0 {
                get { return p0; }
            }
        }

        /// <summary>
        /// Payload for the frame-rate event; P0 is the double from the callback.
        /// </summary>
        public class RtmpVideoFpsChangedEventArgs : global::System.EventArgs {
            public RtmpVideoFpsChangedEventArgs (double p0)
            {
                this.p0 = p0;
            }

            double p0;
            public double P0 {
                get { return p0; }
            }
        }

        /// <summary>
        /// The third Register argument names IRtmpListenerInvoker as the type used when a Java
        /// object implementing RtmpListener reaches C# without a managed peer.
        /// </summary>
        [global::Android.Runtime.Register ("com/github/alnerex/simplertmp/RtmpHandler$RtmpListener", "", "Com.Github.Alnerex.Simplertmp.RtmpHandler/IRtmpListenerInvoker")]
        public interface IRtmpListener : global::Android.Runtime.IJavaObject, IDisposable {
            /// <summary>
            /// Each Register pairs the Java method name and JNI signature with a connector on
            /// IRtmpListenerInvoker, given as type and assembly name; "(D)V" means one double in
            /// and nothing returned.
            /// </summary>
            [global::Android.Runtime.Register ("onRtmpAudioBitrateChanged", "(D)V", "GetOnRtmpAudioBitrateChanged_DHandler:Com.Github.Alnerex.Simplertmp.RtmpHandler/IRtmpListenerInvoker, Yasea")]
            void OnRtmpAudioBitrateChanged (double p0);

            /// <summary>
            /// "()V": no arguments, no result; the connector lives on the invoker like the others.
            /// </summary>
            [global::Android.Runtime.Register ("onRtmpAudioStreaming", "()V", "GetOnRtmpAudioStreamingHandler:Com.Github.Alnerex.Simplertmp.RtmpHandler/IRtmpListenerInvoker, Yasea")]
            void OnRtmpAudioStreaming ();

            /// <summary>
            /// Takes the Java string as a C# string; the invoker handles the conversion in both
            /// directions.
            /// </summary>
            [global::Android.Runtime.Register ("onRtmpConnected", "(Ljava/lang/String;)V", "GetOnRtmpConnected_Ljava_lang_String_Handler:Com.Github.Alnerex.Simplertmp.RtmpHandler/IRtmpListenerInvoker, Yasea")]
            void OnRtmpConnected (string p0);

            /// <summary>
            /// Same string signature as OnRtmpConnected, bound to the Java onRtmpConnecting method.
            /// </summary>
            [global::Android.Runtime.Register ("onRtmpConnecting", "(Ljava/lang/String;)V", "GetOnRtmpConnecting_Ljava_lang_String_Handler:Com.Github.Alnerex.Simplertmp.RtmpHandler/IRtmpListenerInvoker, Yasea")]
            void OnRtmpConnecting (string p0);

            /// <summary>
            /// No-argument callback bound to onRtmpDisconnected.
            /// </summary>
            [global::Android.Runtime.Register ("onRtmpDisconnected", "()V", "GetOnRtmpDisconnectedHandler:Com.Github.Alnerex.Simplertmp.RtmpHandler/IRtmpListenerInvoker, Yasea")]
            void OnRtmpDisconnected ();

            /// <summary>
            /// The signature names java/io/IOException, so only the overload with that exact
            /// parameter type is bound.
            /// </summary>
            [global::Android.Runtime.Register ("onRtmpIOException", "(Ljava/io/IOException;)V", "GetOnRtmpIOException_Ljava_io_IOException_Handler:Com.Github.Alnerex.Simplertmp.RtmpHandler/IRtmpListenerInvoker, Yasea")]
            void OnRtmpIOException (global::Java.IO.IOException p0);

            /// <summary>
            /// Bound to the overload taking java/lang/IllegalArgumentException.
            /// </summary>
            [global::Android.Runtime.Register ("onRtmpIllegalArgumentException", "(Ljava/lang/IllegalArgumentException;)V", "GetOnRtmpIllegalArgumentException_Ljava_lang_IllegalArgumentException_Handler:Com.Github.Alnerex.Simplertmp.RtmpHandler/IRtmpListenerInvoker, Yasea")]
            void OnRtmpIllegalArgumentException (global::Java.Lang.IllegalArgumentException p0);

            /// <summary>
            /// Bound to the overload taking java/lang/IllegalStateException.
            /// </summary>
            [global::Android.Runtime.Register ("onRtmpIllegalStateException", "(Ljava/lang/IllegalStateException;)V", "GetOnRtmpIllegalStateException_Ljava_lang_IllegalStateException_Handler:Com.Github.Alnerex.Simplertmp.RtmpHandler/IRtmpListenerInvoker, Yasea")]
            void OnRtmpIllegalStateException (global::Java.Lang.IllegalStateException p0);

            /// <summary>
            /// Bound to the overload taking java/net/SocketException.
            /// </summary>
            [global::Android.Runtime.Register ("onRtmpSocketException", "(Ljava/net/SocketException;)V", "GetOnRtmpSocketException_Ljava_net_SocketException_Handler:Com.Github.Alnerex.Simplertmp.RtmpHandler/IRtmpListenerInvoker, Yasea")]
            void OnRtmpSocketException (global::Java.Net.SocketException p0);

            /// <summary>
            /// No-argument callback bound to onRtmpStopped.
            /// </summary>
            [global::Android.Runtime.Register ("onRtmpStopped", "()V", "GetOnRtmpStoppedHandler:Com.Github.Alnerex.Simplertmp.RtmpHandler/IRtmpListenerInvoker, Yasea")]
            void OnRtmpStopped ();

            /// <summary>
            /// Double-taking callback bound to onRtmpVideoBitrateChanged.
            /// </summary>
            [global::Android.Runtime.Register ("onRtmpVideoBitrateChanged", "(D)V", "GetOnRtmpVideoBitrateChanged_DHandler:Com.Github.Alnerex.Simplertmp.RtmpHandler/IRtmpListenerInvoker, Yasea")]
            void OnRtmpVideoBitrateChanged (double p0);

            /// <summary>
            /// Double-taking callback bound to onRtmpVideoFpsChanged.
            /// </summary>
            [global::Android.Runtime.Register ("onRtmpVideoFpsChanged", "(D)V", "GetOnRtmpVideoFpsChanged_DHandler:Com.Github.Alnerex.Simplertmp.RtmpHandler/IRtmpListenerInvoker, Yasea")]
            void OnRtmpVideoFpsChanged (double p0);

            /// <summary>
            /// No-argument callback bound to onRtmpVideoStreaming.
            /// </summary>
            [global::Android.Runtime.Register ("onRtmpVideoStreaming", "()V", "GetOnRtmpVideoStreamingHandler:Com.Github.Alnerex.Simplertmp.RtmpHandler/IRtmpListenerInvoker, Yasea")]
            void OnRtmpVideoStreaming ();

        }

        /// <summary>
        /// A Java-backed listener whose Java class sits under the mono package name; each interface
        /// method raises the matching EventHandler field, so C# code can subscribe with delegates
        /// instead of implementing IRtmpListener itself.
        /// </summary>
        [global::Android.Runtime.Register ("mono/com/github/alnerex/simplertmp/RtmpHandler_RtmpListenerImplementor")]
        internal sealed class IRtmpListenerImplementor : global::Java.Lang.Object, IRtmpListener {

            /// <summary>
            /// Passed as the sender of every event raised here, so handlers see the object given at
            /// construction rather than this implementor.
            /// </summary>
            object sender;

            /// <summary>
            /// Allocates the Java object by class name with its no-argument constructor; the
            /// wrapper takes the returned local reference.
            /// </summary>
            public IRtmpListenerImplementor (object sender) : base (
                global::Android.Runtime.JNIEnv.StartCreateInstance ("mono/com/github/alnerex/simplertmp/RtmpHandler_RtmpListenerImplementor", "()V"),
                    JniHandleOwnership.TransferLocalRef)
            {
                // Runs the Java constructor after the handle is set, then stores sender; sender is
                // not checked for null.
                global::Android.Runtime.JNIEnv.FinishCreateInstance (Handle, "()V");
                this.sender  = sender;
            }

            /// <summary>
            /// Delegate raised for a new audio bitrate; when it is null the callback does nothing.
            /// </summary>
            public EventHandler<global::Com.Github.Alnerex.Simplertmp.RtmpHandler.RtmpAudioBitrateChangedEventArgs> OnRtmpAudioBitrateChangedHandler;
            public void OnRtmpAudioBitrateChanged (double p0)
            {
                // Copying the field to a local first means a handler removed on another thread
                // between the null test and the call cannot cause a null invocation.
                var __h = OnRtmpAudioBitrateChangedHandler;
                if (__h != null)
                    __h (sender, new global::Com.Github.Alnerex.Simplertmp.RtmpHandler.RtmpAudioBitrateChangedEventArgs (p0));
            }

            /// <summary>
            /// Raised for audio streaming with a new, empty EventArgs, since the callback has no
            /// data.
            /// </summary>
            public EventHandler OnRtmpAudioStreamingHandler;
            public void OnRtmpAudioStreaming ()
            {
                // Local copy guards the null test against concurrent removal, as in every raise
                // method here.
                var __h = OnRtmpAudioStreamingHandler;
                if (__h != null)
                    __h (sender, new EventArgs ());
            }

            /// <summary>
            /// Raised for a completed connection with the message wrapped in
            /// RtmpConnectedEventArgs.
            /// </summary>
            public EventHandler<global::Com.Github.Alnerex.Simplertmp.RtmpHandler.RtmpConnectedEventArgs> OnRtmpConnectedHandler;
            public void OnRtmpConnected (string p0)
            {
                // Snapshot of the handler before the null test.
                var __h = OnRtmpConnectedHandler;
                if (__h != null)
                    __h (sender, new global::Com.Github.Alnerex.Simplertmp.RtmpHandler.RtmpConnectedEventArgs (p0));
            }

            /// <summary>
            /// Raised while connecting with the message wrapped in RtmpConnectingEventArgs.
            /// </summary>
            public EventHandler<global::Com.Github.Alnerex.Simplertmp.RtmpHandler.RtmpConnectingEventArgs> OnRtmpConnectingHandler;
            public void OnRtmpConnecting (string p0)
            {
                // Snapshot of the handler before the null test.
                var __h = OnRtmpConnectingHandler;
                if (__h != null)
                    __h (sender, new global::Com.Github.Alnerex.Simplertmp.RtmpHandler.RtmpConnectingEventArgs (p0));
            }

            /// <summary>
            /// Raised on disconnect with empty EventArgs.
            /// </summary>
            public EventHandler OnRtmpDisconnectedHandler;
            public void OnRtmpDisconnected ()
            {
                // Snapshot of the handler before the null test.
                var __h = OnRtmpDisconnectedHandler;
                if (__h != null)
                    __h (sender, new EventArgs ());
            }

            /// <summary>
            /// Raised with the IOException wrapped in RtmpIOExceptionEventArgs.
            /// </summary>
            public EventHandler<global::Com.Github.Alnerex.Simplertmp.RtmpHandler.RtmpIOExceptionEventArgs> OnRtmpIOExceptionHandler;
            public void OnRtmpIOException (global::Java.IO.IOException p0)
            {
                // Snapshot of the handler before the null test.
                var __h = OnRtmpIOExceptionHandler;
                if (__h != null)
                    __h (sender, new global::Com.Github.Alnerex.Simplertmp.RtmpHandler.RtmpIOExceptionEventArgs (p0));
            }

            /// <summary>
            /// Raised with the IllegalArgumentException wrapped in its EventArgs type.
            /// </summary>
            public EventHandler<global::Com.Github.Alnerex.Simplertmp.RtmpHandler.RtmpIllegalArgumentExceptionEventArgs> OnRtmpIllegalArgumentExceptionHandler;
            public void OnRtmpIllegalArgumentException (global::Java.Lang.IllegalArgumentException p0)
            {
                // Snapshot of the handler before the null test.
                var __h = OnRtmpIllegalArgumentExceptionHandler;
                if (__h != null)
                    __h (sender, new global::Com.Github.Alnerex.Simplertmp.RtmpHandler.RtmpIllegalArgumentExceptionEventArgs (p0));
            }

            /// <summary>
            /// Raised with the IllegalStateException wrapped in its EventArgs type.
            /// </summary>
            public EventHandler<global::Com.Github.Alnerex.Simplertmp.RtmpHandler.RtmpIllegalStateExceptionEventArgs> OnRtmpIllegalStateExceptionHandler;
            public void OnRtmpIllegalStateException (global::Java.Lang.IllegalStateException p0)
            {
                // Snapshot of the handler before the null test.
                var __h = OnRtmpIllegalStateExceptionHandler;
                if (__h != null)
                    __h (sender, new global::Com.Github.Alnerex.Simplertmp.RtmpHandler.RtmpIllegalStateExceptionEventArgs (p0));
            }

            /// <summary>
            /// Raised with the SocketException wrapped in its EventArgs type.
            /// </summary>
            public EventHandler<global::Com.Github.Alnerex.Simplertmp.RtmpHandler.RtmpSocketExceptionEventArgs> OnRtmpSocketExceptionHandler;
            public void OnRtmpSocketException (global::Java.Net.SocketException p0)
            {
                // Snapshot of the handler before the null test.
                var __h = OnRtmpSocketExceptionHandler;
                if (__h != null)
                    __h (sender, new global::Com.Github.Alnerex.Simplertmp.RtmpHandler.RtmpSocketExceptionEventArgs (p0));
            }

            /// <summary>
            /// Raised on stop with empty EventArgs.
            /// </summary>
            public EventHandler OnRtmpStoppedHandler;
            public void OnRtmpStopped ()
            {
                // Snapshot of the handler before the null test.
                var __h = OnRtmpStoppedHandler;
                if (__h != null)
                    __h (sender, new EventArgs ());
            }

            /// <summary>
            /// Raised with the new video bitrate in RtmpVideoBitrateChangedEventArgs.
            /// </summary>
            public EventHandler<global::Com.Github.Alnerex.Simplertmp.RtmpHandler.RtmpVideoBitrateChangedEventArgs> OnRtmpVideoBitrateChangedHandler;
            public void OnRtmpVideoBitrateChanged (double p0)
            {
                // Snapshot of the handler before the null test.
                var __h = OnRtmpVideoBitrateChangedHandler;
                if (__h != null)
                    __h (sender, new global::Com.Github.Alnerex.Simplertmp.RtmpHandler.RtmpVideoBitrateChangedEventArgs (p0));
            }

            /// <summary>
            /// Raised with the new frame rate in RtmpVideoFpsChangedEventArgs.
            /// </summary>
            public EventHandler<global::Com.Github.Alnerex.Simplertmp.RtmpHandler.RtmpVideoFpsChangedEventArgs> OnRtmpVideoFpsChangedHandler;
            public void OnRtmpVideoFpsChanged (double p0)
            {
                // Snapshot of the handler before the null test.
                var __h = OnRtmpVideoFpsChangedHandler;
                if (__h != null)
                    __h (sender, new global::Com.Github.Alnerex.Simplertmp.RtmpHandler.RtmpVideoFpsChangedEventArgs (p0));
            }

            /// <summary>
            /// Raised for video streaming with empty EventArgs.
            /// </summary>
            public EventHandler OnRtmpVideoStreamingHandler;
            public void OnRtmpVideoStreaming ()
            {
                // Snapshot of the handler before the null test.
                var __h = OnRtmpVideoStreamingHandler;
                if (__h != null)
                    __h (sender, new EventArgs ());
            }

            /// <summary>
            /// True only when all thirteen handler fields are null, that is, when every callback on
            /// this implementor would do nothing; a null value throws NullReferenceException at the
            /// first field read.
            /// </summary>
            internal static bool __IsEmpty (IRtmpListenerImplementor value)
            {
                return value.OnRtmpAudioBitrateChangedHandler == null && value.OnRtmpAudioStreamingHandler == null && value.OnRtmpConnectedHandler == null && value.OnRtmpConnectingHandler == null && value.OnRtmpDisconnectedHandler == null && value.OnRtmpIOExceptionHandler == null && value.OnRtmpIllegalArgumentExceptionHandler == null && value.OnRtmpIllegalStateExceptionHandler == null && value.OnRtmpSocketExceptionHandler == null && value.OnRtmpStoppedHandler == null && value.OnRtmpVideoBitrateChangedHandler == null && value.OnRtmpVideoFpsChangedHandler == null && value.OnRtmpVideoStreamingHandler == null;
            }

        }
    }
}
