using System.Runtime.InteropServices;

namespace JalvaRel.BLE.Gui
{
    /// <summary>
    /// FDM diagnostic block (request 4): rotor bars, air gap, stator winding and bearings.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct T_FDM_DiagInfoToBt
    {
        public THDR_SOS SysHeader;
        public T_ECS_RotorBarInfo RotorBarInfo;
        public T_ECS_ECTRInfo ECTRInfo;
        public T_ECS_StatorInfo StatorInfo;
        public T_ECS_BearingInfo BearingInfo;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct T_ECS_RotorBarInfo
    {
        public float LeftHz;
        public float RightHz;
        public float AmplDif;
        public T_ECSDiagResults ECSDiagResults;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct T_ECS_ECTRInfo
    {
        public float LFexc;
        public float RFexc;
        public T_ECS_ECTR AirGapDiagresult;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct T_ECS_StatorInfo
    {
        public float LharmHz1;
        public float RharmHz1;
        public float LharmHz2;
        public float RharmHz2;
        public float LharmHz3;
        public float RharmHz3;
        public T_ECS_CWSC StatorDiagResult;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct T_ECS_BearingInfo
    {
        public float Fint_1;
        public float Fout_1;
        public float Freqi_1;
        public float Freqo_1;
        public float Fint_2;
        public float Fout_2;
        public float Freqi_2;
        public float Freqo_2;
        public T_ECS_Bearing BearingDiagResult;
    }
}
