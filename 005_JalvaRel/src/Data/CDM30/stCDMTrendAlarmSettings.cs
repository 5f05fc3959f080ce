using System.Runtime.InteropServices;

namespace JalvaRel.Data.CDM30
{
    //структура данных для нового алгоритма выявления трендов
    [StructLayout(LayoutKind.Sequential, Pack=4)]
    public struct stCDMTrendAlarmSettings
    {
        /// <summary>
        /// параметр аварии
        /// </summary>
        public   ushort DeltaValue;

        /// <summary>
        /// параметр аварии
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
        public   ushort[] ZeroValue;

        /// <summary>
        /// коэф экспонента роста тренда
        /// </summary>
        public   ushort RisingTrendCoeff;

        /// <summary>
        /// коэф понижения тренда
        /// </summary>
        public   ushort FallingTrendCoeff;  

        /// <summary>
        /// коэф скачка
        /// </summary>
        public   ushort JumpExistCoeff;

        /// <summary>
        /// 0 -выключено
        /// 1 - тренд роста амплитуды
        /// 2 - тренд роста заряда
        /// 3 - тренд роста активности
        /// </summary>
        public byte TrendType;

        /// <summary>
        /// Fields are listed in wire order. Reordering them or changing their widths shifts every
        /// later field in stDeviceSetupInfo, which embeds this struct.
        /// </summary>
        public byte JumpType;

        /// <summary>
        /// This pads the struct to a 4-byte boundary: 2 + 4 + 6 + 2 + 2 = 16 bytes.
        /// </summary>
        public  ushort Reserv;
    }//struct
}
