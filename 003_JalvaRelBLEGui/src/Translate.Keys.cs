namespace JalvaRel.BLE.Gui
{
    /// <summary>Keys the code reads as members (Translate.No), each looked up by its name.</summary>
    internal static partial class Translate
    {
        public static string Hz => Get(nameof(Hz));
        public static string MEAS_TYPE_SPECTRUM => Get(nameof(MEAS_TYPE_SPECTRUM));
        public static string MEAS_TYPE_SPECTRUM_ENV => Get(nameof(MEAS_TYPE_SPECTRUM_ENV));
        public static string MEAS_TYPE_SPECTRUM_SLOW => Get(nameof(MEAS_TYPE_SPECTRUM_SLOW));
        public static string MEAS_TYPE_WAVEFORM => Get(nameof(MEAS_TYPE_WAVEFORM));
        public static string MEAS_TYPE_WAVEFORM_ENV => Get(nameof(MEAS_TYPE_WAVEFORM_ENV));
        public static string MEAS_TYPE_WAVEFORM_SLOW => Get(nameof(MEAS_TYPE_WAVEFORM_SLOW));
        public static string MEAS_UNITS_ACCELERATION => Get(nameof(MEAS_UNITS_ACCELERATION));
        public static string MEAS_UNITS_DISPLACEMENT => Get(nameof(MEAS_UNITS_DISPLACEMENT));
        public static string MEAS_UNITS_VELOCITY => Get(nameof(MEAS_UNITS_VELOCITY));
        public static string MMpS => Get(nameof(MMpS));
        public static string MpSS => Get(nameof(MpSS));
        public static string No => Get(nameof(No));
        public static string Refreshed => Get(nameof(Refreshed));
        public static string Rms => Get(nameof(Rms));
        public static string SETUP_AVG_AVG_999 => Get(nameof(SETUP_AVG_AVG_999));
        public static string SETUP_AVG_AVG_NO => Get(nameof(SETUP_AVG_AVG_NO));
        public static string SETUP_DX_DX_25600_HZ => Get(nameof(SETUP_DX_DX_25600_HZ));
        public static string SETUP_DX_DX_2560_HZ => Get(nameof(SETUP_DX_DX_2560_HZ));
        public static string SETUP_DX_DX_256_HZ => Get(nameof(SETUP_DX_DX_256_HZ));
        public static string SETUP_DX_DX_6400_HZ => Get(nameof(SETUP_DX_DX_6400_HZ));
        public static string SETUP_DX_DX_640_HZ => Get(nameof(SETUP_DX_DX_640_HZ));
        public static string Sec => Get(nameof(Sec));
        public static string UM => Get(nameof(UM));
    }
}
