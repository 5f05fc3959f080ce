/*
 * Exposes a Java manifest-writer base class to managed code through JNI, giving subclasses access
 * to its two long-array fields and its fragment-alignment method. Each field or method ID is
 * looked up once by name and signature, then kept in a static field for later calls. Calls from
 * managed code go into Java through class_ref. Calls that Java makes on an object whose managed
 * type overrides CheckFragmentsAlign come back through a registered handler delegate. Arrays are
 * copied in both directions, so changes made on either side show up in the caller's array.
 */
using System;
using System.Collections.Generic;
using Android.Runtime;

namespace Com.Googlecode.Mp4parser.Authoring.Adaptivestreaming
{
    [global::Android.Runtime.Register ("com/googlecode/mp4parser/authoring/adaptivestreaming/AbstractManifestWriter", DoNotGenerateAcw=true)]
    public abstract class AbstractManifestWriter : global::Java.Lang.Object {
        /// <summary>
        /// Cached JNI field ID for the Java "audioFragmentsDurations" field; it stays IntPtr.Zero
        /// until the property is first read or written.
        /// </summary>
        static IntPtr audioFragmentsDurations_jfieldId;

        [global::Android.Runtime.Register ("audioFragmentsDurations")]
        protected IList<long> AudioFragmentsDurations {
            get {
                // The getter and the setter both resolve the ID lazily, so either one may be the
                // first to run.
                if (audioFragmentsDurations_jfieldId == IntPtr.Zero)
                    audioFragmentsDurations_jfieldId = JNIEnv.GetFieldID (class_ref, "audioFragmentsDurations", "[J");
                // GetObjectField hands back a new local reference, and TransferLocalRef lets
                // FromJniHandle take ownership of it and release it.
                return JavaArray<long>.FromJniHandle (JNIEnv.GetObjectField (Handle, audioFragmentsDurations_jfieldId), JniHandleOwnership.TransferLocalRef);
            }
            set {
                if (audioFragmentsDurations_jfieldId == IntPtr.Zero)
                    audioFragmentsDurations_jfieldId = JNIEnv.GetFieldID (class_ref, "audioFragmentsDurations", "[J");
                // ToLocalJniHandle builds a new Java long[] from the managed list, and the finally
                // block below deletes that local reference even if SetField throws.
                IntPtr native_value = JavaArray<long>.ToLocalJniHandle (value);
                try {
                    JNIEnv.SetField (Handle, audioFragmentsDurations_jfieldId, native_value);
                }
                finally {
                    JNIEnv.DeleteLocalRef (native_value);
                }
            }
        }

        /// <summary>
        /// Same scheme as the audio field, for the Java "videoFragmentsDurations" long[] field.
        /// </summary>
        static IntPtr videoFragmentsDurations_jfieldId;

        [global::Android.Runtime.Register ("videoFragmentsDurations")]
        protected IList<long> VideoFragmentsDurations {
            get {
                if (videoFragmentsDurations_jfieldId == IntPtr.Zero)
                    videoFragmentsDurations_jfieldId = JNIEnv.GetFieldID (class_ref, "videoFragmentsDurations", "[J");
                return JavaArray<long>.FromJniHandle (JNIEnv.GetObjectField (Handle, videoFragmentsDurations_jfieldId), JniHandleOwnership.TransferLocalRef);
            }
            set {
                if (videoFragmentsDurations_jfieldId == IntPtr.Zero)
                    videoFragmentsDurations_jfieldId = JNIEnv.GetFieldID (class_ref, "videoFragmentsDurations", "[J");
                IntPtr native_value = JavaArray<long>.ToLocalJniHandle (value);
                try {
                    JNIEnv.SetField (Handle, videoFragmentsDurations_jfieldId, native_value);
                }
                finally {
                    JNIEnv.DeleteLocalRef (native_value);
                }
            }
        }
        /// <summary>
        /// Holds the Java class reference that FindClass resolves on first use and reuses
        /// afterwards. It is declared new because the base type has a member with the same name.
        /// </summary>
        internal static new IntPtr java_class_handle;
        internal static  IntPtr class_ref {
            get {
                return JNIEnv.FindClass ("com/googlecode/mp4parser/authoring/adaptivestreaming/AbstractManifestWriter", ref java_class_handle);
            }
        }

        /// <summary>
        /// ThresholdClass and ThresholdType tell the method wrappers which Java class this wrapper
        /// stands for, so they can choose between virtual and nonvirtual dispatch.
        /// </summary>
        protected override IntPtr ThresholdClass {
            get { return class_ref; }
        }

