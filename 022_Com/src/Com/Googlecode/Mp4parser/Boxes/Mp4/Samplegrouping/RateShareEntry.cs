/*
 * Wraps the Java RateShareEntry object and its nested Entry class so C# code can create them, read
 * and write their fields and call get and parse through JNI. Each accessor looks up a Java method
 * ID once, caches it in a static field and then calls the Java method on this object's Handle. It
 * calls virtually when the object is exactly this type, and nonvirtually on the Java class when it
 * is a C# subclass. The static n_ methods, handed to Java through the Get…Handler methods named in
 * each Register attribute, carry Java calls back into the C# virtual members so that C# overrides
 * answer them. The Java peer must exist, through a constructor or the handle-wrapping constructor,
 * before any member is used.
 */
using Android.Runtime;
using System;

namespace Com.Googlecode.Mp4parser.Boxes.Mp4.Samplegrouping {
    // Metadata.xml XPath class reference: path="/api/package[@name='com.googlecode.mp4parser.boxes.mp4.samplegrouping']/class[@name='RateShareEntry']"
    [Register ("com/googlecode/mp4parser/boxes/mp4/samplegrouping/RateShareEntry", DoNotGenerateAcw=true)]
    public class RateShareEntry : global::Com.Googlecode.Mp4parser.Boxes.Mp4.Samplegrouping.GroupEntry {

        // Metadata.xml XPath field reference: path="/api/package[@name='com.googlecode.mp4parser.boxes.mp4.samplegrouping']/class[@name='RateShareEntry']/field[@name='TYPE']"
        [Register ("TYPE")]
        public const string Type = (string) "rash";

        /// <summary>
        /// Cached JNI reference to the Java class, filled by FindClass on first use. It is declared
        /// new so this type keeps its own class handle apart from the one in GroupEntry.
        /// </summary>
        internal static new IntPtr java_class_handle;
        /// <summary>
        /// Resolves the Java class by its JNI name, reusing java_class_handle after the first
        /// lookup. Every cached method ID in this class is looked up against this class, so the IDs
        /// stay tied to RateShareEntry even when the object is a subclass.
        /// </summary>
        internal static new IntPtr class_ref {
            get {
                return JNIEnv.FindClass ("com/googlecode/mp4parser/boxes/mp4/samplegrouping/RateShareEntry", ref java_class_handle);
            }
        }

        /// <summary>
        /// Names the Java class used for the nonvirtual calls in the accessors. A C# subclass that
        /// calls a base member then reaches this class's Java code instead of its own override.
        /// </summary>
        protected override IntPtr ThresholdClass {
            get { return class_ref; }
        }

        /// <summary>
        /// Compared with GetType() in every accessor. A match means the object is plain
        /// RateShareEntry, and a plain virtual Java call is enough.
        /// </summary>
        protected override global::System.Type ThresholdType {
            get { return typeof (RateShareEntry); }
        }

        /// <summary>
        /// Wraps a Java object that already exists. transfer tells the base class whether this
        /// wrapper takes over the given JNI reference or leaves it with the caller.
        /// </summary>
        protected RateShareEntry (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}

        /// <summary>
        /// Method ID of the Java no-argument constructor "()V", looked up on the first construction
        /// of a plain RateShareEntry and reused after that.
        /// </summary>
        static IntPtr id_ctor;
        // Metadata.xml XPath constructor reference: path="/api/package[@name='com.googlecode.mp4parser.boxes.mp4.samplegrouping']/class[@name='RateShareEntry']/constructor[@name='RateShareEntry' and count(parameter)=0]"
        [Register (".ctor", "()V", "")]
        public unsafe RateShareEntry () : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
        {
            // A nonzero Handle means a peer is already bound to this wrapper, so no second Java
            // instance is created.
            if (Handle != IntPtr.Zero)
                return;

            try {
                // For a C# subclass, the Java instance is made from the Java class registered for
                // the runtime type. Java then holds that subclass and can call back into its
                // overrides, not only into plain RateShareEntry.
                if (GetType () != typeof (RateShareEntry)) {
                    SetHandle (
                            JNIEnv.StartCreateInstance (GetType (), "()V"),
                            JniHandleOwnership.TransferLocalRef);
                    // The Java constructor runs only after SetHandle has bound the new object to
                    // this wrapper. Any call that Java makes back into C# during construction can
                    // then find this wrapper.
                    JNIEnv.FinishCreateInstance (Handle, "()V");
                    return;
                }

                // The constructor ID is resolved lazily against class_ref and kept for all later
                // instances.
                if (id_ctor == IntPtr.Zero)
                    id_ctor = JNIEnv.GetMethodID (class_ref, "<init>", "()V");
                // TransferLocalRef hands the local reference returned by StartCreateInstance to
                // this wrapper, which takes ownership of it. The caller must not delete it.
                SetHandle (
                        JNIEnv.StartCreateInstance (class_ref, id_ctor),
                        JniHandleOwnership.TransferLocalRef);
                JNIEnv.FinishCreateInstance (Handle, class_ref, id_ctor);
            } finally {
            }
        }

        /// <summary>
        /// Cached delegate for n_GetDiscardPriority, built at most once.
        /// </summary>
        static Delegate cb_getDiscardPriority;
#pragma warning disable 0169
        /// <summary>
        /// Named in the Register attribute of the DiscardPriority getter, so it is reached only by
        /// that name when Java methods are bound to C#. It returns the delegate that wraps
        /// n_GetDiscardPriority.
        /// </summary>
        static Delegate GetGetDiscardPriorityHandler ()
        {
            if (cb_getDiscardPriority == null)
                cb_getDiscardPriority = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_S) n_GetDiscardPriority);
            return cb_getDiscardPriority;
        }

        /// <summary>
        /// Runs when Java calls getDiscardPriority on an object backed by a C# subclass. It finds
        /// the C# wrapper for native__this with DoNotTransfer, because the reference belongs to the
        /// Java caller, then reads the virtual property so a C# override decides the result.
        /// </summary>
        static short n_GetDiscardPriority (IntPtr jnienv, IntPtr native__this)
        {
            global::Com.Googlecode.Mp4parser.Boxes.Mp4.Samplegrouping.RateShareEntry __this = global::Java.Lang.Object.GetObject<global::Com.Googlecode.Mp4parser.Boxes.Mp4.Samplegrouping.RateShareEntry> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            return __this.DiscardPriority;
        }

        /// <summary>
        /// Cached delegate for n_SetDiscardPriority_S, created on the first request.
        /// </summary>
        static Delegate cb_setDiscardPriority_S;
        /// <summary>
        /// Named in the Register attribute of the DiscardPriority setter, which is the only way it
        /// is reached.
        /// </summary>
        static Delegate GetSetDiscardPriority_SHandler ()
        {
            if (cb_setDiscardPriority_S == null)
                cb_setDiscardPriority_S = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPS_V) n_SetDiscardPriority_S);
            return cb_setDiscardPriority_S;
        }

        /// <summary>
        /// Java-to-C# path for setDiscardPriority. It looks up the wrapper without taking the
        /// reference and assigns through the virtual setter, so subclass overrides run.
        /// </summary>
        static void n_SetDiscardPriority_S (IntPtr jnienv, IntPtr native__this, short discardPriority)
        {
            global::Com.Googlecode.Mp4parser.Boxes.Mp4.Samplegrouping.RateShareEntry __this = global::Java.Lang.Object.GetObject<global::Com.Googlecode.Mp4parser.Boxes.Mp4.Samplegrouping.RateShareEntry> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            __this.DiscardPriority = discardPriority;
        }
