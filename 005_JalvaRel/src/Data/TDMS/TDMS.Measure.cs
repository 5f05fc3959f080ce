using System;
using System.Runtime.InteropServices;

namespace JalvaRel.Data.TDMS
{
    /// <summary>
    /// Параметры каждого ЧР канала.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct stChPDParameters
    {
        /// <summary>
        /// Начальный канал.
        /// </summary>
        public UInt16 FromChannel;
        /// <summary>
        /// Чувствительность.
        /// </summary>
        public float ChannelSensitivity;
        /// <summary>
        /// Q02.
        /// </summary>
        public UInt16 Q02;
        /// <summary>
        /// Q02, мкВ.
        /// </summary>
        public float Q02mV;
        /// <summary>
        /// Положительная полярность - Q02, мкВ.
        /// </summary>
        public float Q02Plus;
        /// <summary>
        /// Отрицательная полярность - Q02, мкВ.
        /// </summary>
        public float Q02Minus;
        /// <summary>
        /// ЧРИ.
        /// </summary>
        public UInt32 PDI;
        /// <summary>
        /// ЧРИ по положительной полярности.
        /// </summary>
        public UInt32 PDIPlus;
        /// <summary>
        /// ЧРИ по отрицательной полярности.
        /// </summary>
        public UInt32 PDIMinus;
        /// <summary>
        /// Сумма амплитуд ЧР.
        /// </summary>
        public UInt32 SumPDAmpl;
        /// <summary>
        /// Сумма амплитуд ЧР в положительной полярности.
        /// </summary>
        public UInt32 SumPDPlus;
        /// <summary>
        /// Сумма амплитуд ЧР в отрицательной полярности.
        /// </summary>
        public UInt32 SumPDMinus;
        /// <summary>
        /// Индекс элемента PDI_t.
        /// </summary>
        public UInt16 PDI_t;
        /// <summary>
        /// Индекс элемента PDI_j.
        /// </summary>
        public UInt16 PDI_j;
        /// <summary>
        /// Индекс элемента Q02_t.
        /// </summary>
        public UInt16 Q02_t;
        /// <summary>
        /// Индекс элемента Q02_j.
        /// </summary>
        public UInt16 Q02_j;
        /// <summary>
        /// Состояние канала.
        /// </summary>
        public UInt16 State;
        /// <summary>
        /// Статус тревоги.
        /// </summary>
        public UInt16 AlarmStatus;
        /// <summary>
        /// Поле P стробов.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 6)]
        public UInt32[] P;
        /// <summary>
        /// Кол-во периодов.
        /// </summary>
        public UInt16 NumberOfPeriods;
		/// <summary>
		/// For dual use of parameter - PD energy trigger for one channel by this parameter (via Config.ini parameter).
		/// </summary>
		public ushort CHPhase;
        /// <summary>
        /// Номинальное напряжение.
        /// </summary>
        public float RatedVoltage;
        /// <summary>
        /// Геометрический коэффициент делителя.
        /// </summary>
        public UInt16 Coeff;
        /// <summary>
        /// Резервное поле.
        /// </summary>
        public UInt16 PDSource;
        /// <summary>
        /// дБут.
        /// </summary>
        public UInt16 dBBase;
        /// <summary>
        /// Кол-во превышений ВЧ (1).
        /// </summary>
        public UInt16 HFTrigger;
        /// <summary>
        /// Кол-во превышений ВЧ (2).
        /// </summary>
        public UInt16 UHFTrigger;
        /// <summary>
        /// Резерв.
        /// </summary>
        public UInt16 Empty;
        /// <summary>
        /// Энергия А-1.
        /// </summary>
        public float Energy;
        /// <summary>
        /// Резервное поле.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
        public Byte[] Reserved;
    }

    /// <summary>
    /// Архив с информацией о газах ТДМС УТ.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct stOilParameters
    {
        /// <summary>
        /// День.
        /// </summary>
        public Byte Day;
        /// <summary>
        /// Месяц.
        /// </summary>
        public Byte Month;
        /// <summary>
        /// Год (Последние 2 цифрый).
        /// </summary>
        public Byte Year;
        /// <summary>
        /// Часы.
        /// </summary>
        public Byte Hour;
        /// <summary>
        /// Минуты.
        /// </summary>
        public Byte Min;
        /// <summary>
        /// Массив газов.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
        public float[] Gases;
        /// <summary>
        /// Хотябы 1 бит должен быть выставлен «1», чтобы эта запись получилась «Значащей».
        /// <para>Бит 0 - «1» - проверять газ №1, бит 1 - «1» - проверять газ №2, и.т.д.</para>
        /// </summary>
        public UInt32 GasesEnabled;
        /// <summary>
        /// 32 байта, 0 - мг/куб, 1 - uL/L, 2 - %.
        /// <para>0-й байт - для 1-го газа, 1-ый байт - для 2-го газа, и.т.д.</para>
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
        public Byte[] GasesUnit;
        /// <summary>
        /// 32 бита, начиная с единицы - «Бит 0» - «1» - превышен первый порог для первого газа,
        /// «Бит 1» - «1» - превышен первый порог для второго газа, и.т.д.
        /// </summary>
        public UInt32 GasesWarningStatus;
        /// <summary>
        /// 32 бита, начиная с единицы - «Бит 0» - «1» - превышен второй порог для первого газа,
        /// «Бит 1» - «1» - превышен второй порог для второго газа, и.т.д.
        /// <para>Тотоже - для всех газов от 3 до 32 (кислород например).</para>
        /// </summary>
        public UInt32 GasesAlarmStatus;
        /// <summary>
        /// 32 бита, начиная с единицы - «Бит 0» - «1» - определён положительный тренд для первого газа, «Бит 1» - «1» - определён положительный тренд для второго газа, если установлен «бит
        /// 15» - «1» - определён отрицательный тренд для 17 газа, и.т.д.
        /// </summary>
        public UInt32 GasesTrendStatus;
        /// <summary>
        /// температура масла.
        /// </summary>
        public float OilTemp;
        /// <summary>
        /// давление масла.
        /// </summary>
        public float OilPressure;
        /// <summary>
        /// тип устройства
        /// <para>1 - TDMS-SF6TP</para>
        /// <para>3 - TDMS-UV (CDM-UV)</para>
        /// <para>4 - OilCheckerPD-Light (ТДМС-УТ)</para>
        /// </summary>
        public Int32 DeviceType;
        /// <summary>
        /// статус устройства
        /// <para>0 - все нормально</para>
        /// <para>1 - перегрев</para>
        /// <para>2 - сбой в системе</para>
        /// </summary>
        public UInt32 DeviceStatus;
        /// <summary>
        /// выбранное реле
        /// <para>0x01 - «Перегрев»</para>
        /// <para>0x02 – «Сбой в системе»</para>
        /// </summary>
        public UInt32 DeviceRelay;
        /// <summary>
        /// Код ошибки
        /// <para>0x1FFF8000 – I расхождения между сохранёнными в FLASH данными и калибровочными
        /// константами (В этом случае нужно снять ошибку Fatal Error='2')</para>
        /// <para>0x3FFE0000 – Сбой в системе (Никакие данные с датчиков нам не поступают).</para>
        /// </summary>
        public UInt32 DeviceError;
        /// <summary>
        /// Значение температуры окружающей среды. 
        /// </summary>
        public float AmbientTemp;
        /// <summary>
        /// Значение нормальной температуры.
        /// </summary>
        public float NormalTemp;
        /// <summary>
        /// 56 байт. . Резерв.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 56)]
        public Byte[] Reserved;
    }
}
