namespace JalvaRel.BLE.Gui
{
    public enum ViBlockDataDisplayType
    {
        Spectrum,
        Raw
    }

    /// <summary>
    /// ViBlock measurement mode (VB_MEASURE_FAST / VB_MEASURE_SLOW).
    /// </summary>
    public enum enMeasureType : byte
    {
        MEASURE_FAST,
        MEASURE_SLOW
    }

    /// <summary>
    /// Monitored machine (A_*).
    /// </summary>
    public enum enEquipment : byte
    {
        Motor,
        Fan,
        Pump,
        Reductor,
        Compressor
    }

    /// <summary>
    /// Bearing type (B_*).
    /// </summary>
    public enum enBearing : byte
    {
        Friction,
        Plain
    }

    /// <summary>
    /// Axis a channel is mounted on; the value is the vpo slot plus one.
    /// </summary>
    public enum ChannelPosition : byte
    {
        None = 0,
        Vertical = 1,
        Cross = 2,
        Axial = 3
    }
}