#pragma warning restore 0169

        /// <summary>
        /// Cached method IDs for getDiscardPriority "()S" and setDiscardPriority "(S)V". They are
        /// static and shared by all instances, and each is resolved on the first use of its
        /// accessor.
        /// </summary>
        static IntPtr id_getDiscardPriority;
        static IntPtr id_setDiscardPriority_S;
        /// <summary>
        /// Maps the Java short accessors onto one C# short property. Java short and C# short are
        /// both 16-bit signed, so values pass through unchanged.
        /// </summary>
        public unsafe virtual short DiscardPriority {
            // Metadata.xml XPath method reference: path="/api/package[@name='com.googlecode.mp4parser.boxes.mp4.samplegrouping']/class[@name='RateShareEntry']/method[@name='getDiscardPriority' and count(parameter)=0]"
            [Register ("getDiscardPriority", "()S", "GetGetDiscardPriorityHandler")]
            get {
                // The ID is resolved against class_ref and not ThresholdClass, so it always names
                // RateShareEntry's own method.
                if (id_getDiscardPriority == IntPtr.Zero)
                    id_getDiscardPriority = JNIEnv.GetMethodID (class_ref, "getDiscardPriority", "()S");
                    try {

                    // For the exact type, a virtual call lets Java dispatch normally. For a C#
                    // subclass, the call is nonvirtual on ThresholdClass, so a subclass override
                    // that calls base.DiscardPriority gets Java's value. A virtual call would
                    // route back into the override itself. The nonvirtual path looks its method ID
                    // up on every call.
                    if (GetType () == ThresholdType)
                        return JNIEnv.CallShortMethod (Handle, id_getDiscardPriority);
                    else
                        return JNIEnv.CallNonvirtualShortMethod (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "getDiscardPriority", "()S"));
                } finally {
                }
            }
            // Metadata.xml XPath method reference: path="/api/package[@name='com.googlecode.mp4parser.boxes.mp4.samplegrouping']/class[@name='RateShareEntry']/method[@name='setDiscardPriority' and count(parameter)=1 and parameter[1][@type='short']]"
            [Register ("setDiscardPriority", "(S)V", "GetSetDiscardPriority_SHandler")]
            set {
                // Resolves the setter ID on first use, as the getter does for its own ID.
                if (id_setDiscardPriority_S == IntPtr.Zero)
                    id_setDiscardPriority_S = JNIEnv.GetMethodID (class_ref, "setDiscardPriority", "(S)V");
                    try {
                    // One JValue on the stack carries the single argument to JNI. It lives only
                    // for this call, which suits a call that returns before the frame ends.
                    JValue* __args = stackalloc JValue [1];
                    // The short is widened into the JValue union. JNI reads it back as a Java
                    // short because the signature is "(S)V".
                    __args [0] = new JValue (value);
                    if (GetType () == ThresholdType)
                        JNIEnv.CallVoidMethod (Handle, id_setDiscardPriority_S, __args);
                    else
                        JNIEnv.CallNonvirtualVoidMethod  (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "setDiscardPriority", "(S)V"), __args);
                } finally {
                }
            }
        }

        /// <summary>
        /// Cached delegate for n_GetEntries, created on the first request.
        /// </summary>
        static Delegate cb_getEntries;
#pragma warning disable 0169
        /// <summary>
        /// Named in the Register attribute of the Entries getter and returns the delegate that
        /// wraps n_GetEntries.
        /// </summary>
        static Delegate GetGetEntriesHandler ()
        {
            if (cb_getEntries == null)
                cb_getEntries = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_L) n_GetEntries);
            return cb_getEntries;
        }

        /// <summary>
        /// Java-to-C# path for getEntries. It reads the virtual Entries property and turns the C#
        /// list into a new local JNI reference, which is returned to the Java caller.
        /// </summary>
        static IntPtr n_GetEntries (IntPtr jnienv, IntPtr native__this)
        {
            global::Com.Googlecode.Mp4parser.Boxes.Mp4.Samplegrouping.RateShareEntry __this = global::Java.Lang.Object.GetObject<global::Com.Googlecode.Mp4parser.Boxes.Mp4.Samplegrouping.RateShareEntry> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            return JavaList<global::Com.Googlecode.Mp4parser.Boxes.Mp4.Samplegrouping.RateShareEntry.Entry>.ToLocalJniHandle (__this.Entries);
        }

        /// <summary>
        /// Cached delegate for n_SetEntries_Ljava_util_List_.
        /// </summary>
        static Delegate cb_setEntries_Ljava_util_List_;
        /// <summary>
        /// Named in the Register attribute of the Entries setter.
        /// </summary>
        static Delegate GetSetEntries_Ljava_util_List_Handler ()
        {
            if (cb_setEntries_Ljava_util_List_ == null)
                cb_setEntries_Ljava_util_List_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_V) n_SetEntries_Ljava_util_List_);
            return cb_setEntries_Ljava_util_List_;
        }

        /// <summary>
        /// Java-to-C# path for setEntries. The Java list is wrapped as an IList of Entry with
        /// DoNotTransfer, because the reference stays owned by the Java caller, and is then
        /// assigned through the virtual setter.
        /// </summary>
        static void n_SetEntries_Ljava_util_List_ (IntPtr jnienv, IntPtr native__this, IntPtr native_entries)
        {
            global::Com.Googlecode.Mp4parser.Boxes.Mp4.Samplegrouping.RateShareEntry __this = global::Java.Lang.Object.GetObject<global::Com.Googlecode.Mp4parser.Boxes.Mp4.Samplegrouping.RateShareEntry> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            global::System.Collections.Generic.IList<global::Com.Googlecode.Mp4parser.Boxes.Mp4.Samplegrouping.RateShareEntry.Entry> entries = JavaList<global::Com.Googlecode.Mp4parser.Boxes.Mp4.Samplegrouping.RateShareEntry.Entry>.FromJniHandle (native_entries, JniHandleOwnership.DoNotTransfer);
            __this.Entries = entries;
        }
