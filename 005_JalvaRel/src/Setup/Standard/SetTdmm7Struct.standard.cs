/*
 * Device setup made of info, vibration, temperature, humidity and device blocks in order, closed
 * by a CRC word, with Pack = 4.
 */
using System.Runtime.InteropServices;

namespace JalvaRel.Setup.Standard
{
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct SetTdmm7Struct : IDeviceSetup
    {
        public InfoTdmm7Struct SetupInfo;
        public VibrationTdmm7Struct SetupVibration;
        public TemperTdmm7Struct SetupTemper;
        public HumidityTdmm7Struct Humidity;
        public DeviceTdmm7Struct DeviceSetup;
        public ushort CRC;
    }
}
