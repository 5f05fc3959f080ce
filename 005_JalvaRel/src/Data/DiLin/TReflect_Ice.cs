/*
 * Device parameter block read as raw bytes: a version word, then six channel blocks stored inline.
 */
using System.Runtime.InteropServices;

namespace JalvaRel.Data.DiLin
{
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Pack = 4)]
    public struct TReflect_Ice
    { //параметры прибора
      public uint version; //версия структуры
      /// <summary>
      /// Each of the six channels holds three reflectogram blocks, and each of those holds four
      /// image blocks, so there are 72 image blocks in all.
      /// </summary>
      [MarshalAs(UnmanagedType.ByValArray, SizeConst = 6)]
      public TReflect_channel_param[] Channel_param; //параметры каналов
      [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
      public byte[] Reserve; //резерв
    }
}
