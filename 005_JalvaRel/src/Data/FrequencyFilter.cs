/*
 * Holds a lower and upper frequency bound with enable and save flags. It raises PropertyChanged on
 * each set and marks HasChanges whenever a value is accepted.
 */
using System;
using System.ComponentModel;

namespace JalvaRel.Data
{
    public class FrequencyFilter : INotifyPropertyChanged
    {
        private double _lower;
        private double _upper;
        private bool _isEnabled;
        private bool _save;

        public double Lower
        {
            get
            {
                return _lower;
            }

            set
            {
                // A lower bound within 0.1 of the upper one is refused, for example 9.95 against
                // 10. PropertyChanged is still raised so a bound control reads back the old value.
                // A Lower above Upper is not refused.
                if (Math.Abs(_upper - value) < 0.1)
                {
                    OnPropertyChanged("Lower");
                    return;
                }

                _lower = value;
                OnPropertyChanged("Lower");
                HasChanges = true;
            }
        }

        public double Upper
        {
            get
            {
                return _upper;
            }

            set
            {
                // Same 0.1 rule as Lower, checked against the lower bound.
                if (Math.Abs(_lower - value) < 0.1)
                {
                    OnPropertyChanged("Upper");
                    return;
                }

                _upper = value;
                OnPropertyChanged("Upper");
                HasChanges = true;
            }
        }

        /// <summary>
        /// Set by every accepted change and never cleared by this class.
        /// </summary>
        public bool HasChanges { get; set; }

        public bool IsEnabled
        {
            get
            {
                return _isEnabled;
            }

            set
            {
                _isEnabled = value;
                OnPropertyChanged("IsEnabled");
                HasChanges = true;
            }
        }

        public bool Save
        {
            get
            {
                return _save;
            }

            set
            {
                _save = value;
                OnPropertyChanged("Save");
                HasChanges = true;
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            var handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
