namespace JalvaRel.Data.AR700Wireless
{
    using System.Runtime.InteropServices;

    /// <summary>
    /// Header of one AR700 acoustic data block: the gain in dB, the calibration coefficients of the
    /// ADC-to-millivolt curve and the peak ADC value of each of the four acoustic channels.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct stHeaderAR700
    {
        public byte Gain;
        public float K1;
        public float K2;
        public float K3;
        public float K4;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public ushort[] Amps;

        /// <summary>
        /// Peak ADC value per acoustic channel, in channel order.
        /// </summary>
        public ushort[] ACAmps() => Amps ?? new ushort[4];
    }
}
