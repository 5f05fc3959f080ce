// Stands in for Mono.Android's Android.Runtime.JNIEnv. The JVM is not there: every lookup, creation and call
// answers with an empty handle or the type's default value, and no call reaches Java.
using System;

namespace Android.Runtime
{
	public static unsafe class JNIEnv
	{
		public static IntPtr FindClass (string classname) => IntPtr.Zero;
		public static IntPtr FindClass (string classname, ref IntPtr cachedJniClassHandle) => cachedJniClassHandle;
		public static IntPtr GetMethodID (IntPtr kls, string name, string signature) => IntPtr.Zero;
		public static IntPtr GetStaticMethodID (IntPtr kls, string name, string signature) => IntPtr.Zero;
		public static IntPtr GetFieldID (IntPtr kls, string name, string signature) => IntPtr.Zero;
		public static IntPtr GetStaticFieldID (IntPtr kls, string name, string signature) => IntPtr.Zero;
		public static IntPtr GetObjectClass (IntPtr jobject) => IntPtr.Zero;
		public static bool IsInstanceOf (IntPtr jobject, IntPtr jclass) => false;
		public static string GetClassNameFromInstance (IntPtr jobject) => null;

		public static IntPtr StartCreateInstance (Type type, string jniCtorSignature, JValue* constructorParameters) => IntPtr.Zero;
		public static IntPtr StartCreateInstance (Type type, string jniCtorSignature, params JValue[] constructorParameters) => IntPtr.Zero;
		public static IntPtr StartCreateInstance (string jniClassName, string jniCtorSignature, params JValue[] constructorParameters) => IntPtr.Zero;
		public static IntPtr StartCreateInstance (IntPtr jclass, IntPtr constructorId, JValue* constructorParameters) => IntPtr.Zero;
		public static IntPtr StartCreateInstance (IntPtr jclass, IntPtr constructorId, params JValue[] constructorParameters) => IntPtr.Zero;
		public static void FinishCreateInstance (IntPtr instance, string jniCtorSignature, JValue* constructorParameters) { }
		public static void FinishCreateInstance (IntPtr instance, string jniCtorSignature, params JValue[] constructorParameters) { }
		public static void FinishCreateInstance (IntPtr instance, IntPtr jclass, IntPtr constructorId, JValue* constructorParameters) { }
		public static void FinishCreateInstance (IntPtr instance, IntPtr jclass, IntPtr constructorId, params JValue[] constructorParameters) { }

		public static void CallVoidMethod (IntPtr jobject, IntPtr jmethod, JValue* parms) { }
		public static void CallVoidMethod (IntPtr jobject, IntPtr jmethod, params JValue[] parms) { }
		public static void CallNonvirtualVoidMethod (IntPtr jobject, IntPtr jclass, IntPtr jmethod, JValue* parms) { }
		public static void CallNonvirtualVoidMethod (IntPtr jobject, IntPtr jclass, IntPtr jmethod, params JValue[] parms) { }
		public static void CallStaticVoidMethod (IntPtr jclass, IntPtr jmethod, params JValue[] parms) { }

		public static bool CallBooleanMethod (IntPtr jobject, IntPtr jmethod, JValue* parms) => false;
		public static bool CallBooleanMethod (IntPtr jobject, IntPtr jmethod, params JValue[] parms) => false;
		public static bool CallNonvirtualBooleanMethod (IntPtr jobject, IntPtr jclass, IntPtr jmethod, JValue* parms) => false;
		public static bool CallNonvirtualBooleanMethod (IntPtr jobject, IntPtr jclass, IntPtr jmethod, params JValue[] parms) => false;

		public static int CallIntMethod (IntPtr jobject, IntPtr jmethod, JValue* parms) => 0;
		public static int CallIntMethod (IntPtr jobject, IntPtr jmethod, params JValue[] parms) => 0;
		public static int CallNonvirtualIntMethod (IntPtr jobject, IntPtr jclass, IntPtr jmethod, JValue* parms) => 0;
		public static int CallNonvirtualIntMethod (IntPtr jobject, IntPtr jclass, IntPtr jmethod, params JValue[] parms) => 0;

		public static long CallLongMethod (IntPtr jobject, IntPtr jmethod, JValue* parms) => 0;
		public static long CallLongMethod (IntPtr jobject, IntPtr jmethod, params JValue[] parms) => 0;
		public static long CallNonvirtualLongMethod (IntPtr jobject, IntPtr jclass, IntPtr jmethod, JValue* parms) => 0;
		public static long CallNonvirtualLongMethod (IntPtr jobject, IntPtr jclass, IntPtr jmethod, params JValue[] parms) => 0;
		public static long CallStaticLongMethod (IntPtr jclass, IntPtr jmethod, JValue* parms) => 0;

		public static short CallShortMethod (IntPtr jobject, IntPtr jmethod, params JValue[] parms) => 0;
		public static short CallNonvirtualShortMethod (IntPtr jobject, IntPtr jclass, IntPtr jmethod, params JValue[] parms) => 0;

		public static IntPtr CallObjectMethod (IntPtr jobject, IntPtr jmethod, JValue* parms) => IntPtr.Zero;
		public static IntPtr CallObjectMethod (IntPtr jobject, IntPtr jmethod, params JValue[] parms) => IntPtr.Zero;
		public static IntPtr CallNonvirtualObjectMethod (IntPtr jobject, IntPtr jclass, IntPtr jmethod, JValue* parms) => IntPtr.Zero;
		public static IntPtr CallNonvirtualObjectMethod (IntPtr jobject, IntPtr jclass, IntPtr jmethod, params JValue[] parms) => IntPtr.Zero;
		public static IntPtr CallStaticObjectMethod (IntPtr jclass, IntPtr jmethod, JValue* parms) => IntPtr.Zero;
		public static IntPtr CallStaticObjectMethod (IntPtr jclass, IntPtr jmethod, params JValue[] parms) => IntPtr.Zero;

		public static IntPtr GetStaticObjectField (IntPtr jclass, IntPtr jfieldID) => IntPtr.Zero;
		public static IntPtr GetObjectField (IntPtr jobject, IntPtr jfieldID) => IntPtr.Zero;
		public static int GetIntField (IntPtr jobject, IntPtr jfieldID) => 0;
		public static void SetField (IntPtr jobject, IntPtr jfieldID, int val) { }
		public static void SetField (IntPtr jobject, IntPtr jfieldID, IntPtr val) { }

		public static IntPtr NewGlobalRef (IntPtr jobject) => jobject;
		public static void DeleteGlobalRef (IntPtr jobject) { }
		public static void DeleteLocalRef (IntPtr jobject) { }
		public static IntPtr ToLocalJniHandle (IJavaObject value) => value == null ? IntPtr.Zero : value.Handle;

		public static IntPtr NewString (string text) => IntPtr.Zero;
		public static string GetString (IntPtr value, JniHandleOwnership transfer) => null;
		public static IntPtr NewArray<T> (T[] array) => IntPtr.Zero;
		public static Array GetArray (IntPtr array_ptr, JniHandleOwnership transfer, Type element_type) => null;
		public static void CopyArray<T> (IntPtr src, T[] dest) { }
		public static void CopyArray<T> (T[] src, IntPtr dest) { }
	}
}