#pragma warning restore 0169

        /// <summary>
        /// Cached method IDs for getEntries and setEntries. Both use the raw java/util/List type in
        /// their signatures, so the element type is not checked by JNI.
        /// </summary>
        static IntPtr id_getEntries;
        static IntPtr id_setEntries_Ljava_util_List_;
        /// <summary>
        /// Exposes the Java List of RateShareEntry.Entry as a C# IList. The getter returns a
        /// wrapper around the Java list, and the setter passes a converted list to Java.
        /// </summary>
        public unsafe virtual global::System.Collections.Generic.IList<global::Com.Googlecode.Mp4parser.Boxes.Mp4.Samplegrouping.RateShareEntry.Entry> Entries {
            // Metadata.xml XPath method reference: path="/api/package[@name='com.googlecode.mp4parser.boxes.mp4.samplegrouping']/class[@name='RateShareEntry']/method[@name='getEntries' and count(parameter)=0]"
            [Register ("getEntries", "()Ljava/util/List;", "GetGetEntriesHandler")]
            get {
                // Resolved once, then reused for every call on every instance.
                if (id_getEntries == IntPtr.Zero)
                    id_getEntries = JNIEnv.GetMethodID (class_ref, "getEntries", "()Ljava/util/List;");
                    try {

                    // CallObjectMethod returns a local reference. TransferLocalRef lets the list
                    // wrapper take it over, so the reference is not leaked.
                    if (GetType () == ThresholdType)
                        return JavaList<global::Com.Googlecode.Mp4parser.Boxes.Mp4.Samplegrouping.RateShareEntry.Entry>.FromJniHandle (JNIEnv.CallObjectMethod (Handle, id_getEntries), JniHandleOwnership.TransferLocalRef);
                    else
                        return JavaList<global::Com.Googlecode.Mp4parser.Boxes.Mp4.Samplegrouping.RateShareEntry.Entry>.FromJniHandle (JNIEnv.CallNonvirtualObjectMethod (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "getEntries", "()Ljava/util/List;")), JniHandleOwnership.TransferLocalRef);
                } finally {
                }
            }
            // Metadata.xml XPath method reference: path="/api/package[@name='com.googlecode.mp4parser.boxes.mp4.samplegrouping']/class[@name='RateShareEntry']/method[@name='setEntries' and count(parameter)=1 and parameter[1][@type='java.util.List&lt;com.googlecode.mp4parser.boxes.mp4.samplegrouping.RateShareEntry.Entry&gt;']]"
            [Register ("setEntries", "(Ljava/util/List;)V", "GetSetEntries_Ljava_util_List_Handler")]
            set {
                // Resolves the setEntries ID on first use.
                if (id_setEntries_Ljava_util_List_ == IntPtr.Zero)
                    id_setEntries_Ljava_util_List_ = JNIEnv.GetMethodID (class_ref, "setEntries", "(Ljava/util/List;)V");
                // Converts the C# list into a local JNI reference before the call. The finally
                // block releases that reference even if the Java call throws.
                IntPtr native_value = JavaList<global::Com.Googlecode.Mp4parser.Boxes.Mp4.Samplegrouping.RateShareEntry.Entry>.ToLocalJniHandle (value);
                    try {
                    // Holds the single object argument, the list reference, for the JNI call.
                    JValue* __args = stackalloc JValue [1];
                    __args [0] = new JValue (native_value);
                    // Same dispatch rule as the other setters. A virtual call is used for the
                    // exact type, and a nonvirtual call on ThresholdClass for C# subclasses.
                    if (GetType () == ThresholdType)
                        JNIEnv.CallVoidMethod (Handle, id_setEntries_Ljava_util_List_, __args);
                    else
                        JNIEnv.CallNonvirtualVoidMethod  (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "setEntries", "(Ljava/util/List;)V"), __args);
                } finally {
                    // Deletes the local reference made above. Without this, repeated sets on one
                    // thread would fill JNI's limited local reference table.
                    JNIEnv.DeleteLocalRef (native_value);
                    // Keeps value reachable until the Java call has returned, so the list's Java
                    // object is not released while Java is still using it.
                    GC.KeepAlive (value);
                }
            }
        }

        /// <summary>
        /// Cached delegate for n_GetMaximumBitrate.
        /// </summary>
        static Delegate cb_getMaximumBitrate;
#pragma warning disable 0169
        /// <summary>
        /// Named in the Register attribute of the MaximumBitrate getter.
        /// </summary>
        static Delegate GetGetMaximumBitrateHandler ()
        {
            if (cb_getMaximumBitrate == null)
                cb_getMaximumBitrate = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_I) n_GetMaximumBitrate);
            return cb_getMaximumBitrate;
        }

        /// <summary>
        /// Java-to-C# path for getMaximumBitrate, answered by the virtual C# property.
        /// </summary>
        static int n_GetMaximumBitrate (IntPtr jnienv, IntPtr native__this)
        {
            global::Com.Googlecode.Mp4parser.Boxes.Mp4.Samplegrouping.RateShareEntry __this = global::Java.Lang.Object.GetObject<global::Com.Googlecode.Mp4parser.Boxes.Mp4.Samplegrouping.RateShareEntry> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            return __this.MaximumBitrate;
        }

        /// <summary>
        /// Cached delegate for n_SetMaximumBitrate_I.
        /// </summary>
        static Delegate cb_setMaximumBitrate_I;
        /// <summary>
        /// Named in the Register attribute of the MaximumBitrate setter.
        /// </summary>
        static Delegate GetSetMaximumBitrate_IHandler ()
        {
            if (cb_setMaximumBitrate_I == null)
                cb_setMaximumBitrate_I = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPI_V) n_SetMaximumBitrate_I);
            return cb_setMaximumBitrate_I;
        }

        /// <summary>
        /// Java-to-C# path for setMaximumBitrate. It assigns through the virtual setter.
        /// </summary>
        static void n_SetMaximumBitrate_I (IntPtr jnienv, IntPtr native__this, int maximumBitrate)
        {
            global::Com.Googlecode.Mp4parser.Boxes.Mp4.Samplegrouping.RateShareEntry __this = global::Java.Lang.Object.GetObject<global::Com.Googlecode.Mp4parser.Boxes.Mp4.Samplegrouping.RateShareEntry> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            __this.MaximumBitrate = maximumBitrate;
        }
