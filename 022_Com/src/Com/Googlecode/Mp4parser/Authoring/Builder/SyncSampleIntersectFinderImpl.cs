/*
 * Wraps a Java finder class so C# code can construct it and call getCommonIndices. That method
 * takes two long arrays, a long and an array of long arrays, and returns a long array. Two
 * constructors create the Java object, one of them passing an int argument. Arrays are copied into
 * new Java arrays before the call and copied back afterwards, so changes made on either side reach
 * the caller's arrays. A nested wrapper for the Java CacheTuple class exposes only its handle
 * constructor.
 */
using System;
using Android.Runtime;
using Java.Interop;
using Java.Lang;
namespace Com.Googlecode.Mp4parser.Authoring.Builder
{
    [global::Android.Runtime.Register ("com/googlecode/mp4parser/authoring/builder/SyncSampleIntersectFinderImpl", DoNotGenerateAcw=true)]
    public class SyncSampleIntersectFinderImpl : global::Java.Lang.Object {

        /// <summary>
        /// Cached global class reference, filled on the first access to class_ref.
        /// </summary>
        internal new static IntPtr java_class_handle;
        internal static IntPtr class_ref {
            get {
                return JNIEnv.FindClass ("com/googlecode/mp4parser/authoring/builder/SyncSampleIntersectFinderImpl", ref java_class_handle);
            }
        }

        protected override IntPtr ThresholdClass {
            get { return class_ref; }
        }

        protected override global::System.Type ThresholdType {
            get { return typeof (SyncSampleIntersectFinderImpl); }
        }

        protected SyncSampleIntersectFinderImpl (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer)
        {
        }

