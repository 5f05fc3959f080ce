using System;
using Android.Content;
using Android.Runtime;

namespace Net.Sydabex.Yasea
{
	/// <summary>
	/// Binding of the library's camera preview view, the view an SrsPublisher draws the camera
	/// into. Only the constructor YaseaPlugin.Android calls is bound. The context goes to the base
	/// view as well, since no JVM keeps it for View.Context here.
	/// </summary>
	[Register ("net/sydabex/yasea/SrsCameraView", DoNotGenerateAcw = true)]
	public class SrsCameraView : global::Android.Views.View
	{
		internal static IntPtr java_class_handle;
		internal static IntPtr class_ref {
			get { return JNIEnv.FindClass ("net/sydabex/yasea/SrsCameraView", ref java_class_handle); }
		}

		protected override IntPtr ThresholdClass {
			get { return class_ref; }
		}

		protected override Type ThresholdType {
			get { return typeof (SrsCameraView); }
		}

		protected SrsCameraView (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer)
		{
		}

		static IntPtr id_ctor_Landroid_content_Context_;
		[Register (".ctor", "(Landroid/content/Context;)V", "")]
		public unsafe SrsCameraView (global::Android.Content.Context context) : base (context)
		{
			if (Handle != IntPtr.Zero)
				return;

			try {
				JValue* __args = stackalloc JValue [1];
				__args [0] = new JValue (context);
				if (GetType () != typeof (SrsCameraView)) {
					SetHandle (
							JNIEnv.StartCreateInstance (GetType (), "(Landroid/content/Context;)V", __args),
							JniHandleOwnership.TransferLocalRef);
					JNIEnv.FinishCreateInstance (Handle, "(Landroid/content/Context;)V", __args);
					return;
				}

				if (id_ctor_Landroid_content_Context_ == IntPtr.Zero)
					id_ctor_Landroid_content_Context_ = JNIEnv.GetMethodID (class_ref, "<init>", "(Landroid/content/Context;)V");
				SetHandle (
						JNIEnv.StartCreateInstance (class_ref, id_ctor_Landroid_content_Context_, __args),
						JniHandleOwnership.TransferLocalRef);
				JNIEnv.FinishCreateInstance (Handle, class_ref, id_ctor_Landroid_content_Context_, __args);
			} finally {
				GC.KeepAlive (context);
			}
		}
	}
}
