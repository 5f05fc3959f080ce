/*
 * Obsolete per-channel matrix header with 4-byte packing; its two trailing bytes pad the size from
 * 30 to 32 bytes.
 */
using System;
using System.Runtime.InteropServices;

namespace JalvaRel.Data
{
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    [Obsolete]
    public struct MatrixChannelV1
    {
        public int ItemsCount;
        public int Count;
        public float Sens;
        public float Power;
        public float Shift;
        public float Amp;
        public int Size;
        public byte IsEnabled;
        public byte IsHf;
    }
}
