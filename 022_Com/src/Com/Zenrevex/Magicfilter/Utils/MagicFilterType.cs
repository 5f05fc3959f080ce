/*
 * Exposes a Java enum type to C# by wrapping the Java class
 * com/zenrevex/magicfilter/utils/MagicFilterType through JNI. Each enum constant is a static
 * property that resolves the matching Java static field on first use, caches that field ID in a
 * static IntPtr, then reads the field and wraps the returned reference in a managed
 * MagicFilterType. Every lookup goes through class_ref, which resolves the Java class once and
 * keeps the handle in java_class_handle, so the properties, ValueOf and Values all share that one
 * class handle. ValueOf and Values call the Java enum's static methods of the same names, caching
 * their method IDs the same way.
 */
using System;
using Android.Runtime;
using Java.Interop;

namespace Com.Zenrevex.Magicfilter.Utils {
	/// <summary>
	/// The Register attribute ties this managed type to the Java class path given here.
	/// DoNotGenerateAcw=true stops the build from generating a Java callable wrapper, because the
	/// Java class already exists and this type only binds to it. The class is sealed and derives
	/// from Java.Lang.Enum, so its instances are the Java enum constants seen from C#, never new
	/// Java objects made from the managed side.
	/// </summary>
	[global::Android.Runtime.Register("com/zenrevex/magicfilter/utils/MagicFilterType", DoNotGenerateAcw=true)]
	public sealed class MagicFilterType : global::Java.Lang.Enum {

		/// <summary>
		/// One cached JNI field ID per enum constant, each used only by the property of the same
		/// name. IntPtr.Zero means the ID has not been looked up yet; the first get of that
		/// property fills it in and later gets reuse it. A JNI field ID stays valid while the class
		/// stays loaded, so the value never has to be refreshed.
		/// </summary>
		static IntPtr AMARO_jfieldId;
		static IntPtr ANTIQUE_jfieldId;
		static IntPtr BEAUTY_jfieldId;
		static IntPtr BLACKCAT_jfieldId;
		static IntPtr BRANNAN_jfieldId;
		static IntPtr BRIGHTNESS_jfieldId;
		static IntPtr BROOKLYN_jfieldId;
		static IntPtr CALM_jfieldId;
		static IntPtr CONTRAST_jfieldId;
		static IntPtr COOL_jfieldId;
		static IntPtr CRAYON_jfieldId;
		static IntPtr EARLYBIRD_jfieldId;
		static IntPtr EMERALD_jfieldId;
		static IntPtr EVERGREEN_jfieldId;
		static IntPtr EXPOSURE_jfieldId;
		static IntPtr FAIRYTALE_jfieldId;
		static IntPtr FREUD_jfieldId;
		static IntPtr HEALTHY_jfieldId;
		static IntPtr HEFE_jfieldId;
		static IntPtr HUDSON_jfieldId;
		static IntPtr HUE_jfieldId;
		static IntPtr IMAGE_ADJUST_jfieldId;
		static IntPtr INKWELL_jfieldId;
		static IntPtr KEVIN_jfieldId;
		static IntPtr LATTE_jfieldId;
		static IntPtr LOCKUP_jfieldId;
		static IntPtr LOMO_jfieldId;
		static IntPtr N1977_jfieldId;
		static IntPtr NASHVILLE_jfieldId;
		static IntPtr NONE_jfieldId;
		static IntPtr NOSTALGIA_jfieldId;
		static IntPtr PIXAR_jfieldId;
		static IntPtr RISE_jfieldId;
		static IntPtr ROMANCE_jfieldId;
		static IntPtr SAKURA_jfieldId;
		static IntPtr SATURATION_jfieldId;
		static IntPtr SHARPEN_jfieldId;
		static IntPtr SIERRA_jfieldId;
		static IntPtr SKETCH_jfieldId;
		static IntPtr SKINWHITEN_jfieldId;
		static IntPtr SUNRISE_jfieldId;
		static IntPtr SUNSET_jfieldId;
		static IntPtr SUTRO_jfieldId;
		static IntPtr SWEETS_jfieldId;
		static IntPtr TENDER_jfieldId;
		static IntPtr TOASTER2_jfieldId;
		static IntPtr VALENCIA_jfieldId;
		static IntPtr WALDEN_jfieldId;
		static IntPtr WARM_jfieldId;
		static IntPtr WHITECAT_jfieldId;
		static IntPtr XPROII_jfieldId;
		/// <summary>
		/// Holds the Java class handle that JNIEnv.FindClass stores through the ref argument. It
		/// starts at IntPtr.Zero and is set on the first read of class_ref; every later read
		/// returns the stored handle instead of searching for the class again.
		/// </summary>
		internal static IntPtr java_class_handle;
		/// <summary>
		/// Every JNI call in this type passes this handle, so the class is resolved once, on
		/// whichever member is used first. The path string must match the Java class exactly, with
		/// slashes instead of dots; a mismatch makes the first lookup fail, and then every property
		/// and method of this type fails too.
		/// </summary>
		internal static IntPtr class_ref {
			get {
				return JNIEnv.FindClass ("com/zenrevex/magicfilter/utils/MagicFilterType", ref java_class_handle);
			}
		}

		/// <summary>
		/// Java.Lang.Object reads this to find the Java class this binding stands for, and returns
		/// the same shared handle as class_ref, so no second class lookup happens here.
		/// </summary>
		protected override IntPtr ThresholdClass {
			get { return class_ref; }
		}

		/// <summary>
		/// Pairs with ThresholdClass: the binding runtime compares an object's managed type with
		/// this one to tell a direct MagicFilterType wrapper from some other type.
		/// </summary>
		protected override global::System.Type ThresholdType {
			get { return typeof (MagicFilterType); }
		}

