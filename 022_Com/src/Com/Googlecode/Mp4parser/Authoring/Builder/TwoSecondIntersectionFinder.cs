/*
 * Wraps a Java intersection finder class so C# code can create it with a no-argument constructor;
 * no other Java member is reached from this wrapper. The constructor does nothing when a handle is
 * already set. Called from a managed subclass, it creates the Java class registered for that
 * subclass; otherwise it calls this class's Java constructor through a cached method ID.
 */
using System;
using Android.Runtime;
using Java.Interop;
using Java.Lang;
namespace Com.Googlecode.Mp4parser.Authoring.Builder
{
    [global::Android.Runtime.Register ("com/googlecode/mp4parser/authoring/builder/TwoSecondIntersectionFinder", DoNotGenerateAcw=true)]
    public class TwoSecondIntersectionFinder : global::Java.Lang.Object {

        /// <summary>
        /// Global reference to the Java class, looked up on the first class_ref access and reused
        /// after that.
        /// </summary>
        internal new static IntPtr java_class_handle;
        internal static IntPtr class_ref {
            get {
                return JNIEnv.FindClass ("com/googlecode/mp4parser/authoring/builder/TwoSecondIntersectionFinder", ref java_class_handle);
            }
        }

        protected override IntPtr ThresholdClass {
            get { return class_ref; }
        }

        protected override global::System.Type ThresholdType {
            get { return typeof (TwoSecondIntersectionFinder); }
        }

        /// <summary>
        /// Wraps an existing Java object; transfer decides whether this wrapper owns the given
        /// reference.
        /// </summary>
        protected TwoSecondIntersectionFinder (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer)
        {
        }

        static IntPtr id_ctor;
        // Metadata.xml XPath constructor reference: path="/api/package[@name='com.googlecode.mp4parser.authoring.builder']/class[@name='TwoSecondIntersectionFinder']/constructor[@name='TwoSecondIntersectionFinder' and count(parameter)=0]"
        [global::Android.Runtime.Register (".ctor", "()V", "")]
        public TwoSecondIntersectionFinder () : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
        {
            if (Handle != IntPtr.Zero)
                return;

            try {
                if (GetType () != typeof (TwoSecondIntersectionFinder)) {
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
    }
}
