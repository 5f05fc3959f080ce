using System.Runtime.InteropServices;

namespace JalvaRel.Data.ADM9
{
    /// <summary>
    /// Параметр
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct stPDAParameters
    {
        /// <summary>
        /// Состояние
        /// </summary>
        public byte State;

        /// <summary>
        /// Предупреждение
        /// </summary>
        public byte Warning;

        /// <summary>
        /// Тревога
        /// </summary>
        public byte Alarm;

        /// <summary>
        /// Количество импульсов
        /// </summary>
        public uint CountImp;

        /// <summary>
        /// Энергия
        /// </summary>
        public float E_accSig_mkW_s;

        /// <summary>
        /// Амплитуда
        /// </summary>
        public float E_AccSig_dB_mkV;

        /// <summary>
        /// Средняя амплитуда
        /// </summary>
        public float SredAmpl;

        /// <summary>
        /// Скорость роста E
        /// </summary>
        public float SpeedUp_E;

        /// <summary>
        /// Скорость роста амплитуды
        /// </summary>
        public float SpeedUp_Ampl;

        /// <summary>
        /// With Pack = 1 there is no padding, so the record is 3 + 4 + 5*4 + 15 = 42 bytes. This
        /// array must hold exactly 15 bytes when marshalled.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 15)]
        public byte[] Reserved;
    }
}
