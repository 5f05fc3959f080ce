using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;

namespace JalvaRel.Data.VMD10
{
	// Параметры обработки измерений ЧР группой каналов
	//-----------------------------------------------------------------------------
	// Таблица параметров, определяемых и сохраняемых при обработке результатов измерений ЧР группой каналов
	/// <summary>
	/// Параметры обработки измерений ЧР группой каналов
	/// </summary>
	[Serializable,
StructLayout(LayoutKind.Sequential, Pack = 4)]
	public struct stChPDParameters
	{
		/// <summary>
		/// The fields are marshalled in declaration order with 4-byte packing, so their order,
		/// types and array sizes fix the binary record. Moving, resizing or retyping a field,
		/// public ones included, shifts every later offset.
		/// </summary>
		private UInt16 _fromChannel;    //Номер исходного канала для группы каналов
		private float _channelSensitivity;	//Чувствительность канала мВ/пКл './v1.16'
		private UInt16 Q02;       //Расчетный кажущийся заряд; пКл
		private float _q02mV;    //Расчетный кажущийся заряд; мВ
		private float _q02Plus;   //Максимальный плюсовой кажущийся заряд; мВ
		private float _q02Minus;  //Максимальный минусовой кажущийся заряд; мВ
		private UInt32 _pDI;  		//Токовое значение ЧР; pC/s*10
		private UInt32 _pDIPlus;  //Плюсовая составляющая тока ЧР; pC/s*10
		private UInt32 _pDIMinus;	//Минусовая составляющая тока ЧР; pC/s*10
		private UInt32 _sumPDAmpl;	//Среднеквадратическая амплитуда; мВ
		private UInt32 _sumPDPlus;	//Среднеквадратическая амплитуда плюсовых импульсов; мВ
		private UInt32 _sumPDMinus;	//Среднеквадратическая амплитуда минусовых импульсов; мВ
		private UInt16 _pDI_t;		//Фаза возникновения опорного импульса для тока ЧР + 90 град. (0 ... 360); градусы
		private UInt16 _pDI_j;		//Параметр асимметрии интервалов между положительными и отрицательными импульсами ЧР в тоже время; ''
		private UInt16 _q02_t;		//Фаза возникновения опорного импульса для кажущегося заряда + 90 град (0 ... 360); градусы
		private UInt16 _q02_j;		//Параметр асимметрии положительных и отрицательных зарядов ЧР (0 %-симметрия, 100 %-положительный, -100 % - отрицательный); '-'
		private UInt16 _state;		//Состояние распознавателя; ''
		private UInt16 _alarmStatus;		//Статус тревоги; ''
		/// <summary>
		/// The record always reserves SizeConst elements here, whatever the array's length in
		/// memory. In a default-constructed struct these arrays are null.
		/// </summary>
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 6)]
		private UInt32[] _p;  //Резерв
		private UInt16 NumberOfPeriods;  //Кол-во периодов для опроса каналов с ВИП; '-'
		public UInt16 CHPhase;   //Фаза канала; градусы (0,120,240)
		public float RatedVoltage;	//Рабочее напряжение; кВ
		public UInt16 Coeff;			//Коэффициент фильтрации (для режима измерения 9)
		private UInt16 _pDSource;	//Источник сигнала для ожидания такта, 0-ч1, 1-ч2 './v1.16'
		private Int16 _dBBase;		//Опорное значение минимального уровня СПМ (от -400 до 400); децибелы
		private UInt16 HFTrigger;		//Текущее значение линии отсечки высокой частоты; относительные единицы
		private UInt16 UHFTrigger;		//Текущее значение линии отсечки ультравысокой частоты; относительные единицы
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 22)]
		private byte[] _reserved;

		/// <summary>
		/// Чувствительность канала 
		/// </summary>
		public float ChannelSensitivity
		{
			get {	return _channelSensitivity;	}
			set
			{	_channelSensitivity = value;	}
		}
		/// <summary>
		/// Расчетный кажущийся заряд
		/// </summary>
		public float Q02mV
		{
			get { return _q02mV; }
			set
			{ _q02mV = value; }
		}
		/// <summary>
		/// Максимальный плюсовой кажущийся заряд
		/// </summary>
		public float Q02Plus
		{
			get { return _q02Plus; }
			set
			{ _q02Plus = value; }
		}
		/// <summary>
		/// Максимальный минусовой кажущийся заряд
		/// </summary>
		public float Q02Minus
		{
			get { return _q02Minus; }
			set
			{ _q02Minus = value; }
		}
		/// <summary>
		/// Токовое значение ЧР
		/// </summary>
		public float PDI
		{
			// The current is stored as an unsigned count of tenths, so reading divides by 10: a
			// raw 1234 reads as 123.4.
			get { return (float)_pDI / 10.0f; }
			// Writing multiplies by 10 and the cast drops the rest, so 12.37 is stored as 123 and
			// reads back as 12.3.
			set
			{ _pDI = (UInt32)(value * 10.0f); }
		}
		/// <summary>
		/// Плюсовая составляющая тока ЧР
		/// </summary>
		public float PDIPlus
		{
			// Uses the same tenths scaling as PDI.
			get { return (float)_pDIPlus / 10.0f; }
			set
			{ _pDIPlus=(UInt32)(value * 10.0f); }
		}
		/// <summary>
		/// Минусовая составляющая тока ЧР
		/// </summary>
		public float PDIMinus
		{
			// Uses the same tenths scaling as PDI.
			get { return (float)_pDIMinus / 10.0f; }
			set
			{ _pDIMinus = (UInt32)(value * 10.0f); }
		}
		/// <summary>
		/// Источник сигнала для ожидания такта, 0-ч1, 1-ч2
		/// </summary>
		public UInt16 PDSource
		{
			get { return _pDSource; }
			set { _pDSource = value; }
		}
		/// <summary>
		/// Опорное значение минимального уровня СПМ (от -400 до 400)
		/// </summary>
		public Int16 DBBase
		{
			get { return _dBBase; }
			set { _dBBase = value; }
		}
	}
	// Параметры обработки измерений ЧР для последующего анализа
	//-----------------------------------------------------------------------------
	/// <summary>
	/// Параметры обработки измерений ЧР для последующего анализа
	/// </summary>
	[Serializable,
StructLayout(LayoutKind.Sequential, Pack = 4)]
	public struct stPDParametersCalc
	{
		/// <summary>
		/// Bit i flags channel i. Channels builds a new 32-element BitArray on every read, so
		/// changing that BitArray leaves this field as it was. Index i matches bit i on
		/// little-endian hosts, because BitConverter follows host byte order.
		/// </summary>
		private UInt32 _channels;            //включенные каналы
		private UInt32 _pDBoards;                 //включенные ПД платы
		private UInt32 _pDPulses;                 //всего записано импульсов
		private float _frequency;           //частота тока во всех запрошенных 
		private UInt16 _dBgain;  //минимальный уровень усиления
		private UInt16 _divider;   //коэффициент деления (1... 1024)
		private UInt16 _readingSinPeriods;  //число регистрируемых периодов (0-20 мс, 1-40 мс, 2-60 мс)
		private UInt16 _aDCFreq;
		private UInt16 _triggerFreq;
		private UInt16 _pulsesInterval;
		private byte _state;
		private byte _matrix;
		private UInt32 _matrixLen;
		private UInt16 _matrixType;
		private UInt32 _sourceLen;
		private UInt16 _sourceType;
		private UInt32 _pDWaveLen;
		private byte _maxPDIChannel;    //канал с максимальным значением ЧР тока 
		private byte _maxQ02Channel;  //канал с максимальным значением кажущегося заряда 
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = GlobalConstants.MaxSpeedLimit)]
		private UInt16[] _pSpeed;
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = GlobalConstants.MaxSpeedLimit)]
		private UInt16[] _pJump;
		private UInt16 _phaseShift;       // сдвиг фаз напряжения двух измер. таров.  (0 ... 360); градусы
		private double _startRead1;
		private double _stopRead1;
		private double _startRead2;
		private double _stopRead2;
		private UInt32 _realStartTime;   //задает время старта для опроса байтов ЧР по всем запрошенным каналам в 10 усек
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = GlobalConstants.MaxFilters)]
		private stPDFilterSetup[] _filters;
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = GlobalConstants.MaxPDChannels)]
		private stChPDParameters[] _param;
		private UInt16 _defaultHFTrigger;
		private Int16 _defaultUHFTrigger;
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
		private byte[] _reserved2;

		/// <summary>
		/// Включенные каналы. Обращайтесь как к массиву. 
		/// </summary>
		public BitArray Channels
		{ get { return new BitArray(BitConverter.GetBytes(_channels)); } }
		/// <summary>
		/// Частота тока во всех запрошенных каналах, кроме тех, где был включен режим авто
		/// </summary>
		public float Frequency
		{ get { return _frequency; } set { _frequency = value; } }
		public double StartRead1
		{ get { return _startRead1; } set { _startRead1 = value;	} }
		/// <summary>
		/// Reads and writes the same field as StopRead1.
		/// </summary>
		public double StopRead11
		{ get { return _stopRead1; } set { _stopRead1 = value; } }
		public double StopRead1
		{ get { return _stopRead1; } set { _stopRead1 = value; } }
		public double StartRead2
		{ get { return _startRead2; } set { _startRead2 = value; } }
		public double StopRead2
		{ get { return _stopRead2; } set { _stopRead2 = value; } }
		/// <summary>
		/// Параметры обработки измерений ЧР группой каналов
		/// </summary>
		public stChPDParameters[] Param
		{ get { return _param; } set { _param = value; }  }
	}
	//-----------------------------------------------------------------------------
	// Общий класс для сохранения параметров измерений ЧР
	/// <summary>
	/// Общий класс для сохранения параметров измерений ЧР
	/// </summary>
	[Serializable,
StructLayout(LayoutKind.Sequential, Pack = 4)]
	public class stPDMeasurementSave
	{
		/// <summary>
		/// The three nested records are kept in this order.
		/// </summary>
		private stPulsesNumber _pulsesNumber;       //число импульсов для каждого канала
		private stPDSetupInfo _pDSetupInfo;         //параметры реги страии ЧР
		private stPDParametersCalc _pDParameters;   //параметры для обработки ЧР
		public stPulsesNumber PulsesNumber
		{ get { return _pulsesNumber; } set { _pulsesNumber = value; } }
		/// <summary>
		/// Параметры регистрации ЧР
		/// </summary>
		public stPDSetupInfo PDSetupInfo
		{ get { return _pDSetupInfo; } set { _pDSetupInfo = value; } }
		/// <summary>
		/// Параметры обработки измерений ЧР для последующего анализа
		/// </summary>
		public stPDParametersCalc PDParameters
		{ get { return _pDParameters; } set { _pDParameters = value; } }
	}

	/// <summary>
	/// Класс для сохранения и передачи данных о результатах ЧР
	/// </summary>
	[Serializable,
StructLayout(LayoutKind.Sequential, Pack = 4)]
	public class stPDMeasurementFull
	{
		private stPDMeasurementSave _pDMeasurementSave;
		/// <summary>
		/// Starts as an empty list, but the setter accepts any value, null included.
		/// </summary>
		private List<Byte> _pulses = new List<Byte>();
		private String _measDesc;

		public stPDMeasurementSave PDMeasurementSave
		{
			get { return _pDMeasurementSave; }
			set { _pDMeasurementSave = value; }
		}
		public List<Byte> Pulses
		{
			get { return _pulses; }
			set { _pulses = value; }
		}
		public String MeasDesc
		{
			get { return _measDesc; }
			set { _measDesc = value; }
		}
  }

  // Параметры регистрации ЧР каждого канала
  //-----------------------------------------------------------------------------
  /// <summary>
  /// Параметры регистрации ЧР каждого канала
  /// </summary>
  [Serializable,
StructLayout(LayoutKind.Sequential, Pack = 4)]
	public class stChannelSetupInfo
	{
		/// <summary>
		/// Field order and the 11 reserved bytes fix this record's size. Six of these records sit
		/// one after another inside stPDSetupInfo.
		/// </summary>
		private byte _on;     // Включен/выключен: 0-выкл, 1..2-вкл
		private byte _onCalibr;   // Включен/выключен для калибровки
		private float _channelSensitivity;  // Чувствительность; мВ/пКл
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 6)]
		private UInt32[] _p;  // Internal
		private byte _cHPhase;	// Фаза канала, градусы; 0, 120, 240
		private UInt16 _numSens;	// Номер используемого датчика (1 - Rog, 2 - Sens3000)
		private byte _sensorID;	// Внешний номер датчика
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 11)]
		private byte[] _reserved;

		/// <summary>
		/// Коэффициент чувствительности датчика
		/// </summary>
		public float ChannelSensitivity
		{	get { return _channelSensitivity; }	set { _channelSensitivity = value; }
		}
		public byte CHPhase
		{	get { return _cHPhase; } set { _cHPhase = value; }}
	}
	/// <summary>
	/// Настройки платы ЧР
	/// </summary>
	[Serializable,
StructLayout(LayoutKind.Sequential, Pack = 4)]
	public class stPDBoardInfo
	{
		/// <summary>
		/// Units are 0.2 dB, so a raw 50 means 10 dB and the range -400..400 spans -80..80 dB.
		/// </summary>
		private short _hftrigger;    //Линия отсечки высокой частоты (от -400 до 400); относительные единицы (0,2 дБ)
		private short _uhftrigger;   //Линия отсечки ультравысокой частоты (от -400 до 400); относительные единицы (0,2 дБ)
		private UInt32 _pDSource;             //НЕ ИСПОЛЬЗУЕТСЯ Источник сигнала для ожидания такта; []
		private UInt32 _autoNoiseOnOff;       //Авто-режим выключен/включен: 1-выкл, 3-вкл
		private UInt32 _gain;                 //Усиление ЧРчувт. канала; []
		private UInt32 _divider;              //Коэф. деления частоты; []
		private UInt32 _pDIntervalTime;       //Временной интервал измерений; мс
		private float _ratedVoltage;          //Рабочее напряжение; кВ

		/// <summary>
		/// Линия отсечки высокой частоты (от -400 до 400); относительные единицы (0,2 дБ)
		/// </summary>
		public short Hftrigger
		{
			get { return _hftrigger; }
			set { _hftrigger = value; }
		}
		/// <summary>
		/// Линия отсечки ультравысокой частоты (от -400 до 400); относительные единицы (0,2 дБ)
		/// </summary>
		public short Uhftrigger
		{
			get { return _uhftrigger; }
			set { _uhftrigger = value; }
		}
		/// <summary>
		/// Источник сигнала для ожидания такта [номер доп. канала]
		/// </summary>
		public UInt32 PDSource
		{
			get { return _pDSource; }
			set { _pDSource = value; }
		}
		/// <summary>
		/// Источник сигнала для ожидания такта [индекс]
		/// </summary>
		public UInt32 PDSource2Chan
		{
			get
			{
				// Raw codes 0 and 2 map to index 0, and 1 and 3 map to index 1. Any other code
				// also reads as 0.
				if (_pDSource == 0 || _pDSource == 2) return 0;
				if(_pDSource == 1 || _pDSource == 3)	return 1;
				return 0;
			}
			set
			{
				// Writing stores the codes 2 or 3, not 0 or 1. Any other index stores 0, which
				// reads back as index 0.
				if (value == 0) { _pDSource = 2; return; }
				if (value == 1) { _pDSource = 3; return; }
				_pDSource = 0;
			}
		}
		/// <summary>
		/// Авто-режим выключен/включен: 1-выкл, 3-вкл
		/// </summary>
		public UInt32 AutoNoiseOnOff
		{
			get
			{
				// Raw 3 is reported as 1. Any other raw value is returned as is.
				if (_autoNoiseOnOff == 3) return 1;
				else return _autoNoiseOnOff;
			}
			set
			{
				// Writing 1 stores 3. Other values are stored unchanged.
				if (value == 1) _autoNoiseOnOff = 3;
				else _autoNoiseOnOff = value;
			}
		}
		/// <summary>
		/// Авто-режим выключен/включен: false-выкл, true-вкл
		/// </summary>
		public bool AutoNoiseOnOffBool
		{
			get
			{
				// Only raw 3 counts as on. Any other code reads as off.
				if (_autoNoiseOnOff == 3) return true;
				else return false;
			}
			set
			{
				// Off is always written as 1, never as 0.
				if (value) _autoNoiseOnOff = 3;
				else _autoNoiseOnOff = 1;
			}
		}
		/// <summary>
		/// Усиление ЧР чувт. канала;
		/// </summary>
		public UInt32 Gain
		{
			get { return _gain; }
			set { _gain = value; }
		}
		/// <summary>
		/// Коэф.  делителя
		/// </summary>
		public UInt32 Divider
		{
			get { return _divider; }
			set { _divider = value; }
		}
		/// <summary>
		/// Временной интервал измерений; в мс +1
		/// </summary>
		public UInt32 PDIntervalTime
		{
			// The record keeps the interval plus one, so setting 100 ms stores 101. A raw 0 wraps
			// to 4294967295 on read unless overflow checking is enabled.
			get { return _pDIntervalTime - 1; }
			set { _pDIntervalTime = value + 1; }
		}
		/// <summary>
		/// Рабочее напряжение опредляется по введенным пользователем значениям
		/// </summary>
		public float RatedVoltage
		{
			get { return _ratedVoltage; }
			set { _ratedVoltage = value; }
		}
	}
	/// <summary>
	/// Настройки регистрации ЧР
	/// </summary>
	[Serializable,
StructLayout(LayoutKind.Sequential, Pack = 4)]
	public class stPDSetupInfo
	{
		/// <summary>
		/// The six channel records, the filters, both board records and the 64 reserved bytes
		/// follow in this order. Reordering them changes the record.
		/// </summary>
		private byte _saveMode;               // External
		private UInt16 _readingSinPeriods;    // Регистрация в макс периодах; '-'
		private UInt16 _phShift;              // Фазовый сдвиг, градусы
		private byte _enabledBoards;          // Включенные ПД платы
		private byte _pDMaxWidth;             // Внутренний параметр
		private byte _thirtyPercentsLevel;	  // Внутренний параметр
		private byte _tenPercentsLevel;       // Внутренний параметр
		private stChannelSetupInfo _channel1Info;   // Настройки канала 1
		private stChannelSetupInfo _channel2Info;	  // Настройки канала 2
		private stChannelSetupInfo _channel3Info;	  // Настройки канала 3
		private stChannelSetupInfo _channel4Info;		// Настройки канала 4
		private stChannelSetupInfo _channel5Info;		// Настройки канала 5
		private stChannelSetupInfo _channel6Info;		// Настройки канала 6
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
		private UInt16[] _pSpeed;   // External
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
		private UInt16[] _pJump;    // External
		private byte _syncType;               // Тип синхронизации: 0-внутренний, 1..2-внешний
		private float _internalSyncFrequency; // Внутренний параметр
		private float _pulsesAmpl;						// Амплитуда контрольных импульсов, мВ
		private float _pulsesFreq;						// Частота контрольных импульсов, Гц
		private UInt16 _calcPDLimit;					// Порог на уровне сигнала, вызванного ЧР (от -2000 до 2000); мВ
		private UInt16 _noise_mV;							// T20-уровень помех, вызванных ЧР, мВ
		private UInt32 _signalPoints;                 // Internal
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
		private stPDFilterSetup[] _filters;
		private stParamDiagFiltr _filtrInfo;  // Internal
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
		private UInt16[] _pDNoisePulses;      // Контрольные импульсы: [08] = 0C02; [09] = 23AB
		private stPDBoardInfo _boardInfo1;
		private stPDBoardInfo _boardInfo2;
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
		private byte[] _reserved;

		/// <summary>
		/// Регистрация ЧР в макс периодах ( 0 - 20 мс, 1 - 40 мс, 2 - 60 мс)
		/// </summary>
		public ushort ReadingSinPeriods
		{	get { return _readingSinPeriods; }	set { _readingSinPeriods = value; }
		}
		/// <summary>
		/// Фазовый сдвиг, градусы
		/// </summary>
		public UInt16 PhShift
		{
			get { return _phShift; }
			set
			{
				// Values above 360 are ignored without error, and the previous shift is kept.
				if(value <= 360)_phShift = value;
			}
		}
		/// <summary>
		/// Вкл/Выкл канала 1 платы ЧР [True/False True-вкл, False-откл]
		/// </summary>
		public bool Ch13En
		{
			get
			{
				// Reads bit 0 of _enabledBoards.
				if ((_enabledBoards & 1) != 0) return true;
				else return false;
			}
			set
			{
				// Clearing with 0xFE leaves the other bits untouched.
				if (value) _enabledBoards |= 1;
				else _enabledBoards &= 0xFE;
			}
		}
		/// <summary>
		/// Вкл/Выкл канала 2 платы ЧР [True/False True-вкл, False-откл]
		/// </summary>
		public bool Ch46En
		{
			get
			{
				// Reads bit 1. Clearing with 0xFD leaves bit 0 untouched.
				if ((_enabledBoards & 2) != 0) return true;
				else return false;
			}
			set
			{
				if (value) _enabledBoards |= 2;
				else _enabledBoards &= 0xFD;
			}
		}
		public stChannelSetupInfo Channel1Info
		{
			get { return _channel1Info; }
			set { _channel1Info = value; }
		}
		public stChannelSetupInfo Channel2Info
		{
			get { return _channel2Info; }
			set { _channel2Info = value; }
		}
		public stChannelSetupInfo Channel3Info
		{
			get { return _channel3Info; }
			set { _channel3Info = value; }
		}
		public stChannelSetupInfo Channel4Info
		{
			get { return _channel4Info; }
			set { _channel4Info = value; }
		}
		public stChannelSetupInfo Channel5Info
		{
			get { return _channel5Info; }
			set { _channel5Info = value; }
		}
		public stChannelSetupInfo Channel6Info
		{
			get { return _channel6Info; }
			set { _channel6Info = value; }
		}
		/// <summary>
		/// Тип синхронизации: 0-внутренний, 1..2-внешний
		/// </summary>
		public byte SyncType
		{
			get { return _syncType; }
			set
			{
				// Values of 3 and above are ignored, and the previous type is kept.
				if(value<3) _syncType = value;
			}
		}
		public stPDBoardInfo BoardInfo1
		{
			get { return _boardInfo1; }
			set { _boardInfo1 = value; }
		}
		public stPDBoardInfo BoardInfo2
		{
			get { return _boardInfo2; }
			set { _boardInfo2 = value; }
		}
	}
	[Serializable,
StructLayout(LayoutKind.Sequential, Pack = 4)]
	public struct stParametersRegistration
	{
		/// <summary>
		/// Sequential, 4-byte packed layout. The fixed three-element arrays hold phases A, B and C
		/// in index order.
		/// </summary>
		private UInt16 _measurementType;    // Тип измерения: 0-ElPar, 1-DIelParTrans, 2-DIelParStandartCap, 3-DIelParStandartRes, 4-DIelParRelativeSch
		private Int32 _voltDivInputCoef;    // Коэф передачи измерительного трансформатора напряжения, числитель
		private Int32 _voltDivOutputCoef;   // Коэф передачи измерительного трансформатора напряжения, знаменателя
		private Int32 _currDivInputCoef;    // Коэф передачи измерительного трансформатора тока, числитель
		private Int32 _currDivOutputCoef;   // Коэф передачи измерительного трансформатора тока, знаменатель
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
		private Single[] _currSens;      // Коэф чувствительности датчика тока; А / В
		private Single _standartCapacity;	// Коэф образцовой ёмкости; Ф
		private Single _standartResistor; // Коэф образцового сопротивления; Ом
		private Single _ratedVoltage;     // Uн Рабочее напряжение; В
		private Single _phaseShift;       // Фаза; град
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
		private Single[] _tg;             // tg Тангенс; мл. ед.
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
		private Single[] _c;              // C Емкость ввода; Ф
		private byte _phases;         // Фазы: бит 0 - А, бит 1 - В, бит 2 - С
		private byte _objectPhase;    // Фаза образцового элемента: бит 0 - А, бит 1 - В, бит 2 - С
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
		private byte[] _tmp;
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
		private Single[] _sensorCapacity; // Ёмкость датчика напряжения; Ф
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
		private Single[] _voltageTransShift;
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
		private Single[] _c3;             // Ёмкость на входе датчика напряжения; Ф
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 90)]
		private byte[] _reserved;

		/// <summary>
		/// This block follows the 90 reserved bytes. It is the last part of the record, so any
		/// field inserted above it moves it.
		/// </summary>
		private stPDCalibrationParameters CalibrationParameters;

		[DisplayName("Тип измерения")]
		[Category("Общие пераметры регистрации")]
		[Description("0-ElPar, 1-DIelParTrans, 2-DIelParStandartCap, 3-DIelParStandartRes, 4-DIelParRelativeSch")]
		public UInt16 MeasurementType
		{
			get { return _measurementType; }
			set { _measurementType = value; }
		}
		[DisplayName("Коэф. передачи изм. тр-ра напр.")]
		[Category("Общие пераметры регистрации")]
		[Description("Числитель")]
		public Int32 VoltDivInputCoef
		{
			get { return _voltDivInputCoef; }
			set { _voltDivInputCoef = value; }
		}
		[DisplayName("Коэф. передачи изм. тр-ра напр.")]
		[Category("Общие пераметры регистрации")]
		[Description("Знаменатель")]
		public Int32 VoltDivOutputCoef
		{
			get { return _voltDivOutputCoef; }
			set { _voltDivOutputCoef = value; }
		}
		[DisplayName("Коэф. передачи изм. тр-ра тока")]
		[Category("Общие пераметры регистрации")]
		[Description("Числитель")]
		public Int32 CurrDivInputCoef
		{
			get { return _currDivInputCoef; }
			set { _currDivInputCoef = value; }
		}
		[DisplayName("Коэф. передачи изм. тр-ра тока")]
		[Category("Общие пераметры регистрации")]
		[Description("Знаменатель")]
		public Int32 CurrDivOutputCoef
		{
			get { return _currDivOutputCoef; }
			set { _currDivOutputCoef = value; }
		}
		public Single CurrSensmA_A
		{
			// The stored value is in base units and this view multiplies by 1000, so a stored
			// 0.005 reads as 5. The division on write runs in double, then the result is cast to
			// float.
			get { return (Single)(_currSens[0]*1000.0); }
			set { _currSens[0] = (Single)(value/1000.0); }
		}
		public Single CurrSensmA_B
		{
			get { return (Single)(_currSens[1] * 1000.0); }
			set { _currSens[1] = (Single)(value / 1000.0); }
		}
		public Single CurrSensmA_C
		{
			get { return (Single)(_currSens[2] * 1000.0); }
			set { _currSens[2] = (Single)(value / 1000.0); }
		}
		[DisplayName("Коэф. чувствительности датчика тока")]
		[Category("Фаза А")]
		[Description("мВ/А")]
		public Single CurrSensA
		{
			// Returns the stored value without the ×1000 scaling of CurrSensmA_A. Both properties
			// write the same element.
			get { return _currSens[0]; }
			set { _currSens[0] = value; }
		}
		[DisplayName("Коэф. чувствительности датчика тока")]
		[Category("Фаза В")]
		[Description("мВ/А")]
		public Single CurrSensB
		{
			get { return _currSens[1]; }
			set { _currSens[1] = value; }
		}
		[DisplayName("Коэф. чувствительности датчика тока")]
		[Category("Фаза С")]
		[Description("мВ/А")]
		public Single CurrSensC
		{
			get { return _currSens[2]; }
			set { _currSens[2] = value; }
		}
		[DisplayName("Образцовая ёмкость")]
		[Category("Общие пераметры регистрации")]
		[Description("пФ")]
		public Single StandartCapacity
		{
			get { return _standartCapacity; }
			set { _standartCapacity = value; }
		}
		public Single StandartCapacitypF
		{
			// Stored in farads, so 100 pF is kept as 1e-10. StandartCapacity exposes the same
			// field in farads.
			get { return _standartCapacity*1e12f; }
			set { _standartCapacity = value / 1e12f; }
		}
		[DisplayName("Образцовое сопротивление")]
		[Category("Общие пераметры регистрации")]
		[Description("Ом")]
		public Single StandartResistor
		{
			get { return _standartResistor; }
			set { _standartResistor = value; }
		}
		[DisplayName("Рабочее напряжение")]
		[Category("Общие пераметры регистрации")]
		[Description("КВ")]
		public Single RatedVoltageKV
		{
			// Stored in volts, so 110 kV is kept as 110000. RatedVoltage exposes the same field in
			// volts.
			get { return _ratedVoltage / 1000.0f; }
			set { _ratedVoltage = value * 1000.0f; }
		}
		public Single RatedVoltage
		{
			get { return _ratedVoltage; }
			set { _ratedVoltage = value; }
		}
		[DisplayName("Тангенсы вводов")]
		[Category("Общие пераметры регистрации")]
		[Description("%")]
		public Single[] Tg
		{
			// Returns the array itself. Element changes go straight into this record, and struct
			// copies share the array.
			get {	return _tg;	}
			set {	_tg = value; }
		}
		/// <summary>
		/// Like Tg, this returns the shared array. Values are in farads, and CpF_A..C scale them by
		/// 1e12.
		/// </summary>
		public Single[] C
		{
			get { return _c; }
			set { _c = value; }
		}
		public Single CpF_A
		{
			// For example, a stored 1e-9 F reads as 1000 pF.
			get { return (Single)(_c[0] * 1e12); }
			set { _c[0] = (Single)(value / 1e12); }
		}
		public Single CpF_B
		{
			get { return (Single)(_c[1] * 1e12); }
			set { _c[1] = (Single)(value / 1e12); }
		}
		public Single CpF_C
		{
			get { return (Single)(_c[2] * 1e12); }
			set { _c[2] = (Single)(value / 1e12); }
		}
		[DisplayName("Вкл/Выкл")]
		[Category("Фаза А")]
		[Description("")]
		public bool PhaseAEn
		{
			get {
				// In _phases, bit 0 is phase A, bit 1 is B and bit 2 is C. Each setter changes
				// only its own bit.
				if ((_phases & 1) == 0) return false;
				else return true;
			}
			set
			{
				if (value) _phases |= 1;
				else _phases &= 0xFE;
			}
		}
		[DisplayName("Вкл/Выкл")]
		[Category("Фаза В")]
		[Description("")]
		public bool PhaseBEn
		{
			get {
				if ((_phases & 2) == 0) return false;
				else return true;
			}
			set
			{
				if (value) _phases |= 2;
				else _phases &= 0xFD;
			}
		}
		[DisplayName("Вкл/Выкл")]
		[Category("Фаза С")]
		[Description("")]
		public bool PhaseCEn
		{
			get {
				if ((_phases & 4) == 0) return false;
				else return true;
			}
			set
			{
				if (value) _phases |= 4;
				else _phases &= 0xFB;
			}
		}
		public bool[] ObjPhaseEn
		{
			get {
				// Returns eight flags, bit 0 first, so index 0 is phase A. Bits 3 to 7 are
				// included too.
				BitArray bit = new BitArray(new byte[]{_objectPhase});
				return bit.Cast<bool>().ToArray();
			}
		}
		[DisplayName("Образцовый элемент")]
		[Category("Фаза А")]
		[Description("")]
		public bool ObjPhaseAEn
		{
			get {
				if ((_objectPhase & 1) == 0) return false;
				else return true;
			}
			set
			{
				if (value) _objectPhase |= 1;
				else _objectPhase &= 0xFE;
			}
		}
		[DisplayName("Образцовый элемент")]
		[Category("Фаза В")]
		[Description("")]
		public bool ObjPhaseBEn
		{
			get {
				if ((_objectPhase & 2) == 0) return false;
				else return true;
			}
			set
			{
				if (value) _objectPhase |= 2;
				else _objectPhase &= 0xFD;
			}
		}
		[DisplayName("Образцовый элемент")]
		[Category("Фаза С")]
		[Description("")]
		public bool ObjPhaseCEn
		{
			get {
				if ((_objectPhase & 4) == 0) return false;
				else return true;
			}
			set
			{
				if (value) _objectPhase |= 4;
				else _objectPhase &= 0xFB;
			}
		}
		public byte ObjPhaseCB
		{
			get
			{
				// Only a single set bit maps to an index. Zero or several set bits read as 3.
				if (_objectPhase == 1) return 0;
				if (_objectPhase == 2) return 1;
				if (_objectPhase == 4) return 2;
				return 3;
			}
			set
			{
				// Writing 0 or 1 selects A or B. Any other value, 3 included, selects phase C.
				// Every write clears the other bits.
				if (value == 0) { _objectPhase = 1; return; }
				if (value == 1) { _objectPhase = 2; return; }
				_objectPhase = 4;
			}
		}
		public Single[] SensorCapacity
		{
			get { return _sensorCapacity; }
			set { _sensorCapacity = value; }
		}
		public Single SensorCapacity_mkF_A
		{
			// Stored in farads, so 2.2 µF is kept as 2.2e-6.
			get { return _sensorCapacity[0] * 1e6f; }
			set { _sensorCapacity[0] = (Single)(value / 1e6); }
		}
		public Single SensorCapacity_mkF_B
		{
			get { return _sensorCapacity[1] * 1e6f; }
			set { _sensorCapacity[1] = (Single)(value / 1e6); }
		}
		public Single SensorCapacity_mkF_C
		{
			get { return _sensorCapacity[2] * 1e6f; }
			set { _sensorCapacity[2] = (Single)(value / 1e6); }
		}
		public Single[] VoltageTransShift
		{
			get { return _voltageTransShift; }
			set { _voltageTransShift = value; }
		}
		public Single VoltageTransShift_A
		{
			get { return _voltageTransShift[0]; }
			set { _voltageTransShift[0] = value; }
		}
		public Single VoltageTransShift_B
		{
			get { return _voltageTransShift[1]; }
			set { _voltageTransShift[1] = value; }
		}
		public Single VoltageTransShift_C
		{
			get { return _voltageTransShift[2]; }
			set { _voltageTransShift[2] = value; }
		}
		public Single[] C3
		{
			get { return _c3; }
			set { _c3 = value; }
		}
		public Single C3_pF_A
		{
			// Stored in farads, so 47 pF is kept as 4.7e-11.
			get { return _c3[0] * 1e12f; }
			set { _c3[0] = (Single)(value / 1e12); }
		}
		public Single C3_pF_B
		{
			get { return _c3[1] * 1e12f; }
			set { _c3[1] = (Single)(value / 1e12); }
		}
		public Single C3_pF_C
		{
			get { return _c3[2] * 1e12f; }
			set { _c3[2] = (Single)(value / 1e12); }
		}
	}
	/// <summary>
	/// Описание директории в файле
	/// </summary>
	[Serializable,
StructLayout(LayoutKind.Sequential, Pack = 4)]
	public struct TDir
	{ 
		/// <summary>
		/// A 4-byte number followed by a 32-byte name field.
		/// </summary>
		private UInt32 _num;
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
		private byte[] _name;

		public UInt32 Num { get { return _num; } set { _num = value; } }
		public String Name
		{
			get
			{
				// The name ends at the first zero byte, or uses all 32 bytes if there is none.
				// Decoding uses Encoding.Default, which depends on the runtime. A null array
				// throws.
				int Len = 0; for (; Len < _name.Length; Len++) if (_name[Len] == 0) break;
				return Encoding.Default.GetString(_name, 0, Len);
			}
		}
	};
	/// <summary>
	/// Описание файла с измерениями
	/// </summary>
	[Serializable,
StructLayout(LayoutKind.Sequential, Pack = 4)]
	public struct TMeas
	{
		private UInt32 _num;
		private UInt32 _dateTime;
		private stParametersRegistration _regParameters;
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
		private byte[] _reserv;

		public UInt32 Num { get { return _num; } set { _num = value; } }
		public UInt32 DateTime { get { return _dateTime; } set { _dateTime = value; } }
		public static System.DateTime ToDateTime(UInt32 time)
		{	return new System.DateTime(1999, 12, 31, 0, 0, 0, DateTimeKind.Utc).Add(TimeSpan.FromSeconds(time));	}
		public System.DateTime Time
		{	get {	return ToDateTime(_dateTime);	}	}
		public stParametersRegistration RegParameters { get { return _regParameters; } set { _regParameters = value; } }
	};
	/// <summary>
	/// Описание заголовка файла
	/// </summary>
	[Serializable,
StructLayout(LayoutKind.Sequential, Pack = 4)]
	public struct THdr { private byte _ID; 
		/// <summary>
		/// _ID, _parent, four directory records, the measurement and the CRC appear in this order.
		/// Only Dir and Meas are exposed.
		/// </summary>
		private Int32 _parent; 
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
		private TDir[] _dir; 
		private TMeas _meas; 
		private UInt16 _cRC; 
		public TDir[] Dir { get { return _dir; } set { _dir = value; } }
		public TMeas Meas { get { return _meas; } set { _meas = value; } }
	};
	/// <summary>
	/// Комплексный заголовок, в котором содержится заголовок файла, параметры регистрации и результаты анализа
	/// </summary>
	[Serializable,
StructLayout(LayoutKind.Sequential, Pack = 4)]
	public class ComplexHeader
	{	public THdr Header;
		/// <summary>
		/// These are public fields, not properties. Pd and Results are references and stay null
		/// until assigned.
		/// </summary>
		public stPDMeasurementSave Pd;
		public stResultParameters Results;
	}
}
