/*
 * Holds the user's chosen channel. It starts from AppSettings.Default.UserSelectedChannel and,
 * while SyncSelectedChannel is true, each change is written back there.
 */
namespace PDUnit.ViewModels
{
    public class SelectChannelViewViewModel : BaseViewModel
    {
        private byte _userSelectedChannel;

        public bool SyncSelectedChannel { get; set; } = true;

        public SelectChannelViewViewModel()
        {
            _userSelectedChannel = AppSettings.Default.UserSelectedChannel;
        }

        public byte UserSelectedChannel
        {
            get => _userSelectedChannel;
            set
            {
                // An equal value returns early, so no notification or settings write happens.
                if (_userSelectedChannel == value) return;
                _userSelectedChannel = value;
                OnPropertyChanged(nameof(UserSelectedChannel));

                if (SyncSelectedChannel)
                    AppSettings.Default.UserSelectedChannel = _userSelectedChannel;
            }
        }

        public bool IsEnabled { get; set; }
    }
}
