/*
 * Wraps the Java FlatManifestWriterImpl, a concrete subclass of the manifest-writer base, and
 * exposes two overridable methods. GetManifest takes a Movie and returns a string, and
 * CustomizeManifest takes a DOM document and returns one. Each method has three parts: a cached
 * method ID, a managed wrapper that calls into Java, and a static n_ callback with a cached
 * delegate that Java uses to reach a managed override. When the wrapper runs, it picks virtual or
 * nonvirtual dispatch by comparing the runtime type with ThresholdType, which keeps managed
 * overrides from calling themselves.
 */
using System;
using Android.Runtime;

namespace Com.Googlecode.Mp4parser.Authoring.Adaptivestreaming
{
    [global::Android.Runtime.Register ("com/googlecode/mp4parser/authoring/adaptivestreaming/FlatManifestWriterImpl", DoNotGenerateAcw=true)]
    public class FlatManifestWriterImpl : global::Com.Googlecode.Mp4parser.Authoring.Adaptivestreaming.AbstractManifestWriter {
        /// <summary>
        /// Hides the base class's handle and class_ref, so the lookups in this class resolve
        /// FlatManifestWriterImpl and not the abstract base.
        /// </summary>
        internal static new IntPtr java_class_handle;
        internal static new IntPtr class_ref {
            get {
                return JNIEnv.FindClass ("com/googlecode/mp4parser/authoring/adaptivestreaming/FlatManifestWriterImpl", ref java_class_handle);
            }
        }

        protected override IntPtr ThresholdClass {
            get { return class_ref; }
        }

        protected override global::System.Type ThresholdType {
            get { return typeof (FlatManifestWriterImpl); }
        }

        protected FlatManifestWriterImpl (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}
        /// <summary>
        /// Cached delegate for the customizeManifest callback. It is created on first request by
        /// the handler method below.
        /// </summary>
        static Delegate cb_customizeManifest_Lorg_w3c_dom_Document_;

        static IntPtr id_customizeManifest_Lorg_w3c_dom_Document_;

