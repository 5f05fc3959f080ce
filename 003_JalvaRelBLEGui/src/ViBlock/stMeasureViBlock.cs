using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

namespace JalvaRel.BLE.Gui
{
    /// <summary>
    /// ViBlock diagnosis (DATA_CMD_HARMONICS): condition, times, defect flags (bit n is the n-th
    /// entry of ViBlockDiagnosticModel.DefectKeys) and up to ten harmonics per channel.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct stMeasureViBlock
    {
        public const int HARMONICS = 10;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
        public byte[] vpo;
        /// <summary>
        /// 0 good, 1 warning, 2 alarm.
        /// </summary>
        public byte state;
        public byte resource;
        public uint online_min;
        public ushort next_repair_days;
        public uint defects;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3 * HARMONICS)]
        public stHarmonicViBlock[] harmonics;

        /// <summary>
        /// The harmonics of each channel that the vpo maps to an axis, keyed by channel, without
        /// empty entries.
        /// </summary>
        public Dictionary<int, stHarmonicViBlock[]> GetValid()
        {
            var ret = new Dictionary<int, stHarmonicViBlock[]>();
            for (var i = 0; i < 3; i++)
            {
                if (vpo == null || !vpo.Contains((byte)(i + 1)) || harmonics == null)
                    continue;
                ret[i] = harmonics.Skip(i * HARMONICS).Take(HARMONICS).Where(h => h.Frequency > 0 && h.Amplitude > 0).ToArray();
            }
            return ret;
        }
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct stHarmonicViBlock
    {
        public float Frequency;
        public float Amplitude;
    }
}
