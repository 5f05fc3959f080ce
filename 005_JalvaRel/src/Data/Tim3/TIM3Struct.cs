using System;
using System.Runtime.InteropServices;

namespace JalvaRel.Data.Tim3
{
    /// <summary>
    /// Calibration pairs are stored as gain K and offset B per channel.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct stAnalogCalibration
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
        public float[] TemperatureK;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
        public float[] TemperatureB;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public float[] CurrentK;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public float[] CurrentB;

        /// <summary>
        /// Single-element arrays still have to be allocated with length 1 to marshal.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 1)]
        public float[] HumidityOffset;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 1)]
        public float[] HumiditySlope;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
        public float[] PTK;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 20)]
        public byte[] Reserved;
    }


    /// <summary>
    /// Field order is Month, Year, Day, Hour and is not chronological. Keep it as is for the wire
    /// format.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct stAutoBalans
    {
        public byte Month;
        public byte Year;                   // значения 0 - 99
        public byte Day;                    // значения 1 - 31
        public byte Hour;                    // значения 0 - 23
    }

    /// <summary>
    /// The three PD channel calibrations come inline first, then gamma, then analog.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct stCalibrationInfo
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
        public stPDChCalibration[] PDCalibration;
        public stGammaCalibration GammaCalibration;
        public stAnalogCalibration AnalogCalibration;
    }

    /// <summary>
    /// Mixing bytes and floats makes padding depend on order. On is followed by three padding bytes
    /// before ChannelSensitivity.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct stChannelSetupInfo
    {
        public byte     On;
        public float    ChannelSensitivity;
        public byte     PDMaxWidth;
        public byte     PDIntervalTime;
        public byte     ThirtyPercentsLevel;
        public byte     TenPercentsLevel;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 6)]
        public uint[]   P;   // Параметры по датчикам
        public byte     CHPhase;
        public byte     CalcPDILimit;
        public byte     Filter; // 0x00 - не фильтруем ; 0x01 - фильтруем
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
        public byte[]   NoiseOn;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
        public byte[]   NoiseType;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
        public byte[]   NoiseShift;
        public byte Polarity;                       // Контроль полярности  CPolaritySetup  0 - Отключен; 1- постоянный; 2 - по событию
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
        public byte[] ThirtyPercentsLevelPOL;                   // Уровень КУ сигнала полярности в минус дБ. Пороговый уровень формирования фронта сигнала POL.    Если %-30 = 0 - > то фронты не детектируются
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
        public float[] FallingPOL;                              // Длительность фронта [нс] сигнала POL. Накопление фронтов  происзодит от 0.1 * ( Длительность фронта / 0.02 ) до   0.9 * ( Длительность фронта / 0.02 )
        public byte TimeOfArrival;                              // Контроль достоверности по времени прихода сигнала  0 - Отключен; 1- постоянный
        public byte ThirtyPercentsLevelTOA;                     // Уровень сигнала времени прихода в минус дБ. Пороговый уровень формирования фронта сигнала TOA.     Если %-30 = 0 - > то фронты не детектируются
        public float FallingTOA;                                // Длительность фронта [нс] сигнала TOA. Накопление фронтов  происзодит от 0.1 * ( Длительность фронта / 0.02 ) до   0.9 * ( Длительность фронта / 0.02 )
        public byte DelayTOA;                                   // Величина задержки сигнала TOA в микросекундах
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
        public byte[] Reserved;
    }

    /// <summary>
    /// Holds 50 two-byte schedule entries plus dTime, inline.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct stDeviceSetupInfo
    {
        public byte ScheduleType; // только периодический
        /// <summary>
        /// stMeasurementsInfo is two bytes and follows ScheduleType with no padding.
        /// </summary>
        public stMeasurementsInfo dTime;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 50)]
        public stMeasurementsInfo[] MeasurementsInfo;
        /// <summary>
        /// Bit 0 maps to the first measurement parameter, so at most 32 parameters can be flagged.
        /// </summary>
        public uint DisplayFlag;    // в виде флагов  в младшем бите находится флаг первого параметра в массиве MeasurementParameters (до 32 параметров)
        public byte RelayMode;      // Режим управления выходным реле  0x00 - выходное реле замкнуто, и разомкнется, если сервер не отреагирует  на http запрос прибора в течение OutTime секунд или программно через прилохение;
                                    //      0x01 - выходное реле разомкнуто, и замкнется, если сервер не отреагирует  на http запрос прибора в течение OutTime секунд или программно через прилохение;
        public UInt16 TimeOfRelayAlarm; //Время длительности (количество секунд) размыкания/замыкания выходного реле если сервер  не отреагирует  на http запрос прибора.
                            // Необходимо только для случая типа реле, когда  после измерения и отправки на сервер по http  реле размыкается/замыкается и в случае неотправления запроса  это состояние сохраняется.
        public byte OutTime;

        /// <summary>
        /// These three-element arrays likely hold one value per port. Keep the length at 3.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
        public byte[] DeviceNumber;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
        public byte[] BaudRate;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
        public byte[] ModBusProtocol;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
        public byte[] ClientServer;
        public byte Stopped;
        /// <summary>
        /// The note says the high byte is always 0, so only eight flags are usable.
        /// </summary>
        public UInt16 AlarmEnable; //старший  байт всегда 0
        /// <summary>
        /// Per the note, the range is -99 to +99.
        /// </summary>
        public Int16 Termostat; //temper -99...+99
        public byte ReReadOnAlarm;
        public float RatedCurrent;
        public float RatedVoltage;
        public byte ReadAnalogFromRegisters; // 0 - показания аналоговых величин взять с дисплея  1 - показания аналоговых величин взять с регистров Modbus
        public byte ObjectType; //  0 - Трансформатор или часть его;   2 - Реактор;     1 – Выключатель;   3 - Любой объект
        public float Power;
        public byte NeutralType; // 0 - Заземленный
        public Int16 HeaterOnTemperature;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
        public byte[] PortParity;
        public byte Battary;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 57)]
        public byte[] reserved; // просто пусть будет
    }

    /// <summary>
    /// Bushing current gain per phase.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct stGammaCalibration
    {
        public uint Date;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
        public float[] BushingCurrentK;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 20)]
        public byte[] reserved;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct stGammaSetupInfo
    {
        public byte ReadOnSide;// 0x01 - перейти на выбранную сторону, если снятие значений начинается относительно медленно (установка x14, ...)
        // 0x02 - вернуться на  исходную  сторону,  если   ВН-й параметр перешагнул предельную измененную границу. 0x00 - остаться  на выбранной стороне.
        public byte MaxParameterChange; //значения 0 - 99
        public byte AlarmHysteresis; // значения 0 - 99
        public byte AllowedPhaseDispersion; // Параметры "Допустимый разброс  углов» надо устанавливать по углу. Значения 0 - 15
        public byte DaysToCalculateTrend; // Параметр Отработка тренда устанавливается в днях,
            // в которых происходит наблюдение за параметрами. Данное время при работе должно быть  больше 2 суток. По умолчанию закладывается 25 дней.
        public byte DaysToCalculateTCoefficient;
        public byte AveragingForGamma;
        public byte ReReadOnAlarm;

        public byte MinDiagGamma; // диагностируемая гамма
        public byte NEGtg; // "Игнорировать отрицательный tg&7"

        /// <summary>
        /// The side array length matches GlobalConstants.MaxTransformerSide (1).
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 1)]
        public stGammaSideSetupInfo[] GammaSideSetup;
        public byte DaysToCalculateBASELINE;
        public byte LoadChannel;   //  0x00 - нет , 0x01 - первый, ...
        /// <summary>
        /// A four-byte struct. AutoBalansActive enables it.
        /// </summary>
        public stAutoBalans AutoBalans;
        public byte AutoBalansActive; //  0x00 - не включен 0x01 - включен

        public byte NoLoadTestActive; //  0x00 - не включен 0x01 - включен
        public byte WorkingDays;
        public byte GammaMeasurementType;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 24)]
        public byte[] reserved;
    }

    /// <summary>
    /// AlarmEnable is one byte, then one padding byte before the UInt16 thresholds.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct stGammaSideSetupInfo
    {
        public byte AlarmEnable;
        public UInt16 GammaYellowThresholld;
        public UInt16 GammaRedThresholld;
        public byte TCoefficient;
        public byte TrendAlarm;

        public byte Temperature0;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
        public UInt16[] InputC;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
        public float[] InputCoeff;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
        public Int16[] Tg0;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
        public UInt16[] C0;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
        public UInt16[] InputImpedance;

        public byte MinTemperature1;
        public byte AvgTemperature1;
        public byte MaxTemperature1;

        /// <summary>
        /// Per-phase k and b coefficient pairs.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
        public float[] k;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
        public float[] b;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
        public float[] InputVoltage; 

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
        public UInt16[] STABLEDeltaTg;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
        public UInt16[] STABLEDeltaC;
        /// <summary>
        /// These dates are stored as 32-bit values. Their encoding is not defined here.
        /// </summary>
        public UInt32 STABLEDate;
        public UInt32 HeatDate;
        public byte STABLETemperature;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
        public Int16[] STABLETg;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
        public UInt16[] STABLEC;
        public byte STABLESaved;

        public float RatedVoltage;

        /// <summary>
        /// EmptyFloat keeps the slot and the offsets of the fields after it.
        /// </summary>
        public float EmptyFloat;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
        public UInt16[] StablePhaseAmplitude;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
        public UInt16[] StableSourceAmplitude;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
        public UInt16[] StableSignalPhase;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
        public UInt16[] StableSourcePhase;

        public byte STABLEAvgCurrent;

        public Int16 TgYellowThresholld;
        public Int16 TgRedThresholld;
        public Int16 TgVariationThresholld;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
        public UInt16[] ImpedanseValue;

        /// <summary>
        /// Per the note, 0 means only 4 to 20 mA, 1 means only position, and 2 means both.
        /// </summary>
        public byte TemperatureConfig; // 0 - только 4-20    1 - только pos 2 - оба

        public byte ExternalSync; // 0x00 - нет  0x01 - есть
        public float PhaseACoeff;
        public float GammaCoeff;
        public float PhaseShift;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
        public UInt16[] C3;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
        public UInt16[] TgTempCorr;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
        public Int16[] BaseRealTanShift;
        /// <summary>
        /// 14 spare bytes at the end of each side record.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 14)]
        public byte[] reserved;
    }

    /// <summary>
    /// GasAnalyzeEnable is a four-byte int. The others are bytes.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct stGasesInfo
    {
        public  int GasAnalyzeEnable;
        public byte GasAnalyzeDevice;
        public byte GasAnalyzeOnPort;
        /// <summary>
        /// 32 thresholds. The bits of GasesThresholdEnable and the GasesUnit entries index the same
        /// 32 gases.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
        public float[] GasesThreshold;
        public uint GasesThresholdEnable;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
        public byte[] GasesUnit;// Единица измерения 0 - мг/м3, 1 - ppm
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
        public byte[] reserved;
    }

    /// <summary>
    /// Five date bytes, then padding aligns the side array.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct stInitialParameters
    {
        public byte Day;
        public byte Month;
        public byte Year;
        public byte Hour;
        public byte Min;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 1)]
        public stInitialSideParameters[] TrSideParam;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
        public byte[] Reserved;
    }

    /// <summary>
    /// Record of the initial (baseline) values of one side.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct stInitialSideParameters
    {
        public Int16 ChPhaseShift;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
        public UInt16[] PhaseAmplitude;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
        public UInt16[] SourceAmplitude;
        public byte Temperature;
        public UInt16 GammaAmplitude;      
        public UInt16 GammaPhase;         
        public byte KT;
        public byte KTPhase;
        public byte DefectCode;
        public byte KTSaved;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
        public  UInt16 []SignalPhase;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
        public UInt16 []SourcePhase;       
        public UInt16 RPN; 
        public UInt16 Current;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
        public byte []Reserved; 
    }

    /// <summary>
    /// Per the note, these fields stay for backward compatibility. Keep their order.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct stInsulation
    {
        /*поля для обратной совместимости**************/
        public float Y;  // расчётное сопротивление изоляции
        public float To;  // температура масла (измеренная или расчётная)
        public float Tw;  // температура витка обмоток
        public byte dtTHhr;  // время в часах от начала работы прогревного комплекта. Если комплект не работает =0;               
        public byte k21; // коэффициентная зависимость расчётного сопротивления изоляции трансформатора от температуры масла;
        public byte k22; // коэффициентная зависимость расчётного сопротивления изоляции трансформатора от температуры обмоток;    
        public byte THo; // время в часах, прошедшее с такой же средней температуры масла, какая указана в поле To;                                     
        /// <summary>
        /// This is the average of Tw - To. Per the note, when it is used, K and the related fields
        /// are not.
        /// </summary>
        public float dt; // (Tw - To) средняя разница температур обмоток и масла трансформатора. То поля K, Db, Sratlife не используются   
        public UInt16 Serviceability; // 0 - годен,  1 - годен с контролем,  2 - годен с учётом режима эксплуатации,   3 - негоден,    4 - сервисная остановка планируемая,    5 - опасное старение    6 – выбраны не те датчики
        public float K;  //искусственный  процент имитации старения, задаётся с прибора
        public byte CoolingSystem; // 0 - ONAN,    1 - ONAF,    2 - OFAF,   3 – OFWF,   4 – ODWF ...
        /// <summary>
        /// Channel index 0 to 5, matching MaxPDChannels.
        /// </summary>
        public byte TopSensorOnCh; // верхний на канале числ. [ 0 - 5 ] 
        public byte BottomSensorOnCh; // нижний на канале числ. [ 0 - 5 ]
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 40)]
        public byte[] Reserved;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct stMeasurementsInfo
    {
        public byte Hour;
        public byte Min;
    }

    /// <summary>
    /// Status (UInt16) is followed by two padding bytes before Date.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct stPDChCalibration
    {
        public UInt16 Status;

        public UInt32 Date;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public float[] Amplitudes;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public UInt16[] PulsesCnt;

        public UInt16 TimeDelay;
        public UInt16 PulsesResidual;
        public float CalibPulsesFreq;
        public float CalibPulsesAmpl;
        public UInt16 Pulses;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 30)]
        public byte[] reserved;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct stPDSetupInfo
    {
        public byte SaveMode;
        /// <summary>
        /// Range is 100 to 5000 per the note.
        /// </summary>
        public UInt16 ReadingSinPeriods; // [100 - 5000]
        public byte SaveDays; 
        public byte SaveNum;
        public byte PhaseShift;
        public UInt16 PhShift;
        public byte CalcSpeedStackSize;
        /// <summary>
        /// Three channel setups inline. The count is fixed by SizeConst.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
        public stChannelSetupInfo[] ChannelInfo;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
        public UInt16[] PSpeed;   // Границы обработки скоростей импульсов
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
        public UInt16[] PJump;    // Параметры 3-го этапа алгоритма фильтрации

        /// <summary>
        /// SyncType chooses the synchronization source, from 0 (internal) to 4 (external).
        /// </summary>
        public byte SyncType;// 0 - внутренний; 1 - по напряжению; 2 - n - го порядка; 3 - частная формула; 4 - внешний
        public float publicSyncFrequency;
        public float PulsesAmpl;
        public float PulsesFreq;

        public byte CalcType;
        public byte MinCountPercent;
        public byte GroupCountPercent;
        public byte MinPowerPercent;
        public byte MinAvgPowerPercent;
        public byte MaxPowerPercent;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 58)]
        public byte[] reserved;
    }

    /// <summary>
    /// The complete device setup. The sections follow in this order, and each one's size sets the
    /// next one's offset.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct stSetup
    {
        public stDeviceSetupInfo SetupInfo;
        public stPDSetupInfo PDSetupInfo;
        public stGammaSetupInfo GammaSetupInfo;
        public stInitialParameters InitialParameters;
        public stCalibrationInfo Calibration;
        public stGasesInfo GasesInfo;
        public stInsulation Insulation;
    }
}