        static Delegate GetCustomizeManifest_Lorg_w3c_dom_Document_Handler ()
        {
            if (cb_customizeManifest_Lorg_w3c_dom_Document_ == null)
                cb_customizeManifest_Lorg_w3c_dom_Document_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_L) n_CustomizeManifest_Lorg_w3c_dom_Document_);
            return cb_customizeManifest_Lorg_w3c_dom_Document_;
        }

        /// <summary>
        /// Java calls this when a managed subclass overrides customizeManifest. Both arguments are
        /// wrapped with DoNotTransfer, because the Java caller keeps ownership of its references.
        /// </summary>
        static IntPtr n_CustomizeManifest_Lorg_w3c_dom_Document_ (IntPtr jnienv, IntPtr native__this, IntPtr native_manifest)
        {
            FlatManifestWriterImpl __this = global::Java.Lang.Object.GetObject<FlatManifestWriterImpl> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            global::Org.W3c.Dom.IDocument manifest = global::Java.Lang.Object.GetObject<global::Org.W3c.Dom.IDocument> (native_manifest, JniHandleOwnership.DoNotTransfer);
            // The managed result is given to Java as a new local reference.
            IntPtr __ret = JNIEnv.ToLocalJniHandle (__this.CustomizeManifest (manifest));
            return __ret;
        }

        // Metadata.xml XPath method reference: path="/api/package[@name='com.googlecode.mp4parser.authoring.adaptivestreaming']/class[@name='FlatManifestWriterImpl']/method[@name='customizeManifest' and count(parameter)=1 and parameter[1][@type='org.w3c.dom.Document']]"
        [Register ("customizeManifest", "(Lorg/w3c/dom/Document;)Lorg/w3c/dom/Document;", "GetCustomizeManifest_Lorg_w3c_dom_Document_Handler")]
        protected virtual unsafe global::Org.W3c.Dom.IDocument CustomizeManifest (global::Org.W3c.Dom.IDocument manifest)
        {
            // The ID for the virtual path is cached after the first lookup. The nonvirtual branch
            // below looks its ID up again on every call.
            if (id_customizeManifest_Lorg_w3c_dom_Document_ == IntPtr.Zero)
                id_customizeManifest_Lorg_w3c_dom_Document_ = JNIEnv.GetMethodID (class_ref, "customizeManifest", "(Lorg/w3c/dom/Document;)Lorg/w3c/dom/Document;");
            try {
                JValue* __args = stackalloc JValue [1];
                __args [0] = new JValue (manifest);
                global::Org.W3c.Dom.IDocument __retval;
                // For example, if a managed type derives from FlatManifestWriterImpl, GetType() is
                // not equal to ThresholdType. The call then goes nonvirtually to the Java
                // implementation in this class.
                if (GetType () == ThresholdType)
                    __retval = global::Java.Lang.Object.GetObject<global::Org.W3c.Dom.IDocument> (JNIEnv.CallObjectMethod  (Handle, id_customizeManifest_Lorg_w3c_dom_Document_, __args), JniHandleOwnership.TransferLocalRef);
                else
                    __retval = global::Java.Lang.Object.GetObject<global::Org.W3c.Dom.IDocument> (JNIEnv.CallNonvirtualObjectMethod  (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "customizeManifest", "(Lorg/w3c/dom/Document;)Lorg/w3c/dom/Document;"), __args), JniHandleOwnership.TransferLocalRef);
                return __retval;
            } finally {
                // Keeps the managed manifest wrapper reachable until the Java call returns, so its
                // handle is not released while Java still uses it.
                GC.KeepAlive (manifest);
            }
        }
        static Delegate cb_getManifest_Lcom_googlecode_mp4parser_authoring_Movie_;

        static IntPtr id_getManifest_Lcom_googlecode_mp4parser_authoring_Movie_;

        static Delegate GetGetManifest_Lcom_googlecode_mp4parser_authoring_Movie_Handler ()
        {
            if (cb_getManifest_Lcom_googlecode_mp4parser_authoring_Movie_ == null)
                cb_getManifest_Lcom_googlecode_mp4parser_authoring_Movie_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_L) n_GetManifest_Lcom_googlecode_mp4parser_authoring_Movie_);
            return cb_getManifest_Lcom_googlecode_mp4parser_authoring_Movie_;
        }

        /// <summary>
        /// Java calls this for a managed override of getManifest; the returned managed string is
        /// copied into a new Java string.
        /// </summary>
        static IntPtr n_GetManifest_Lcom_googlecode_mp4parser_authoring_Movie_ (IntPtr jnienv, IntPtr native__this, IntPtr native_movie)
        {
            FlatManifestWriterImpl __this = global::Java.Lang.Object.GetObject<FlatManifestWriterImpl> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            global::Com.Googlecode.Mp4parser.Authoring.Movie movie = global::Java.Lang.Object.GetObject<global::Com.Googlecode.Mp4parser.Authoring.Movie> (native_movie, JniHandleOwnership.DoNotTransfer);
            IntPtr __ret = JNIEnv.NewString (__this.GetManifest (movie));
            return __ret;
        }

        // Metadata.xml XPath method reference: path="/api/package[@name='com.googlecode.mp4parser.authoring.adaptivestreaming']/class[@name='FlatManifestWriterImpl']/method[@name='getManifest' and count(parameter)=1 and parameter[1][@type='com.googlecode.mp4parser.authoring.Movie']]"
        [Register ("getManifest", "(Lcom/googlecode/mp4parser/authoring/Movie;)Ljava/lang/String;", "GetGetManifest_Lcom_googlecode_mp4parser_authoring_Movie_Handler")]
        public virtual unsafe string GetManifest (global::Com.Googlecode.Mp4parser.Authoring.Movie movie)
        {
            // The method ID is resolved lazily, and the signature must match the Java method
            // exactly or the lookup fails.
            if (id_getManifest_Lcom_googlecode_mp4parser_authoring_Movie_ == IntPtr.Zero)
                id_getManifest_Lcom_googlecode_mp4parser_authoring_Movie_ = JNIEnv.GetMethodID (class_ref, "getManifest", "(Lcom/googlecode/mp4parser/authoring/Movie;)Ljava/lang/String;");
            try {
                JValue* __args = stackalloc JValue [1];
                __args [0] = new JValue (movie);
                string __retval;
                // GetString converts the returned Java string to a managed string and frees the
                // local reference, because TransferLocalRef hands it ownership.
                if (GetType () == ThresholdType)
                    __retval = JNIEnv.GetString (JNIEnv.CallObjectMethod  (Handle, id_getManifest_Lcom_googlecode_mp4parser_authoring_Movie_, __args), JniHandleOwnership.TransferLocalRef);
                else
                    __retval = JNIEnv.GetString (JNIEnv.CallNonvirtualObjectMethod  (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "getManifest", "(Lcom/googlecode/mp4parser/authoring/Movie;)Ljava/lang/String;"), __args), JniHandleOwnership.TransferLocalRef);
                return __retval;
            } finally {
                // Keeps the Movie wrapper alive until the Java call has finished using its handle.
                GC.KeepAlive (movie);
            }
        }
    }
}
