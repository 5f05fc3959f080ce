/*
 * Gives the abstract Java manifest-writer class a concrete managed type, so existing Java
 * instances of it can be wrapped and called.
 */
using System;
using Android.Runtime;

namespace Com.Googlecode.Mp4parser.Authoring.Adaptivestreaming
{
    [global::Android.Runtime.Register ("com/googlecode/mp4parser/authoring/adaptivestreaming/AbstractManifestWriter", DoNotGenerateAcw=true)]
    internal class AbstractManifestWriterInvoker : AbstractManifestWriter {

        public AbstractManifestWriterInvoker (IntPtr handle, JniHandleOwnership transfer) : base (handle, transfer) {}

        /// <summary>
        /// Because ThresholdType names this type, calls made through an invoker always take the
        /// virtual path.
        /// </summary>
        protected override global::System.Type ThresholdType {
            get { return typeof (AbstractManifestWriterInvoker); }
        }

    }
}
