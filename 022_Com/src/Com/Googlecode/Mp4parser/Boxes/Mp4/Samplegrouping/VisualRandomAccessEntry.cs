/*
 * Exposes a Java sample-group entry to .NET by forwarding each property and method through JNI to
 * the Java object held in Handle. Calls from .NET look up a Java method ID once, store it in a
 * static field and reuse it. When the runtime object is a .NET subclass, the call is made
 * nonvirtually against this class, so Java does not dispatch back into the subclass override.
 * Calls from Java take the reverse path through the n_ static methods: the Register attributes
 * name the Get...Handler method that supplies each one, and each n_ method recovers the managed
 * wrapper from the native pointer and calls the matching managed member. The leading-sample count,
 * its known flag and the byte-buffer form read by Get and written by Parse are all read from or
 * written to the Java object.
 */
using System;
using Android.Runtime;

namespace Com.Googlecode.Mp4parser.Boxes.Mp4.Samplegrouping
{
	// Metadata.xml XPath class reference: path="/api/package[@name='com.googlecode.mp4parser.boxes.mp4.samplegrouping']/class[@name='VisualRandomAccessEntry']"
	[global::Android.Runtime.Register ("com/googlecode/mp4parser/boxes/mp4/samplegrouping/VisualRandomAccessEntry", DoNotGenerateAcw=true)]
	public class VisualRandomAccessEntry : global::Com.Googlecode.Mp4parser.Boxes.Mp4.Samplegrouping.GroupEntry {
		// Metadata.xml XPath field reference: path="/api/package[@name='com.googlecode.mp4parser.boxes.mp4.samplegrouping']/class[@name='VisualRandomAccessEntry']/field[@name='TYPE']"
		[Register ("TYPE")]
		public const string Type = "rap ";

		/// <summary>
		/// Cached Java class reference. FindClass fills it through the ref argument on first use,
		/// and later reads return the stored handle.
		/// </summary>
		internal static IntPtr java_class_handle;
		internal static IntPtr class_ref {
			get {
				return JNIEnv.FindClass ("com/googlecode/mp4parser/boxes/mp4/samplegrouping/VisualRandomAccessEntry", ref java_class_handle);
			}
		}

		/// <summary>
		/// Marks the boundary used by every member below. A call on an object whose runtime type
		/// equals ThresholdType uses virtual JNI dispatch. Any other call goes nonvirtually to the
		/// implementation on ThresholdClass.
		/// </summary>
		protected override IntPtr ThresholdClass {
			get { return class_ref; }
		}

		protected override global::System.Type ThresholdType {
			get { return typeof (VisualRandomAccessEntry); }
		}

		/// <summary>
		/// Wraps an existing Java object. The transfer argument decides whether this wrapper takes
		/// over the JNI reference it is given.
		/// </summary>
		protected VisualRandomAccessEntry (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}

		static IntPtr id_ctor;
		// Metadata.xml XPath constructor reference: path="/api/package[@name='com.googlecode.mp4parser.boxes.mp4.samplegrouping']/class[@name='VisualRandomAccessEntry']/constructor[@name='VisualRandomAccessEntry' and count(parameter)=0]"
		[Register (".ctor", "()V", "")]
		public unsafe VisualRandomAccessEntry () : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			// A Java object is already attached, so construction stops here instead of creating a
			// second one.
			if (Handle != IntPtr.Zero)
				return;

			try {
				// For a .NET subclass, the Java object is created from the Java type registered
				// for GetType(), not from this class. That lets Java overrides route back into the
				// subclass, and the cached id_ctor is not used in this case.
				if (GetType () != typeof (VisualRandomAccessEntry)) {
					SetHandle (
							JNIEnv.StartCreateInstance (GetType (), "()V"),
							JniHandleOwnership.TransferLocalRef);
					JNIEnv.FinishCreateInstance (Handle, "()V");
					return;
				}
				// Only the exact type reaches this point. The no-argument constructor ID is looked
				// up the first time and shared by later instances.
				if (id_ctor == IntPtr.Zero)
					id_ctor = JNIEnv.GetMethodID (class_ref, "<init>", "()V");
				// TransferLocalRef hands the local reference from StartCreateInstance to this
				// wrapper, which then owns it.
				SetHandle (
						JNIEnv.StartCreateInstance (class_ref, id_ctor),
						JniHandleOwnership.TransferLocalRef);
				JNIEnv.FinishCreateInstance (Handle, class_ref, id_ctor);
			} finally {
			}
		}

