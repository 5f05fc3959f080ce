namespace JalvaRel.Vibration.Protocol
{
    /// <summary>
    /// ViPen control commands, written as two bytes to the pen's control characteristic.
    /// </summary>
    public enum MessageType : ushort
    {
        Start = 0x0001,
        Stop = 0x0002,
        Off = 0x0003,
        Idle = 0x0004,
        CalibrateVibLevel = 0x0005
    }
}
