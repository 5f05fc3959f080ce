/*
 * Device setup formed by seven blocks laid end to end, from info and gamma settings through the
 * calibration coefficients to the Zk parameters and base-line Zk table; Pack = 1 adds no padding.
 */
using System.Runtime.InteropServices;

namespace JalvaRel.Setup.Standard
{
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct SetTdmm3v1Struct : IReportBlock, IDeviceSetup
    {
        public InfoTdmm3v1Struct SetupInfo;
        public GammaTdmm3v1Struct GammaSetupInfo;
        public InitialParamsTdmm3v1Struct InitialParameters;
        public CalibrationCoeffTdmm3v1Struct CalibrationCoeff;
        public ZkTdmm3v1Struct ZkSetupInfo;
        public InitZkParamsTdmm3v1Struct InitialZkParameters;
        public BaseLineZkTableTdmm3v1Struct BaseLineZk;
    }
}
