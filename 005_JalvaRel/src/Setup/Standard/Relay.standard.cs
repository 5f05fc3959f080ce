using System.Runtime.InteropServices;

namespace JalvaRel.Setup.Standard
{
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct RelayTdmm1Struct
    {
        /// <summary>
        /// Each ByValArray must hold exactly SizeConst elements when marshalled; a null or shorter
        /// array cannot fill the fixed block.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
        public byte[] IncludeTempChannel;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
        public byte[] MinThresholds;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
        public byte[] MaxThresholds;

        // Тип срабатывания. true - оба канала выше порогов
        public byte FlagOrAnd;
        // № канала тока для срабатывания при превышении нагрузки
        public short CurrentNullLine;
        // Порог, (в процентах от базы) при превышении которого срабатывает реле
        public byte MaxLoading;
        public byte ReserveRelay;

        //0 – измерительный канал -  1й канал 1й модуля ввода тока.
        //1 - измерительный канал -  1й канал 1й модуля ввода тока.
        //2 - измерительный канал -  2й канал 1й модуля ввода тока.
        //3 - измерительный канал -  3й канал 1й модуля ввода тока.
        //4 - измерительный канал -  1й канал 2й модуля ввода тока.
        //5 - измерительный канал -  2й канал 2й модуля ввода тока.
        //6 - измерительный канал -  3й канал 2й модуля ввода тока.
        public byte NumChCurrent;
        public byte WaitToStartAgain;
        public KindOfDeviceTdmm1Struct KindOfDevice;
        /// <summary>
        /// Fixed-size tail; it shrinks if fields are added so that the total size stays the same.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 10)]
        public byte[] Reserve;
    }
}
