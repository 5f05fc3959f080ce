using System.Runtime.InteropServices;

namespace JalvaRel.Setup.Standard
{
    // Структура, хранит настройки прибора
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct SetupInfoTdmm1Struct
    {
        // Скорость, с которой прибор отсылает данные
        public byte BaudRate;
        public byte DeviceNumber;

        // Действие при срабатывании:
        // 1 - реле
        public byte ActionAtAlarm;
        public byte ActionRelay;

        // Информация о времени для проведения замера
        public MeasurementsInfoTdmm1Struct DTime;

        // При false актуальная информация по состоянию
        // При true - информация, записанная до отключения питания
        public byte FlagSaveStatus;

        //если 0, то измерения приостановлены
        public byte StartMeasurement;

        //0 – все каналы вкл. 1 – первая группа. 2 – Вторая
        public byte MeasurRegime;

        // Версия прибора
        // 0 - Первая версия 
        // 1 - Вторая версия
        public byte Version;
        /// <summary>
        /// The 9-byte reserve pads the block after Version.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 9)]
        public byte[] Reserve;
    }
}
