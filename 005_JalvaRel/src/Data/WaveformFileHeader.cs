/*
 * Byte-packed waveform file header: sampling rate, sample count, unit and sample type codes, then
 * a 64-byte reserve.
 */
using System.Runtime.InteropServices;

namespace JalvaRel.Data
{
    /// <summary>
    /// Заголовок файла осциллограммы
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct WaveformFileHeader
    {
        public double SamplingRate;
        public int SampleCount;
        /// <summary>
        /// Both enum fields are one byte each, so the header spans 8 + 4 + 1 + 1 + 64 = 78 bytes.
        /// </summary>
        public WaveformUniys WaveformUniys;
        public WaveformDataType WaveformDataType;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
        public byte[] Reserved;
    }
}
