namespace JalvaRel.SharedControls
{
    /// <summary>
    /// Amplitude units used for display. The enum order is its numeric value, so inserting a member
    /// shifts the values of the members after it.
    /// </summary>
    public enum MeasurmentUnits
    {
        Dbm,
        V,
        mV,
        dBmkV,
        dBmV
    }
}

namespace PDUnit
{
    /// <summary>
    /// Тип сенсоров а так же PDS:сенсорной ручки к AE измерению....(acoustic emission)
    /// </summary>
    public enum AESensorType
    {
        /// <summary>
        /// Sensor types for acoustic emission measurements.
        /// </summary>
        PDS404,
        PDS405
    }


    /// <summary>
    /// Placement layout of the sensors.
    /// </summary>
    public enum LocationSensorPosition
    {
        Square,
        Pyramid,
        Other
    }

    /// <summary>
    /// Display units for acoustic measurements.
    /// </summary>
    public enum SettingsUnitsAC
    {
        mV,
        dBmkV
    }

    /// <summary>
    /// Полоса внутреннего фильтра
    /// </summary>
    public enum UHFFilter : ushort
    {
        /// <summary>
        /// 440 - 1500MHz
        /// </summary>
        F440_1500,

        /// <summary>
        /// 1000 - 1500MHz
        /// </summary>
        F1000_1500,

        /// <summary>
        /// 440 - 700MHz
        /// </summary>
        F440_700
    }

    /// <summary>
    /// Частотная полоса  30 - 500 kHz
    /// </summary>
    public enum ACFreqBandLow : ushort
    {
        /// <summary>
        /// Member order defines the numeric values sent or stored, so new members must be appended
        /// at the end.
        /// </summary>
        F50,
        F100,
        F200,
        F300,
        F500
    }

    /// <summary>
    /// полоса HF
    /// </summary>
    public enum ACFreqBandHigh : ushort
    {
        /// <summary>
        /// Member order defines the numeric values, so new members must be appended at the end.
        /// </summary>
        F10,
        F20,
        F30,
        F50,
        F100
    }
}

namespace JalvaRel.SharedControls
{
    /// <summary>
    /// Pulse polarity of the data; stored as a byte.
    /// </summary>
    public enum PDDataType : byte
    {
        Bipolar,
        Unipolar
    }
}
