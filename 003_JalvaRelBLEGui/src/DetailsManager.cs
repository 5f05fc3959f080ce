/*
 * Maps device template keys to detail plugins and uses them to push settings or data pages onto a
 * Xamarin.Forms navigation stack. The table is built once, and every lookup goes through
 * device.Template.TemplateKey. ShowSettings and ShowData read Template without a null check, so
 * callers must pass a device that has a template.
 */
using JalvaRel.BLE.Gui.ViewModels;

namespace JalvaRel.BLE.Gui
{
    public static class DetailsManager
    {
        public static System.Collections.Generic.Dictionary<string, IDetails> Plugins { get; }

        static DetailsManager()
        {
            // Keys use the default case-sensitive comparer, and a repeated key here would make
            // type initialization throw.
            Plugins = new System.Collections.Generic.Dictionary<string, IDetails>()
            {
                { ViBlockDetails.KEY, new ViBlockDetails() },
                { Db2SDetails.KEY, new Db2SDetails() },
                { "WS4", new WS4Details() },
                { "WS3", new WS3Details() },
                { "M10", new TDM10SettingsPage() },
                { "M35", new TDM35SettingsPage() },
                { "CBP", new CBMPDSettingsPage() },
                { "CBM", new CBMDetailsPlugin() },
            };
        }

        public static async System.Threading.Tasks.Task ShowSettings(Xamarin.Forms.INavigation navigation, BleDevice device)
        {
            // An unknown key pushes nothing, and the returned task still completes.
            if (Plugins.TryGetValue(device.Template.TemplateKey, out var plugin))
            {
                await navigation.PushAsync(plugin.GetSettingsPage(device));
            }
        }

        public static async System.Threading.Tasks.Task ShowData(Xamarin.Forms.INavigation navigation, BleDevice device)
        {
            if (Plugins.TryGetValue(device.Template.TemplateKey, out var plugin))
            {
                await navigation.PushAsync(plugin.GetDataPage(device));
            }
        }

        public static bool HasSettings(BleDevice device) => Plugins.TryGetValue(device.Template?.TemplateKey ?? string.Empty, out var plugin) && plugin.SettingsVisible;

        public static bool HasData(BleDevice device) => Plugins.TryGetValue(device.Template?.TemplateKey ?? string.Empty, out var plugin) && plugin.DataVisible;

        /// <summary>
        /// Unlike HasSettings and HasData, this returns true when no plugin matches, so names show
        /// by default.
        /// </summary>
        public static bool HasName(BleDevice device) => Plugins.TryGetValue(device.Template?.TemplateKey ?? string.Empty, out var plugin) ? plugin.NameVisible : true;
    }
}
