using System;
using Android.Runtime;

namespace Net.Sydabex.Yasea
{
	/// <summary>
	/// Binding of the library's publisher: it drives the camera of an SrsCameraView and publishes
	/// the encoded stream over RTMP. Only the members YaseaPlugin.Android calls are bound.
	/// </summary>
	[Register ("net/sydabex/yasea/SrsPublisher", DoNotGenerateAcw = true)]
	public class SrsPublisher : global::Java.Lang.Object
	{
		internal static IntPtr java_class_handle;
		internal static IntPtr class_ref {
			get { return JNIEnv.FindClass ("net/sydabex/yasea/SrsPublisher", ref java_class_handle); }
		}

		protected override IntPtr ThresholdClass {
			get { return class_ref; }
		}

		protected override Type ThresholdType {
			get { return typeof (SrsPublisher); }
		}

		protected SrsPublisher (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer)
		{
		}

		static IntPtr id_ctor_Lnet_sydabex_yasea_SrsCameraView_;
		[Register (".ctor", "(Lnet/sydabex/yasea/SrsCameraView;)V", "")]
		public unsafe SrsPublisher (global::Net.Sydabex.Yasea.SrsCameraView view) : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			if (Handle != IntPtr.Zero)
				return;

			try {
				JValue* __args = stackalloc JValue [1];
				__args [0] = new JValue (view);
				if (GetType () != typeof (SrsPublisher)) {
					SetHandle (
							JNIEnv.StartCreateInstance (GetType (), "(Lnet/sydabex/yasea/SrsCameraView;)V", __args),
							JniHandleOwnership.TransferLocalRef);
					JNIEnv.FinishCreateInstance (Handle, "(Lnet/sydabex/yasea/SrsCameraView;)V", __args);
					return;
				}

				if (id_ctor_Lnet_sydabex_yasea_SrsCameraView_ == IntPtr.Zero)
					id_ctor_Lnet_sydabex_yasea_SrsCameraView_ = JNIEnv.GetMethodID (class_ref, "<init>", "(Lnet/sydabex/yasea/SrsCameraView;)V");
				SetHandle (
						JNIEnv.StartCreateInstance (class_ref, id_ctor_Lnet_sydabex_yasea_SrsCameraView_, __args),
						JniHandleOwnership.TransferLocalRef);
				JNIEnv.FinishCreateInstance (Handle, class_ref, id_ctor_Lnet_sydabex_yasea_SrsCameraView_, __args);
			} finally {
				GC.KeepAlive (view);
			}
		}

		static IntPtr id_setEncodeHandler_Lnet_sydabex_yasea_SrsEncodeHandler_;
		[Register ("setEncodeHandler", "(Lnet/sydabex/yasea/SrsEncodeHandler;)V", "")]
		public unsafe void SetEncodeHandler (global::Net.Sydabex.Yasea.SrsEncodeHandler handler)
		{
			if (id_setEncodeHandler_Lnet_sydabex_yasea_SrsEncodeHandler_ == IntPtr.Zero)
				id_setEncodeHandler_Lnet_sydabex_yasea_SrsEncodeHandler_ = JNIEnv.GetMethodID (class_ref, "setEncodeHandler", "(Lnet/sydabex/yasea/SrsEncodeHandler;)V");
			try {
				JValue* __args = stackalloc JValue [1];
				__args [0] = new JValue (handler);
				JNIEnv.CallVoidMethod (Handle, id_setEncodeHandler_Lnet_sydabex_yasea_SrsEncodeHandler_, __args);
			} finally {
				GC.KeepAlive (handler);
			}
		}

		static IntPtr id_setRtmpHandler_Lcom_github_alnerex_simplertmp_RtmpHandler_;
		[Register ("setRtmpHandler", "(Lcom/github/alnerex/simplertmp/RtmpHandler;)V", "")]
		public unsafe void SetRtmpHandler (global::Com.Github.Alnerex.Simplertmp.RtmpHandler handler)
		{
			if (id_setRtmpHandler_Lcom_github_alnerex_simplertmp_RtmpHandler_ == IntPtr.Zero)
				id_setRtmpHandler_Lcom_github_alnerex_simplertmp_RtmpHandler_ = JNIEnv.GetMethodID (class_ref, "setRtmpHandler", "(Lcom/github/alnerex/simplertmp/RtmpHandler;)V");
			try {
				JValue* __args = stackalloc JValue [1];
				__args [0] = new JValue (handler);
				JNIEnv.CallVoidMethod (Handle, id_setRtmpHandler_Lcom_github_alnerex_simplertmp_RtmpHandler_, __args);
			} finally {
				GC.KeepAlive (handler);
			}
		}

