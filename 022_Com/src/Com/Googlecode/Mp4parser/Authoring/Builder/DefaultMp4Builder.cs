/*
 * Wraps a Java builder object so C# code can create it, read and write its int field STEPSIZE, and
 * call its Java methods gcd, getTimescale and unifyAdjacentBuffers through JNI. Each member looks
 * up its JNI field or method ID on first use and caches it in a static field. Arguments are then
 * passed to Java as a JValue array. The virtual methods are each paired with a static n_ callback
 * and a handler getter, so Java calls reach a managed subclass that overrides them. When a call
 * returns, reference arguments are kept alive until that point, or their temporary local
 * references are deleted.
 */
using System;
using System.Collections.Generic;
using Android.Runtime;
using Java.Interop;
using Java.Lang;
using Java.Nio;
namespace Com.Googlecode.Mp4parser.Authoring.Builder
{
    [global::Android.Runtime.Register ("com/googlecode/mp4parser/authoring/builder/DefaultMp4Builder", DoNotGenerateAcw=true)]
    public class DefaultMp4Builder : global::Java.Lang.Object {
        /// <summary>
        /// Field ID for the Java int field STEPSIZE. The getter and the setter share it: whichever
        /// runs first fills it, and later accesses reuse it.
        /// </summary>
        static IntPtr STEPSIZE_jfieldId;

        /// <summary>
        /// Cached global reference to the Java class. The first FindClass through class_ref fills
        /// it, and later lookups reuse it.
        /// </summary>
        internal new static IntPtr java_class_handle;
        internal static IntPtr class_ref {
            get {
                return JNIEnv.FindClass ("com/googlecode/mp4parser/authoring/builder/DefaultMp4Builder", ref java_class_handle);
            }
        }

        /// <summary>
        /// ThresholdClass and ThresholdType let the calls below tell whether the instance is
        /// exactly this wrapper type or a managed subclass of it.
        /// </summary>
        protected override IntPtr ThresholdClass {
            get { return class_ref; }
        }

        protected override global::System.Type ThresholdType {
            get { return typeof (DefaultMp4Builder); }
        }

        /// <summary>
        /// The runtime uses this constructor to wrap a Java object that already exists; transfer
        /// decides whether this wrapper takes over the given reference.
        /// </summary>
        protected DefaultMp4Builder (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer)
        {
        }

        /// <summary>
        /// Reads and writes the Java instance field directly, so each access is a JNI round trip
        /// and only the field ID is cached on the managed side.
        /// </summary>
        [global::Android.Runtime.RegisterAttribute ("STEPSIZE")]
        public int Stepsize {
            get {
                if (STEPSIZE_jfieldId == IntPtr.Zero)
                    STEPSIZE_jfieldId = JNIEnv.GetFieldID (class_ref, "STEPSIZE", "I");
                return JNIEnv.GetIntField (Handle, STEPSIZE_jfieldId);
            }
            set {
                if (STEPSIZE_jfieldId == IntPtr.Zero)
                    STEPSIZE_jfieldId = JNIEnv.GetFieldID (class_ref, "STEPSIZE", "I");
                try {
                    JNIEnv.SetField (Handle, STEPSIZE_jfieldId, value);
                } finally {
                }
            }
        }

        static IntPtr id_ctor;
        // Metadata.xml XPath constructor reference: path="/api/package[@name='com.googlecode.mp4parser.authoring.builder']/class[@name='DefaultMp4Builder']/constructor[@name='DefaultMp4Builder' and count(parameter)=0]"
        [global::Android.Runtime.Register (".ctor", "()V", "")]
        public DefaultMp4Builder () : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
        {
            // A nonzero handle means the Java object already exists and this wrapper is being
            // attached to it, so creating another Java instance would leave two.
            if (Handle != IntPtr.Zero)
                return;

            try {
                // For a managed subclass, the instance is created from the Java class registered
                // for that subclass, so Java calls to its overridden methods reach the subclass's
                // code.
                if (GetType () != typeof (DefaultMp4Builder)) {
                    SetHandle (
                        JNIEnv.StartCreateInstance (GetType (), "()V"),
                        JniHandleOwnership.TransferLocalRef);
                    JNIEnv.FinishCreateInstance (Handle, "()V");
                    return;
                }

                if (id_ctor == IntPtr.Zero)
                    id_ctor = JNIEnv.GetMethodID (class_ref, "<init>", "()V");
                SetHandle (
                    JNIEnv.StartCreateInstance (class_ref, id_ctor),
                    JniHandleOwnership.TransferLocalRef);
                JNIEnv.FinishCreateInstance (Handle, class_ref, id_ctor);
            } finally {
            }
        }

