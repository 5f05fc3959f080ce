/*
 * Wraps a Java fragmented builder so C# code can construct it and read the string list returned by
 * its getAllowedHandlers method. The constructor creates the Java object unless a handle is
 * already set. The AllowedHandlers property forwards to Java through a method ID cached on first
 * use. A static callback and a handler getter let Java reach a managed subclass that overrides
 * AllowedHandlers.
 */
using System;
using System.Collections.Generic;
using Android.Runtime;
using Java.Interop;
using Java.Lang;
using Java.Nio;
namespace Com.Googlecode.Mp4parser.Authoring.Builder
{
    [global::Android.Runtime.Register ("com/googlecode/mp4parser/authoring/builder/FragmentedMp4Builder", DoNotGenerateAcw=true)]
    public class FragmentedMp4Builder : global::Java.Lang.Object {

        internal new static IntPtr java_class_handle;
        internal static IntPtr class_ref {
            get {
                return JNIEnv.FindClass ("com/googlecode/mp4parser/authoring/builder/FragmentedMp4Builder", ref java_class_handle);
            }
        }

        protected override IntPtr ThresholdClass {
            get { return class_ref; }
        }

        protected override global::System.Type ThresholdType {
            get { return typeof (FragmentedMp4Builder); }
        }

        /// <summary>
        /// Wraps an existing Java object instead of creating one; transfer says whether the wrapper
        /// owns the given reference.
        /// </summary>
        protected FragmentedMp4Builder (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer)
        {
        }

        static IntPtr id_ctor;
        // Metadata.xml XPath constructor reference: path="/api/package[@name='com.googlecode.mp4parser.authoring.builder']/class[@name='FragmentedMp4Builder']/constructor[@name='FragmentedMp4Builder' and count(parameter)=0]"
        [global::Android.Runtime.Register (".ctor", "()V", "")]
        public FragmentedMp4Builder () : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
        {
            if (Handle != IntPtr.Zero)
                return;

            try {
                // A managed subclass is created through the Java class registered for it, so that
                // its overrides are reachable from Java; the exact type instead uses the cached
                // constructor ID of this class.
                if (GetType () != typeof (FragmentedMp4Builder)) {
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

        static Delegate cb_getAllowedHandlers;
#pragma warning disable 0169
        static Delegate GetGetAllowedHandlersHandler ()
        {
            // The delegate is created once and kept in a static field, so repeated registrations
            // reuse it.
            if (cb_getAllowedHandlers == null)
                cb_getAllowedHandlers = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_L) n_GetAllowedHandlers);
            return cb_getAllowedHandlers;
        }

        /// <summary>
        /// Called by Java on a managed subclass. It reads the overridden AllowedHandlers and hands
        /// Java a local reference to that list.
        /// </summary>
        static IntPtr n_GetAllowedHandlers (IntPtr jnienv, IntPtr native__this)
        {
            var __this = global::Java.Lang.Object.GetObject<FragmentedMp4Builder> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            return global::Android.Runtime.JavaList<string>.ToLocalJniHandle (__this.AllowedHandlers);
        }
#pragma warning restore 0169

        static IntPtr id_getAllowedHandlers;
        public virtual global::System.Collections.Generic.IList<string>? AllowedHandlers {
            // Metadata.xml XPath method reference: path="/api/package[@name='com.googlecode.mp4parser.authoring.builder']/class[@name='FragmentedMp4Builder']/method[@name='getAllowedHandlers' and count(parameter)=0]"
            [global::Android.Runtime.Register ("getAllowedHandlers", "()Ljava/util/List;", "GetGetAllowedHandlersHandler")]
            get {
                if (id_getAllowedHandlers == IntPtr.Zero)
                    id_getAllowedHandlers = JNIEnv.GetMethodID (class_ref, "getAllowedHandlers", "()Ljava/util/List;");
                try {

                    // Each read calls Java again and wraps a new local reference, so callers get a
                    // fresh IList on every access rather than a cached one.
                    if (GetType () == ThresholdType)
                        return global::Android.Runtime.JavaList<string>.FromJniHandle (JNIEnv.CallObjectMethod  (Handle, id_getAllowedHandlers), JniHandleOwnership.TransferLocalRef);
                    else
                        return global::Android.Runtime.JavaList<string>.FromJniHandle (JNIEnv.CallNonvirtualObjectMethod  (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "getAllowedHandlers", "()Ljava/util/List;")), JniHandleOwnership.TransferLocalRef);
                } finally {
                }
            }
        }

    }
}
