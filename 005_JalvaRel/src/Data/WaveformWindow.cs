/*
 * Holds bindable Min, Max and MaxAvailable values. Each setter raises PropertyChanged on every
 * assignment, even when the value is unchanged. The class also provides a clamped linear scaling
 * helper and a phase-to-index conversion built on it.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace JalvaRel.Data
{
    public class WaveformWindow : INotifyPropertyChanged
    {
        double min;

        public double Min
        {
            get { return min; }
            set
            {
                min = value;
                OnPropertyChanged(nameof(Min));
            }
        }

        double max;

        public double Max
        {
            get { return max; }
            set
            {
                max = value;
                OnPropertyChanged(nameof(Max));
            }
        }

        double _maxAvailable;

        public double MaxAvailable
        {
            get
            {
                return _maxAvailable;
            }
            set
            {
                _maxAvailable = value;
                OnPropertyChanged(nameof(MaxAvailable));
            }
        }

        /// <summary>
        /// Clamped linear map; NaN or infinite results, as when max equals min, return minScale.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static double Scale(double value, double min, double max, double minScale, double maxScale)
        {
            var v = minScale + (value - min) / (max - min) * (maxScale - minScale);
            if (double.IsNaN(v) || double.IsInfinity(v))
            {
                return minScale;
            }
            if (v < minScale)
            {
                return minScale;
            }
            if (v > maxScale)
            {
                return maxScale;
            }
            return v;
        }

        /// <summary>
        /// Maps a phase of 0–360 degrees onto 0..windows and rounds to the nearest integer.
        /// Example: 90 with the default 255 gives 63.75, which rounds to 64. Angles outside 0–360
        /// clamp to 0 or windows.
        /// </summary>
        public static int PhaseTo(double degree, int windows = 255)
        {
            return (int)Math.Round(Scale(degree, 0, 360, 0, windows));
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The null-conditional call makes raising with no subscribers a no-op.
        /// </summary>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
