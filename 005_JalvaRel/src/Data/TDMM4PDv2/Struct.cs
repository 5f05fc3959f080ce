using System;
using System.Runtime.InteropServices;

namespace JalvaRel.Data.TDMM4PDv2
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
        public ushort FromChannel;
        /// <summary>
        /// Чувствительность.
        /// </summary>
        public float ChannelSensitivity;
        /// <summary>
        /// Q02.
        /// </summary>
        public ushort Q02;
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
        /// Q02, нКл.
        /// </summary>
        public float Q02nC;
        /// <summary>
        /// Положительная полярность - Q02, нКл.
        /// </summary>
        public float Q02nCPlus;
        /// <summary>
        /// Отрицательная полярность - Q02, нКл.
        /// </summary>
        public float Q02nCMinus;
        /// <summary>
        /// ЧРИ.
        /// </summary>
        public uint PDI;
        /// <summary>
        /// ЧРИ по положительной полярности.
        /// </summary>
        public uint PDIPlus;
        /// <summary>
        /// ЧРИ по отрицательной полярности.
        /// </summary>
        public uint PDIMinus;
        /// <summary>
        /// Сумма амплитуд ЧР.
        /// </summary>
        public uint SumPDAmpl;
        /// <summary>
        /// Сумма амплитуд ЧР в положительной полярности.
        /// </summary>
        public uint SumPDPlus;
        /// <summary>
        /// Сумма амплитуд ЧР в отрицательной полярности.
        /// </summary>
        private uint SumPDMinus;
        /// <summary>
        /// Индекс элемента PDI_t.
        /// </summary>
        public ushort PDI_t;
        /// <summary>
        /// Индекс элемента PDI_j.
        /// </summary>
        public ushort PDI_j;
        /// <summary>
        /// Индекс элемента Q02_t.
        /// </summary>
        public ushort Q02_t;
        /// <summary>
        /// Индекс элемента Q02_j.
        /// </summary>
        public ushort Q02_j;
        /// <summary>
        /// Кол-во разделений.
        /// </summary>
        public ushort Separations;
        /// <summary>
        /// Состояние канала.
        /// </summary>
        public ushort State;
        /// <summary>
        /// Статус тревоги.
        /// </summary>
        public ushort AlarmStatus;
        /// <summary>
        /// Кол-во периодов.
        /// </summary>
        public ushort NumberOfPeriods;
        /// <summary>
        /// Номинальное напряжение.
        /// </summary>
        public float RatedVoltage;
        /// <summary>
        /// Поле P стробов.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public UInt32[] P;
        /// <summary>
        /// Матрица ЧР.
        /// </summary>
        public UInt32 MatrixLen;
        /// <summary>
        /// Тип матрицы.
        /// </summary>
        public ushort MatrixType;
        /// <summary>
        /// Канал выключен.
        /// </summary>
        public ushort IsOff;
        /// <summary>
        /// Резерв.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 30)]
        public Byte[] Reserved;
    }
    /// <summary>
    /// Информация по каждому ЧР каналу.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct stChannelSetupInfo
    {
        /// <summary>
        /// Канал включен.
        /// </summary>
        public Byte On;
        /// <summary>
        /// StateCalcOn sits right after On, so the two single bytes share the first four-byte slot;
        /// with Pack = 4 the float that follows starts at offset 4, and any field put between them
        /// moves ChannelSensitivity and everything after it.
        /// </summary>
        public Byte StateCalcOn;
        /// <summary>
        /// This float is 4-aligned under Pack = 4, so it always follows two bytes of padding after
        /// the two one-byte flags rather than starting at offset 2.
        /// </summary>
        public float ChannelSensitivity;
        /// <summary>
        /// ByValArray with SizeConst = 4 makes the marshaler copy exactly four UInt32 values (16
        /// bytes); when writing, a null array or one of another length cannot be laid into the
        /// fixed slot, so callers must allocate exactly four elements.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public UInt32[] P;
        /// <summary>
        /// Фаза сигнала.
        /// </summary>
        public Byte CHPhase;
        /// <summary>
        /// Предел вычисления ЧРИ.
        /// </summary>
        public Byte CalcPDILimit;
        /// <summary>
        /// 3 уровня перых фильтров.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 6)]
        public UInt16[] Filter;
        /// <summary>
        /// пороги фронтов.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 6)]
        public UInt16[] Falling;
        /// <summary>
        /// входы и фильтры.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 18)]
        public UInt16[] Source;
        /// <summary>
        /// Each of these six-element UInt16 arrays takes 12 bytes in place; the counts match Filter
        /// and Falling, one value per filter level, and changing any SizeConst shifts every later
        /// field of the record.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 6)]
        public UInt16[] AmplitudeShift;
        /// <summary>
        /// Six UInt16 values, 12 bytes inline; the array must hold exactly six entries when the
        /// struct is marshaled to the device.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 6)]
        public UInt16[] RefThirtyPercents;
        /// <summary>
        /// Signed 16-bit, unlike the neighbouring arrays, so delays may be negative; six entries,
        /// 12 bytes inline.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 6)]
        public Int16[] TOADelay;
        /// <summary>
        /// Резервное поле.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
        public Byte[] Reserved;
    }
    /// <summary>
    /// Результаты диагностики
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct stDefect
    {
        /// <summary>
        /// ID дефекта.
        /// </summary>
        public Byte DefectID;
        /// <summary>
        /// Номер канала.
        /// </summary>
        public Byte Channel;
        /// <summary>
        /// Интенсивность дефекта.
        /// </summary>
        public float DefectIntensity;
        /// <summary>
        /// Вероятность дефекта.
        /// </summary>
        public float DefectProbality;
        /// <summary>
        /// Резерв.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
        public Byte[] Reserved;
    }
    /// <summary>
    /// Конфигурация устройства
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct stDeviceSetupInfo
    {
        /// <summary>
        /// Тип периодического запуска прибора.
        /// </summary>
        public Byte ScheduleType;
        /// <summary>
        /// Время между двумя измерениями.
        /// </summary>
        public stMeasurementsInfo dTime;
        /// <summary>
        /// Массив времён для однодневного запуска.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 50)]
        public stMeasurementsInfo[] MeasurementsInfo;
        /// <summary>
        /// Флаги отображения.
        /// </summary>
        public UInt32 DisplayFlag;
        /// <summary>
        /// Режим аварийного срабатывания реле.
        /// </summary>
        public Byte RelayMode;
        /// <summary>
        /// Максимальный уровень тревоги срабатывания релейного выхода.
        /// </summary>
        public Byte MaxRelayLevel;
        /// <summary>
        /// Время срабатывания реле аварии.
        /// </summary>
        public UInt16 TimeOfRelayAlarm;
        /// <summary>
        /// Выходной сигнал для светящегося индикатора.
        /// </summary>
        public Byte OutTime;
        /// <summary>
        /// Номер устройства в сети Modbus.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
        public Byte[] DeviceNumber;
        /// <summary>
        /// Скорость обмена по Modbus.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
        public Byte[] BaudRate;
        /// <summary>
        /// Тип протокола порта Modbus (ASCII или RTU). 
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
        public Byte[] ModBusProtocol;
        /// <summary>
        /// Контроль паритета.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
        public Byte[] PortParity;
        /// <summary>
        /// Тип остановки протокола modbus – двухбитный.
        /// </summary>
        public Byte Stopped;
        /// <summary>
        /// Флаги контроля срабатывания тревог.
        /// </summary>
        public UInt16 AlarmEnable;
        /// <summary>
        /// Процент значений, записанных при чтении при котором принимается
        /// решение о повторном чтении.
        /// </summary>
        public Byte ReReadOnAlarm;
        /// <summary>
        /// Напряжения срабатывания тревог.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 5)]
        public float[] RatedVoltage;
        /// <summary>
        /// 1 - IN3 (4th synchro input) is neutal voltagechannel.
        /// 2 - IN6 (7th synchro input) is neutal voltagechannel.
        /// </summary>
        public Byte NeutralType;
        /// <summary>
        /// Запасные поля.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
        public Byte[] reserved;
    }
    /// <summary>
    /// Время срабатывания.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct stMeasurementsInfo
    {
        /// <summary>
        /// Часы.
        /// </summary>
        public Byte Hour;
        /// <summary>
        /// Минуты.
        /// </summary>
        public Byte Min;
    }

    /// <summary>
    /// Калибровка канала ЧР.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct stPDChCalibration
    {
        /// <summary>
        /// Статус калибровки.
        /// </summary>
        public UInt16 Status;
        /// <summary>
        /// Дата калибровки.
        /// </summary>
        public UInt32 Date;
        /// <summary>
        /// Амплитуды.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 7)]
        public float[] Amplitudes;
        /// <summary>
        /// Кол-во каналов при калибровке.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 7)]
        public UInt16[] PulsesCnt;
        /// <summary>
        /// Время задержки.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 1)]
        public UInt16[] TimeDelay;
        /// <summary>
        /// Пульсации.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 1)]
        public UInt16[] PulsesResidual;
        /// <summary>
        /// Номер каналов.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 7)]
        public UInt16[] SourceChannels;
        /// <summary>
        /// Частота калибровочных импульсов.
        /// </summary>
        public float CalibPulsesFreq;
        /// <summary>
        /// Амплитуда калибровочных импульсов.
        /// </summary>
        public float CalibPulsesAmpl;
        /// <summary>
        /// Дополнительный байты.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
        public Byte[] reserved;
    }

    /// <summary>
    /// Конфигурация модуля ЧР.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct stPDSetupInfo
    {
        /// <summary>
        /// режим сохранения результатов измерений в темпе измерений или с определённым периодом.
        /// </summary>
        public UInt16 SaveMode;
        /// <summary>
        /// The five UInt16 fields from SaveMode to CalcSpeedStackSize pack back to back with no
        /// padding, 12 bytes in total, so ChannelInfo starts at offset 12.
        /// </summary>
        public UInt16 ReadingSinPeriods;
        /// <summary>
        /// Kept as UInt16 here; the matching record in the next generation stores SaveDays as one
        /// byte, so the two layouts are not interchangeable.
        /// </summary>
        public UInt16 SaveDays;
        /// <summary>
        /// UInt16 in this layout; do not narrow it, or every following offset shifts by one byte.
        /// </summary>
        public UInt16 SaveNum;
        /// <summary>
        /// Сдвиг фазы.
        /// </summary>
        public UInt16 PhShift;
        /// <summary>
        /// Last of the six leading UInt16 fields; together they are 12 bytes, a multiple of four,
        /// so the channel array needs no padding before it.
        /// </summary>
        public UInt16 CalcSpeedStackSize;
        /// <summary>
        /// Канальная информация 0/32/64/+SYNC=68.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 15)]
        public stChannelSetupInfo[] ChannelInfo;
        /// <summary>
        /// Плюс скорость.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
        public UInt16[] PSpeed;
        /// <summary>
        /// Минус скорость
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
        public UInt16[] PJump;

        /// <summary>
        /// Follows the two two-element UInt16 arrays (8 bytes), so this UInt16 lands on a four-byte
        /// boundary and the float after it gets two bytes of padding.
        /// </summary>
        public UInt16 SyncType;
        /// <summary>
        /// Four-byte aligned under Pack = 4; the two bytes of SyncType before it are padded out to
        /// four.
        /// </summary>
        public float InternalSyncFrequency;

        /// <summary>
        /// A nested struct of six single bytes, embedded inline with no marshaler array; its size
        /// is 6 and alignment 1, so the four bytes that follow continue directly after it.
        /// </summary>
        public stParamDiagFiltr FiltrInfo;

        /// <summary>
        /// These four single-byte fields, after the six bytes of FiltrInfo, make 10 bytes, so
        /// SwitchOffDetection (UInt16) starts on an even offset with no padding.
        /// </summary>
        public Byte PDMaxWidth;
        /// <summary>
        /// One byte; kept in sequence with the neighbouring byte fields so the UInt16 pair after
        /// them stays two-aligned.
        /// </summary>
        public Byte PDIntervalTime;
        /// <summary>
        /// One byte; order among these four bytes is part of the device layout.
        /// </summary>
        public Byte ThirtyPercents;
        /// <summary>
        /// Last of the single-byte run; after it the two UInt16 detection fields fill out to a
        /// four-byte boundary for DetectionLevel.
        /// </summary>
        public Byte TenPercents;

        /// <summary>
        /// 0 - auto detection.
        /// 1 - 10%.
        /// 2 - level.
        /// </summary>
        public UInt16 SwitchOffDetection;
        /// <summary>
        /// 0 - from ActiveChannel.
        /// 1 - SYNC.
        /// 2- 3-Phase voltage.
        /// </summary>
        public UInt16 DetectionMethod;

        /// <summary>
        /// Read only when DetectionMethod selects a level-based mode per the codes above; this
        /// float is four-aligned, following the two UInt16 fields.
        /// </summary>
        public float DetectionLevel;

        /// <summary>
        /// Быстрое резервное пространство чтобы не перезаписывать всю структуру.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 56)]
        public Byte[] reserved;
    }

    /// <summary>
    /// Параметры диагностики.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct stParamDiagFiltr
    {
        /// <summary>
        /// Six consecutive bytes with alignment 1; the struct adds no trailing padding, so its
        /// embedded size in stPDSetupInfo is exactly 6.
        /// </summary>
        public Byte CalcType;
        /// <summary>
        /// Percentage stored as a single byte, so its range is 0 to 255 and values above 100 are
        /// not rejected by the layout.
        /// </summary>
        public Byte MinCountPercent;
        /// <summary>
        /// Percentage in one byte, same range rule as MinCountPercent.
        /// </summary>
        public Byte GroupCountPercent;
        /// <summary>
        /// Percentage in one byte.
        /// </summary>
        public Byte MinPowerPercent;
        /// <summary>
        /// Percentage in one byte.
        /// </summary>
        public Byte MinAvgPowerPercent;
        /// <summary>
        /// Percentage in one byte; last field of the record, no padding follows.
        /// </summary>
        public Byte MaxPowerPercent;
    }
}