        static IntPtr id_ctor;
        // Metadata.xml XPath constructor reference: path="/api/package[@name='com.googlecode.mp4parser.authoring.builder']/class[@name='SyncSampleIntersectFinderImpl']/constructor[@name='SyncSampleIntersectFinderImpl' and count(parameter)=0]"
        [global::Android.Runtime.Register (".ctor", "()V", "")]
        public SyncSampleIntersectFinderImpl () : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
        {
            if (Handle != IntPtr.Zero)
                return;

            try {
                if (GetType () != typeof (SyncSampleIntersectFinderImpl)) {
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

        /// <summary>
        /// Method ID for the Java constructor that takes one int. It is looked up the first time
        /// the exact type is constructed and then cached.
        /// </summary>
        static IntPtr id_ctor_I;
        // Metadata.xml XPath constructor reference: path="/api/package[@name='com.googlecode.mp4parser.authoring.builder']/class[@name='SyncSampleIntersectFinderImpl']/constructor[@name='SyncSampleIntersectFinderImpl' and count(parameter)=1 and parameter[1][@type='int']]"
        [global::Android.Runtime.Register (".ctor", "(I)V", "")]
        public unsafe SyncSampleIntersectFinderImpl (int minFragmentDurationSeconds) : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
        {
            if (Handle != IntPtr.Zero)
                return;

            try {
                // The int is packed before the type check because the subclass path and the direct
                // path both pass the same argument array to Java.
                JValue* __args = stackalloc JValue [1];
                __args [0] = new JValue (minFragmentDurationSeconds);
                // For a subclass, the Java class registered for it is instantiated with the
                // signature (I)V, so that class needs a matching int constructor.
                if (GetType () != typeof (SyncSampleIntersectFinderImpl)) {
                    SetHandle (
                        JNIEnv.StartCreateInstance (GetType (), "(I)V", __args),
                        JniHandleOwnership.TransferLocalRef);
                    JNIEnv.FinishCreateInstance (Handle, "(I)V", __args);
                    return;
                }

                if (id_ctor_I == IntPtr.Zero)
                    id_ctor_I = JNIEnv.GetMethodID (class_ref, "<init>", "(I)V");
                SetHandle (
                    JNIEnv.StartCreateInstance (class_ref, id_ctor_I, __args),
                    JniHandleOwnership.TransferLocalRef);
                JNIEnv.FinishCreateInstance (Handle, class_ref, id_ctor_I, __args);
            } finally {
            }
        }

        static Delegate cb_getCommonIndices_arrayJarrayJJarrayarrayJ;
#pragma warning disable 0169
        /// <summary>
        /// Creates the delegate for n_GetCommonIndices once. The Register attribute on
        /// GetCommonIndices names this getter so that Java can reach managed overrides.
        /// </summary>
        static Delegate GetGetCommonIndices_arrayJarrayJJarrayarrayJHandler ()
        {
            if (cb_getCommonIndices_arrayJarrayJJarrayarrayJ == null)
                cb_getCommonIndices_arrayJarrayJJarrayarrayJ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPLLJL_L) n_GetCommonIndices_arrayJarrayJJarrayarrayJ);
            return cb_getCommonIndices_arrayJarrayJJarrayarrayJ;
        }

        /// <summary>
        /// Java-to-managed path. The three Java arrays are copied into managed arrays and the
        /// virtual GetCommonIndices runs. Its result becomes a new Java array, and the managed
        /// arrays are written back so that changes made by the override reach the Java caller.
        /// </summary>
        static IntPtr n_GetCommonIndices_arrayJarrayJJarrayarrayJ (IntPtr jnienv, IntPtr native__this, IntPtr native_syncSamples, IntPtr native_syncSampleTimes, long timeScale, IntPtr native_otherTracksTimes)
        {
            var __this = global::Java.Lang.Object.GetObject<SyncSampleIntersectFinderImpl> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            long[]? syncSamples = (long[]?) JNIEnv.GetArray (native_syncSamples, JniHandleOwnership.DoNotTransfer, typeof (long));
            long[]? syncSampleTimes = (long[]?) JNIEnv.GetArray (native_syncSampleTimes, JniHandleOwnership.DoNotTransfer, typeof (long));
            long[][]? otherTracksTimes = (long[][]?) JNIEnv.GetArray (native_otherTracksTimes, JniHandleOwnership.DoNotTransfer, typeof (long[]));
            var __ret = JNIEnv.NewArray (__this.GetCommonIndices (syncSamples, syncSampleTimes, timeScale, otherTracksTimes ));
            if (syncSamples != null)
                JNIEnv.CopyArray (syncSamples, native_syncSamples);
            if (syncSampleTimes != null)
                JNIEnv.CopyArray (syncSampleTimes, native_syncSampleTimes);
            if (otherTracksTimes != null)
                JNIEnv.CopyArray (otherTracksTimes, native_otherTracksTimes);
            return __ret;
        }
#pragma warning restore 0169

        static IntPtr id_getCommonIndices_arrayJarrayJJarrayarrayJ;
        // Metadata.xml XPath method reference: path="/api/package[@name='com.googlecode.mp4parser.authoring.builder']/class[@name='SyncSampleIntersectFinderImpl']/method[@name='getCommonIndices' and count(parameter)=4 and parameter[1][@type='long[]'] and parameter[2][@type='long[]'] and parameter[3][@type='long'] and parameter[4][@type='long[][]']]"
        [global::Android.Runtime.Register ("getCommonIndices", "([J[JJ[[J)[J", "GetGetCommonIndices_arrayJarrayJJarrayarrayJHandler")]
        public unsafe virtual long[] GetCommonIndices (long[] syncSamples, long[] syncSampleTimes, long timeScale, params long[][] otherTracksTimes)
        {
            if (id_getCommonIndices_arrayJarrayJJarrayarrayJ == IntPtr.Zero)
                id_getCommonIndices_arrayJarrayJJarrayarrayJ = JNIEnv.GetMethodID (class_ref, "getCommonIndices", "([J[JJ[[J)[J");
            IntPtr native_syncSamples = JNIEnv.NewArray (syncSamples);
            IntPtr native_syncSampleTimes = JNIEnv.NewArray (syncSampleTimes);
            // Because otherTracksTimes is params, a call such as GetCommonIndices(s, t, 1000, a,
            // b) arrives here as a two-element long[][] and is sent to Java as an array holding a
            // and b.
            IntPtr native_otherTracksTimes = JNIEnv.NewArray (otherTracksTimes);
            try {
                JValue* __args = stackalloc JValue [4];
                __args [0] = new JValue (native_syncSamples);
                __args [1] = new JValue (native_syncSampleTimes);
                __args [2] = new JValue (timeScale);
                __args [3] = new JValue (native_otherTracksTimes);
                long[] __rval;
                // The exact type uses virtual dispatch. A subclass calls this class's Java
                // implementation non-virtually, so a managed override that calls base does not
                // loop back into itself.
                if (GetType () == ThresholdType)
                    __rval = (long[]) JNIEnv.GetArray (JNIEnv.CallObjectMethod  (Handle, id_getCommonIndices_arrayJarrayJJarrayarrayJ, __args), JniHandleOwnership.TransferLocalRef, typeof (long));
                else
                    __rval = (long[]) JNIEnv.GetArray (JNIEnv.CallNonvirtualObjectMethod  (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "getCommonIndices", "([J[JJ[[J)[J"), __args), JniHandleOwnership.TransferLocalRef, typeof (long));
                return __rval;
            } finally {
                // Each Java array's contents are copied back into the caller's array before its
                // local reference is deleted. For example, if Java changes element 0 of
                // syncSamples {1, 50, 100} to 2, the caller then sees {2, 50, 100}. A null input
                // has no managed array to fill, so it is skipped.
                if (syncSamples != null) {
                    JNIEnv.CopyArray (native_syncSamples, syncSamples);
                    JNIEnv.DeleteLocalRef (native_syncSamples);
                }
                if (syncSampleTimes != null) {
                    JNIEnv.CopyArray (native_syncSampleTimes, syncSampleTimes);
                    JNIEnv.DeleteLocalRef (native_syncSampleTimes);
                }
                if (otherTracksTimes != null) {
                    JNIEnv.CopyArray (native_otherTracksTimes, otherTracksTimes);
                    JNIEnv.DeleteLocalRef (native_otherTracksTimes);
                }
                // Keeps the managed arrays reachable until the Java call and the copy-back have
                // finished.
                global::System.GC.KeepAlive (syncSamples);
                global::System.GC.KeepAlive (syncSampleTimes);
                global::System.GC.KeepAlive (otherTracksTimes);
            }
        }

        /// <summary>
        /// Wraps a Java nested class. With only the handle constructor, managed code gets instances
        /// only by wrapping Java objects that already exist.
        /// </summary>
        [global::Android.Runtime.Register ("com/googlecode/mp4parser/authoring/builder/SyncSampleIntersectFinderImpl$CacheTuple", DoNotGenerateAcw=true)]
        public class CacheTuple : global::Java.Lang.Object {

            internal new static IntPtr java_class_handle;
            internal static IntPtr class_ref {
                get {
                    return JNIEnv.FindClass ("com/googlecode/mp4parser/authoring/builder/SyncSampleIntersectFinderImpl$CacheTuple", ref java_class_handle);
                }
            }

            protected override IntPtr ThresholdClass {
                get { return class_ref; }
            }

            protected override global::System.Type ThresholdType {
                get { return typeof (SyncSampleIntersectFinderImpl.CacheTuple); }
            }

            protected CacheTuple (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer)
            {
            }
        }
    }
}
