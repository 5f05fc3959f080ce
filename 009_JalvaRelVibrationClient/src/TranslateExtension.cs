/*
 * Looks up localized strings by key in an embedded resource set, both from XAML through
 * TranslateExtension and from code through Translate.Get. The static constructor picks the culture
 * once, according to the running platform. Every lookup falls back to the key itself when the
 * resource has no entry for it.
 */
using JalvaRel.Vibration.Client.Resx;
using System;
using System.Globalization;
using System.Reflection;
using System.Resources;
using System.Threading;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace JalvaRel.Vibration.Client
{
    /// <summary>
    /// Usage: 
    /// Markup: Text="{local:Translate IntroPageTitle}"
    /// -------------------
    /// Code: TheLabel.Text = Translate.Get("IntroPageTitle");
    /// </summary>
    ///
    [ContentProperty("Text")]
    public class TranslateExtension : IMarkupExtension
    {
        public string Text { get; set; }

        /// <summary>
        /// A null Text yields an empty string instead of being passed on to Get as a key.
        /// </summary>
        public object ProvideValue(IServiceProvider serviceProvider)
        {
            if (Text == null)
                return string.Empty;
            else
                return Translate.Get(Text);
        }
    }

    internal static class Translate
    {
        static readonly CultureInfo ci;
        const string ResourceId = "JalvaRel.Vibration.Client.Resx.Resources";
        static ResourceManager resourceManager;

        public static CultureInfo CurrentCulture => ci;

        /// <summary>
        /// Runs once, before Translate is first used, so the culture is fixed from then on. On iOS
        /// and Android it comes from the ILocalize service registered with DependencyService.
        /// Elsewhere the current thread's UI culture is used.
        /// </summary>
        static Translate()
        {
            ci = null;
            if (System.Environment.OSVersion.Platform == PlatformID.Win32NT)
            {
                ci = Thread.CurrentThread.CurrentUICulture;
            }
            else
            {
                if (Device.RuntimePlatform == "iOS" || Device.RuntimePlatform == "Android")
                {
                    var localize = DependencyService.Get<ILocalize>();
                    ci = localize.GetCurrentCultureInfo();
                }
                else
                    ci = Thread.CurrentThread.CurrentUICulture;
            }
            // Resources are read from the assembly that contains Translate, under the base name
            // ResourceId.
            resourceManager = new ResourceManager(ResourceId, typeof(Translate).GetTypeInfo().Assembly);
        }

        /// <summary>
        /// Gets the translated string.
        /// </summary>
        /// <returns>The translation, or the key when none is found.</returns>
        /// <param name="key">Key: Id from resource</param>      
        public static string Get(string key)
        {
            // ci is null only if the platform service returned null; the parameterless overload
            // then uses the thread's current UI culture.
            var translation = (ci == null) ? resourceManager.GetString(key) : resourceManager.GetString(key, ci);
            // For example, Get("IntroPageTitle") with no matching entry returns "IntroPageTitle".
            return (translation == null) ? key : translation;
        }
    }
}
