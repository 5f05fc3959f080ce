/*
 * Presents a Java exception type as a Java.Lang.Exception in C#, with BytesRead reading the Java
 * int from getBytesRead. Only the protected handle constructor exists, so outside of subclasses an
 * instance always wraps an existing Java object. The n_ callback and its cached delegate let Java
 * reach a C# override of BytesRead.
 */
using System;

using Android.Runtime;

namespace Com.Github.Alnerex.Simplertmp.IO {
	// Metadata.xml XPath class reference: path="/api/package[@name='com.github.alnerex.simplertmp.io']/class[@name='WindowAckRequired']"
	[Register ("com/github/alnerex/simplertmp/io/WindowAckRequired", DoNotGenerateAcw=true)]
	public class WindowAckRequired : global::Java.Lang.Exception {

		/// <summary>
		/// Cached delegate for Java calls into a C# override of getBytesRead, created on first
		/// request.
		/// </summary>
		static Delegate cb_getBytesRead;
#pragma warning disable 0169
		static Delegate GetGetBytesReadHandler ()
		{
			if (cb_getBytesRead == null)
				cb_getBytesRead = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, int>) n_GetBytesRead);
			return cb_getBytesRead;
		}

		static int n_GetBytesRead (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Github.Alnerex.Simplertmp.IO.WindowAckRequired __this = global::Java.Lang.Object.GetObject<global::Com.Github.Alnerex.Simplertmp.IO.WindowAckRequired> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			// Reads the possibly overridden property on the C# peer found for Java's this, which
			// stays owned by the caller.
			return __this.BytesRead;
		}
#pragma warning restore 0169

		static IntPtr id_getBytesRead;
		// Metadata.xml XPath method reference: path="/api/package[@name='com.github.alnerex.simplertmp.io']/class[@name='WindowAckRequired']/method[@name='getBytesRead' and count(parameter)=0]"
		public virtual unsafe int BytesRead {
			[Register ("getBytesRead", "()I", "GetGetBytesReadHandler")]
			get {
				// The method ID is looked up once against class_ref; class_ref being declared
				// further down changes nothing, since static member order does not matter here.
				if (id_getBytesRead == IntPtr.Zero)
					id_getBytesRead = JNIEnv.GetMethodID (class_ref, "getBytesRead", "()I");
				try {

					// The non-virtual call on ThresholdClass for C# subclasses keeps a Java
					// virtual call from dispatching back into the override.
					if (GetType () == ThresholdType)
						return JNIEnv.CallIntMethod  (Handle, id_getBytesRead);
					else
						return JNIEnv.CallNonvirtualIntMethod  (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "getBytesRead", "()I"));
				} finally {
				}
			}
		}

		internal static IntPtr java_class_handle;
		internal static IntPtr class_ref {
			get {
				return JNIEnv.FindClass ("com/github/alnerex/simplertmp/io/WindowAckRequired", ref java_class_handle);
			}
		}

		protected override IntPtr ThresholdClass {
			get { return class_ref; }
		}

		protected override global::System.Type ThresholdType {
			get { return typeof (WindowAckRequired); }
		}

		/// <summary>
		/// Used by the runtime to wrap a Java exception object by handle; transfer says who owns
		/// that reference.
		/// </summary>
		protected WindowAckRequired (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}
	}
}
