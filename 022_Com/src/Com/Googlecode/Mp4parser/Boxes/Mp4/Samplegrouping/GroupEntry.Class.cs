using System;
using Android.Runtime;

namespace Com.Googlecode.Mp4parser.Boxes.Mp4.Samplegrouping {

	// The abstract class whose invoker GroupEntry.cs holds; RateShareEntry and VisualRandomAccessEntry derive from it.
	[global::Android.Runtime.Register ("com/googlecode/mp4parser/boxes/mp4/samplegrouping/GroupEntry", DoNotGenerateAcw=true)]
	public abstract class GroupEntry : global::Java.Lang.Object {

		internal static IntPtr java_class_handle;
		internal static IntPtr class_ref {
			get {
				return JNIEnv.FindClass ("com/googlecode/mp4parser/boxes/mp4/samplegrouping/GroupEntry", ref java_class_handle);
			}
		}

		protected override IntPtr ThresholdClass {
			get { return class_ref; }
		}

		protected override global::System.Type ThresholdType {
			get { return typeof (GroupEntry); }
		}

		protected GroupEntry (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}

		static Delegate cb_get;
#pragma warning disable 0169
		static Delegate GetGetHandler ()
		{
			if (cb_get == null)
				cb_get = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_L) n_Get);
			return cb_get;
		}

		static IntPtr n_Get (IntPtr jnienv, IntPtr native__this)
		{
			GroupEntry __this = global::Java.Lang.Object.GetObject<GroupEntry> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			return JNIEnv.ToLocalJniHandle (__this.Get ());
		}
#pragma warning restore 0169

		[Register ("get", "()Ljava/nio/ByteBuffer;", "GetGetHandler")]
		public abstract global::Java.Nio.ByteBuffer Get ();

		static Delegate cb_parse_Ljava_nio_ByteBuffer_;
#pragma warning disable 0169
		static Delegate GetParse_Ljava_nio_ByteBuffer_Handler ()
		{
			if (cb_parse_Ljava_nio_ByteBuffer_ == null)
				cb_parse_Ljava_nio_ByteBuffer_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_V) n_Parse_Ljava_nio_ByteBuffer_);
			return cb_parse_Ljava_nio_ByteBuffer_;
		}

		static void n_Parse_Ljava_nio_ByteBuffer_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			GroupEntry __this = global::Java.Lang.Object.GetObject<GroupEntry> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			global::Java.Nio.ByteBuffer p0 = global::Java.Lang.Object.GetObject<global::Java.Nio.ByteBuffer> (native_p0, JniHandleOwnership.DoNotTransfer);
			__this.Parse (p0);
		}
#pragma warning restore 0169

		[Register ("parse", "(Ljava/nio/ByteBuffer;)V", "GetParse_Ljava_nio_ByteBuffer_Handler")]
		public abstract void Parse (global::Java.Nio.ByteBuffer p0);
	}
}
