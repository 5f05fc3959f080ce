/*
 * Wraps the Java AudioQuality class. The public constructor creates a new Java instance, and the
 * protected one wraps a Java object that already exists. Creation depends on the runtime type: an
 * exact AudioQuality uses the Java no-argument constructor found through class_ref, while a
 * managed subclass has its matching Java type created instead.
 */
using System;
using Android.Runtime;

namespace Com.Googlecode.Mp4parser.Authoring.Adaptivestreaming
{
    [global::Android.Runtime.Register ("com/googlecode/mp4parser/authoring/adaptivestreaming/AudioQuality", DoNotGenerateAcw=true)]
    public class AudioQuality : global::Java.Lang.Object {
        internal static IntPtr java_class_handle;
        internal static  IntPtr class_ref {
            get {
                return JNIEnv.FindClass ("com/googlecode/mp4parser/authoring/adaptivestreaming/AudioQuality", ref java_class_handle);
            }
        }

        protected override IntPtr ThresholdClass {
            get { return class_ref; }
        }

        protected override global::System.Type ThresholdType {
            get { return typeof (AudioQuality); }
        }

        /// <summary>
        /// Takes an existing Java reference; transfer decides whether the wrapper owns it.
        /// </summary>
        protected AudioQuality (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}
        static IntPtr id_ctor;
        // Metadata.xml XPath constructor reference: path="/api/package[@name='com.googlecode.mp4parser.authoring.adaptivestreaming']/class[@name='AudioQuality']/constructor[@name='AudioQuality' and count(parameter)=0]"
        [Register (".ctor", "()V", "")]
        public unsafe AudioQuality () : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
        {
            // If a handle is already attached, construction stops here, so no second Java object
            // is created.
            if (Handle != IntPtr.Zero)
                return;

            try {
                // For a managed subclass, an instance is created from the subclass type, so Java
                // gets the subclass's counterpart rather than a plain AudioQuality.
                if (GetType () != typeof (AudioQuality)) {
                    SetHandle (JNIEnv.StartCreateInstance (GetType (), "()V"), JniHandleOwnership.TransferLocalRef);
                    JNIEnv.FinishCreateInstance (Handle, "()V");
                    return;
                }

                // The constructor ID is resolved once and then reused by every later construction
                // of a plain AudioQuality.
                if (id_ctor == IntPtr.Zero)
                    id_ctor = JNIEnv.GetMethodID (class_ref, "<init>", "()V");
                SetHandle (JNIEnv.StartCreateInstance (class_ref, id_ctor), JniHandleOwnership.TransferLocalRef);
                JNIEnv.FinishCreateInstance (Handle, class_ref, id_ctor);
            } finally {
            }
        }

	}
}
