// Stands in for Mono.Android's Java.Util.Locale (java.util.Locale), as far as the PDUnit head (019) calls it:
// the device's default locale, which on the host is the process's UI culture; ToString gives Java's form
// ("en_US", language and country joined by an underscore).
using System.Globalization;
using Android.Runtime;

namespace Java.Util
{
	[Register ("java/util/Locale", DoNotGenerateAcw = true)]
	public sealed class Locale : Java.Lang.Object
	{
		readonly string language;
		readonly string country;

		public Locale (string language, string country)
		{
			this.language = language ?? "";
			this.country = country ?? "";
		}

		public static Locale Default {
			get {
				var culture = CultureInfo.CurrentUICulture;
				if (string.IsNullOrEmpty (culture.Name))
					return new Locale ("en", "US");
				var parts = culture.Name.Split ('-');
				return new Locale (parts[0], parts.Length > 1 ? parts[parts.Length - 1] : "");
			}
		}

		public string Language => language;

		public string Country => country;

		public override string ToString ()
		{
			return country.Length == 0 ? language : language + "_" + country;
		}
	}
}
