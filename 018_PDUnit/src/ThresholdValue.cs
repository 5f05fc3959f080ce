using System.ComponentModel;

namespace PDUnit
{
    /// <summary>
    /// The two alarm levels of a reading: Minor is reached first, Major above it.
    /// </summary>
    public class ThresholdValue : INotifyPropertyChanged
    {
        public ThresholdValue()
        {
        }

        public ThresholdValue(double minor, double major)
        {
            _minor = minor;
            _major = major;
        }

        private double _minor;
        public double Minor
        {
            get => _minor;
            set
            {
                _minor = value;
                OnPropertyChanged(nameof(Minor));
            }
        }

        private double _major;
        public double Major
        {
            get => _major;
            set
            {
                _major = value;
                OnPropertyChanged(nameof(Major));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