        static IntPtr id_gcd_JJ;
        // Metadata.xml XPath method reference: path="/api/package[@name='com.googlecode.mp4parser.authoring.builder']/class[@name='DefaultMp4Builder']/method[@name='gcd' and count(parameter)=2 and parameter[1][@type='long'] and parameter[2][@type='long']]"
        [global::Android.Runtime.Register ("gcd", "(JJ)J", "")]
        public unsafe static long Gcd (long a, long b)
        {
            // As a static method it needs no instance handle, only the class reference and a
            // two-slot argument array holding a and then b.
            if (id_gcd_JJ == IntPtr.Zero)
                id_gcd_JJ = JNIEnv.GetStaticMethodID (class_ref, "gcd", "(JJ)J");
            try {
                JValue* __args = stackalloc JValue [2];
                __args [0] = new JValue (a);
                __args [1] = new JValue (b);
                var __rval = JNIEnv.CallStaticLongMethod  (class_ref, id_gcd_JJ, __args);
                return __rval;
            } finally {
            }
        }

        static Delegate cb_getTimescale_Lcom_googlecode_mp4parser_authoring_Movie_;
#pragma warning disable 0169
        /// <summary>
        /// Builds the delegate for n_GetTimescale once and reuses it. The Register attribute on
        /// GetTimescale names this getter so that Java can dispatch to managed overrides.
        /// </summary>
        static Delegate GetGetTimescale_Lcom_googlecode_mp4parser_authoring_Movie_Handler ()
        {
            if (cb_getTimescale_Lcom_googlecode_mp4parser_authoring_Movie_ == null)
                cb_getTimescale_Lcom_googlecode_mp4parser_authoring_Movie_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_J) n_GetTimescale_Lcom_googlecode_mp4parser_authoring_Movie_);
            return cb_getTimescale_Lcom_googlecode_mp4parser_authoring_Movie_;
        }

        /// <summary>
        /// Runs when Java calls getTimescale on an object backed by a managed subclass. It wraps
        /// the receiver and the movie without taking ownership of their references, then calls the
        /// virtual GetTimescale.
        /// </summary>
        static long n_GetTimescale_Lcom_googlecode_mp4parser_authoring_Movie_ (IntPtr jnienv, IntPtr native__this, IntPtr native_movie)
        {
            var __this = global::Java.Lang.Object.GetObject<DefaultMp4Builder> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            var movie = global::Java.Lang.Object.GetObject<Com.Googlecode.Mp4parser.Authoring.Movie> (native_movie, JniHandleOwnership.DoNotTransfer);
            long __ret = __this.GetTimescale (movie);
            return __ret;
        }
#pragma warning restore 0169

        static IntPtr id_getTimescale_Lcom_googlecode_mp4parser_authoring_Movie_;
        // Metadata.xml XPath method reference: path="/api/package[@name='com.googlecode.mp4parser.authoring.builder']/class[@name='DefaultMp4Builder']/method[@name='getTimescale' and count(parameter)=1 and parameter[1][@type='com.googlecode.mp4parser.authoring.Movie']]"
        [global::Android.Runtime.Register ("getTimescale", "(Lcom/googlecode/mp4parser/authoring/Movie;)J", "GetGetTimescale_Lcom_googlecode_mp4parser_authoring_Movie_Handler")]
        public unsafe virtual long GetTimescale (global::Com.Googlecode.Mp4parser.Authoring.Movie? movie)
        {
            if (id_getTimescale_Lcom_googlecode_mp4parser_authoring_Movie_ == IntPtr.Zero)
                id_getTimescale_Lcom_googlecode_mp4parser_authoring_Movie_ = JNIEnv.GetMethodID (class_ref, "getTimescale", "(Lcom/googlecode/mp4parser/authoring/Movie;)J");
            try {
                JValue* __args = stackalloc JValue [1];
                __args [0] = new JValue (movie);
                long __rval;
                // The exact wrapper type makes a normal virtual call. A subclass calls this
                // class's Java implementation non-virtually, so a managed override that calls base
                // does not bounce back into itself through Java dispatch.
                if (GetType () == ThresholdType)
                    __rval = JNIEnv.CallLongMethod  (Handle, id_getTimescale_Lcom_googlecode_mp4parser_authoring_Movie_, __args);
                else
                    __rval = JNIEnv.CallNonvirtualLongMethod  (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "getTimescale", "(Lcom/googlecode/mp4parser/authoring/Movie;)J"), __args);
                return __rval;
            } finally {
                // Keeps the movie wrapper reachable until the call has returned, so its Java
                // reference stays valid while Java uses it.
                global::System.GC.KeepAlive (movie);
            }
        }

        static Delegate cb_unifyAdjacentBuffers_Ljava_util_List_;