        protected override global::System.Type ThresholdType {
            get { return typeof (AbstractManifestWriter); }
        }

        /// <summary>
        /// Wraps a Java object that already exists; transfer states whether this wrapper takes
        /// ownership of javaReference.
        /// </summary>
        protected AbstractManifestWriter (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}

        static IntPtr id_checkFragmentsAlign_arrayJarrayJ;

        [Register ("checkFragmentsAlign", "([J[J)[J", "GetCheckFragmentsAlign_arrayJarrayJHandler")]
        protected virtual unsafe long[] CheckFragmentsAlign (long[] referenceTimes, long[] checkTimes)
        {
            if (id_checkFragmentsAlign_arrayJarrayJ == IntPtr.Zero)
                id_checkFragmentsAlign_arrayJarrayJ = JNIEnv.GetMethodID (class_ref, "checkFragmentsAlign", "([J[J)[J");
            // Both managed arrays are copied into new Java arrays, because Java cannot read
            // managed memory.
            IntPtr native_referenceTimes = JNIEnv.NewArray (referenceTimes);
            IntPtr native_checkTimes = JNIEnv.NewArray (checkTimes);
            try {
                JValue* __args = stackalloc JValue [2];
                __args [0] = new JValue (native_referenceTimes);
                __args [1] = new JValue (native_checkTimes);
                long[] __retval;
                // If the runtime type is exactly this class, the call is dispatched virtually. A
                // managed subclass instead takes the nonvirtual path on ThresholdClass, so the
                // Java base implementation runs rather than calling back into its own override.
                if (GetType () == ThresholdType)
                    __retval = (long[]) JNIEnv.GetArray (JNIEnv.CallObjectMethod (Handle, id_checkFragmentsAlign_arrayJarrayJ, __args), JniHandleOwnership.TransferLocalRef, typeof (long));
                else
                    __retval = (long[]) JNIEnv.GetArray (JNIEnv.CallNonvirtualObjectMethod (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "checkFragmentsAlign", "([J[J)[J"), __args), JniHandleOwnership.TransferLocalRef, typeof (long));
                return __retval;
            } finally {
                // After the call, the Java contents are copied back into the caller's array, so
                // any change Java made to an element is visible here; null arguments are skipped.
                if (referenceTimes != null) {
                    JNIEnv.CopyArray (native_referenceTimes, referenceTimes);
                    JNIEnv.DeleteLocalRef (native_referenceTimes);
                }
                if (checkTimes != null) {
                    JNIEnv.CopyArray (native_checkTimes, checkTimes);
                    JNIEnv.DeleteLocalRef (native_checkTimes);
                }
            }
        }
        static Delegate cb_checkFragmentsAlign_arrayJarrayJ;

        /// <summary>
        /// Builds the marshalling delegate on first request and caches it. Java uses it to reach a
        /// managed override of checkFragmentsAlign.
        /// </summary>
        static Delegate GetCheckFragmentsAlign_arrayJarrayJHandler ()
        {
            if (cb_checkFragmentsAlign_arrayJarrayJ == null)
                cb_checkFragmentsAlign_arrayJarrayJ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPLL_L) n_CheckFragmentsAlign_arrayJarrayJ);
            return cb_checkFragmentsAlign_arrayJarrayJ;
        }

        /// <summary>
        /// Java calls this when a managed subclass overrides the method. The Java object and arrays
        /// are wrapped with DoNotTransfer, because their references still belong to the Java
        /// caller.
        /// </summary>
        static IntPtr n_CheckFragmentsAlign_arrayJarrayJ (IntPtr jnienv, IntPtr native__this, IntPtr native_referenceTimes, IntPtr native_checkTimes)
        {
            AbstractManifestWriter __this = global::Java.Lang.Object.GetObject<AbstractManifestWriter> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            var referenceTimes = (long[]) JNIEnv.GetArray (native_referenceTimes, JniHandleOwnership.DoNotTransfer, typeof (long));
            var checkTimes = (long[]) JNIEnv.GetArray (native_checkTimes, JniHandleOwnership.DoNotTransfer, typeof (long));
            // The managed result is turned into a new Java long[] that is returned to Java.
            IntPtr __ret = JNIEnv.NewArray (__this.CheckFragmentsAlign (referenceTimes, checkTimes));
            // Copies any element changes the managed override made back into the Java argument
            // arrays.
            if (referenceTimes != null)
                JNIEnv.CopyArray (referenceTimes, native_referenceTimes);
            if (checkTimes != null)
                JNIEnv.CopyArray (checkTimes, native_checkTimes);
            return __ret;
        }

    }
}
