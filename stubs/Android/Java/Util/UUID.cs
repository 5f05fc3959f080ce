// Stands in for Mono.Android's Java.Util.UUID (java.util.UUID): a 128-bit id kept as text in its canonical
// lower-case form; equal ids compare equal.
using System;
using Android.Runtime;

namespace Java.Util
{
	[Register ("java/util/UUID", DoNotGenerateAcw = true)]
	public sealed class UUID : Java.Lang.Object
	{
		readonly string value;

		UUID (string value)
		{
			this.value = value;
		}

		public static UUID FromString (string name)
		{
			return new UUID (Guid.Parse (name).ToString ("D"));
		}

		public override string ToString () => value;

		public override bool Equals (object obj) => obj is UUID other && other.value == value;

		public override int GetHashCode () => value.GetHashCode ();
	}
}
