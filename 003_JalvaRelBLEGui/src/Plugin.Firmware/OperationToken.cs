using System.ComponentModel;

namespace Plugin.Firmware
{
    /// <summary>
    /// Progress (0 to 1) of a running device operation, and the flag that aborts it.
    /// </summary>
    public class OperationToken : INotifyPropertyChanged
    {
        private double _progress;

        public double Progress
        {
            get => _progress;
            set
            {
                _progress = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Progress)));
            }
        }

        public bool IsAborted { get; set; }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
