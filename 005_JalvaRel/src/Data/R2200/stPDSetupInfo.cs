using System.Runtime.InteropServices;

namespace JalvaRel.Data.R2200
{
    /// <summary>
    /// PD acquisition setup carried in the R2200 measurement header: the nine channel setups, one
    /// per entry of stPDParameters.Param.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct stPDSetupInfo
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = Consts.MaxPDChannels)]
        public stChannelSetupInfo[] ChannelSetup;
    }
}
