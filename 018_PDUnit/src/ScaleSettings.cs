using System.ComponentModel;

namespace PDUnit
{
    /// <summary>
    /// Amplitude scale of a plot: Min/Max (and Min1/Max1 for the second AC scale) are used only
    /// while Fixed is set; otherwise the plot scales itself.
    /// </summary>
    public class ScaleSettings : INotifyPropertyChanged
    {
        private bool _fixed;
        public bool Fixed
        {
            get => _fixed;
            set
            {
                _fixed = value;
                OnPropertyChanged(nameof(Fixed));
            }
        }

        private double _min;
        public double Min
        {
            get => _min;
            set
            {
                _min = value;
                OnPropertyChanged(nameof(Min));
            }
        }

        private double _max;
        public double Max
        {
            get => _max;
            set
            {
                _max = value;
                OnPropertyChanged(nameof(Max));
            }
        }

        private double _min1;
        public double Min1
        {
            get => _min1;
            set
            {
                _min1 = value;
                OnPropertyChanged(nameof(Min1));
            }
        }

        private double _max1;
        public double Max1
        {
            get => _max1;
            set
            {
                _max1 = value;
                OnPropertyChanged(nameof(Max1));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
