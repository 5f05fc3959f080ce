/*
 * Holds per-cable settings for temperature monitoring: overrides for distance resolution and
 * averaging, cable and soil constants for the core-temperature and allowable-current calculations,
 * and the device and signal address of the core and shield current readings. The Category,
 * DisplayName, Description and Browsable attributes shape how a property grid shows each value.
 * Settings are persisted and copied as XML through the netExtensionLib helpers. The derived
 * members T0, R1 and R3 are XmlIgnore, so they are recomputed rather than stored. Only ForceCut
 * and Vop raise PropertyChanged, so listeners get no notice when other properties change.
 */
using System;
using System.ComponentModel;
using System.Xml.Serialization;
using netExtensionLib.Xml;

namespace JalvaRel.Data
{
    public class CableTemperatureSettings:INotifyPropertyChanged
    {
        #region DTS
        /// <summary>
        /// разрешение по дистанции, <=0 - использовать настройку с сервера
        /// </summary>
        [Category("DTS")]
        [DisplayName("Пространственное разрешение")]
        [Description("Если значение <= 0, будет использовани значение из переменных сервера")]
        public double OverrideDistanceResolution
        {
            get => _overrideDistanceResolution;
            set => _overrideDistanceResolution = value;
        }
        /// <summary>
        /// -1 lies in the &lt;=0 range, so a new instance defers to the server value until this is
        /// set.
        /// </summary>
        private double _overrideDistanceResolution = -1;
        /// <summary>
        /// вс-во усреднений, <=0 - использовать то, что на приборе
        /// </summary>
        [Category("DTS")]
        [DisplayName("Количество усреднений")]
        [Description("Если значение установлено хотя бы для одного участка, и значение > 0, это значение будет использовано для прибора")]
        public int OverrideAverages
        {
            get => _overrideAverages;
            set => _overrideAverages = value;
        }
        /// <summary>
        /// -1 keeps the device's own averaging until a positive value is set.
        /// </summary>
        private int _overrideAverages = -1;
        /// <summary>
        /// в S отмечать как обрыв
        /// </summary>
        [Category("DTS")]
        [DisplayName("Установить обрыв")]
        public double ForceCut
        {
            get => _forceCut;
            set
            {
                _forceCut = value;
                OnPropertyChanged(nameof(ForceCut));
            }
        }
        /// <summary>
        /// Default -1. This class only stores the value and announces changes through
        /// PropertyChanged.
        /// </summary>
        private double _forceCut = -1;
        #endregion
        #region Основные
        [Category("Основные")]
        [DisplayName("Фаза экрана")]
        public CablePhase Phase
        {
            // Default None leaves the shield phase unassigned.
            get => _phase;
            set => _phase = value;
        }
        private CablePhase _phase = CablePhase.None;
        [Category("Основные")]
        [DisplayName("Коэффициент укорочения")]
        public double Vop
        {
            get => _vop;
            set
            {
                _vop = value;
                OnPropertyChanged(nameof(Vop));
            }
        }
        private double _vop = 1.86;
        #endregion
        #region Калибровки
        [Category("Калибровка")]
        [DisplayName("Смещение")]
        public double TOffset
        {
            get => _tOffset;
            set => _tOffset = value;
        }
        private double _tOffset = 0;
        #endregion
        #region Ток экрана
        /// <summary>
        /// Shield and core current sources are each a device key plus a signal address, and both
        /// are 0 by default.
        /// </summary>
        [Category("Измерение тока экрана")]
        [DisplayName("Прибор")]
        public int DeviceKeyShield
        {
            get => _deviceKeyShield;
            set => _deviceKeyShield = value;
        }
        private int _deviceKeyShield = 0;
        [Category("Измерение тока экрана")]
        [DisplayName("Адрес сигнала")]
        public int CurrenrAddressShield
        {
            get => _currenrAddressShield;
            set => _currenrAddressShield = value;
        }
        private int _currenrAddressShield = 0;
        #endregion
        #region Ток жилы
        [Category("Измерение тока жилы")]
        [DisplayName("Прибор")]
        public int DeviceKey
        {
            get => _deviceKey;
            set => _deviceKey = value;
        }
        private int _deviceKey = 0;
        [Category("Измерение тока жилы")]
        [DisplayName("Адрес сигнала")]
        public int CurrenrAddress
        {
            get => _currenrAddress;
            set => _currenrAddress = value;
        }
        private int _currenrAddress = 0;
        #endregion
        #region Температура жилы
        [Category("Расчет температуры жилы")]
        [Description("Частота тока, Гц")]
        public int F { get => f; set { f = value; } }
        int f = 50;
        [Category("Расчет температуры жилы")]
        [Description("Площадь сечения жилы по каталогу, м^2")]
        public double Sg_k { get => sg_k; set { sg_k = value; } }
        double sg_k = 0.0012;
        [Category("Расчет температуры жилы")]
        [Description("Диаметр жилы, м")]
        public double D1 { get => d1; set { d1 = value; } }
        double d1 = 0.0428;
        [Category("Расчет температуры жилы")]
        [Description("Коэффициент для учёта поверхностного эффекта в жиле(зависит от конструкции)")]
        public double K_sg { get => k_sg; set { k_sg = value; } }
        double k_sg = 1;
        [Category("Расчет температуры жилы")]
        [Description("Активное сопротивление жилы постоянному току по каталогу при температуре 20 гр. С, Ом/км")]
        public double Rg_k { get => rg_k; set { rg_k = value; } }
        double rg_k = 0.0151;
        [Category("Расчет температуры жилы")]
        [Description("Температурный коэффициент сопротивления материала жилы, 1/К")]
        public double AlfaG { get => alfaG; set { alfaG = value; } }
        double alfaG = 0.0039;
        [Category("Расчет температуры жилы")]
        [Description("Плотность матириала жилы, кг/м^3")]
        public double Plcu { get => plcu; set { plcu = value; } }
        double plcu = 8920;
        [Category("Расчет температуры жилы")]
        [Description("Удельная теплоемкость материала жилы, Дж/(кг*К)")]
        public double Ccu { get => ccu; set { ccu = value; } }
        double ccu = 393;
        [Category("Расчет температуры жилы")]
        [Description("Наружный диатетр изоляции, м")]
        public double D2 { get => d2; set { d2 = value; } }
        double d2 = 0.0938;
        [Category("Расчет температуры жилы")]
        [Description("Плотность полиэтилена, кг/м^3")]
        public double Plpe { get => plpe; set { plpe = value; } }
        double plpe = 930;
        [Category("Расчет температуры жилы")]
        [Description("Удельная теплоемкость полиэтилена, Дж/(кг*К)")]
        public double Cpe { get => cpe; set { cpe = value; } }
        double cpe = 2350;
        [Category("Расчет температуры жилы")]
        [Description("Теплопроводность полиэтилена, Вт/(м*К)")]
        public double Lymda_pe { get => lymda_pe; set { lymda_pe = value; } }
        double lymda_pe = 0.235;
        #endregion
        #region Допустимый ток жилы
        [Category("Расчет допустимого тока жилы")]
        [Description("Конструкция кабеля")]
        public ECableConstruction Construction
        {
            get => _construction;
            set => _construction = value;
        }
        private ECableConstruction _construction = ECableConstruction.Plane;
        [Category("Расчет допустимого тока жилы")]
        [Description("Удельная электрическая проводимость, См/м")]
        public double GammaCu
        {
            get => _gammaCu;
            set => _gammaCu = value;
        }
        private double _gammaCu = 58.1E6;
        [Category("Расчет допустимого тока жилы")]
        [Description("Глубина прокладки кабелей")]
        public double L
        {
            get => _l;
            set => _l = value;
        }
        private double _l = 1.5;
        [Category("Расчет допустимого тока жилы")]
        [Description("Наминальный ток, А")]
        public double RatedCurrent
        {
            get => _ratedCurrent;
            set => _ratedCurrent = value;
        }
        private double _ratedCurrent = 2000;
        [Category("Расчет допустимого тока жилы")]
        [Description("Теплопроводность грунта, Вт/(м*К)")]
        public double Lymda_Gr
        {
            get => _lymda_Gr;
            set => _lymda_Gr = value;
        }
        private double _lymda_Gr = 1;
        [Category("Расчет допустимого тока жилы")]
        [Description("Наружный радиус внутренней изоляции, м")]
        public double R2
        {
            get => _r2;
            set => _r2 = value;
        }
        private double _r2 = 0.0469;
        [Category("Расчет допустимого тока жилы")]
        [Description("Наружный радиус внешней изоляции, м")]
        public double R4
        {
            get => _r4;
            set => _r4 = value;
        }
        private double _r4 = 0.0559;
        [Category("Расчет допустимого тока жилы")]
        [Description("Площадь сечения меди в экране (по каталогу), мм^2")]
        public double Se_Cu
        {
            get => _se_Cu;
            set => _se_Cu = value;
        }
        private double _se_Cu = 95e-6;
        #endregion
        /// <summary>
        /// Returns a seasonal temperature for the current local month from TEMPER_TABLE.
        /// DateTime.Month runs 1..12, so month - 1 indexes 0..11; July gives index 6, which holds
        /// 15.
        /// </summary>
        [XmlIgnore]
        public double T0
        {
            // неполное решение на случай, если модемов/температуры несколько
            // есть 2 интерпретации:
            // 0 - температура кабеля, то есть 10
            // 1 - температура, под которой смоделирован кабель, рассчитанная по температурной карте, то есть 5, 5, 10 и т.д. для каждого участка

            get
            {
                try
                {
                    var dt = DateTime.Now;
                    int month = dt.Month - 1;  // месяц. Месяц-1, т.к. у нас массив начинается с 0
                    // Both the range check and the catch fall back to 10, so the getter does not
                    // throw.
                    return (month >= 0 && month < TEMPER_TABLE.Length ? TEMPER_TABLE[month] : 10);
                }
                catch
                {
                    return 10;
                }
            }
        }
        [XmlIgnore]
        [Browsable(false)]
        public double R1
        {
            // Core radius from the diameter: the default D1 of 0.0428 gives 0.0214.
            get
            {
                return d1/2;
            }
        }
        [XmlIgnore]
        [Browsable(false)]
        public double R3
        {
            // Insulation radius from D2: the default 0.0938 gives 0.0469, the same as the default
            // R2.
            get
            {
                return d2 / 2;
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged(string propertyName)
        {
            // Copies the delegate first, so a handler removed on another thread between the null
            // check and the call cannot lead to a null invocation.
            var handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Builds a new instance by serializing this one to a string and reading it back. Only
        /// serialized properties carry over, XmlIgnore members are recomputed, and PropertyChanged
        /// subscribers are not copied.
        /// </summary>
        public CableTemperatureSettings Clone()
            => this.StringSerializeAs().StringDeserializeAs<CableTemperatureSettings>();

        /// <summary>
        /// Absolute zero in degrees Celsius, used as the floor by CalculateTemperature.
        /// </summary>
        public const double NULL_TEMPERATURE = -273.15;
        /// <summary>
        /// Passes readings above absolute zero through unchanged and clamps anything at or below it
        /// to NULL_TEMPERATURE. For example, -300 becomes -273.15 and 20 stays 20.
        /// </summary>
        public double CalculateTemperature(double value)
        {
            if (value <= NULL_TEMPERATURE)
                return NULL_TEMPERATURE;
            return value;
        }

        /// <summary>
        /// Twelve monthly values indexed from January at 0; T0 reads it by month.
        /// </summary>
        static readonly double[] TEMPER_TABLE = new double[]
        {
            5, 5, 10,   // Январь, Февраль, Март
            10, 10,     // Апрель, Май
            15, 15, 15, // Июнь, Июль, Август
            10, 10, 10, // Сентябрь, Октябрь, Ноябрь
	        5		    // Декабрь
        };

        /// <summary>
        /// Writes the serialized form to path. Errors from the writer are not caught here.
        /// </summary>
        public void Save(string path)
        {
            this.FileSerializeAs(path);
        }
        public string ToXml()
        {
            return this.StringSerializeAs();
        }
        
        /// <summary>
        /// Unlike FromXml, this does not catch errors, so a missing or unreadable file throws to
        /// the caller.
        /// </summary>
        public static CableTemperatureSettings FromFile(string fileName)
        {
            return fileName.FileDeserializeAs<CableTemperatureSettings>();
        }
        /// <summary>
        /// Does not throw for bad content: null or empty text and any deserialization failure both
        /// yield a default instance.
        /// </summary>
        public static CableTemperatureSettings FromXml(string xml)
        {
            if (string.IsNullOrEmpty(xml))
                return new CableTemperatureSettings();
            try
            {
                return xml.StringDeserializeAs<CableTemperatureSettings>();
            }
            catch
            {
                return new CableTemperatureSettings();
            }
        }
    }
}
