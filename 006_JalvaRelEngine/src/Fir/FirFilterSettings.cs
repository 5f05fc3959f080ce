using System.ComponentModel;
using JalvaRel.Engine.Wrappers;

namespace JalvaRel.Engine.Fir
{
    /// <summary>
    /// FIR filter kind and cut-off frequencies in Hz. HasChanges is set on every change, the
    /// type's value included, and is cleared only by the reader of the settings.
    /// </summary>
    public class FirFilterSettings : INotifyPropertyChanged
    {
        private float _cutoffLow;
        private float _cutoffHigh;
        private EnumWrapper<FirType> _type;

        public FirFilterSettings()
        {
            Type = new EnumWrapper<FirType>(FirType.None);
            HasChanges = false;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public float CutoffLow
        {
            get { return _cutoffLow; }
            set { _cutoffLow = value; OnPropertyChanged(nameof(CutoffLow)); }
        }

        public float CutoffHigh
        {
            get { return _cutoffHigh; }
            set { _cutoffHigh = value; OnPropertyChanged(nameof(CutoffHigh)); }
        }

        public EnumWrapper<FirType> Type
        {
            get { return _type; }
            set
            {
                if (_type != null)
                    _type.PropertyChanged -= TypeChanged;
                _type = value;
                if (_type != null)
                    _type.PropertyChanged += TypeChanged;
                OnPropertyChanged(nameof(Type));
            }
        }

        public bool HasChanges { get; set; }

        /// <summary>
        /// The filter as shown to the user: its kind and the cut-offs it uses, in kHz, e.g.
        /// "BandPass 40-120 kHz"; a low pass uses CutoffHigh, a high pass CutoffLow.
        /// </summary>
        public string GetName()
        {
            var type = Type.Value;
            switch (type)
            {
                case FirType.BandPass:
                case FirType.BandStop:
                    return $"{type} {Khz(CutoffLow)}-{Khz(CutoffHigh)} kHz";
                case FirType.HighPass:
                    return $"{type} {Khz(CutoffLow)} kHz";
                case FirType.LowPass:
                    return $"{type} {Khz(CutoffHigh)} kHz";
                default:
                    return type.ToString();
            }
        }

        private static string Khz(float hz) => (hz / 1000f).ToString("0.###");

        private void TypeChanged(object sender, PropertyChangedEventArgs e) => OnPropertyChanged(nameof(Type));

        protected virtual void OnPropertyChanged(string propertyName)
        {
            HasChanges = true;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
