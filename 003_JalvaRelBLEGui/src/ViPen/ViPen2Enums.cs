namespace JalvaRel.BLE.Gui
{
    /// <summary>
    /// ViPen-2 command, the first four bytes of every setup written to the pen.
    /// </summary>
    public enum VIPEN2_BT_COMMAND : uint
    {
        STOP = 0,
        START = 1,
        OFF = 2,
        TEST = 3,
        SET_DATA = 4,
        CALIBRATION_0 = 5,
        CALIBRATION_45 = 6,
        CALIBRATION_10 = 7,
        CALIBRATION_1KHZ = 8,
        CALIBRATION_SAVE = 9
    }

    public enum MEAS_TYPE : byte
    {
        SPECTRUM,
        WAVEFORM,
        SPECTRUM_SLOW,
        WAVEFORM_SLOW,
        SPECTRUM_ENV,
        WAVEFORM_ENV
    }

    public enum MEAS_UNITS : byte
    {
        ACCELERATION,
        VELOCITY,
        DISPLACEMENT
    }

    public enum SETUP_DX : byte
    {
        DX_256_HZ,
        DX_640_HZ,
        DX_2560_HZ,
        DX_6400_HZ,
        DX_25600_HZ
    }

    public enum SETUP_ALLX : byte
    {
        ALLX_256,
        ALLX_1K,
        ALLX_2K,
        ALLX_8K
    }

    public enum SETUP_AVG : byte
    {
        AVG_NO,
        AVG_4_STOP,
        AVG_10_STOP,
        AVG_999
    }
}
