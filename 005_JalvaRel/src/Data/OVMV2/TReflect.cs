using System;
using System.Runtime.InteropServices;

namespace JalvaRel.Data.OVMV2
{
    /// <summary>
    /// The version is a Single, not an integer, so compare it with care.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Pack = 4)]
    public struct TReflect
    { // рефлектограмма
        public Single version;				// версия структуры
        /// <summary>
        /// Two 6-element UInt16 arrays fill offsets 4 to 27, and each needs exactly 6 entries.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 6)]
        public UInt16[] average_len;		// количество усреднений рефлектограмм
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 6)]
        public UInt16[] image_len;			// количество сохраняемых изображений
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
        public UInt32[] spectrum_filter;	// спектральный фильтр
        public UInt32 time_start_pulse;		// начало импульса в мкс
        public UInt32 time_start_image;		// начало изображения в мкс
        public UInt32 time_flight;			// время распространения
        /// <summary>
        /// This field still occupies its 4 bytes.
        /// </summary>
        public UInt32 base_time_flight;		// устарело
        public UInt32 line_len;				// длина линии
        public Single Kf;					// коэффициент
        /// <summary>
        /// This field still occupies its 4 bytes.
        /// </summary>
        public Single base_kf;				// устарело
        public UInt32 adc_freq;				// частота дискретизации
        /// <summary>
        /// Private, but it fixes the trailing 32 bytes.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)] // резерв по 32 байта
        private byte[] Reserve;
    }
}
