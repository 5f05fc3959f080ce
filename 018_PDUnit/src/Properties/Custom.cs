/*
 * Builds a fixed description of the app (title, translated description, manufacturer, version
 * 0.9.8172 and icon file name) and keeps one instance in Current. AppVer prints its three numbers
 * joined with dots.
 */
using JalvaRel.Engine;
using System;
using System.Runtime.CompilerServices;

namespace PDUnit.Properties
{
    public class CustomVersionInfo
    {
        public string Title { get; set; }
        public string Description { get; set; }
        public string Manufacturer { get; set; }
        public AppVer Version { get; set; }
        public string Icon { get; set; }

        public static CustomVersionInfo Get()
        {
            return new CustomVersionInfo()
            {
                Title = "Inva-S",
                Description = Translate.Get(nameof(Translate.AppDesc)),
                Manufacturer = "JALVAREL",
                Version = new AppVer()
                {
                    Major = 0,
                    Minor = 9,
                    Rev = 8172,
                },
                Icon = "invas_logo.png"
            };
        }

        /// <summary>
        /// Initialized once, at first use of the class, so Description holds the translation
        /// current at that moment.
        /// </summary>
        public static CustomVersionInfo Current { get; } = Get();
    }

    public class AppVer
    {
        public int Major { get; set; }
        public int Minor { get; set; }
        public int Rev { get; set; }
        /// <summary>
        /// Major 0, Minor 9 and Rev 8172 give "0.9.8172"; ToString returns the same text.
        /// </summary>
        public string Version { get => $"{Major}.{Minor}.{Rev}"; }
        public override string ToString()
        {
            return Version;
        }
    }
}