#pragma warning restore 0169

        /// <summary>
        /// Cached method IDs for getMaximumBitrate "()I" and setMaximumBitrate "(I)V".
        /// </summary>
        static IntPtr id_getMaximumBitrate;
        static IntPtr id_setMaximumBitrate_I;
        /// <summary>
        /// Java int maps to C# int, both 32-bit signed. It uses the same lazy ID lookup and virtual
        /// or nonvirtual dispatch as DiscardPriority.
        /// </summary>
        public unsafe virtual int MaximumBitrate {
            // Metadata.xml XPath method reference: path="/api/package[@name='com.googlecode.mp4parser.boxes.mp4.samplegrouping']/class[@name='RateShareEntry']/method[@name='getMaximumBitrate' and count(parameter)=0]"
            [Register ("getMaximumBitrate", "()I", "GetGetMaximumBitrateHandler")]
            get {
                // Resolves the getter ID on first use.
                if (id_getMaximumBitrate == IntPtr.Zero)
                    id_getMaximumBitrate = JNIEnv.GetMethodID (class_ref, "getMaximumBitrate", "()I");
                    try {

                    // The exact type calls virtually. A subclass calls nonvirtually so base access
                    // does not recurse into its own override.
                    if (GetType () == ThresholdType)
                        return JNIEnv.CallIntMethod (Handle, id_getMaximumBitrate);
                    else
                        return JNIEnv.CallNonvirtualIntMethod (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "getMaximumBitrate", "()I"));
                } finally {
                }
            }
            // Metadata.xml XPath method reference: path="/api/package[@name='com.googlecode.mp4parser.boxes.mp4.samplegrouping']/class[@name='RateShareEntry']/method[@name='setMaximumBitrate' and count(parameter)=1 and parameter[1][@type='int']]"
            [Register ("setMaximumBitrate", "(I)V", "GetSetMaximumBitrate_IHandler")]
            set {
                // Resolves the setter ID on first use.
                if (id_setMaximumBitrate_I == IntPtr.Zero)
                    id_setMaximumBitrate_I = JNIEnv.GetMethodID (class_ref, "setMaximumBitrate", "(I)V");
                    try {
                    // One stack JValue carries the int argument.
                    JValue* __args = stackalloc JValue [1];
                    __args [0] = new JValue (value);
                    if (GetType () == ThresholdType)
                        JNIEnv.CallVoidMethod (Handle, id_setMaximumBitrate_I, __args);
                    else
                        JNIEnv.CallNonvirtualVoidMethod  (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "setMaximumBitrate", "(I)V"), __args);
                } finally {
                }
            }
        }

        /// <summary>
        /// Cached delegate for n_GetMinimumBitrate.
        /// </summary>
        static Delegate cb_getMinimumBitrate;
#pragma warning disable 0169
        /// <summary>
        /// Named in the Register attribute of the MinimumBitrate getter.
        /// </summary>
        static Delegate GetGetMinimumBitrateHandler ()
        {
            if (cb_getMinimumBitrate == null)
                cb_getMinimumBitrate = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_I) n_GetMinimumBitrate);
            return cb_getMinimumBitrate;
        }

        /// <summary>
        /// Java-to-C# path for getMinimumBitrate.
        /// </summary>
        static int n_GetMinimumBitrate (IntPtr jnienv, IntPtr native__this)
        {
            global::Com.Googlecode.Mp4parser.Boxes.Mp4.Samplegrouping.RateShareEntry __this = global::Java.Lang.Object.GetObject<global::Com.Googlecode.Mp4parser.Boxes.Mp4.Samplegrouping.RateShareEntry> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            return __this.MinimumBitrate;
        }

        /// <summary>
        /// Cached delegate for n_SetMinimumBitrate_I.
        /// </summary>
        static Delegate cb_setMinimumBitrate_I;
        /// <summary>
        /// Named in the Register attribute of the MinimumBitrate setter.
        /// </summary>
        static Delegate GetSetMinimumBitrate_IHandler ()
        {
            if (cb_setMinimumBitrate_I == null)
                cb_setMinimumBitrate_I = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPI_V) n_SetMinimumBitrate_I);
            return cb_setMinimumBitrate_I;
        }

        /// <summary>
        /// Java-to-C# path for setMinimumBitrate, through the virtual setter.
        /// </summary>
        static void n_SetMinimumBitrate_I (IntPtr jnienv, IntPtr native__this, int minimumBitrate)
        {
            global::Com.Googlecode.Mp4parser.Boxes.Mp4.Samplegrouping.RateShareEntry __this = global::Java.Lang.Object.GetObject<global::Com.Googlecode.Mp4parser.Boxes.Mp4.Samplegrouping.RateShareEntry> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            __this.MinimumBitrate = minimumBitrate;
        }
#pragma warning restore 0169

        /// <summary>
        /// Cached method IDs for getMinimumBitrate "()I" and setMinimumBitrate "(I)V".
        /// </summary>
        static IntPtr id_getMinimumBitrate;
        static IntPtr id_setMinimumBitrate_I;
        /// <summary>
        /// An int property built the same way as MaximumBitrate. Nothing here compares it with
        /// MaximumBitrate, so any rule between the two is left to the Java side.
        /// </summary>
        public unsafe virtual int MinimumBitrate {
            // Metadata.xml XPath method reference: path="/api/package[@name='com.googlecode.mp4parser.boxes.mp4.samplegrouping']/class[@name='RateShareEntry']/method[@name='getMinimumBitrate' and count(parameter)=0]"
            [Register ("getMinimumBitrate", "()I", "GetGetMinimumBitrateHandler")]
            get {
                // Resolves the getter ID on first use.
                if (id_getMinimumBitrate == IntPtr.Zero)
                    id_getMinimumBitrate = JNIEnv.GetMethodID (class_ref, "getMinimumBitrate", "()I");
                    try {

                    // Virtual call for the exact type, nonvirtual call on ThresholdClass for
                    // subclasses.
                    if (GetType () == ThresholdType)
                        return JNIEnv.CallIntMethod (Handle, id_getMinimumBitrate);
                    else
                        return JNIEnv.CallNonvirtualIntMethod (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "getMinimumBitrate", "()I"));
                } finally {
                }
            }
            // Metadata.xml XPath method reference: path="/api/package[@name='com.googlecode.mp4parser.boxes.mp4.samplegrouping']/class[@name='RateShareEntry']/method[@name='setMinimumBitrate' and count(parameter)=1 and parameter[1][@type='int']]"
            [Register ("setMinimumBitrate", "(I)V", "GetSetMinimumBitrate_IHandler")]
            set {
                // Resolves the setter ID on first use.
                if (id_setMinimumBitrate_I == IntPtr.Zero)
                    id_setMinimumBitrate_I = JNIEnv.GetMethodID (class_ref, "setMinimumBitrate", "(I)V");
                    try {
                    // One stack JValue carries the int argument.
                    JValue* __args = stackalloc JValue [1];
                    __args [0] = new JValue (value);
                    if (GetType () == ThresholdType)
                        JNIEnv.CallVoidMethod (Handle, id_setMinimumBitrate_I, __args);
                    else
                        JNIEnv.CallNonvirtualVoidMethod  (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "setMinimumBitrate", "(I)V"), __args);
                } finally {
                }
            }
        }

        /// <summary>
        /// Cached delegate for n_GetOperationPointCut.
        /// </summary>
        static Delegate cb_getOperationPointCut;
