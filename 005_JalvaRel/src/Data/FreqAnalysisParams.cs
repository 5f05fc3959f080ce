/*
 * Holds the settings of a frequency analysis: a duration flag, the full and selected time spans, a
 * maximum frequency and a filter width that defaults to 0.1. Every setter raises PropertyChanged
 * so bound views update. Setters do not compare against the old value, so assigning the same value
 * still raises the event.
 */
using System;
using System.ComponentModel;

namespace JalvaRel.Data
{
    public class FreqAnalysisParams : INotifyPropertyChanged
    {
        private bool _useDuration;
        private DateTime _minTime;
        private DateTime _maxTime;
        private DateTime _minTimeSelected;
        private DateTime _maxTimeSelected;
        private double _filterWidth = 0.1;
        private double _maxFrequancy;

        public bool UseDuration
        {
            get
            {
                return _useDuration;
            }

            set
            {
                _useDuration = value;
                // The name passed must match the property name exactly, or listeners for that
                // property will not refresh.
                OnPropertyChanged("UseDuration");
            }
        }

        public DateTime MinTime
        {
            get
            {
                return _minTime;
            }

            set
            {
                _minTime = value;
                OnPropertyChanged("MinTime");
            }
        }

        public DateTime MaxTime
        {
            get
            {
                return _maxTime;
            }

            set
            {
                _maxTime = value;
                OnPropertyChanged("MaxTime");
            }
        }

        public DateTime MinTimeSelected
        {
            get
            {
                return _minTimeSelected;
            }

            set
            {
                _minTimeSelected = value;
                OnPropertyChanged("MinTimeSelected");
            }
        }

        public DateTime MaxTimeSelected
        {
            get
            {
                return _maxTimeSelected;
            }

            set
            {
                _maxTimeSelected = value;
                OnPropertyChanged("MaxTimeSelected");
            }
        }

        public double MaxFrequancy
        {
            get
            {
                return _maxFrequancy;
            }

            set
            {
                _maxFrequancy = value;
                OnPropertyChanged("MaxFrequancy");
            }
        }

        public double FilterWidth
        {
            get
            {
                return _filterWidth;
            }

            set
            {
                _filterWidth = value;
                OnPropertyChanged("FilterWidth");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The handler is copied to a local first, so an unsubscribe between the null check and the
        /// call cannot lead to a null invocation.
        /// </summary>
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
