/*
 * Lets C# create a Java RTMP decoder bound to a given RtmpSessionInfo through JNI. The static
 * class_ref caches the Java class. ThresholdClass and ThresholdType tell the runtime which Java
 * class and managed type this wrapper stands for. The protected handle constructor lets the
 * runtime wrap a Java object that already exists instead of creating a new one.
 */
using System;

using Android.Runtime;

namespace Com.Github.Alnerex.Simplertmp.IO {
	// Metadata.xml XPath class reference: path="/api/package[@name='com.github.alnerex.simplertmp.io']/class[@name='RtmpDecoder']"
	[global::Android.Runtime.Register ("com/github/alnerex/simplertmp/io/RtmpDecoder", DoNotGenerateAcw=true)]
	public class RtmpDecoder : global::Java.Lang.Object {
		internal static IntPtr java_class_handle;
		internal static IntPtr class_ref {
			get {
				return JNIEnv.FindClass ("com/github/alnerex/simplertmp/io/RtmpDecoder", ref java_class_handle);
			}
		}

		protected override IntPtr ThresholdClass {
			get { return class_ref; }
		}

		protected override global::System.Type ThresholdType {
			get { return typeof (RtmpDecoder); }
		}

		protected RtmpDecoder (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}

		static IntPtr id_ctor_Lcom_github_alnerex_simplertmp_io_RtmpSessionInfo_;
		// Metadata.xml XPath constructor reference: path="/api/package[@name='com.github.alnerex.simplertmp.io']/class[@name='RtmpDecoder']/constructor[@name='RtmpDecoder' and count(parameter)=1 and parameter[1][@type='com.github.alnerex.simplertmp.io.RtmpSessionInfo']]"
		[Register (".ctor", "(Lcom/github/alnerex/simplertmp/io/RtmpSessionInfo;)V", "")]
		public unsafe RtmpDecoder (global::Com.Github.Alnerex.Simplertmp.IO.RtmpSessionInfo rtmpSessionInfo)
			: base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			// A non-zero Handle means a Java object is already attached to this peer, so creating
			// another here would leave two Java objects behind one wrapper.
			if (Handle != IntPtr.Zero)
				return;

			try {
				JValue* __args = stackalloc JValue [1];
				__args [0] = new JValue (rtmpSessionInfo);
				// A C# subclass needs a Java instance of its own registered Java type, so that
				// instance is built from GetType() and the signature string rather than from the
				// base class's cached constructor ID.
				if (GetType () != typeof (RtmpDecoder)) {
					SetHandle (
							global::Android.Runtime.JNIEnv.StartCreateInstance (GetType (), "(Lcom/github/alnerex/simplertmp/io/RtmpSessionInfo;)V", __args),
							JniHandleOwnership.TransferLocalRef);
					global::Android.Runtime.JNIEnv.FinishCreateInstance (Handle, "(Lcom/github/alnerex/simplertmp/io/RtmpSessionInfo;)V", __args);
					return;
				}

				if (id_ctor_Lcom_github_alnerex_simplertmp_io_RtmpSessionInfo_ == IntPtr.Zero)
					id_ctor_Lcom_github_alnerex_simplertmp_io_RtmpSessionInfo_ = JNIEnv.GetMethodID (class_ref, "<init>", "(Lcom/github/alnerex/simplertmp/io/RtmpSessionInfo;)V");
				SetHandle (
						global::Android.Runtime.JNIEnv.StartCreateInstance (class_ref, id_ctor_Lcom_github_alnerex_simplertmp_io_RtmpSessionInfo_, __args),
						JniHandleOwnership.TransferLocalRef);
				JNIEnv.FinishCreateInstance (Handle, class_ref, id_ctor_Lcom_github_alnerex_simplertmp_io_RtmpSessionInfo_, __args);
			} finally {
				// Keeps the managed argument reachable until the JNI calls that read its handle
				// through __args have returned.
				GC.KeepAlive (rtmpSessionInfo);
			}
		}

	}
}
