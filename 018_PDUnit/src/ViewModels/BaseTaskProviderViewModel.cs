using PDUnit.Providers;

namespace PDUnit.ViewModels
{
    /// <summary>
    /// Settings shared by every task provider: the fixed measurement time (FMT on/off, FMTD its
    /// duration) and the automatic jump to the next point (AJ), read from the settings at
    /// construction; Apply writes them back.
    /// </summary>
    public class BaseTaskProviderViewModel : BaseViewModel
    {
        private bool _fixedDuration;
        private int _duration;
        private bool _autoJump;

        public BaseTaskProviderViewModel(KeyValueSettingsCollection settings, ITaskProvider provider)
        {
            Settings = settings;
            Provider = provider;
            Title = provider?.Title;
            _fixedDuration = settings["FMT"] == "1";
            int.TryParse(settings["FMTD"], out _duration);
            _autoJump = settings["AJ"] == "1";
        }

        public KeyValueSettingsCollection Settings { get; }

        public ITaskProvider Provider { get; }

        public bool FixedDuration
        {
            get => _fixedDuration;
            set => SetProperty(ref _fixedDuration, value);
        }

        public int Duration
        {
            get => _duration;
            set => SetProperty(ref _duration, value);
        }

        public bool AutoJump
        {
            get => _autoJump;
            set => SetProperty(ref _autoJump, value);
        }

        /// <summary>Writes the shared values back into Settings.</summary>
        public virtual void Apply()
        {
            Settings["FMT"] = FixedDuration ? "1" : "0";
            Settings["FMTD"] = Duration.ToString();
            Settings["AJ"] = AutoJump ? "1" : "0";
        }
    }
}
