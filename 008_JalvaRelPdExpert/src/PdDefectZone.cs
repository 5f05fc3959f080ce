/*
 * Describes a defect zone by its id, phase range and polarity. Polarity changes notify listeners,
 * and ToString gives a localized name chosen from the id.
 */
using JalvaRel.PdExpert.Properties;
using System;
using System.ComponentModel;
using System.Xml.Serialization;

namespace JalvaRel.PdExpert
{
    public sealed class PdDefectZone : INotifyPropertyChanged
    {
        public int Id { get; set; }
        private PdRange _phaseRange = new PdRange();

        public PdRange PhaseRange
        {
            get { return _phaseRange; }
            set {
                _phaseRange = value;
            }
        }

        private Polarity _polarity = Polarity.Positive;

        public Polarity Polarity
        {
            get { return _polarity; }
            set {
                _polarity = value;
                OnPropertyChanged("Polarity");
            }
        }

        /// <summary>
        /// Integer view of Polarity that shares the same field and raises the same "Polarity"
        /// notification, so listeners see one property whichever setter is used. XmlIgnore keeps
        /// the value from being serialized twice.
        /// </summary>
        [XmlIgnore]
        public Int32 Polar
        {
            get { return (int)_polarity; }
            set {
                _polarity = (Polarity)value;
                OnPropertyChanged("Polarity");
            }
        }

        public override string ToString()
        {
            return GetZoneName(Id);
        }

        /// <summary>
        /// Ids 0 to 3 map to four named zone resources in order. Any other id, such as -1 or 4,
        /// yields the undefined-zone text.
        /// </summary>
        public static String GetZoneName(int id)
        {
            switch (id)
            {
                case 0: return Resources.Z1;
                case 1: return Resources.Z11;
                case 2: return Resources.Z2;
                case 3: return Resources.Z21;
                default: return Resources.ZUndefined;
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