#pragma warning disable 0169
        /// <summary>
        /// Named in the Register attribute of the OperationPointCut getter.
        /// </summary>
        static Delegate GetGetOperationPointCutHandler ()
        {
            if (cb_getOperationPointCut == null)
                cb_getOperationPointCut = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_S) n_GetOperationPointCut);
            return cb_getOperationPointCut;
        }

        /// <summary>
        /// Java-to-C# path for getOperationPointCut.
        /// </summary>
        static short n_GetOperationPointCut (IntPtr jnienv, IntPtr native__this)
        {
            global::Com.Googlecode.Mp4parser.Boxes.Mp4.Samplegrouping.RateShareEntry __this = global::Java.Lang.Object.GetObject<global::Com.Googlecode.Mp4parser.Boxes.Mp4.Samplegrouping.RateShareEntry> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            return __this.OperationPointCut;
        }

        /// <summary>
        /// Cached delegate for n_SetOperationPointCut_S.
        /// </summary>
        static Delegate cb_setOperationPointCut_S;
        /// <summary>
        /// Named in the Register attribute of the OperationPointCut setter.
        /// </summary>
        static Delegate GetSetOperationPointCut_SHandler ()
        {
            if (cb_setOperationPointCut_S == null)
                cb_setOperationPointCut_S = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPS_V) n_SetOperationPointCut_S);
            return cb_setOperationPointCut_S;
        }

        /// <summary>
        /// Java-to-C# path for setOperationPointCut.
        /// </summary>
        static void n_SetOperationPointCut_S (IntPtr jnienv, IntPtr native__this, short operationPointCut)
        {
            global::Com.Googlecode.Mp4parser.Boxes.Mp4.Samplegrouping.RateShareEntry __this = global::Java.Lang.Object.GetObject<global::Com.Googlecode.Mp4parser.Boxes.Mp4.Samplegrouping.RateShareEntry> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            __this.OperationPointCut = operationPointCut;
        }
#pragma warning restore 0169

        /// <summary>
        /// Cached method IDs for getOperationPointCut "()S" and setOperationPointCut "(S)V".
        /// </summary>
        static IntPtr id_getOperationPointCut;
        static IntPtr id_setOperationPointCut_S;
        /// <summary>
        /// A short property with the same lazy ID lookup and dispatch rule as DiscardPriority.
        /// </summary>
        public unsafe virtual short OperationPointCut {
            // Metadata.xml XPath method reference: path="/api/package[@name='com.googlecode.mp4parser.boxes.mp4.samplegrouping']/class[@name='RateShareEntry']/method[@name='getOperationPointCut' and count(parameter)=0]"
            [Register ("getOperationPointCut", "()S", "GetGetOperationPointCutHandler")]
            get {
                // Resolves the getter ID on first use.
                if (id_getOperationPointCut == IntPtr.Zero)
                    id_getOperationPointCut = JNIEnv.GetMethodID (class_ref, "getOperationPointCut", "()S");
                    try {

                    // Virtual call for the exact type, nonvirtual call for C# subclasses.
                    if (GetType () == ThresholdType)
                        return JNIEnv.CallShortMethod (Handle, id_getOperationPointCut);
                    else
                        return JNIEnv.CallNonvirtualShortMethod (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "getOperationPointCut", "()S"));
                } finally {
                }
            }
            // Metadata.xml XPath method reference: path="/api/package[@name='com.googlecode.mp4parser.boxes.mp4.samplegrouping']/class[@name='RateShareEntry']/method[@name='setOperationPointCut' and count(parameter)=1 and parameter[1][@type='short']]"
            [Register ("setOperationPointCut", "(S)V", "GetSetOperationPointCut_SHandler")]
            set {
                // Resolves the setter ID on first use.
                if (id_setOperationPointCut_S == IntPtr.Zero)
                    id_setOperationPointCut_S = JNIEnv.GetMethodID (class_ref, "setOperationPointCut", "(S)V");
                    try {
                    // One stack JValue carries the short argument.
                    JValue* __args = stackalloc JValue [1];
                    __args [0] = new JValue (value);
                    if (GetType () == ThresholdType)
                        JNIEnv.CallVoidMethod (Handle, id_setOperationPointCut_S, __args);
                    else
                        JNIEnv.CallNonvirtualVoidMethod  (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "setOperationPointCut", "(S)V"), __args);
                } finally {
                }
            }
        }

        /// <summary>
        /// Cached delegate for n_GetTargetRateShare on the outer class. It is separate from the
        /// field of the same name in Entry.
        /// </summary>
        static Delegate cb_getTargetRateShare;
#pragma warning disable 0169
        /// <summary>
        /// Named in the Register attribute of the outer TargetRateShare getter.
        /// </summary>
        static Delegate GetGetTargetRateShareHandler ()
        {
            if (cb_getTargetRateShare == null)
                cb_getTargetRateShare = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_S) n_GetTargetRateShare);
            return cb_getTargetRateShare;
        }

        /// <summary>
        /// Java-to-C# path for RateShareEntry.getTargetRateShare.
        /// </summary>
        static short n_GetTargetRateShare (IntPtr jnienv, IntPtr native__this)
        {
            global::Com.Googlecode.Mp4parser.Boxes.Mp4.Samplegrouping.RateShareEntry __this = global::Java.Lang.Object.GetObject<global::Com.Googlecode.Mp4parser.Boxes.Mp4.Samplegrouping.RateShareEntry> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            return __this.TargetRateShare;
        }

        /// <summary>
        /// Cached delegate for n_SetTargetRateShare_S on the outer class.
        /// </summary>
        static Delegate cb_setTargetRateShare_S;
        /// <summary>
        /// Named in the Register attribute of the outer TargetRateShare setter.
        /// </summary>
        static Delegate GetSetTargetRateShare_SHandler ()
        {
            if (cb_setTargetRateShare_S == null)
                cb_setTargetRateShare_S = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPS_V) n_SetTargetRateShare_S);
            return cb_setTargetRateShare_S;
        }

        /// <summary>
        /// Java-to-C# path for RateShareEntry.setTargetRateShare.
        /// </summary>
        static void n_SetTargetRateShare_S (IntPtr jnienv, IntPtr native__this, short targetRateShare)
        {
            global::Com.Googlecode.Mp4parser.Boxes.Mp4.Samplegrouping.RateShareEntry __this = global::Java.Lang.Object.GetObject<global::Com.Googlecode.Mp4parser.Boxes.Mp4.Samplegrouping.RateShareEntry> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            __this.TargetRateShare = targetRateShare;
        }
