using PDUnit.Providers;

namespace PDUnit.ViewModels
{
    /// <summary>
    /// Settings of the cloud task provider: the file server address (kept in AppSettings) and the
    /// shared provider settings.
    /// </summary>
    public class SmartPDTaskProviderViewModel : BaseTaskProviderViewModel
    {
        public SmartPDTaskProviderViewModel(KeyValueSettingsCollection settings, ITaskProvider provider) : base(settings, provider)
        {
        }

        public string FileServer
        {
            get => AppSettings.Default.FileServer;
            set
            {
                AppSettings.Default.FileServer = value;
                OnPropertyChanged(nameof(FileServer));
            }
        }
    }
}
