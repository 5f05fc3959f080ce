/*
 * Loads the signal group templates from an XML asset chosen by the current UI language.
 * GetBaseTemplateFileName looks in the "templates" asset folder for a file named after the
 * two-letter language code and otherwise uses the default file, and LoadTemplates reads and
 * deserializes that asset. MainActivity must be set first, because both steps read its Assets.
 */
using System.Diagnostics;
using System;
using System.Diagnostics.Contracts;
using System.Resources;
using Xamarin.Essentials;
using JalvaRel.BLE.Standard;
using Android.App;
using PDUnit.Droid;
using System.Linq;
using netExtensionLib.Xml;
using JalvaRel.BLE.Mapping;
using Activity = Android.App.Activity;

namespace PDUnit.Droid
{
    public class BLETemplateManager : ITemplateManager
    {
        private const string FILEPATTERN = "templates.";
        private const string TEMPLATESFOLDER = "templates";
        private const string DEFAULT = "templates/templates.xml";
        public static Activity MainActivity { get; set; }
        /// <summary>
        /// For a German culture this builds "templates.de.xml" and returns
        /// "templates/templates.de.xml" only when that exact name appears in the folder listing.
        /// Any exception, including MainActivity still being null, falls back to DEFAULT.
        /// </summary>
        private static string GetBaseTemplateFileName()
        {
            try
            {
                var localize = new Localize();
                var culture = localize.GetCurrentCultureInfo();
                var f = FILEPATTERN + culture.TwoLetterISOLanguageName + ".xml";
                if (MainActivity.Assets.List(TEMPLATESFOLDER).Contains(f))
                    return TEMPLATESFOLDER + "/" + f;
                return DEFAULT;
            }
            catch
            {
                return DEFAULT;
            }
        }

        public SignalGroupCollection LoadTemplates()
        {            
            try
            {
                string text;
                using (System.IO.StreamReader s = new System.IO.StreamReader(MainActivity.Assets.Open(GetBaseTemplateFileName())))
                {
                    text = s.ReadToEnd();
                }
                // An open, read or deserialize failure returns an empty collection rather than
                // null, so callers never get an exception from here.
                return text.StringDeserializeAs<SignalGroupCollection>();
            }
            catch { return new SignalGroupCollection(); }
        }
    }
}
