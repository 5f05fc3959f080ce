using System;
using System.Runtime.InteropServices;

namespace JalvaRel.Data.CtRelay
{
    /// <summary>
    /// Status is followed by 2 padding bytes so that Date sits at offset 4.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Pack = 4)]
    public struct stPDChCalibration
    {                          // Калибровка для схем ЧР
        public UInt16 Status;						// Состояние калибровки
        public UInt32 Date;							// Время записи
        /// <summary>
        /// 4 floats fill offsets 8 to 23. The 4 counters then fill offsets 24 to 31.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public Single[] Amplitudes;					// Амплитуда калибровочного сигнала нормированная на 10 пКл
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public UInt16[] PulsesCnt;                  // Количество импульсов внешнего сигнала
        public UInt16 TimeDelay;					// Задержка сигнала калибровки
        public UInt16 PulsesResidual;               // Количество измерений с остатком калибровочных импульсов
        public Single CalibPulsesFreq;				// Частота следования калибровочных импульсов
        public Single CalibPulsesAmpl;				// Амплитуда калибровочного сигнала
        /// <summary>
        /// The reserve keeps the trailing size fixed. Shrinking it changes the size of any record
        /// that embeds this struct.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
        private byte[] reserved;
    }
}
