using System.Reflection;
using System.Resources;
using JalvaRel.Vibration.Client;
using Xamarin.Forms;

namespace JalvaRel.BLE.Gui
{
    /// <summary>
    /// Translate extension.
    /// 
    /// Translate to language based on device property.
    /// </summary>
    internal static partial class Translate
    {
        private static readonly System.Globalization.CultureInfo ci;
        private const string ResourceId = "JalvaRel.BLE.Gui.Resx.AppResources";

        /// <summary>
        /// On other platforms ci stays null, and Get falls back to the thread's current UI culture.
        /// </summary>
        static Translate()
        {
            // Required to get culture info on Android and iOS (currently returns null to .NETStandard)
            if (Device.OS == TargetPlatform.Android || Device.OS == TargetPlatform.iOS)
            {
                ci = DependencyService.Get<ILocalize>().GetCurrentCultureInfo();
            }

            // The base name must match the embedded AppResources resource in this assembly.
            resourceManager = new ResourceManager(ResourceId, typeof(Translate).GetTypeInfo().Assembly);
        }

        private static ResourceManager resourceManager;

        /// <summary>
        /// Get the specified text.
        /// </summary>
        public static string Get(string key)
        {
            string result;
            if (ci == null)
            {
                result = resourceManager.GetString(key);
            }
            else
            {
                result = resourceManager.GetString(key, ci);
            }

            // A missing key returns the key itself, so untranslated text shows its key instead of
            // null.
            return result ?? key;
        }
    }
}
