using System;
using System.Runtime.InteropServices;

namespace JalvaRel.Data.DiLin
{
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Pack = 4)]
    public struct TReflect_channel_param
    { //параметр канала
        /// <summary>
        /// Mode 3 is the mode that uses Count_Sourse_RFM.
        /// </summary>
        public UInt16 Mode_save_RFM; //в каком режиме сохранять рефлектограмму
        public UInt16 Count_Sourse_RFM; //количество зондирующих импульсов; для сохранения в режиме 3
        /// <summary>
        /// Exactly 3 reflectogram records are expected. Together they take 804 of this record's 840
        /// bytes.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
        public TReflect_Reflect_param[] Reflect_param; //параметры рефлектограмм
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
        public byte[] Reserve; //резерв
    }
}
