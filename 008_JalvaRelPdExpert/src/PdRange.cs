using System.ComponentModel;
using System.Xml.Serialization;

namespace JalvaRel.PdExpert
{
    /// <summary>
    /// Класс для обозначения сектора.
    /// </summary>
    public sealed class PdRange : INotifyPropertyChanged
    {
        private double _from;
        private double _to;

        /// <summary>
        /// Инициализирует новый экземпляр класса <see cref="PdRange"/>.
        /// </summary>
        public PdRange()
        {
        }

        /// <summary>
        /// Инициализирует новый экземпляр класса <see cref="PdRange"/>.
        /// </summary>
        /// <param name="from">Начало.</param>
        /// <param name="to">Конец.</param>
        public PdRange(double from, double to)
        {
            // Goes through the setters, so an out-of-range argument keeps 0. PdRange(-5, 400)
            // gives "0 - 0".
            this.From = from;
            this.To = to;
        }

        /// <summary>
        /// Получает значение, указывающее, инвертирован ли сектор.
        /// </summary>
        [XmlIgnore]
        public bool IsInverted
        {
            // True when the sector wraps past zero, e.g. From 350, To 10. Equal ends do not count
            // as inverted.
            get { return From > To; }
        }

        /// <summary>
        /// Получает либо задает начало.
        /// </summary>
        public double From
        {
            get { return _from; }
            set
            {
                // Bounds are inclusive. A value outside 0–360, including NaN, leaves the stored
                // value unchanged without error.
                if (value >= 0 && value <= 360)
                {
                    _from = value;
                }
                // Raised even when the value is rejected or equals the current one, so a listener
                // rereads and gets the kept value.
                this.OnPropertyChanged("From");
            }
        }

        /// <summary>
        /// Получает либо задает конец.
        /// </summary>
        public double To
        {
            get { return _to; }
            set
            {
                if (value >= 0 && value <= 360)
                {
                    _to = value;
                }

                this.OnPropertyChanged("To");
            }
        }

        public override string ToString()
        {
            return string.Format("{0} - {1}", this.From, this.To);
        }

        /// <summary>
        /// Определяет является ли этот сектор таким же как другой сектор.
        /// </summary>
        /// <param name="other">Другой сектор.</param>
        /// <returns><c>true</c> если оба сектора идентичны, иначе <c>false</c>.</returns>
        public bool IsSameRange(PdRange other)
        {
            // Exact comparison, so 0 and 360 count as different. other must not be null.
            return this.From == other.From && this.To == other.To;
        }

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion
    }
}