		/// <summary>
		/// The Register name is the Java constant name and must match the string passed to
		/// GetStaticFieldID below; the managed property name can differ from it.
		/// </summary>
		[global::Android.Runtime.Register ("AMARO")]
		public static global::Com.Zenrevex.Magicfilter.Utils.MagicFilterType Amaro {
			get {
				// The unlocked zero check is enough here: if two threads both see zero, both look
				// up the same field and store the same ID, so the only cost is one repeated
				// lookup.
				if (AMARO_jfieldId == IntPtr.Zero) {
					// The last argument is the JNI type descriptor of the field, the enum's own
					// class in L...; form. If the name or descriptor does not match the Java field
					// exactly, the lookup fails and no ID is stored, so the next get tries again.
					AMARO_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "AMARO", "Lcom/zenrevex/magicfilter/utils/MagicFilterType;");
				}
				// The field is read on every get; only the field ID is cached, not the value. The
				// call returns a JNI local reference, which has to be handed off or freed before
				// the thread returns to Java.
				IntPtr __ret = JNIEnv.GetStaticObjectField (class_ref, AMARO_jfieldId);
				// TransferLocalRef gives the local reference to the wrapper machinery, which frees
				// it once it has what it needs, so __ret must not be deleted here or used after
				// this line. Changing the ownership flag to DoNotTransfer would leak one local
				// reference per get.
				return global::Java.Lang.Object.GetObject<global::Com.Zenrevex.Magicfilter.Utils.MagicFilterType> (__ret, JniHandleOwnership.TransferLocalRef);
			}
		}

