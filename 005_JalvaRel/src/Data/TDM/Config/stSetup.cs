using System.Runtime.InteropServices;
using netExtensionLib.Std;

namespace JalvaRel.Data.TDM.Config
{
    /// <summary>
    /// The whole setup image of the TDM-family devices (CDR, GIS-DM, MDR, PD analyzers, TDM-S,
    /// TDMM3F), in the member order of the CDM setup records, ending with the CRC of all bytes
    /// before it.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct stSetup
    {
        public stDeviceIDSetup DeviceIDSetup;
        public stDeviceSetupInfo SetupInfo;
        public stPDSetupInfo PDSetupInfo;
        public stAnalogCalibration CalibrationCoeff;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = StructConstants.MaxPDChannels)]
        public stPDChCalibration[] PDCalibration;
        public ushort CRC;

        /// <summary>
        /// Sets CRC to the Modbus CRC-16 of the serialized record without its last two bytes.
        /// </summary>
        public void CalculateCrc()
        {
            var bytes = this.Serialize();
            CRC = Crc16.Calculate(bytes, 0, bytes.Length - 2);
        }
    }
}