#pragma warning restore 0169

        /// <summary>
        /// Method IDs for the outer class's target rate share accessors, resolved against
        /// RateShareEntry. Entry keeps its own IDs for its own methods of the same name.
        /// </summary>
        static IntPtr id_getTargetRateShare;
        static IntPtr id_setTargetRateShare_S;
        /// <summary>
        /// The entry-level short target rate share, separate from the per-item TargetRateShare
        /// inside each Entry of Entries.
        /// </summary>
        public unsafe virtual short TargetRateShare {
            // Metadata.xml XPath method reference: path="/api/package[@name='com.googlecode.mp4parser.boxes.mp4.samplegrouping']/class[@name='RateShareEntry']/method[@name='getTargetRateShare' and count(parameter)=0]"
            [Register ("getTargetRateShare", "()S", "GetGetTargetRateShareHandler")]
            get {
                // Resolves the getter ID on first use.
                if (id_getTargetRateShare == IntPtr.Zero)
                    id_getTargetRateShare = JNIEnv.GetMethodID (class_ref, "getTargetRateShare", "()S");
                    try {

                    // Virtual call for the exact type, nonvirtual call for C# subclasses.
                    if (GetType () == ThresholdType)
                        return JNIEnv.CallShortMethod (Handle, id_getTargetRateShare);
                    else
                        return JNIEnv.CallNonvirtualShortMethod (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "getTargetRateShare", "()S"));
                } finally {
                }
            }
            // Metadata.xml XPath method reference: path="/api/package[@name='com.googlecode.mp4parser.boxes.mp4.samplegrouping']/class[@name='RateShareEntry']/method[@name='setTargetRateShare' and count(parameter)=1 and parameter[1][@type='short']]"
            [Register ("setTargetRateShare", "(S)V", "GetSetTargetRateShare_SHandler")]
            set {
                // Resolves the setter ID on first use.
                if (id_setTargetRateShare_S == IntPtr.Zero)
                    id_setTargetRateShare_S = JNIEnv.GetMethodID (class_ref, "setTargetRateShare", "(S)V");
                    try {
                    // One stack JValue carries the short argument.
                    JValue* __args = stackalloc JValue [1];
                    __args [0] = new JValue (value);
                    if (GetType () == ThresholdType)
                        JNIEnv.CallVoidMethod (Handle, id_setTargetRateShare_S, __args);
                    else
                        JNIEnv.CallNonvirtualVoidMethod  (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "setTargetRateShare", "(S)V"), __args);
                } finally {
                }
            }
        }

        /// <summary>
        /// Cached delegate for n_Get.
        /// </summary>
        static Delegate cb_get;
#pragma warning disable 0169
        /// <summary>
        /// Named in the Register attribute of Get and returns the delegate that wraps n_Get.
        /// </summary>
        static Delegate GetGetHandler ()
        {
            if (cb_get == null)
                cb_get = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_L) n_Get);
            return cb_get;
        }

        /// <summary>
        /// Java-to-C# path for get(). It calls the virtual C# Get and returns its ByteBuffer as a
        /// new local reference for the Java caller.
        /// </summary>
        static IntPtr n_Get (IntPtr jnienv, IntPtr native__this)
        {
            global::Com.Googlecode.Mp4parser.Boxes.Mp4.Samplegrouping.RateShareEntry __this = global::Java.Lang.Object.GetObject<global::Com.Googlecode.Mp4parser.Boxes.Mp4.Samplegrouping.RateShareEntry> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            return JNIEnv.ToLocalJniHandle (__this.Get ());
        }
#pragma warning restore 0169

        /// <summary>
        /// Cached method ID for get "()Ljava/nio/ByteBuffer;".
        /// </summary>
        static IntPtr id_get;
        // Metadata.xml XPath method reference: path="/api/package[@name='com.googlecode.mp4parser.boxes.mp4.samplegrouping']/class[@name='RateShareEntry']/method[@name='get' and count(parameter)=0]"
        [Register ("get", "()Ljava/nio/ByteBuffer;", "GetGetHandler")]
        public override unsafe global::Java.Nio.ByteBuffer Get ()
        {
            // Resolves the ID on first use against class_ref.
            if (id_get == IntPtr.Zero)
                id_get = JNIEnv.GetMethodID (class_ref, "get", "()Ljava/nio/ByteBuffer;");
                try {

                // Wraps the returned local reference as a ByteBuffer and takes ownership of it
                // with TransferLocalRef. Java's object is shared, not copied into managed memory.
                if (GetType () == ThresholdType)
                    return global::Java.Lang.Object.GetObject<global::Java.Nio.ByteBuffer> (JNIEnv.CallObjectMethod (Handle, id_get), JniHandleOwnership.TransferLocalRef);
                else
                    return global::Java.Lang.Object.GetObject<global::Java.Nio.ByteBuffer> (JNIEnv.CallNonvirtualObjectMethod (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "get", "()Ljava/nio/ByteBuffer;")), JniHandleOwnership.TransferLocalRef);
            } finally {
            }
        }

        /// <summary>
        /// Cached delegate for n_Parse_Ljava_nio_ByteBuffer_.
        /// </summary>
        static Delegate cb_parse_Ljava_nio_ByteBuffer_;
#pragma warning disable 0169
        /// <summary>
        /// Named in the Register attribute of Parse.
        /// </summary>
        static Delegate GetParse_Ljava_nio_ByteBuffer_Handler ()
        {
            if (cb_parse_Ljava_nio_ByteBuffer_ == null)
                cb_parse_Ljava_nio_ByteBuffer_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_V) n_Parse_Ljava_nio_ByteBuffer_);
            return cb_parse_Ljava_nio_ByteBuffer_;
        }

        /// <summary>
        /// Java-to-C# path for parse. It wraps both this object and the incoming buffer without
        /// taking their references, then calls the virtual Parse.
        /// </summary>
        static void n_Parse_Ljava_nio_ByteBuffer_ (IntPtr jnienv, IntPtr native__this, IntPtr native_byteBuffer)
        {
            global::Com.Googlecode.Mp4parser.Boxes.Mp4.Samplegrouping.RateShareEntry __this = global::Java.Lang.Object.GetObject<global::Com.Googlecode.Mp4parser.Boxes.Mp4.Samplegrouping.RateShareEntry> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            global::Java.Nio.ByteBuffer byteBuffer = global::Java.Lang.Object.GetObject<global::Java.Nio.ByteBuffer> (native_byteBuffer, JniHandleOwnership.DoNotTransfer);
            __this.Parse (byteBuffer);
        }
