/*
 * Holds the registered task providers and a configuration file, taskproviderconfiguration.xml in
 * FileService.TaskPath, which records the selected provider and each provider's settings.
 * GetConfigurationAsync loads the file on first use and caches the object in Settings. Later calls
 * return that same object, so changes made through it are shared until SaveConfigurationAsync
 * writes them. GetProviderSettings finds or creates the entry for a provider by its full type
 * name, and GetProvider matches Selected against the same names.
 */
using JalvaRel.Data;
using JalvaRel.Engine;
using netExtensionLib.Xml;
using PDUnit.Communication.TORROZO;
using PDUnit.DataModel;
using TORROZO.Conversion;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace PDUnit.Providers
{
    public class TaskProviderConfiguration
    {
        public const string FILENAME = "taskproviderconfiguration.xml";
        /// <summary>
        /// Holds a provider's full type name, compared in GetProvider.
        /// </summary>
        public string Selected { get; set; }
        public List<ProviderInfo> Providers { get; set; } = new List<ProviderInfo>();
    }

    public static class TaskProviderManager
    {
        /// <summary>
        /// The registered providers; the first one is chosen when nothing is selected.
        /// </summary>
        public static ITaskProvider[] Providers { get; } = new ITaskProvider[] { new SmartPDTaskProvider(),
            new TORROZOTaskProvider(), new TORROZOTaskProviderBroadcast(), new TORROZOTaskProviderCaldario(), new TORROZOTaskProviderFujian(),
            new TORROZOTaskProviderZaltadex(), new TORROZOTaskProviderShannxi(), new TORROZOTaskProviderZhejiang() };

        /// <summary>
        /// Null until the first GetConfigurationAsync call; saving does nothing while it is null.
        /// </summary>
        private static TaskProviderConfiguration Settings { get; set; }

        public static async Task<TaskProviderConfiguration> GetConfigurationAsync()
        {
            if (Settings == null)
            {
                Settings = await Task.Run(() =>
                {
                    try
                    {
                        var path = Path.Combine(PDUnit.DataModel.FileService.TaskPath, TaskProviderConfiguration.FILENAME);
                        if (File.Exists(path))
                        {
                            return path.FileDeserializeAs<TaskProviderConfiguration>();
                        }
                        // A missing file yields null and an unreadable one yields an empty
                        // configuration. Both end up with default values below, and the next save
                        // overwrites the file.
                        return null;
                    }
                    catch
                    {
                        return new TaskProviderConfiguration();
                    }
                });

                if (Settings == null)
                {
                    Settings = new TaskProviderConfiguration();
                }
                if (string.IsNullOrEmpty(Settings.Selected))
                {
                    // The array is never empty, so this picks SmartPDTaskProvider, the first
                    // entry.
                    Settings.Selected = (Providers.FirstOrDefault()?.GetType().FullName);
                }
            }

            return Settings;
        }
        public static async Task SaveConfigurationAsync()
        {
            if (Settings == null)
            {
                return;
            }

            await Task.Run(() =>
            {
                try
                {
                    var path = Path.Combine(PDUnit.DataModel.FileService.TaskPath, TaskProviderConfiguration.FILENAME);
                    // Write failures are swallowed, so callers cannot tell whether the file was
                    // saved.
                    Settings.FileSerializeAs(path);
                }
                catch
                {

                }
            });
        }

        public static async Task<ProviderInfo> GetProviderSettings(ITaskProvider provider)
        {
            var current = await GetConfigurationAsync();
            var name = provider.GetType().FullName;

            // Entries are matched by full type name; Title is stored only when the entry is
            // created.
            var info = current.Providers.FirstOrDefault(i => i.Name == name);

            if (info == null)
            {
                info = new ProviderInfo() { Name = name, Title = provider.Title };
                info.Settings = provider.DefaultSettings();
                current.Providers.Add(info);
                // A new entry is saved at once with the provider's default settings.
                await SaveConfigurationAsync();
            }
            return info;
        }

        /// <summary>
        /// Replaces the whole settings collection; if no entry existed, one is created and saved
        /// with defaults first, then saved again.
        /// </summary>
        public static async Task SaveProviderSettings(ITaskProvider provider, KeyValueSettingsCollection newSettings)
        {
            var info = await GetProviderSettings(provider);
            info.Settings = newSettings;
            await SaveConfigurationAsync();
        }

        public static async Task<ITaskProvider> GetProvider()
        {
            var current = await GetConfigurationAsync();
            var settings = current;
            // Returns null when Selected names no registered provider type.
            return Providers.FirstOrDefault(i => i.GetType().FullName == settings.Selected);
        }
    }
}
