using System.Xml.Serialization;
using JalvaRel.Engine.Fir;

namespace PDUnit
{
    /// <summary>
    /// HF measurement settings: the plot scale (mV), the charge scale (NcScale: mV / 1000 *
    /// Sensitivity), the last shown value and the FIR filter.
    /// </summary>
    public class AppSettingsHF : AppSettingsBase
    {
        private ScaleSettings _scale = new ScaleSettings { Min = 0, Max = 100 };
        public ScaleSettings Scale { get { return _scale; } set { _scale = value; OnPropertyChanged(nameof(Scale)); } }

        private bool _ncScale;
        public bool NcScale { get { return _ncScale; } set { _ncScale = value; OnPropertyChanged(nameof(NcScale)); } }

        private double _sensitivity = 1;
        public double Sensitivity { get { return _sensitivity; } set { _sensitivity = value; OnPropertyChanged(nameof(Sensitivity)); } }

        private double _currentValue;
        [XmlIgnore]
        public double CurrentValue { get { return _currentValue; } set { _currentValue = value; OnPropertyChanged(nameof(CurrentValue)); } }

        private FirFilterSettings _fir = new FirFilterSettings();
        public FirFilterSettings Fir { get { return _fir; } set { _fir = value; OnPropertyChanged(nameof(Fir)); } }
    }
}