#pragma warning restore 0169

        /// <summary>
        /// Cached method ID for parse "(Ljava/nio/ByteBuffer;)V".
        /// </summary>
        static IntPtr id_parse_Ljava_nio_ByteBuffer_;
        // Metadata.xml XPath method reference: path="/api/package[@name='com.googlecode.mp4parser.boxes.mp4.samplegrouping']/class[@name='RateShareEntry']/method[@name='parse' and count(parameter)=1 and parameter[1][@type='java.nio.ByteBuffer']]"
        [Register ("parse", "(Ljava/nio/ByteBuffer;)V", "GetParse_Ljava_nio_ByteBuffer_Handler")]
        public override unsafe void Parse (global::Java.Nio.ByteBuffer byteBuffer)
        {
            // Resolves the ID on first use.
            if (id_parse_Ljava_nio_ByteBuffer_ == IntPtr.Zero)
                id_parse_Ljava_nio_ByteBuffer_ = JNIEnv.GetMethodID (class_ref, "parse", "(Ljava/nio/ByteBuffer;)V");
            try {
                JValue* __args = stackalloc JValue [1];
                // The JValue carries the buffer's JNI handle. The Java method reads the same
                // buffer object, so any position change it makes is visible through byteBuffer
                // afterwards.
                __args [0] = new JValue (byteBuffer);
                if (GetType () == ThresholdType)
                    JNIEnv.CallVoidMethod (Handle, id_parse_Ljava_nio_ByteBuffer_, __args);
                else
                    JNIEnv.CallNonvirtualVoidMethod  (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "parse", "(Ljava/nio/ByteBuffer;)V"), __args);
            } finally {
                // Keeps byteBuffer reachable until Java returns, so its handle stays valid for the
                // whole call.
                GC.KeepAlive (byteBuffer);
            }
        }

        /// <summary>
        /// Wrapper for the nested Java class RateShareEntry$Entry, a pair of an int available
        /// bitrate and a short target rate share. These are the element type of
        /// RateShareEntry.Entries, and the class follows the same handle, caching and dispatch
        /// pattern as its outer class.
        /// </summary>
        [Register ("com/googlecode/mp4parser/boxes/mp4/samplegrouping/RateShareEntry$Entry", DoNotGenerateAcw=true)]
        public class Entry : global::Java.Lang.Object {

            /// <summary>
            /// Entry's own cached JNI class reference. It is hidden with new so it does not share
            /// the Java.Lang.Object slot.
            /// </summary>
            internal static new IntPtr java_class_handle;
            /// <summary>
            /// Finds the nested class by its binary name with '$', as JNI requires for inner
            /// classes.
            /// </summary>
            internal static new IntPtr class_ref {
                get {
                    return JNIEnv.FindClass ("com/googlecode/mp4parser/boxes/mp4/samplegrouping/RateShareEntry$Entry", ref java_class_handle);
                }
            }

            /// <summary>
            /// The class used for nonvirtual calls from C# subclasses of Entry.
            /// </summary>
            protected override IntPtr ThresholdClass {
                get { return class_ref; }
            }

            /// <summary>
            /// Compared with GetType() to choose virtual or nonvirtual dispatch.
            /// </summary>
            protected override global::System.Type ThresholdType {
                get { return typeof (Entry); }
            }

            /// <summary>
            /// Wraps an existing Java Entry, for example one read from a Java list.
            /// </summary>
            protected Entry (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}

            /// <summary>
            /// Cached ID of the two-argument constructor "(IS)V".
            /// </summary>
            static IntPtr id_ctor_IS;
            // Metadata.xml XPath constructor reference: path="/api/package[@name='com.googlecode.mp4parser.boxes.mp4.samplegrouping']/class[@name='RateShareEntry.Entry']/constructor[@name='RateShareEntry.Entry' and count(parameter)=2 and parameter[1][@type='int'] and parameter[2][@type='short']]"
            [Register (".ctor", "(IS)V", "")]
            public unsafe Entry (int availableBitrate, short targetRateShare) : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
            {
                // A nonzero Handle means a peer is already bound, so construction stops here.
                if (Handle != IntPtr.Zero)
                    return;

                try {
                    // The arguments must stay in signature order, int then short, because JNI
                    // reads them by position.
                    JValue* __args = stackalloc JValue [2];
                    __args [0] = new JValue (availableBitrate);
                    __args [1] = new JValue (targetRateShare);
                    // A C# subclass gets a Java instance of its own registered Java class, built
                    // with the same arguments.
                    if (GetType () != typeof (Entry)) {
                        SetHandle (
                                JNIEnv.StartCreateInstance (GetType (), "(IS)V", __args),
                                JniHandleOwnership.TransferLocalRef);
                        JNIEnv.FinishCreateInstance (Handle, "(IS)V", __args);
                        return;
                    }

                    // Resolves the constructor ID once, for plain Entry instances only.
                    if (id_ctor_IS == IntPtr.Zero)
                        id_ctor_IS = JNIEnv.GetMethodID (class_ref, "<init>", "(IS)V");
                    // Allocates the Java object and binds it first, then runs the constructor with
                    // both arguments in FinishCreateInstance.
                    SetHandle (
                            JNIEnv.StartCreateInstance (class_ref, id_ctor_IS, __args),
                            JniHandleOwnership.TransferLocalRef);
                    JNIEnv.FinishCreateInstance (Handle, class_ref, id_ctor_IS, __args);
                } finally {
                }
            }

            /// <summary>
            /// Cached delegate for Entry's n_GetAvailableBitrate.
            /// </summary>
            static Delegate cb_getAvailableBitrate;
#pragma warning disable 0169
            /// <summary>
            /// Named in the Register attribute of the AvailableBitrate getter.
            /// </summary>
            static Delegate GetGetAvailableBitrateHandler ()
            {
                if (cb_getAvailableBitrate == null)
                    cb_getAvailableBitrate = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_I) n_GetAvailableBitrate);
                return cb_getAvailableBitrate;
            }

            /// <summary>
            /// Java-to-C# path for Entry.getAvailableBitrate. It resolves the Entry wrapper without
            /// taking the reference and reads the virtual property.
            /// </summary>
            static int n_GetAvailableBitrate (IntPtr jnienv, IntPtr native__this)
            {
                global::Com.Googlecode.Mp4parser.Boxes.Mp4.Samplegrouping.RateShareEntry.Entry __this = global::Java.Lang.Object.GetObject<global::Com.Googlecode.Mp4parser.Boxes.Mp4.Samplegrouping.RateShareEntry.Entry> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
                return __this.AvailableBitrate;
            }

            /// <summary>
            /// Cached delegate for n_SetAvailableBitrate_I.
            /// </summary>
            static Delegate cb_setAvailableBitrate_I;
            /// <summary>
            /// Named in the Register attribute of the AvailableBitrate setter.
            /// </summary>
            static Delegate GetSetAvailableBitrate_IHandler ()
            {
                if (cb_setAvailableBitrate_I == null)
                    cb_setAvailableBitrate_I = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPI_V) n_SetAvailableBitrate_I);
                return cb_setAvailableBitrate_I;
            }

            /// <summary>
            /// Java-to-C# path for Entry.setAvailableBitrate, through the virtual setter.
            /// </summary>
            static void n_SetAvailableBitrate_I (IntPtr jnienv, IntPtr native__this, int availableBitrate)
            {
                global::Com.Googlecode.Mp4parser.Boxes.Mp4.Samplegrouping.RateShareEntry.Entry __this = global::Java.Lang.Object.GetObject<global::Com.Googlecode.Mp4parser.Boxes.Mp4.Samplegrouping.RateShareEntry.Entry> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
                __this.AvailableBitrate = availableBitrate;
            }
