using System;
using System.Runtime.InteropServices;

namespace JalvaRel.Data.DiLin
{
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Pack = 4)]
    public struct TReflect_Reflect_param
    {							// параметр рефлектограммы
        /// <summary>
        /// Must equal the SizeConst of Image_param. The attribute uses the literal, not this
        /// constant.
        /// </summary>
        public const int MAX_IMAGE_ONE_REFLECTOGRAM = 4;

        public UInt16 SizeRFM;					// размер рефлектограммы
        public UInt16 Count_Avg_RFM;				// количество усредненных рефлектограмм
        /// <summary>
        /// Multiplies raw ADC counts to give volts.
        /// </summary>
        public float adc_to_volt;					// коэффициент для преобразования в вольты
        public uint adc_freq;					// Частота дискретизации в рефлектограмме
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
        public uint[] spectrum_filter; 			// настройка фильтра для отображения импульса
        public uint start_pulse;					// количество отсчетов опорного импульса
        /// <summary>
        /// Private but still occupies 4 bytes between start_pulse and Image_param.
        /// </summary>
        private float base_kf;						// устарело - осталось в резерве
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public TReflect_image_param[] Image_param;	// изображение 
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
        public byte[] Reserve;					// резерв
    }
}