		/// <summary>
		/// Delegate for the Java-to-.NET getter callback. The handler below builds it once, and
		/// later requests return the same delegate.
		/// </summary>
		static Delegate cb_getNumLeadingSamples;
#pragma warning disable 0169
		/// <summary>
		/// Named in the Register attribute on the NumLeadingSamples getter, so that Java calls to
		/// getNumLeadingSamples can reach n_GetNumLeadingSamples.
		/// </summary>
		static Delegate GetGetNumLeadingSamplesHandler ()
		{
			if (cb_getNumLeadingSamples == null)
				cb_getNumLeadingSamples = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_S) n_GetNumLeadingSamples);
			return cb_getNumLeadingSamples;
		}

		/// <summary>
		/// Entered from Java. It resolves the wrapper for native__this without taking ownership
		/// (DoNotTransfer), then reads the managed property, so a subclass override runs.
		/// </summary>
		static short n_GetNumLeadingSamples (IntPtr jnienv, IntPtr native__this)
		{
			VisualRandomAccessEntry __this = global::Java.Lang.Object.GetObject<Com.Googlecode.Mp4parser.Boxes.Mp4.Samplegrouping.VisualRandomAccessEntry> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			return __this.NumLeadingSamples;
		}
#pragma warning restore 0169

		static Delegate cb_setNumLeadingSamples_S;
#pragma warning disable 0169
		static Delegate GetSetNumLeadingSamples_SHandler ()
		{
			if (cb_setNumLeadingSamples_S == null)
				cb_setNumLeadingSamples_S = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPS_V) n_SetNumLeadingSamples_S);
			return cb_setNumLeadingSamples_S;
		}

		/// <summary>
		/// Entered from Java with the new short value. It passes the value through the managed
		/// setter so that a subclass override sees it.
		/// </summary>
		static void n_SetNumLeadingSamples_S (IntPtr jnienv, IntPtr native__this, short numLeadingSamples)
		{
			VisualRandomAccessEntry __this = global::Java.Lang.Object.GetObject<Com.Googlecode.Mp4parser.Boxes.Mp4.Samplegrouping.VisualRandomAccessEntry> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			__this.NumLeadingSamples = numLeadingSamples;
		}
#pragma warning restore 0169

		static IntPtr id_getNumLeadingSamples;
		static IntPtr id_setNumLeadingSamples_S;
		/// <summary>
		/// Backed by the Java getNumLeadingSamples/setNumLeadingSamples pair. Its type is short, so
		/// values range from -32768 to 32767.
		/// </summary>
		public virtual unsafe short NumLeadingSamples {
			// Metadata.xml XPath method reference: path="/api/package[@name='com.googlecode.mp4parser.boxes.mp4.samplegrouping']/class[@name='VisualRandomAccessEntry']/method[@name='getNumLeadingSamples' and count(parameter)=0]"
			[Register ("getNumLeadingSamples", "()S", "GetGetNumLeadingSamplesHandler")]
			get {
				// The method ID is looked up once and cached. Only the exact-type branch below
				// uses it.
				if (id_getNumLeadingSamples == IntPtr.Zero)
					id_getNumLeadingSamples = JNIEnv.GetMethodID (class_ref, "getNumLeadingSamples", "()S");
				try {

					// The exact type gets a virtual call. A subclass gets a nonvirtual call to
					// this class's Java method, and that branch looks up its method ID again on
					// every call instead of caching it.
					if (GetType () == ThresholdType)
						return JNIEnv.CallShortMethod (Handle, id_getNumLeadingSamples);
					else
						return JNIEnv.CallNonvirtualShortMethod (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "getNumLeadingSamples", "()S"));
				} finally {
				}
			}
			// Metadata.xml XPath method reference: path="/api/package[@name='com.googlecode.mp4parser.boxes.mp4.samplegrouping']/class[@name='VisualRandomAccessEntry']/method[@name='setNumLeadingSamples' and count(parameter)=1 and parameter[1][@type='short']]"
			[Register ("setNumLeadingSamples", "(S)V", "GetSetNumLeadingSamples_SHandler")]
			set {
				if (id_setNumLeadingSamples_S == IntPtr.Zero)
					id_setNumLeadingSamples_S = JNIEnv.GetMethodID (class_ref, "setNumLeadingSamples", "(S)V");
				try {
					// A one-slot stack array carries the short argument into the JNI call.
					JValue* __args = stackalloc JValue [1];
					__args [0] = new JValue (value);
					if (GetType () == ThresholdType)
						JNIEnv.CallVoidMethod (Handle, id_setNumLeadingSamples_S, __args);
					else
						JNIEnv.CallNonvirtualVoidMethod (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "setNumLeadingSamples", "(S)V"), __args);
				} finally {
				}
			}
		}

		/// <summary>
		/// Delegate for the Java-to-.NET callback that reads the known flag. It is created once on
		/// first request.
		/// </summary>
		static Delegate cb_isNumLeadingSamplesKnown;
