using System.Runtime.InteropServices;

namespace JalvaRel.BLE.Gui
{
    /// <summary>
    /// ViPen GATT layout shared by the page and the Android controller (which imports it with
    /// using static): the service, its control characteristic, the commands and the user data.
    /// </summary>
    public static class ViPenControl
    {
        public const string SERVICE = "378b4074-c2b8-45ff-894c-418739e60000";
        public const string C_CTRL = "3890be9f-3a5e-459d-b799-102365770002";

        /// <summary>
        /// ViPen user data (C_READING): the last readings in fixed point: velocity ×0.01 mm/s,
        /// acceleration ×0.1 m/s², kurtosis ×0.01, temperature ×0.01 °C.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct stUser_DataViPen
        {
            public short Velocity;
            public short Acceleration;
            public short Kurtosis;
            public short Temperature;
            public ushort Battery;
            public ushort Serial;
        }
    }
}
