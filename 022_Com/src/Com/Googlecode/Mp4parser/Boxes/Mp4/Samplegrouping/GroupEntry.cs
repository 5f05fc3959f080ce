/*
 * Wraps a Java GroupEntry object so managed code can call its get and parse methods through JNI.
 * Each call looks up its Java method ID on first use, caches it in a static field, and then
 * invokes that method on the wrapped handle.
 */
using System;
using Android.Runtime;

namespace Com.Googlecode.Mp4parser.Boxes.Mp4.Samplegrouping {
	// Metadata.xml XPath class reference: path="/api/package[@name='com.googlecode.mp4parser.boxes.mp4.samplegrouping']/class[@name='GroupEntry']"
	[global::Android.Runtime.Register ("com/googlecode/mp4parser/boxes/mp4/samplegrouping/GroupEntry", DoNotGenerateAcw=true)]
	internal class GroupEntryInvoker : global::Com.Googlecode.Mp4parser.Boxes.Mp4.Samplegrouping.GroupEntry {

		/// <summary>
		/// Cached method IDs start at zero, which marks them as not yet looked up.
		/// </summary>
		static IntPtr id_get;
		static IntPtr id_parse_Ljava_nio_ByteBuffer_;

		/// <summary>
		/// The transfer value says whether this wrapper takes ownership of the given Java
		/// reference.
		/// </summary>
		public GroupEntryInvoker (IntPtr handle, JniHandleOwnership transfer) : base (handle, transfer) {}

		protected override global::System.Type ThresholdType {
			get { return typeof (GroupEntryInvoker); }
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.googlecode.mp4parser.boxes.mp4.samplegrouping']/class[@name='GroupEntry']/method[@name='get' and count(parameter)=0]"
		[Register ("get", "()Ljava/nio/ByteBuffer;", "GetGetHandler")]
		public override unsafe global::Java.Nio.ByteBuffer Get ()
		{
			if (id_get == IntPtr.Zero)
				id_get = JNIEnv.GetMethodID (class_ref, "get", "()Ljava/nio/ByteBuffer;");
			try {

				// The returned local reference is handed to the managed wrapper, which takes
				// ownership of it; a null Java result gives null.
				return global::Java.Lang.Object.GetObject<Java.Nio.ByteBuffer> (JNIEnv.CallObjectMethod  (Handle, id_get), JniHandleOwnership.TransferLocalRef);
			} finally {
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.googlecode.mp4parser.boxes.mp4.samplegrouping']/class[@name='GroupEntry']/method[@name='parse' and count(parameter)=1 and parameter[1][@type='java.nio.ByteBuffer']]"
		[Register ("parse", "(Ljava/nio/ByteBuffer;)V", "GetParse_Ljava_nio_ByteBuffer_Handler")]
		public override unsafe void Parse (global::Java.Nio.ByteBuffer p0)
		{
			if (id_parse_Ljava_nio_ByteBuffer_ == IntPtr.Zero)
				id_parse_Ljava_nio_ByteBuffer_ = JNIEnv.GetMethodID (class_ref, "parse", "(Ljava/nio/ByteBuffer;)V");
			try {
				// A one-slot argument array, matching the single ByteBuffer parameter in the
				// signature.
				JValue* __args = stackalloc JValue [1];
				__args [0] = new JValue (p0);
				JNIEnv.CallVoidMethod (Handle, id_parse_Ljava_nio_ByteBuffer_, __args);
			} finally {
				// Only p0's raw handle went to Java, so this keeps p0 from being collected before
				// the call returns.
				GC.KeepAlive (p0);
			}
		}

	}
}
