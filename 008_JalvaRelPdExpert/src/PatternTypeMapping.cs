/*
 * Holds configurable per-usage thresholds for a pattern type, and the pattern-type mappings that
 * own them, with change notification for data binding. A PatternTypeMapping keeps an observable
 * list of PatternTypeThreshold entries. EnabledForUsage reads that list to decide whether the
 * mapping applies to a usage. PatternTypeThreshold.Check derives a new threshold from an external
 * expert threshold while keeping the local settings.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;

namespace JalvaRel.PdExpert
{
    /// <summary>
    /// Only the three nullable properties raise PropertyChanged; the other settings change without
    /// notification.
    /// </summary>
    public class PatternTypeThreshold : INotifyPropertyChanged
    {
        private double? _noiseAmpGap;
        private double? _noiseAmpGapUsage;
        private double? _ampThresholdAlarm;
        public double PPSThresholdFull { get; set; }

        public double? NoiseAmpGap
        {
            get { return _noiseAmpGap; }
            set
            {
                _noiseAmpGap = value;
                OnPropertyChanged("NoiseAmpGap");
            }
        }

        public double? NoiseAmpGapUsage
        {
            get { return _noiseAmpGapUsage; }
            set
            {
                _noiseAmpGapUsage = value;
                OnPropertyChanged("NoiseAmpGapUsage");
            }
        }

        public double? AmpThresholdAlarm
        {
            get { return _ampThresholdAlarm; }
            set
            {
                _ampThresholdAlarm = value;
                OnPropertyChanged("AmpThresholdAlarm");
            }
        }

        public double F12Threshold { get; set; }
        public bool IsDisabled { get; set; }
        public bool UseAvgAmp { get; set; }
        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Returns this unchanged when eth is null. Otherwise it builds a fresh object: amplitude
        /// and pulse count come from eth, the alarm and both noise-gap values are cleared to null,
        /// and the remaining settings are copied from this one. The copy starts with no
        /// PropertyChanged subscribers.
        /// </summary>
        public PatternTypeThreshold Check(JalvaRel.Data.ExpertThreshold eth)
        {
            if (eth == null)
                return this;

            return new PatternTypeThreshold()
            {
                AmpThreshold = eth.Amp,
                AmpThresholdAlarm = null,
                NoiseAmpGap = null,
                F12Threshold = F12Threshold,
                NoiseAmpGapUsage = null,
                PPSThresholdFull = PPSThresholdFull,
                Usage = Usage,
                IsDisabled = IsDisabled,
                PulseCountThreshold = (int)eth.Count,
                UseAvgAmp = UseAvgAmp,
            };
        }

        /// <summary>
        /// Lists every ThresholdUsage value and is excluded from XML because it is derived from the
        /// enum rather than stored.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public System.Array Usages { get; } = System.Enum.GetValues(typeof(ThresholdUsage));
        public JalvaRel.PdExpert.ThresholdUsage Usage { get; set; } = ThresholdUsage.UHF;
        /// <summary>
        /// Defaults for a threshold created without values are 100 pulses and an amplitude of -60.
        /// </summary>
        public int PulseCountThreshold { get; set; } = 100;
        public double AmpThreshold { get; set; } = -60;
    }

    public class PatternTypeMapping : INotifyPropertyChanged
    {
        private string _name;
        public int Id { get; set; }
        public string Class { get; set; }

        public string Name
        {
            get { return _name; }
            set
            {
                _name = value;
                OnPropertyChanged("Name");
            }
        }

        public string Description { get; set; }
        public ObservableCollection<PatternTypeThreshold> Thresholds { get; set; }
            = new ObservableCollection<PatternTypeThreshold>();
        public int Level { get; set; }

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }


        /// <summary>
        /// A null or empty list means the mapping is unrestricted, so every usage returns true.
        /// Otherwise at least one enabled threshold must match the usage. For example, with a
        /// single disabled UHF entry, EnabledForUsage(UHF) is false, and so is every other usage.
        /// </summary>
        public bool EnabledForUsage(ThresholdUsage usage)
        {
            if (Thresholds == null || Thresholds.Count == 0)
                return true;

            return Thresholds.Any(t => !t.IsDisabled && t.Usage == usage);
        }
    }
}
