using System;
using System.Runtime.InteropServices;

namespace PDUnit.Communication
{
    /// <summary>
    /// Описывает параметры канала из программы конфигурирования
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct stChannelSetup
    {
        /// <summary>
        /// Коэффициенты калибровки канала
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 12)]
        public float[] Calibration;
        /// <summary>
        /// Коэффициеты наклонной фильтрации
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
        public float[] Slope;
        /// <summary>
        /// Поле зарезервированное
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 1)]
        public float[] reservFloat;
        /// <summary>
        /// Поле зарезервированное
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
        public UInt32[] reserv32;
    }
}
