using System;
using System.Runtime.InteropServices;

namespace JalvaRel.Data.OVMV2
{
    /// <summary>
    /// Each 16-bit field placed before a Single gets 2 pad bytes. FromChannel pads to 4 and Q02
    /// pads to 12.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Pack = 4)]
    public struct stChPDParameters
    {							// Параметры каналов для измерений схем ЧР
        /// <summary>
        /// 0 means the first connector and 1 means the second.
        /// </summary>
        public UInt16 FromChannel;					// Каким образом включен канал 00h - берет с 1-ого разъема, 01 - со 2-ого разъема
        public Single ChannelSensitivity;			// Чувствительность канала
        public UInt16 Q02;							// Кажущийся заряд усредненный (единицы АЦП)
        public Single Q02mV;						// Кажущийся заряд усредненный (mV)
        public Single Q02Plus;						// Кажущийся заряд усредненный по положительной полярности
        public Single Q02Minus;						// Кажущийся заряд усредненный по отрицательной полярности
        public UInt32 PDI;							// Критерий частичных разрядов
        public UInt32 PDIPlus;						// Критерий частичных разрядов по положительной полярности
        public UInt32 PDIMinus;						// Критерий частичных разрядов по отрицательной полярности
        public UInt32 SumPDAmpl;					// Сумма к.з.
        public UInt32 SumPDPlus;						// Сумма к.з. по положительной полярности
        public UInt32 SumPDMinus;					// Сумма к.з. по отрицательной полярности
        public UInt16 PDI_t;							// Температурный коэффициент критерия частичных разрядов
        public UInt16 PDI_j;							// Ежесуточный прирост критерия частичных разрядов
        public UInt16 Q02_t;							// Температурный коэффициент кажущегося заряда
        public UInt16 Q02_j;							// Ежесуточный прирост кажущегося заряда
        /// <summary>
        /// State and AlarmStatus are adjacent 16-bit fields. P starts 4-aligned after them.
        /// </summary>
        public UInt16 State;							// Состояние канала
        public UInt16 AlarmStatus;					// Состояние тревоги
        /// <summary>
        /// Exactly 6 thresholds are needed when marshalling.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 6)]
        public UInt32[] P;							// Порог частичных разрядов для этого сеанса измерения
        public UInt16 NumberOfPeriods;				// Количество периодов для набора статистики
        /// <summary>
        /// This field is 16-bit here, unlike the byte-sized eCHPhase in IDR.
        /// </summary>
        public UInt16 CHPhase;						// Фаза сети для канала
        public Single RatedVoltage;					// Номинальное напряжение
        public UInt16 Coeff;							// Коэффициент
        public UInt16 PDSource;						// Источник подачи внешнего сигнала
        public UInt16 dBBase;						// Коэффициент перевода из относительных величин в dBV.
        public UInt16 HFTrigger;						// Порог срабатывания сетевого фронта на ВЧ
        public UInt16 UHFTrigger;					// Порог срабатывания сетевого фронта на СВЧ
        /// <summary>
        /// A filler field that keeps Energy 4-aligned after the five preceding 16-bit fields.
        /// </summary>
        public UInt16 Empty;							// Для точек не кратных 32-ем
        public Single Energy;						// Энергия. 
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
        public Byte[] Reserved;					    // Резерв
    }
}