#pragma warning disable 0169
		static Delegate GetIsNumLeadingSamplesKnownHandler ()
		{
			if (cb_isNumLeadingSamplesKnown == null)
				cb_isNumLeadingSamplesKnown = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_Z) n_IsNumLeadingSamplesKnown);
			return cb_isNumLeadingSamplesKnown;
		}

		/// <summary>
		/// Entered from Java. It returns the managed NumLeadingSamplesKnown, so a subclass override
		/// is honoured.
		/// </summary>
		static bool n_IsNumLeadingSamplesKnown (IntPtr jnienv, IntPtr native__this)
		{
			VisualRandomAccessEntry __this = global::Java.Lang.Object.GetObject<Com.Googlecode.Mp4parser.Boxes.Mp4.Samplegrouping.VisualRandomAccessEntry> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			return __this.NumLeadingSamplesKnown;
		}
#pragma warning restore 0169

		static Delegate cb_setNumLeadingSamplesKnown_Z;
#pragma warning disable 0169
		static Delegate GetSetNumLeadingSamplesKnown_ZHandler ()
		{
			if (cb_setNumLeadingSamplesKnown_Z == null)
				cb_setNumLeadingSamplesKnown_Z = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPZ_V) n_SetNumLeadingSamplesKnown_Z);
			return cb_setNumLeadingSamplesKnown_Z;
		}

		/// <summary>
		/// Entered from Java. It forwards the flag to the managed setter.
		/// </summary>
		static void n_SetNumLeadingSamplesKnown_Z (IntPtr jnienv, IntPtr native__this, bool numLeadingSamplesKnown)
		{
			VisualRandomAccessEntry __this = global::Java.Lang.Object.GetObject<Com.Googlecode.Mp4parser.Boxes.Mp4.Samplegrouping.VisualRandomAccessEntry> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			__this.NumLeadingSamplesKnown = numLeadingSamplesKnown;
		}
#pragma warning restore 0169

		static IntPtr id_isNumLeadingSamplesKnown;
		static IntPtr id_setNumLeadingSamplesKnown_Z;
		/// <summary>
		/// Backed by the Java isNumLeadingSamplesKnown/setNumLeadingSamplesKnown pair. Dispatch
		/// follows the same exact-type-versus-subclass split as NumLeadingSamples.
		/// </summary>
		public virtual unsafe bool NumLeadingSamplesKnown {
			// Metadata.xml XPath method reference: path="/api/package[@name='com.googlecode.mp4parser.boxes.mp4.samplegrouping']/class[@name='VisualRandomAccessEntry']/method[@name='isNumLeadingSamplesKnown' and count(parameter)=0]"
			[Register ("isNumLeadingSamplesKnown", "()Z", "GetIsNumLeadingSamplesKnownHandler")]
			get {
				if (id_isNumLeadingSamplesKnown == IntPtr.Zero)
					id_isNumLeadingSamplesKnown = JNIEnv.GetMethodID (class_ref, "isNumLeadingSamplesKnown", "()Z");
				try {

					if (GetType () == ThresholdType)
						return JNIEnv.CallBooleanMethod (Handle, id_isNumLeadingSamplesKnown);
					else
						return JNIEnv.CallNonvirtualBooleanMethod (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "isNumLeadingSamplesKnown", "()Z"));
				} finally {
				}
			}
			// Metadata.xml XPath method reference: path="/api/package[@name='com.googlecode.mp4parser.boxes.mp4.samplegrouping']/class[@name='VisualRandomAccessEntry']/method[@name='setNumLeadingSamplesKnown' and count(parameter)=1 and parameter[1][@type='boolean']]"
			[Register ("setNumLeadingSamplesKnown", "(Z)V", "GetSetNumLeadingSamplesKnown_ZHandler")]
			set {
				if (id_setNumLeadingSamplesKnown_Z == IntPtr.Zero)
					id_setNumLeadingSamplesKnown_Z = JNIEnv.GetMethodID (class_ref, "setNumLeadingSamplesKnown", "(Z)V");
				try {
					// The bool travels to Java as a jboolean in this single argument slot.
					JValue* __args = stackalloc JValue [1];
					__args [0] = new JValue (value);
					if (GetType () == ThresholdType)
						JNIEnv.CallVoidMethod (Handle, id_setNumLeadingSamplesKnown_Z, __args);
					else
						JNIEnv.CallNonvirtualVoidMethod (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "setNumLeadingSamplesKnown", "(Z)V"), __args);
				} finally {
				}
			}
		}

		/// <summary>
		/// Delegate for the Java callback into Get. It is cached after the first request.
		/// </summary>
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
			VisualRandomAccessEntry __this = global::Java.Lang.Object.GetObject<Com.Googlecode.Mp4parser.Boxes.Mp4.Samplegrouping.VisualRandomAccessEntry> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			// Converts the managed buffer back into a local JNI reference that Java receives as
			// the return value.
			return JNIEnv.ToLocalJniHandle (__this.Get ());
		}
