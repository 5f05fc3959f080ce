/*
 * Describes the installed application for the updater. AppVersion parses and compares three-part
 * version strings, and the outer class holds display details next to a version object.
 */
using System;


namespace PDUnit.Droid
{
    public class UpdaterAppInfo
    {
        public class AppVersion
        {
            public int Major { get; set; }

            public int Minor { get; set; }

            public string Rev { get; set; }

            public override string ToString()
            {
                return $"{Major}.{Minor}.{Rev}";
            }

            /// <summary>
            /// Takes the first three dot-separated parts; for example, " 1.4.27 " gives Major 1,
            /// Minor 4 and Rev "27". Extra parts are ignored. Fewer than three parts, or a
            /// non-numeric major or minor, throws.
            /// </summary>
            public static AppVersion Parse(string text)
            {
                var args = text.Trim().Split('.');

                return new AppVersion()
                {
                    Major = Convert.ToInt32(args[0]),
                    Minor = Convert.ToInt32(args[1]),
                    Rev = args[2],
                };
            }

            /// <summary>
            /// Compares major, then minor, then revision as integers, so 1.4.10 is higher than
            /// 1.4.9 and equal versions give false. Rev must be numeric on both sides whenever the
            /// first two parts match.
            /// </summary>
            public bool IsHigher(AppVersion other)
            {
                if (Major != other.Major)
                    return Major > other.Major;

                if (Minor != other.Minor)
                    return Minor > other.Minor;

                if (Convert.ToInt32(Rev) > Convert.ToInt32(other.Rev))
                    return true;

                return false;
            }
        }

        /// <summary>
        /// The instance itself is fixed, but its parts can still be set through Version.
        /// </summary>
        readonly AppVersion _version = new AppVersion();

        public AppVersion Version => _version;

        public string Company { get; set; }

        public string Name { get; set; }

        public string Description { get; set; }

        public string Navigate { get; set; }
        
        public string DataSourceName { get; set; }

        public bool DataSourceNameVisible 
            => !string.IsNullOrEmpty(DataSourceName);
    }
}