#pragma warning disable 0169
        static Delegate GetUnifyAdjacentBuffers_Ljava_util_List_Handler ()
        {
            if (cb_unifyAdjacentBuffers_Ljava_util_List_ == null)
                cb_unifyAdjacentBuffers_Ljava_util_List_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_L) n_UnifyAdjacentBuffers_Ljava_util_List_);
            return cb_unifyAdjacentBuffers_Ljava_util_List_;
        }

        /// <summary>
        /// Java-to-managed path for unifyAdjacentBuffers. The incoming Java list is viewed as an
        /// IList without taking ownership, and the list the override returns becomes a local
        /// reference handed back to Java.
        /// </summary>
        static IntPtr n_UnifyAdjacentBuffers_Ljava_util_List_ (IntPtr jnienv, IntPtr native__this, IntPtr native_samples)
        {
            var __this = global::Java.Lang.Object.GetObject<DefaultMp4Builder> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            global::System.Collections.Generic.IList<global::Java.Nio.ByteBuffer>? samples = global::Android.Runtime.JavaList<global::Java.Nio.ByteBuffer>.FromJniHandle (native_samples, JniHandleOwnership.DoNotTransfer);
            var __ret = global::Android.Runtime.JavaList<global::Java.Nio.ByteBuffer>.ToLocalJniHandle (__this.UnifyAdjacentBuffers (samples));
            return __ret;
        }
#pragma warning restore 0169

        static IntPtr id_unifyAdjacentBuffers_Ljava_util_List_;
        // Metadata.xml XPath method reference: path="/api/package[@name='com.googlecode.mp4parser.authoring.builder']/class[@name='DefaultMp4Builder']/method[@name='unifyAdjacentBuffers' and count(parameter)=1 and parameter[1][@type='java.util.List&lt;java.nio.ByteBuffer&gt;']]"
        [global::Android.Runtime.Register ("unifyAdjacentBuffers", "(Ljava/util/List;)Ljava/util/List;", "GetUnifyAdjacentBuffers_Ljava_util_List_Handler")]
        public unsafe virtual global::System.Collections.Generic.IList<global::Java.Nio.ByteBuffer>? UnifyAdjacentBuffers (global::System.Collections.Generic.IList<global::Java.Nio.ByteBuffer>? samples)
        {
            if (id_unifyAdjacentBuffers_Ljava_util_List_ == IntPtr.Zero)
                id_unifyAdjacentBuffers_Ljava_util_List_ = JNIEnv.GetMethodID (class_ref, "unifyAdjacentBuffers", "(Ljava/util/List;)Ljava/util/List;");
            // The managed list is passed to Java through a local reference, which the finally
            // block deletes whether the call succeeds or throws.
            IntPtr native_samples = global::Android.Runtime.JavaList<global::Java.Nio.ByteBuffer>.ToLocalJniHandle (samples);
            try {
                JValue* __args = stackalloc JValue [1];
                __args [0] = new JValue (native_samples);
                global::System.Collections.Generic.IList<global::Java.Nio.ByteBuffer>? __rval;
                // The returned Java list is wrapped with TransferLocalRef, so the resulting IList
                // takes over that local reference and the caller need not free it.
                if (GetType () == ThresholdType)
                    __rval = global::Android.Runtime.JavaList<global::Java.Nio.ByteBuffer>.FromJniHandle (JNIEnv.CallObjectMethod  (Handle, id_unifyAdjacentBuffers_Ljava_util_List_, __args), JniHandleOwnership.TransferLocalRef);
                else
                    __rval = global::Android.Runtime.JavaList<global::Java.Nio.ByteBuffer>.FromJniHandle (JNIEnv.CallNonvirtualObjectMethod  (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "unifyAdjacentBuffers", "(Ljava/util/List;)Ljava/util/List;"), __args), JniHandleOwnership.TransferLocalRef);
                return __rval;
            } finally {
                JNIEnv.DeleteLocalRef (native_samples);
                global::System.GC.KeepAlive (samples);
            }
        }

    }
}