#pragma warning restore 0169

		static IntPtr id_get;
		// Metadata.xml XPath method reference: path="/api/package[@name='com.googlecode.mp4parser.boxes.mp4.samplegrouping']/class[@name='VisualRandomAccessEntry']/method[@name='get' and count(parameter)=0]"
		[Register ("get", "()Ljava/nio/ByteBuffer;", "GetGetHandler")]
		public unsafe override global::Java.Nio.ByteBuffer? Get ()
		{
			// The method ID for get, which takes no arguments and returns a ByteBuffer, is
			// resolved once and reused.
			if (id_get == IntPtr.Zero)
				id_get = JNIEnv.GetMethodID (class_ref, "get", "()Ljava/nio/ByteBuffer;");
			try {

				// TransferLocalRef lets the ByteBuffer wrapper take over the local reference that
				// the call returned. The nullable return type allows Java to return null.
				if (GetType () == ThresholdType)
					return global::Java.Lang.Object.GetObject<Java.Nio.ByteBuffer> (JNIEnv.CallObjectMethod (Handle, id_get), JniHandleOwnership.TransferLocalRef);
				else
					return global::Java.Lang.Object.GetObject<Java.Nio.ByteBuffer> (JNIEnv.CallNonvirtualObjectMethod (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "get", "()Ljava/nio/ByteBuffer;")), JniHandleOwnership.TransferLocalRef);
			} finally {
			}
		}

		/// <summary>
		/// Delegate for the Java callback into Parse. It is built once.
		/// </summary>
		static Delegate cb_parse_Ljava_nio_ByteBuffer_;
#pragma warning disable 0169
		static Delegate GetParse_Ljava_nio_ByteBuffer_Handler ()
		{
			if (cb_parse_Ljava_nio_ByteBuffer_ == null)
				cb_parse_Ljava_nio_ByteBuffer_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_V) n_Parse_Ljava_nio_ByteBuffer_);
			return cb_parse_Ljava_nio_ByteBuffer_;
		}

		static void n_Parse_Ljava_nio_ByteBuffer_ (IntPtr jnienv, IntPtr native__this, IntPtr native_byteBuffer)
		{
			VisualRandomAccessEntry __this = global::Java.Lang.Object.GetObject<Com.Googlecode.Mp4parser.Boxes.Mp4.Samplegrouping.VisualRandomAccessEntry> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			// The buffer reference belongs to the Java caller, so the wrapper does not take
			// ownership (DoNotTransfer).
			global::Java.Nio.ByteBuffer? byteBuffer = global::Java.Lang.Object.GetObject<global::Java.Nio.ByteBuffer> (native_byteBuffer, JniHandleOwnership.DoNotTransfer)!;
			__this.Parse (byteBuffer);
		}
#pragma warning restore 0169

		static IntPtr id_parse_Ljava_nio_ByteBuffer_;
		// Metadata.xml XPath method reference: path="/api/package[@name='com.googlecode.mp4parser.boxes.mp4.samplegrouping']/class[@name='VisualRandomAccessEntry']/method[@name='parse' and count(parameter)=1 and parameter[1][@type='java.nio.ByteBuffer']]"
		[Register ("parse", "(Ljava/nio/ByteBuffer;)V", "GetParse_Ljava_nio_ByteBuffer_Handler")]
		public unsafe override void Parse (global::Java.Nio.ByteBuffer? byteBuffer)
		{
			if (id_parse_Ljava_nio_ByteBuffer_ == IntPtr.Zero)
				id_parse_Ljava_nio_ByteBuffer_ = JNIEnv.GetMethodID (class_ref, "parse", "(Ljava/nio/ByteBuffer;)V");
			try {
				JValue* __args = stackalloc JValue [1];
				// Only the buffer's JNI handle goes into the argument slot. The managed wrapper
				// itself is not passed to Java.
				__args [0] = new JValue (byteBuffer);
				if (GetType () == ThresholdType)
					JNIEnv.CallVoidMethod (Handle, id_parse_Ljava_nio_ByteBuffer_, __args);
				else
					JNIEnv.CallNonvirtualVoidMethod (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "parse", "(Ljava/nio/ByteBuffer;)V"), __args);
			} finally {
				// Keeps byteBuffer reachable until the JNI call returns. After the JValue is
				// built, only its raw handle is in use, so without this line the wrapper could
				// otherwise be collected during the call.
				GC.KeepAlive (byteBuffer);
			}
		}

	}
}
