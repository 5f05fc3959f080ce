/*
 * Holds a provider's title, name and key-value settings as plain properties.
 */
namespace PDUnit.Providers
{
    public class ProviderInfo
    {
        public string Title { get; set; }
        public string Name { get; set; }     
        /// <summary>
        /// Starts as an empty collection, so it is non-null unless reassigned.
        /// </summary>
        public KeyValueSettingsCollection Settings { get; set; } = new KeyValueSettingsCollection();

    }
}
