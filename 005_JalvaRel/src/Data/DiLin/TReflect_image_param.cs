using System;
using System.Runtime.InteropServices;

namespace JalvaRel.Data.DiLin
{
    /// <summary>
    /// 52 bytes in total: three 32-bit fields, a float, a 16-bit amplitude and a 34-byte reserve,
    /// with no padding.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Pack = 4)]
    public struct TReflect_image_param
    { //параметр изображения
        public UInt32 line_len;						// длина линии
        public UInt32 image_start;					// начало изображения
        public UInt32 image_len;						// длина изображения
        public float Kf;								// коэффициент изображения
        public Int16 Amplitude;						// амплитуда
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 34)]
        public byte[] Reserve;					// резерв
    }
}
