/*
 * Device setup laid out with Pack = 4: a leading int, then info, measurement and calibration
 * blocks, then HV and LV pairs of side, resistor and additional-parameter blocks, two day counts,
 * three load-current factors, reserves, the PT scheme byte, and Tmp and CRC last.
 */
using System.Runtime.InteropServices;

namespace JalvaRel.Setup.Standard
{
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct SetTdmm3v2Struct : IReportBlock, IDeviceSetup
    {
        public int Empty;

        public InfoTdmm3v2Struct Info;
        public MeasurementTdmm3v2Struct Measurement;
        public CalibrationTdmm3v2Struct Calibration;

        public SideTdmm3v2Struct HVSideBushingInfo;
        public SideTdmm3v2Struct LVSideBushingInfo;

        public ResistorsTdmm3v2Struct HVResistorsInfo;
        public ResistorsTdmm3v2Struct LVResistorsInfo;

        public AdditParamsTdmm3v2Struct HVAdditParams;
        public AdditParamsTdmm3v2Struct LVAdditParams;
        public ushort DaysToCalculateTCoefficient;
        public ushort DaysToCalculateTrend;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
        public uint[] LoadCurrentKoef2;

        /// <summary>
        /// This field is private but still marshalled, so its 240 bytes hold PTScheme at its
        /// offset.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 60)]
        private float[] ReservedInt;
        public byte PTScheme;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 63)]
        public byte[] ReservedBytes;
        public ushort Tmp;
        public ushort CRC;
    }
}