		/// <summary>
		/// Same lazy-lookup pattern as Amaro. Adding a constant needs three pieces that agree: a
		/// static IntPtr field, a property whose Register name and GetStaticFieldID name are both
		/// the exact Java constant name, and the shared descriptor string.
		/// </summary>
		[global::Android.Runtime.Register ("ANTIQUE")]
		public static global::Com.Zenrevex.Magicfilter.Utils.MagicFilterType Antique {
			get {
				if (ANTIQUE_jfieldId == IntPtr.Zero) {
					ANTIQUE_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "ANTIQUE", "Lcom/zenrevex/magicfilter/utils/MagicFilterType;");
				}
				IntPtr __ret = JNIEnv.GetStaticObjectField (class_ref, ANTIQUE_jfieldId);
				return global::Java.Lang.Object.GetObject<global::Com.Zenrevex.Magicfilter.Utils.MagicFilterType> (__ret, JniHandleOwnership.TransferLocalRef);
			}
		}

		[global::Android.Runtime.Register ("BEAUTY")]
		public static global::Com.Zenrevex.Magicfilter.Utils.MagicFilterType Beauty {
			get {
				// Each property checks and fills only its own field ID, so reading Beauty does not
				// resolve any other constant; only class_ref is shared among them.
				if (BEAUTY_jfieldId == IntPtr.Zero) {
					BEAUTY_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "BEAUTY", "Lcom/zenrevex/magicfilter/utils/MagicFilterType;");
				}
				IntPtr __ret = JNIEnv.GetStaticObjectField (class_ref, BEAUTY_jfieldId);
				return global::Java.Lang.Object.GetObject<global::Com.Zenrevex.Magicfilter.Utils.MagicFilterType> (__ret, JniHandleOwnership.TransferLocalRef);
			}
		}

		[global::Android.Runtime.Register ("BLACKCAT")]
		public static global::Com.Zenrevex.Magicfilter.Utils.MagicFilterType Blackcat {
			get {
				if (BLACKCAT_jfieldId == IntPtr.Zero) {
					BLACKCAT_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "BLACKCAT", "Lcom/zenrevex/magicfilter/utils/MagicFilterType;");
				}
				IntPtr __ret = JNIEnv.GetStaticObjectField (class_ref, BLACKCAT_jfieldId);
				return global::Java.Lang.Object.GetObject<global::Com.Zenrevex.Magicfilter.Utils.MagicFilterType> (__ret, JniHandleOwnership.TransferLocalRef);
			}
		}

		[global::Android.Runtime.Register ("BRANNAN")]
		public static global::Com.Zenrevex.Magicfilter.Utils.MagicFilterType Brannan {
			get {
				if (BRANNAN_jfieldId == IntPtr.Zero) {
					BRANNAN_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "BRANNAN", "Lcom/zenrevex/magicfilter/utils/MagicFilterType;");
				}
				IntPtr __ret = JNIEnv.GetStaticObjectField (class_ref, BRANNAN_jfieldId);
				return global::Java.Lang.Object.GetObject<global::Com.Zenrevex.Magicfilter.Utils.MagicFilterType> (__ret, JniHandleOwnership.TransferLocalRef);
			}
		}

		[global::Android.Runtime.Register ("BRIGHTNESS")]
		public static global::Com.Zenrevex.Magicfilter.Utils.MagicFilterType Brightness {
			get {
				if (BRIGHTNESS_jfieldId == IntPtr.Zero) {
					BRIGHTNESS_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "BRIGHTNESS", "Lcom/zenrevex/magicfilter/utils/MagicFilterType;");
				}
				IntPtr __ret = JNIEnv.GetStaticObjectField (class_ref, BRIGHTNESS_jfieldId);
				// As with every property here, a fresh JNI field read happens on each get, so code
				// that reads a constant in a tight loop can keep the result in a local variable
				// instead.
				return global::Java.Lang.Object.GetObject<global::Com.Zenrevex.Magicfilter.Utils.MagicFilterType> (__ret, JniHandleOwnership.TransferLocalRef);
			}
		}

		[global::Android.Runtime.Register ("BROOKLYN")]
		public static global::Com.Zenrevex.Magicfilter.Utils.MagicFilterType Brooklyn {
			get {
				if (BROOKLYN_jfieldId == IntPtr.Zero) {
					BROOKLYN_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "BROOKLYN", "Lcom/zenrevex/magicfilter/utils/MagicFilterType;");
				}
				IntPtr __ret = JNIEnv.GetStaticObjectField (class_ref, BROOKLYN_jfieldId);
				return global::Java.Lang.Object.GetObject<global::Com.Zenrevex.Magicfilter.Utils.MagicFilterType> (__ret, JniHandleOwnership.TransferLocalRef);
			}
		}

		[global::Android.Runtime.Register ("CALM")]
		public static global::Com.Zenrevex.Magicfilter.Utils.MagicFilterType Calm {
			get {
				if (CALM_jfieldId == IntPtr.Zero) {
					CALM_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "CALM", "Lcom/zenrevex/magicfilter/utils/MagicFilterType;");
				}
				IntPtr __ret = JNIEnv.GetStaticObjectField (class_ref, CALM_jfieldId);
				// Uses the same ownership handoff as Amaro: the returned wrapper owns what it
				// needs, and nothing is left for the caller to free.
				return global::Java.Lang.Object.GetObject<global::Com.Zenrevex.Magicfilter.Utils.MagicFilterType> (__ret, JniHandleOwnership.TransferLocalRef);
			}
		}

		[global::Android.Runtime.Register ("CONTRAST")]
		public static global::Com.Zenrevex.Magicfilter.Utils.MagicFilterType Contrast {
			get {
				if (CONTRAST_jfieldId == IntPtr.Zero) {
					CONTRAST_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "CONTRAST", "Lcom/zenrevex/magicfilter/utils/MagicFilterType;");
				}
				IntPtr __ret = JNIEnv.GetStaticObjectField (class_ref, CONTRAST_jfieldId);
				// The wrapper returned here is built from the Java object stored in the CONTRAST
				// static field, so passing it back to Java hands over that same constant.
				return global::Java.Lang.Object.GetObject<global::Com.Zenrevex.Magicfilter.Utils.MagicFilterType> (__ret, JniHandleOwnership.TransferLocalRef);
			}
		}

		[global::Android.Runtime.Register ("COOL")]
		public static global::Com.Zenrevex.Magicfilter.Utils.MagicFilterType Cool {
			get {
				if (COOL_jfieldId == IntPtr.Zero) {
					COOL_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "COOL", "Lcom/zenrevex/magicfilter/utils/MagicFilterType;");
				}
				IntPtr __ret = JNIEnv.GetStaticObjectField (class_ref, COOL_jfieldId);
				return global::Java.Lang.Object.GetObject<global::Com.Zenrevex.Magicfilter.Utils.MagicFilterType> (__ret, JniHandleOwnership.TransferLocalRef);
			}
		}

		[global::Android.Runtime.Register ("CRAYON")]
		public static global::Com.Zenrevex.Magicfilter.Utils.MagicFilterType Crayon {
			get {
				if (CRAYON_jfieldId == IntPtr.Zero) {
					CRAYON_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "CRAYON", "Lcom/zenrevex/magicfilter/utils/MagicFilterType;");
				}
				IntPtr __ret = JNIEnv.GetStaticObjectField (class_ref, CRAYON_jfieldId);
				return global::Java.Lang.Object.GetObject<global::Com.Zenrevex.Magicfilter.Utils.MagicFilterType> (__ret, JniHandleOwnership.TransferLocalRef);
			}
		}

		[global::Android.Runtime.Register ("EARLYBIRD")]
		public static global::Com.Zenrevex.Magicfilter.Utils.MagicFilterType Earlybird {
			get {
				if (EARLYBIRD_jfieldId == IntPtr.Zero) {
					EARLYBIRD_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "EARLYBIRD", "Lcom/zenrevex/magicfilter/utils/MagicFilterType;");
				}
				// The field name string is the only link to the Java constant; renaming the
				// managed Earlybird property does not change which Java field is read, but
				// changing the string does.
				IntPtr __ret = JNIEnv.GetStaticObjectField (class_ref, EARLYBIRD_jfieldId);
				return global::Java.Lang.Object.GetObject<global::Com.Zenrevex.Magicfilter.Utils.MagicFilterType> (__ret, JniHandleOwnership.TransferLocalRef);
			}
		}

		[global::Android.Runtime.Register ("EMERALD")]
		public static global::Com.Zenrevex.Magicfilter.Utils.MagicFilterType Emerald {
			get {
				if (EMERALD_jfieldId == IntPtr.Zero) {
					EMERALD_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "EMERALD", "Lcom/zenrevex/magicfilter/utils/MagicFilterType;");
				}
				IntPtr __ret = JNIEnv.GetStaticObjectField (class_ref, EMERALD_jfieldId);
				return global::Java.Lang.Object.GetObject<global::Com.Zenrevex.Magicfilter.Utils.MagicFilterType> (__ret, JniHandleOwnership.TransferLocalRef);
			}
		}

		[global::Android.Runtime.Register ("EVERGREEN")]
		public static global::Com.Zenrevex.Magicfilter.Utils.MagicFilterType Evergreen {
			get {
				if (EVERGREEN_jfieldId == IntPtr.Zero) {
					EVERGREEN_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "EVERGREEN", "Lcom/zenrevex/magicfilter/utils/MagicFilterType;");
				}
				IntPtr __ret = JNIEnv.GetStaticObjectField (class_ref, EVERGREEN_jfieldId);
				return global::Java.Lang.Object.GetObject<global::Com.Zenrevex.Magicfilter.Utils.MagicFilterType> (__ret, JniHandleOwnership.TransferLocalRef);
			}
		}

		[global::Android.Runtime.Register ("EXPOSURE")]
		public static global::Com.Zenrevex.Magicfilter.Utils.MagicFilterType Exposure {
			get {
				if (EXPOSURE_jfieldId == IntPtr.Zero) {
					EXPOSURE_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "EXPOSURE", "Lcom/zenrevex/magicfilter/utils/MagicFilterType;");
				}
				IntPtr __ret = JNIEnv.GetStaticObjectField (class_ref, EXPOSURE_jfieldId);
				// If the Java class has no EXPOSURE field of this type, the failure happens inside
				// the lookup above and this read never runs.
				return global::Java.Lang.Object.GetObject<global::Com.Zenrevex.Magicfilter.Utils.MagicFilterType> (__ret, JniHandleOwnership.TransferLocalRef);
			}
		}

		[global::Android.Runtime.Register ("FAIRYTALE")]
		public static global::Com.Zenrevex.Magicfilter.Utils.MagicFilterType Fairytale {
			get {
				if (FAIRYTALE_jfieldId == IntPtr.Zero) {
					FAIRYTALE_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "FAIRYTALE", "Lcom/zenrevex/magicfilter/utils/MagicFilterType;");
				}
				IntPtr __ret = JNIEnv.GetStaticObjectField (class_ref, FAIRYTALE_jfieldId);
				return global::Java.Lang.Object.GetObject<global::Com.Zenrevex.Magicfilter.Utils.MagicFilterType> (__ret, JniHandleOwnership.TransferLocalRef);
			}
		}

		[global::Android.Runtime.Register ("FREUD")]
		public static global::Com.Zenrevex.Magicfilter.Utils.MagicFilterType Freud {
			get {
				if (FREUD_jfieldId == IntPtr.Zero) {
					FREUD_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "FREUD", "Lcom/zenrevex/magicfilter/utils/MagicFilterType;");
				}
				IntPtr __ret = JNIEnv.GetStaticObjectField (class_ref, FREUD_jfieldId);
				return global::Java.Lang.Object.GetObject<global::Com.Zenrevex.Magicfilter.Utils.MagicFilterType> (__ret, JniHandleOwnership.TransferLocalRef);
			}
		}

		[global::Android.Runtime.Register ("HEALTHY")]
		public static global::Com.Zenrevex.Magicfilter.Utils.MagicFilterType Healthy {
			get {
				if (HEALTHY_jfieldId == IntPtr.Zero) {
					HEALTHY_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "HEALTHY", "Lcom/zenrevex/magicfilter/utils/MagicFilterType;");
				}
				IntPtr __ret = JNIEnv.GetStaticObjectField (class_ref, HEALTHY_jfieldId);
				return global::Java.Lang.Object.GetObject<global::Com.Zenrevex.Magicfilter.Utils.MagicFilterType> (__ret, JniHandleOwnership.TransferLocalRef);
			}
		}

		[global::Android.Runtime.Register ("HEFE")]
		public static global::Com.Zenrevex.Magicfilter.Utils.MagicFilterType Hefe {
			get {
				if (HEFE_jfieldId == IntPtr.Zero) {
					HEFE_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "HEFE", "Lcom/zenrevex/magicfilter/utils/MagicFilterType;");
				}
				IntPtr __ret = JNIEnv.GetStaticObjectField (class_ref, HEFE_jfieldId);
				// The property reads the Java field at call time, so it reflects whatever object
				// the Java side holds in HEFE, even though enum constants are fixed once the Java
				// class is initialized.
				return global::Java.Lang.Object.GetObject<global::Com.Zenrevex.Magicfilter.Utils.MagicFilterType> (__ret, JniHandleOwnership.TransferLocalRef);
			}
		}

		[global::Android.Runtime.Register ("HUDSON")]
		public static global::Com.Zenrevex.Magicfilter.Utils.MagicFilterType Hudson {
			get {
				if (HUDSON_jfieldId == IntPtr.Zero) {
					HUDSON_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "HUDSON", "Lcom/zenrevex/magicfilter/utils/MagicFilterType;");
				}
				IntPtr __ret = JNIEnv.GetStaticObjectField (class_ref, HUDSON_jfieldId);
				return global::Java.Lang.Object.GetObject<global::Com.Zenrevex.Magicfilter.Utils.MagicFilterType> (__ret, JniHandleOwnership.TransferLocalRef);
			}
		}

		[global::Android.Runtime.Register ("HUE")]
		public static global::Com.Zenrevex.Magicfilter.Utils.MagicFilterType Hue {
			get {
				if (HUE_jfieldId == IntPtr.Zero) {
					HUE_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "HUE", "Lcom/zenrevex/magicfilter/utils/MagicFilterType;");
				}
				IntPtr __ret = JNIEnv.GetStaticObjectField (class_ref, HUE_jfieldId);
				return global::Java.Lang.Object.GetObject<global::Com.Zenrevex.Magicfilter.Utils.MagicFilterType> (__ret, JniHandleOwnership.TransferLocalRef);
			}
		}

		/// <summary>
		/// The managed name drops the underscore, but both the Register attribute and the field
		/// lookup use the Java name IMAGE_ADJUST; the two strings must stay equal to each other and
		/// to the Java constant.
		/// </summary>
		[global::Android.Runtime.Register ("IMAGE_ADJUST")]
		public static global::Com.Zenrevex.Magicfilter.Utils.MagicFilterType ImageAdjust {
			get {
				if (IMAGE_ADJUST_jfieldId == IntPtr.Zero) {
					IMAGE_ADJUST_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "IMAGE_ADJUST", "Lcom/zenrevex/magicfilter/utils/MagicFilterType;");
				}
				IntPtr __ret = JNIEnv.GetStaticObjectField (class_ref, IMAGE_ADJUST_jfieldId);
				return global::Java.Lang.Object.GetObject<global::Com.Zenrevex.Magicfilter.Utils.MagicFilterType> (__ret, JniHandleOwnership.TransferLocalRef);
			}
		}

		[global::Android.Runtime.Register ("INKWELL")]
		public static global::Com.Zenrevex.Magicfilter.Utils.MagicFilterType Inkwell {
			get {
				if (INKWELL_jfieldId == IntPtr.Zero) {
					INKWELL_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "INKWELL", "Lcom/zenrevex/magicfilter/utils/MagicFilterType;");
				}
				IntPtr __ret = JNIEnv.GetStaticObjectField (class_ref, INKWELL_jfieldId);
				return global::Java.Lang.Object.GetObject<global::Com.Zenrevex.Magicfilter.Utils.MagicFilterType> (__ret, JniHandleOwnership.TransferLocalRef);
			}
		}

		[global::Android.Runtime.Register ("KEVIN")]
		public static global::Com.Zenrevex.Magicfilter.Utils.MagicFilterType Kevin {
			get {
				if (KEVIN_jfieldId == IntPtr.Zero) {
					KEVIN_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "KEVIN", "Lcom/zenrevex/magicfilter/utils/MagicFilterType;");
				}
				IntPtr __ret = JNIEnv.GetStaticObjectField (class_ref, KEVIN_jfieldId);
				// Like every constant property, this one takes no arguments and has no setter;
				// Java static enum fields are only read here.
				return global::Java.Lang.Object.GetObject<global::Com.Zenrevex.Magicfilter.Utils.MagicFilterType> (__ret, JniHandleOwnership.TransferLocalRef);
			}
		}

		[global::Android.Runtime.Register ("LATTE")]
		public static global::Com.Zenrevex.Magicfilter.Utils.MagicFilterType Latte {
			get {
				if (LATTE_jfieldId == IntPtr.Zero) {
					LATTE_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "LATTE", "Lcom/zenrevex/magicfilter/utils/MagicFilterType;");
				}
				IntPtr __ret = JNIEnv.GetStaticObjectField (class_ref, LATTE_jfieldId);
				return global::Java.Lang.Object.GetObject<global::Com.Zenrevex.Magicfilter.Utils.MagicFilterType> (__ret, JniHandleOwnership.TransferLocalRef);
			}
		}

		[global::Android.Runtime.Register ("LOCKUP")]
		public static global::Com.Zenrevex.Magicfilter.Utils.MagicFilterType Lockup {
			get {
				if (LOCKUP_jfieldId == IntPtr.Zero) {
					LOCKUP_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "LOCKUP", "Lcom/zenrevex/magicfilter/utils/MagicFilterType;");
				}
				IntPtr __ret = JNIEnv.GetStaticObjectField (class_ref, LOCKUP_jfieldId);
				return global::Java.Lang.Object.GetObject<global::Com.Zenrevex.Magicfilter.Utils.MagicFilterType> (__ret, JniHandleOwnership.TransferLocalRef);
			}
		}

		[global::Android.Runtime.Register ("LOMO")]
		public static global::Com.Zenrevex.Magicfilter.Utils.MagicFilterType Lomo {
			get {
				if (LOMO_jfieldId == IntPtr.Zero) {
					LOMO_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "LOMO", "Lcom/zenrevex/magicfilter/utils/MagicFilterType;");
				}
				IntPtr __ret = JNIEnv.GetStaticObjectField (class_ref, LOMO_jfieldId);
				return global::Java.Lang.Object.GetObject<global::Com.Zenrevex.Magicfilter.Utils.MagicFilterType> (__ret, JniHandleOwnership.TransferLocalRef);
			}
		}

		/// <summary>
		/// The Java constant name itself is N1977, and both the managed property and the lookup
		/// string keep that name unchanged.
		/// </summary>
		[global::Android.Runtime.Register ("N1977")]
		public static global::Com.Zenrevex.Magicfilter.Utils.MagicFilterType N1977 {
			get {
				if (N1977_jfieldId == IntPtr.Zero) {
					N1977_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "N1977", "Lcom/zenrevex/magicfilter/utils/MagicFilterType;");
				}
				IntPtr __ret = JNIEnv.GetStaticObjectField (class_ref, N1977_jfieldId);
				return global::Java.Lang.Object.GetObject<global::Com.Zenrevex.Magicfilter.Utils.MagicFilterType> (__ret, JniHandleOwnership.TransferLocalRef);
			}
		}

		[global::Android.Runtime.Register ("NASHVILLE")]
		public static global::Com.Zenrevex.Magicfilter.Utils.MagicFilterType Nashville {
			get {
				if (NASHVILLE_jfieldId == IntPtr.Zero) {
					NASHVILLE_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "NASHVILLE", "Lcom/zenrevex/magicfilter/utils/MagicFilterType;");
				}
				IntPtr __ret = JNIEnv.GetStaticObjectField (class_ref, NASHVILLE_jfieldId);
				return global::Java.Lang.Object.GetObject<global::Com.Zenrevex.Magicfilter.Utils.MagicFilterType> (__ret, JniHandleOwnership.TransferLocalRef);
			}
		}

		/// <summary>
		/// The code gives NONE no special handling; it is read and wrapped exactly like every other
		/// constant, so callers get a real MagicFilterType object, not null, whenever the Java
		/// field holds an object.
		/// </summary>
		[global::Android.Runtime.Register ("NONE")]
		public static global::Com.Zenrevex.Magicfilter.Utils.MagicFilterType None {
			get {
				if (NONE_jfieldId == IntPtr.Zero) {
					NONE_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "NONE", "Lcom/zenrevex/magicfilter/utils/MagicFilterType;");
				}
				IntPtr __ret = JNIEnv.GetStaticObjectField (class_ref, NONE_jfieldId);
				return global::Java.Lang.Object.GetObject<global::Com.Zenrevex.Magicfilter.Utils.MagicFilterType> (__ret, JniHandleOwnership.TransferLocalRef);
			}
		}

		[global::Android.Runtime.Register ("NOSTALGIA")]
		public static global::Com.Zenrevex.Magicfilter.Utils.MagicFilterType Nostalgia {
			get {
				if (NOSTALGIA_jfieldId == IntPtr.Zero) {
					NOSTALGIA_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "NOSTALGIA", "Lcom/zenrevex/magicfilter/utils/MagicFilterType;");
				}
				IntPtr __ret = JNIEnv.GetStaticObjectField (class_ref, NOSTALGIA_jfieldId);
				return global::Java.Lang.Object.GetObject<global::Com.Zenrevex.Magicfilter.Utils.MagicFilterType> (__ret, JniHandleOwnership.TransferLocalRef);
			}
		}

		[global::Android.Runtime.Register ("PIXAR")]
		public static global::Com.Zenrevex.Magicfilter.Utils.MagicFilterType Pixar {
			get {
				if (PIXAR_jfieldId == IntPtr.Zero) {
					PIXAR_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "PIXAR", "Lcom/zenrevex/magicfilter/utils/MagicFilterType;");
				}
				IntPtr __ret = JNIEnv.GetStaticObjectField (class_ref, PIXAR_jfieldId);
				return global::Java.Lang.Object.GetObject<global::Com.Zenrevex.Magicfilter.Utils.MagicFilterType> (__ret, JniHandleOwnership.TransferLocalRef);
			}
		}

		[global::Android.Runtime.Register ("RISE")]
		public static global::Com.Zenrevex.Magicfilter.Utils.MagicFilterType Rise {
			get {
				if (RISE_jfieldId == IntPtr.Zero) {
					RISE_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "RISE", "Lcom/zenrevex/magicfilter/utils/MagicFilterType;");
				}
				IntPtr __ret = JNIEnv.GetStaticObjectField (class_ref, RISE_jfieldId);
				return global::Java.Lang.Object.GetObject<global::Com.Zenrevex.Magicfilter.Utils.MagicFilterType> (__ret, JniHandleOwnership.TransferLocalRef);
			}
		}

		[global::Android.Runtime.Register ("ROMANCE")]
		public static global::Com.Zenrevex.Magicfilter.Utils.MagicFilterType Romance {
			get {
				if (ROMANCE_jfieldId == IntPtr.Zero) {
					ROMANCE_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "ROMANCE", "Lcom/zenrevex/magicfilter/utils/MagicFilterType;");
				}
				IntPtr __ret = JNIEnv.GetStaticObjectField (class_ref, ROMANCE_jfieldId);
				// Each get of Romance performs a JNI static field read and creates or looks up a
				// managed wrapper, so a property read here costs more than reading a plain C#
				// static field.
				return global::Java.Lang.Object.GetObject<global::Com.Zenrevex.Magicfilter.Utils.MagicFilterType> (__ret, JniHandleOwnership.TransferLocalRef);
			}
		}

		[global::Android.Runtime.Register ("SAKURA")]
		public static global::Com.Zenrevex.Magicfilter.Utils.MagicFilterType Sakura {
			get {
				if (SAKURA_jfieldId == IntPtr.Zero) {
					SAKURA_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "SAKURA", "Lcom/zenrevex/magicfilter/utils/MagicFilterType;");
				}
				IntPtr __ret = JNIEnv.GetStaticObjectField (class_ref, SAKURA_jfieldId);
				return global::Java.Lang.Object.GetObject<global::Com.Zenrevex.Magicfilter.Utils.MagicFilterType> (__ret, JniHandleOwnership.TransferLocalRef);
			}
		}

		[global::Android.Runtime.Register ("SATURATION")]
		public static global::Com.Zenrevex.Magicfilter.Utils.MagicFilterType Saturation {
			get {
				if (SATURATION_jfieldId == IntPtr.Zero) {
					SATURATION_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "SATURATION", "Lcom/zenrevex/magicfilter/utils/MagicFilterType;");
				}
				IntPtr __ret = JNIEnv.GetStaticObjectField (class_ref, SATURATION_jfieldId);
				return global::Java.Lang.Object.GetObject<global::Com.Zenrevex.Magicfilter.Utils.MagicFilterType> (__ret, JniHandleOwnership.TransferLocalRef);
			}
		}

		[global::Android.Runtime.Register ("SHARPEN")]
		public static global::Com.Zenrevex.Magicfilter.Utils.MagicFilterType Sharpen {
			get {
				if (SHARPEN_jfieldId == IntPtr.Zero) {
					SHARPEN_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "SHARPEN", "Lcom/zenrevex/magicfilter/utils/MagicFilterType;");
				}
				IntPtr __ret = JNIEnv.GetStaticObjectField (class_ref, SHARPEN_jfieldId);
				// The lookup uses class_ref, so reading Sharpen before any other member also
				// triggers the one-time class lookup that fills java_class_handle.
				return global::Java.Lang.Object.GetObject<global::Com.Zenrevex.Magicfilter.Utils.MagicFilterType> (__ret, JniHandleOwnership.TransferLocalRef);
			}
		}

		[global::Android.Runtime.Register ("SIERRA")]
		public static global::Com.Zenrevex.Magicfilter.Utils.MagicFilterType Sierra {
			get {
				if (SIERRA_jfieldId == IntPtr.Zero) {
					SIERRA_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "SIERRA", "Lcom/zenrevex/magicfilter/utils/MagicFilterType;");
				}
				IntPtr __ret = JNIEnv.GetStaticObjectField (class_ref, SIERRA_jfieldId);
				return global::Java.Lang.Object.GetObject<global::Com.Zenrevex.Magicfilter.Utils.MagicFilterType> (__ret, JniHandleOwnership.TransferLocalRef);
			}
		}

		[global::Android.Runtime.Register ("SKETCH")]
		public static global::Com.Zenrevex.Magicfilter.Utils.MagicFilterType Sketch {
			get {
				if (SKETCH_jfieldId == IntPtr.Zero) {
					SKETCH_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "SKETCH", "Lcom/zenrevex/magicfilter/utils/MagicFilterType;");
				}
				IntPtr __ret = JNIEnv.GetStaticObjectField (class_ref, SKETCH_jfieldId);
				return global::Java.Lang.Object.GetObject<global::Com.Zenrevex.Magicfilter.Utils.MagicFilterType> (__ret, JniHandleOwnership.TransferLocalRef);
			}
		}

		[global::Android.Runtime.Register ("SKINWHITEN")]
		public static global::Com.Zenrevex.Magicfilter.Utils.MagicFilterType Skinwhiten {
			get {
				if (SKINWHITEN_jfieldId == IntPtr.Zero) {
					SKINWHITEN_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "SKINWHITEN", "Lcom/zenrevex/magicfilter/utils/MagicFilterType;");
				}
				IntPtr __ret = JNIEnv.GetStaticObjectField (class_ref, SKINWHITEN_jfieldId);
				return global::Java.Lang.Object.GetObject<global::Com.Zenrevex.Magicfilter.Utils.MagicFilterType> (__ret, JniHandleOwnership.TransferLocalRef);
			}
		}

		[global::Android.Runtime.Register ("SUNRISE")]
		public static global::Com.Zenrevex.Magicfilter.Utils.MagicFilterType Sunrise {
			get {
				if (SUNRISE_jfieldId == IntPtr.Zero) {
					SUNRISE_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "SUNRISE", "Lcom/zenrevex/magicfilter/utils/MagicFilterType;");
				}
				IntPtr __ret = JNIEnv.GetStaticObjectField (class_ref, SUNRISE_jfieldId);
				return global::Java.Lang.Object.GetObject<global::Com.Zenrevex.Magicfilter.Utils.MagicFilterType> (__ret, JniHandleOwnership.TransferLocalRef);
			}
		}

		[global::Android.Runtime.Register ("SUNSET")]
		public static global::Com.Zenrevex.Magicfilter.Utils.MagicFilterType Sunset {
			get {
				if (SUNSET_jfieldId == IntPtr.Zero) {
					SUNSET_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "SUNSET", "Lcom/zenrevex/magicfilter/utils/MagicFilterType;");
				}
				IntPtr __ret = JNIEnv.GetStaticObjectField (class_ref, SUNSET_jfieldId);
				// The descriptor string repeats the class path from class_ref; if the Java class
				// moves, both strings and the Register attribute on the class must change
				// together.
				return global::Java.Lang.Object.GetObject<global::Com.Zenrevex.Magicfilter.Utils.MagicFilterType> (__ret, JniHandleOwnership.TransferLocalRef);
			}
		}

		[global::Android.Runtime.Register ("SUTRO")]
		public static global::Com.Zenrevex.Magicfilter.Utils.MagicFilterType Sutro {
			get {
				if (SUTRO_jfieldId == IntPtr.Zero) {
					SUTRO_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "SUTRO", "Lcom/zenrevex/magicfilter/utils/MagicFilterType;");
				}
				IntPtr __ret = JNIEnv.GetStaticObjectField (class_ref, SUTRO_jfieldId);
				return global::Java.Lang.Object.GetObject<global::Com.Zenrevex.Magicfilter.Utils.MagicFilterType> (__ret, JniHandleOwnership.TransferLocalRef);
			}
		}

		[global::Android.Runtime.Register ("SWEETS")]
		public static global::Com.Zenrevex.Magicfilter.Utils.MagicFilterType Sweets {
			get {
				if (SWEETS_jfieldId == IntPtr.Zero) {
					SWEETS_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "SWEETS", "Lcom/zenrevex/magicfilter/utils/MagicFilterType;");
				}
				IntPtr __ret = JNIEnv.GetStaticObjectField (class_ref, SWEETS_jfieldId);
				return global::Java.Lang.Object.GetObject<global::Com.Zenrevex.Magicfilter.Utils.MagicFilterType> (__ret, JniHandleOwnership.TransferLocalRef);
			}
		}

		[global::Android.Runtime.Register ("TENDER")]
		public static global::Com.Zenrevex.Magicfilter.Utils.MagicFilterType Tender {
			get {
				if (TENDER_jfieldId == IntPtr.Zero) {
					TENDER_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "TENDER", "Lcom/zenrevex/magicfilter/utils/MagicFilterType;");
				}
				IntPtr __ret = JNIEnv.GetStaticObjectField (class_ref, TENDER_jfieldId);
				return global::Java.Lang.Object.GetObject<global::Com.Zenrevex.Magicfilter.Utils.MagicFilterType> (__ret, JniHandleOwnership.TransferLocalRef);
			}
		}

		/// <summary>
		/// The Java constant is TOASTER2, digit included, and the lookup string keeps it exactly;
		/// the managed name only changes the letter case.
		/// </summary>
		[global::Android.Runtime.Register ("TOASTER2")]
		public static global::Com.Zenrevex.Magicfilter.Utils.MagicFilterType Toaster2 {
			get {
				if (TOASTER2_jfieldId == IntPtr.Zero) {
					TOASTER2_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "TOASTER2", "Lcom/zenrevex/magicfilter/utils/MagicFilterType;");
				}
				IntPtr __ret = JNIEnv.GetStaticObjectField (class_ref, TOASTER2_jfieldId);
				return global::Java.Lang.Object.GetObject<global::Com.Zenrevex.Magicfilter.Utils.MagicFilterType> (__ret, JniHandleOwnership.TransferLocalRef);
			}
		}

		[global::Android.Runtime.Register ("VALENCIA")]
		public static global::Com.Zenrevex.Magicfilter.Utils.MagicFilterType Valencia {
			get {
				if (VALENCIA_jfieldId == IntPtr.Zero) {
					VALENCIA_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "VALENCIA", "Lcom/zenrevex/magicfilter/utils/MagicFilterType;");
				}
				IntPtr __ret = JNIEnv.GetStaticObjectField (class_ref, VALENCIA_jfieldId);
				return global::Java.Lang.Object.GetObject<global::Com.Zenrevex.Magicfilter.Utils.MagicFilterType> (__ret, JniHandleOwnership.TransferLocalRef);
			}
		}

		[global::Android.Runtime.Register ("WALDEN")]
		public static global::Com.Zenrevex.Magicfilter.Utils.MagicFilterType Walden {
			get {
				if (WALDEN_jfieldId == IntPtr.Zero) {
					WALDEN_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "WALDEN", "Lcom/zenrevex/magicfilter/utils/MagicFilterType;");
				}
				IntPtr __ret = JNIEnv.GetStaticObjectField (class_ref, WALDEN_jfieldId);
				return global::Java.Lang.Object.GetObject<global::Com.Zenrevex.Magicfilter.Utils.MagicFilterType> (__ret, JniHandleOwnership.TransferLocalRef);
			}
		}

		[global::Android.Runtime.Register ("WARM")]
		public static global::Com.Zenrevex.Magicfilter.Utils.MagicFilterType Warm {
			get {
				if (WARM_jfieldId == IntPtr.Zero) {
					WARM_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "WARM", "Lcom/zenrevex/magicfilter/utils/MagicFilterType;");
				}
				IntPtr __ret = JNIEnv.GetStaticObjectField (class_ref, WARM_jfieldId);
				// Reading Warm and then Values both reach the same Java constant, one through its
				// static field and one through the array that values() returns.
				return global::Java.Lang.Object.GetObject<global::Com.Zenrevex.Magicfilter.Utils.MagicFilterType> (__ret, JniHandleOwnership.TransferLocalRef);
			}
		}

		[global::Android.Runtime.Register ("WHITECAT")]
		public static global::Com.Zenrevex.Magicfilter.Utils.MagicFilterType Whitecat {
			get {
				if (WHITECAT_jfieldId == IntPtr.Zero) {
					WHITECAT_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "WHITECAT", "Lcom/zenrevex/magicfilter/utils/MagicFilterType;");
				}
				IntPtr __ret = JNIEnv.GetStaticObjectField (class_ref, WHITECAT_jfieldId);
				return global::Java.Lang.Object.GetObject<global::Com.Zenrevex.Magicfilter.Utils.MagicFilterType> (__ret, JniHandleOwnership.TransferLocalRef);
			}
		}

		/// <summary>
		/// Last of the constant properties; the set of field IDs at the top of the class has one
		/// entry for each constant property, and a new constant needs both.
		/// </summary>
		[global::Android.Runtime.Register ("XPROII")]
		public static global::Com.Zenrevex.Magicfilter.Utils.MagicFilterType Xproii {
			get {
				if (XPROII_jfieldId == IntPtr.Zero) {
					XPROII_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "XPROII", "Lcom/zenrevex/magicfilter/utils/MagicFilterType;");
				}
				IntPtr __ret = JNIEnv.GetStaticObjectField (class_ref, XPROII_jfieldId);
				return global::Java.Lang.Object.GetObject<global::Com.Zenrevex.Magicfilter.Utils.MagicFilterType> (__ret, JniHandleOwnership.TransferLocalRef);
			}
		}

		/// <summary>
		/// Wraps an existing Java reference instead of creating a Java object; GetObject uses this
		/// constructor when it needs a new managed wrapper, and transfer tells the base class
		/// whether it now owns the reference. The constructor is internal, so code outside this
		/// assembly reaches constants only through the properties, ValueOf or Values.
		/// </summary>
		internal MagicFilterType (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {
		}

		/// <summary>
		/// Cached JNI method ID for the Java static valueOf(String); IntPtr.Zero until the first
		/// ValueOf call looks it up.
		/// </summary>
		static IntPtr id_valueOf_Ljava_lang_String_;
		/// <summary>
		/// ValueOf turns a constant name into the matching enum object by calling the Java enum's
		/// own valueOf. The match is on the Java name, exact and case-sensitive: ValueOf("AMARO")
		/// yields the same constant as the Amaro property, while ValueOf("Amaro") makes the Java
		/// valueOf throw IllegalArgumentException, which reaches the caller as a managed exception.
		/// </summary>
		[global::Android.Runtime.Register ("valueOf", "(Ljava/lang/String;)Lcom/zenrevex/magicfilter/utils/MagicFilterType;", "")]
		public static unsafe global::Com.Zenrevex.Magicfilter.Utils.MagicFilterType ValueOf (string name)
		{
			// Same unlocked lazy pattern as the field IDs: a concurrent first call at worst looks
			// the method up twice and stores the same ID.
			if (id_valueOf_Ljava_lang_String_ == IntPtr.Zero)
				id_valueOf_Ljava_lang_String_ = JNIEnv.GetStaticMethodID (class_ref, "valueOf", "(Ljava/lang/String;)Lcom/zenrevex/magicfilter/utils/MagicFilterType;");
			// Copies the C# string into a new Java string, which comes back as a local reference
			// that this method owns and must delete.
			IntPtr native_name = JNIEnv.NewString (name);
			try {
				// JNI static calls take their arguments as an array of JValue; one slot holds the
				// single String parameter, and stackalloc keeps it on the stack for the length of
				// the call, so nothing needs to be freed.
				JValue* __args = stackalloc JValue [1];
				__args [0] = new JValue (native_name);
				// The call returns a local reference to the enum constant; TransferLocalRef hands
				// it to the wrapper machinery, the same way the constant properties do.
				global::Com.Zenrevex.Magicfilter.Utils.MagicFilterType __ret = global::Java.Lang.Object.GetObject<global::Com.Zenrevex.Magicfilter.Utils.MagicFilterType> (JNIEnv.CallStaticObjectMethod (class_ref, id_valueOf_Ljava_lang_String_, __args), JniHandleOwnership.TransferLocalRef);
				return __ret;
			} finally {
				// Runs on success and on exceptions, so the Java string made for name is freed
				// even when valueOf throws for an unknown name; without it each failed call would
				// leave a local reference behind.
				JNIEnv.DeleteLocalRef (native_name);
			}
		}

		/// <summary>
		/// Cached JNI method ID for the Java static values(); IntPtr.Zero until the first Values
		/// call.
		/// </summary>
		static IntPtr id_values;
		/// <summary>
		/// Values lists every Java constant in their Java declaration order, which is the order
		/// Java's values() returns; that need not match the alphabetical order of the properties in
		/// this class, so code that depends on positions should read them from this array.
		/// </summary>
		[global::Android.Runtime.Register ("values", "()[Lcom/zenrevex/magicfilter/utils/MagicFilterType;", "")]
		public static unsafe global::Com.Zenrevex.Magicfilter.Utils.MagicFilterType[] Values ()
		{
			// Lazy method-ID lookup, shared by all later Values calls.
			if (id_values == IntPtr.Zero)
				id_values = JNIEnv.GetStaticMethodID (class_ref, "values", "()[Lcom/zenrevex/magicfilter/utils/MagicFilterType;");
			try {
				// Java's values() returns a new array on every call, so each call here makes a
				// fresh managed array, and changing its elements does not affect later calls.
				// GetArray converts each Java element into a MagicFilterType wrapper, and
				// TransferLocalRef lets it free the local reference to the Java array. The cast is
				// needed because GetArray is typed to return a general Array.
				return (global::Com.Zenrevex.Magicfilter.Utils.MagicFilterType[]) JNIEnv.GetArray (JNIEnv.CallStaticObjectMethod  (class_ref, id_values), JniHandleOwnership.TransferLocalRef, typeof (global::Com.Zenrevex.Magicfilter.Utils.MagicFilterType));
			} finally {
			}
		}

	}
}
