using System;
using System.Globalization;
using System.Reflection;
using System.Resources;
using System.Threading;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PDUnit
{
    /// <summary>
    /// Usage: 
    /// Markup: Text="{local:Translate AppDesc}"
    /// -------------------
    /// Code: TheLabel.Text = Translate.Get("AppDesc");
    /// </summary>
    [ContentProperty("Text")]
    public class TranslateExtension : IMarkupExtension
    {
        public string Text { get; set; }

        public object ProvideValue(IServiceProvider serviceProvider)
        {
            // A null key returns an empty string without a lookup.
            if (Text == null)
                return string.Empty;
            else
                return Translate.Get(Text);
        }
    }

    /// <summary>
    /// Looks keys up in Resx/AppResources; the keys the code names as members are listed below.
    /// </summary>
    public static class Translate
    {
        static readonly CultureInfo ci;
        const string ResourceId = "PDUnit.Resx.AppResources";
        static ResourceManager resourceManager;

        public static CultureInfo CurrentCulture => ci;

        static Translate()
        {
            ci = null;
            if (System.Environment.OSVersion.Platform == PlatformID.Win32NT)
            {
                ci = Thread.CurrentThread.CurrentUICulture;
            }
            else
            {
                // On iOS and Android the culture comes from the platform ILocalize service.
                if (Device.RuntimePlatform == "iOS" || Device.RuntimePlatform == "Android")
                {
                    var localize = DependencyService.Get<ILocalize>();
                    ci = localize?.GetCurrentCultureInfo();
                }
                else
                    ci = Thread.CurrentThread.CurrentUICulture;
            }
            resourceManager = new ResourceManager(ResourceId, typeof(Translate).GetTypeInfo().Assembly);
        }

        /// <summary>
        /// Gets the translated string, or the key when none is found.
        /// </summary>
        public static string Get(string key)
        {
            var translation = (ci == null) ? resourceManager.GetString(key) : resourceManager.GetString(key, ci);
            return (translation == null) ? key : translation;
        }

        public static string AppDesc => Get(nameof(AppDesc));
        public static string NativeTaskProvider => Get(nameof(NativeTaskProvider));
        public static string Other => Get(nameof(Other));
        public static string PDS404 => Get(nameof(PDS404));
        public static string PDS405 => Get(nameof(PDS405));
        public static string PhaseSyncExt => Get(nameof(PhaseSyncExt));
        public static string PhaseSyncInt => Get(nameof(PhaseSyncInt));
        public static string Pyramid => Get(nameof(Pyramid));
        public static string RootFolder => Get(nameof(RootFolder));
        public static string SelectPfr => Get(nameof(SelectPfr));
        public static string Square => Get(nameof(Square));
    }
}