		static IntPtr id_setRecordHandler_Lnet_sydabex_yasea_SrsRecordHandler_;
		[Register ("setRecordHandler", "(Lnet/sydabex/yasea/SrsRecordHandler;)V", "")]
		public unsafe void SetRecordHandler (global::Net.Sydabex.Yasea.SrsRecordHandler handler)
		{
			if (id_setRecordHandler_Lnet_sydabex_yasea_SrsRecordHandler_ == IntPtr.Zero)
				id_setRecordHandler_Lnet_sydabex_yasea_SrsRecordHandler_ = JNIEnv.GetMethodID (class_ref, "setRecordHandler", "(Lnet/sydabex/yasea/SrsRecordHandler;)V");
			try {
				JValue* __args = stackalloc JValue [1];
				__args [0] = new JValue (handler);
				JNIEnv.CallVoidMethod (Handle, id_setRecordHandler_Lnet_sydabex_yasea_SrsRecordHandler_, __args);
			} finally {
				GC.KeepAlive (handler);
			}
		}

		static IntPtr id_setPreviewResolution_II;
		[Register ("setPreviewResolution", "(II)V", "")]
		public unsafe void SetPreviewResolution (int width, int height)
		{
			if (id_setPreviewResolution_II == IntPtr.Zero)
				id_setPreviewResolution_II = JNIEnv.GetMethodID (class_ref, "setPreviewResolution", "(II)V");
			JValue* __args = stackalloc JValue [2];
			__args [0] = new JValue (width);
			__args [1] = new JValue (height);
			JNIEnv.CallVoidMethod (Handle, id_setPreviewResolution_II, __args);
		}

		static IntPtr id_setOutputResolution_II;
		[Register ("setOutputResolution", "(II)V", "")]
		public unsafe void SetOutputResolution (int width, int height)
		{
			if (id_setOutputResolution_II == IntPtr.Zero)
				id_setOutputResolution_II = JNIEnv.GetMethodID (class_ref, "setOutputResolution", "(II)V");
			JValue* __args = stackalloc JValue [2];
			__args [0] = new JValue (width);
			__args [1] = new JValue (height);
			JNIEnv.CallVoidMethod (Handle, id_setOutputResolution_II, __args);
		}

		static IntPtr id_setVideoHDMode;
		[Register ("setVideoHDMode", "()V", "")]
		public void SetVideoHDMode ()
		{
			if (id_setVideoHDMode == IntPtr.Zero)
				id_setVideoHDMode = JNIEnv.GetMethodID (class_ref, "setVideoHDMode", "()V");
			JNIEnv.CallVoidMethod (Handle, id_setVideoHDMode);
		}

		static IntPtr id_startCamera;
		[Register ("startCamera", "()V", "")]
		public void StartCamera ()
		{
			if (id_startCamera == IntPtr.Zero)
				id_startCamera = JNIEnv.GetMethodID (class_ref, "startCamera", "()V");
			JNIEnv.CallVoidMethod (Handle, id_startCamera);
		}

		static IntPtr id_stopCamera;
		[Register ("stopCamera", "()V", "")]
		public void StopCamera ()
		{
			if (id_stopCamera == IntPtr.Zero)
				id_stopCamera = JNIEnv.GetMethodID (class_ref, "stopCamera", "()V");
			JNIEnv.CallVoidMethod (Handle, id_stopCamera);
		}

		static IntPtr id_startPublish_Ljava_lang_String_;
		[Register ("startPublish", "(Ljava/lang/String;)V", "")]
		public unsafe void StartPublish (string rtmpUrl)
		{
			if (id_startPublish_Ljava_lang_String_ == IntPtr.Zero)
				id_startPublish_Ljava_lang_String_ = JNIEnv.GetMethodID (class_ref, "startPublish", "(Ljava/lang/String;)V");
			IntPtr native_rtmpUrl = JNIEnv.NewString (rtmpUrl);
			try {
				JValue* __args = stackalloc JValue [1];
				__args [0] = new JValue (native_rtmpUrl);
				JNIEnv.CallVoidMethod (Handle, id_startPublish_Ljava_lang_String_, __args);
			} finally {
				JNIEnv.DeleteLocalRef (native_rtmpUrl);
			}
		}

		static IntPtr id_stopPublish;
		[Register ("stopPublish", "()V", "")]
		public void StopPublish ()
		{
			if (id_stopPublish == IntPtr.Zero)
				id_stopPublish = JNIEnv.GetMethodID (class_ref, "stopPublish", "()V");
			JNIEnv.CallVoidMethod (Handle, id_stopPublish);
		}

		static IntPtr id_switchCameraFace_I;
		[Register ("switchCameraFace", "(I)V", "")]
		public unsafe void SwitchCameraFace (int id)
		{
			if (id_switchCameraFace_I == IntPtr.Zero)
				id_switchCameraFace_I = JNIEnv.GetMethodID (class_ref, "switchCameraFace", "(I)V");
			JValue* __args = stackalloc JValue [1];
			__args [0] = new JValue (id);
			JNIEnv.CallVoidMethod (Handle, id_switchCameraFace_I, __args);
		}
	}
}
