using System.Runtime.InteropServices;

namespace JalvaRel.Data.CDM30
{
    /// <summary>
    /// Two bytes with no padding between them. The schedule array in stDeviceSetupInfo repeats this
    /// layout 50 times.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct stMeasurementsInfo
    {
        /// <summary>
        /// Час начала измерения
        /// </summary>
        public byte Hour;

        /// <summary>
        /// Минуты измерения
        /// </summary>
        public byte Min;
    }
}
