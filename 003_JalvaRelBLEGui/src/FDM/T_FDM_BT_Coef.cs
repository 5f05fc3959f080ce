using System.Runtime.InteropServices;

namespace JalvaRel.BLE.Gui
{
    /// <summary>
    /// 16-byte header before an FDM spectrum: the line step of the short (H) and long (L) spectrum
    /// in Hz and the ADC-to-current factor.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct T_FDM_BT_Coef
    {
        public float HSpectrStep;
        public float LSpectrStep;
        public float ADCToIKoef;
        public uint Reserve;
    }
}
