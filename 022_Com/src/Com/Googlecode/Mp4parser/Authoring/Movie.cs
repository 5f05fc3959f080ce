using System;
using Android.Runtime;

namespace Com.Googlecode.Mp4parser.Authoring {

	// com.googlecode.mp4parser.authoring.Movie, which the builders and manifest writers take; only the type is named.
	[global::Android.Runtime.Register ("com/googlecode/mp4parser/authoring/Movie", DoNotGenerateAcw=true)]
	public class Movie : global::Java.Lang.Object {

		internal static IntPtr java_class_handle;
		internal static IntPtr class_ref {
			get {
				return JNIEnv.FindClass ("com/googlecode/mp4parser/authoring/Movie", ref java_class_handle);
			}
		}

		protected override IntPtr ThresholdClass {
			get { return class_ref; }
		}

		protected override global::System.Type ThresholdType {
			get { return typeof (Movie); }
		}

		protected Movie (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}
	}
}