#pragma warning restore 0169

            /// <summary>
            /// Method IDs for the available bitrate accessors, resolved against Entry's class_ref.
            /// </summary>
            static IntPtr id_getAvailableBitrate;
            static IntPtr id_setAvailableBitrate_I;
            /// <summary>
            /// A Java int property, also set by the first constructor argument.
            /// </summary>
            public unsafe virtual int AvailableBitrate {
                // Metadata.xml XPath method reference: path="/api/package[@name='com.googlecode.mp4parser.boxes.mp4.samplegrouping']/class[@name='RateShareEntry.Entry']/method[@name='getAvailableBitrate' and count(parameter)=0]"
                [Register ("getAvailableBitrate", "()I", "GetGetAvailableBitrateHandler")]
                get {
                    // Resolves the getter ID on first use.
                    if (id_getAvailableBitrate == IntPtr.Zero)
                        id_getAvailableBitrate = JNIEnv.GetMethodID (class_ref, "getAvailableBitrate", "()I");
                    try {

                        // Virtual call for the exact type, nonvirtual call on ThresholdClass for
                        // subclasses.
                        if (GetType () == ThresholdType)
                            return JNIEnv.CallIntMethod (Handle, id_getAvailableBitrate);
                        else
                            return JNIEnv.CallNonvirtualIntMethod (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "getAvailableBitrate", "()I"));
                    } finally {
                    }
                }
                // Metadata.xml XPath method reference: path="/api/package[@name='com.googlecode.mp4parser.boxes.mp4.samplegrouping']/class[@name='RateShareEntry.Entry']/method[@name='setAvailableBitrate' and count(parameter)=1 and parameter[1][@type='int']]"
                [Register ("setAvailableBitrate", "(I)V", "GetSetAvailableBitrate_IHandler")]
                set {
                    // Resolves the setter ID on first use.
                    if (id_setAvailableBitrate_I == IntPtr.Zero)
                        id_setAvailableBitrate_I = JNIEnv.GetMethodID (class_ref, "setAvailableBitrate", "(I)V");
                    try {
                        // One stack JValue carries the int argument.
                        JValue* __args = stackalloc JValue [1];
                        __args [0] = new JValue (value);
                        if (GetType () == ThresholdType)
                            JNIEnv.CallVoidMethod (Handle, id_setAvailableBitrate_I, __args);
                        else
                            JNIEnv.CallNonvirtualVoidMethod  (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "setAvailableBitrate", "(I)V"), __args);
                    } finally {
                    }
                }
            }

            /// <summary>
            /// Entry's own delegate cache. It is a different field from the outer class's
            /// cb_getTargetRateShare.
            /// </summary>
            static Delegate cb_getTargetRateShare;
#pragma warning disable 0169
            /// <summary>
            /// Named in the Register attribute of Entry's TargetRateShare getter.
            /// </summary>
            static Delegate GetGetTargetRateShareHandler ()
            {
                if (cb_getTargetRateShare == null)
                    cb_getTargetRateShare = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_S) n_GetTargetRateShare);
                return cb_getTargetRateShare;
            }

            /// <summary>
            /// Java-to-C# path for Entry.getTargetRateShare.
            /// </summary>
            static short n_GetTargetRateShare (IntPtr jnienv, IntPtr native__this)
            {
                global::Com.Googlecode.Mp4parser.Boxes.Mp4.Samplegrouping.RateShareEntry.Entry __this = global::Java.Lang.Object.GetObject<global::Com.Googlecode.Mp4parser.Boxes.Mp4.Samplegrouping.RateShareEntry.Entry> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
                return __this.TargetRateShare;
            }

            /// <summary>
            /// Cached delegate for Entry's n_SetTargetRateShare_S.
            /// </summary>
            static Delegate cb_setTargetRateShare_S;
            /// <summary>
            /// Named in the Register attribute of Entry's TargetRateShare setter.
            /// </summary>
            static Delegate GetSetTargetRateShare_SHandler ()
            {
                if (cb_setTargetRateShare_S == null)
                    cb_setTargetRateShare_S = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPS_V) n_SetTargetRateShare_S);
                return cb_setTargetRateShare_S;
            }

            /// <summary>
            /// Java-to-C# path for Entry.setTargetRateShare.
            /// </summary>
            static void n_SetTargetRateShare_S (IntPtr jnienv, IntPtr native__this, short targetRateShare)
            {
                global::Com.Googlecode.Mp4parser.Boxes.Mp4.Samplegrouping.RateShareEntry.Entry __this = global::Java.Lang.Object.GetObject<global::Com.Googlecode.Mp4parser.Boxes.Mp4.Samplegrouping.RateShareEntry.Entry> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
                __this.TargetRateShare = targetRateShare;
            }
#pragma warning restore 0169

            /// <summary>
            /// Method IDs for Entry's target rate share, kept apart from the outer class's IDs
            /// because they name methods of a different Java class.
            /// </summary>
            static IntPtr id_getTargetRateShare;
            static IntPtr id_setTargetRateShare_S;
            /// <summary>
            /// A short property, also set by the second constructor argument.
            /// </summary>
            public unsafe virtual short TargetRateShare {
                // Metadata.xml XPath method reference: path="/api/package[@name='com.googlecode.mp4parser.boxes.mp4.samplegrouping']/class[@name='RateShareEntry.Entry']/method[@name='getTargetRateShare' and count(parameter)=0]"
                [Register ("getTargetRateShare", "()S", "GetGetTargetRateShareHandler")]
                get {
                    // Resolves the getter ID on first use.
                    if (id_getTargetRateShare == IntPtr.Zero)
                        id_getTargetRateShare = JNIEnv.GetMethodID (class_ref, "getTargetRateShare", "()S");
                    try {

                        // Virtual call for the exact type, nonvirtual call for subclasses.
                        if (GetType () == ThresholdType)
                            return JNIEnv.CallShortMethod (Handle, id_getTargetRateShare);
                        else
                            return JNIEnv.CallNonvirtualShortMethod (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "getTargetRateShare", "()S"));
                    } finally {
                    }
                }
                // Metadata.xml XPath method reference: path="/api/package[@name='com.googlecode.mp4parser.boxes.mp4.samplegrouping']/class[@name='RateShareEntry.Entry']/method[@name='setTargetRateShare' and count(parameter)=1 and parameter[1][@type='short']]"
                [Register ("setTargetRateShare", "(S)V", "GetSetTargetRateShare_SHandler")]
                set {
                    // Resolves the setter ID on first use.
                    if (id_setTargetRateShare_S == IntPtr.Zero)
                        id_setTargetRateShare_S = JNIEnv.GetMethodID (class_ref, "setTargetRateShare", "(S)V");
                    try {
                        // One stack JValue carries the short argument.
                        JValue* __args = stackalloc JValue [1];
                        __args [0] = new JValue (value);
                        if (GetType () == ThresholdType)
                            JNIEnv.CallVoidMethod (Handle, id_setTargetRateShare_S, __args);
                        else
                            JNIEnv.CallNonvirtualVoidMethod  (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "setTargetRateShare", "(S)V"), __args);
                    } finally {
                    }
                }
            }

        }
    }
}
