using System;
using JalvaRel.Data;
using JalvaRel.IO.F73;
using Modbus.Device;
using System.Threading.Tasks;

namespace JalvaRel.IO.F73
{
    /// <summary>
    /// Extends IDisposable, and IsDisposed exposes that state to callers holding a reference.
    /// </summary>
    public interface IMonitoringDataReader : IDisposable
    {
        event MonitorDataObtainedEventHandler NewDataObtained;

        /// <summary>
        /// Shares its handler type with NewDataObtained, so one handler method can serve both
        /// events.
        /// </summary>
        event MonitorDataObtainedEventHandler NewTdr;

        /// <summary>
        /// DeviceError and Error use different delegate types, so subscribers for each need
        /// matching signatures.
        /// </summary>
        event ReaderErrorEventHandler DeviceError;

        event ReaderExceptionEventHandler Error;

        event EventHandler Started;

        bool AllowStream { get; set; }

        Func<ModbusMaster, object> BatteryCallback { get; set; }

        GetMasterCallback Callback { get; set; }

        /// <summary>
        /// Номер выбранного канала считываемого сигнала. После смены удаленного устройства необходимо выполнить
        /// соответствующие проверки на наличие канала
        /// </summary>
        int SelectedChannel { get; set; }

        /// <summary>
        /// Возвращает. или задает канал, который будет обрабатываться
        /// </summary>
        int? ChanelToRead { get; set; }

        /// <summary>
        /// Возвращает или задает таблицу параметров частот
        /// </summary>
        FrequencyTable FrequencyTable { get; set; }

        /// <summary>
        /// Возвращает или задает настройки цифрового фильтра
        /// </summary>
        FrequencyFilter FrequencyFilter { get; set; }

        ushort? ErrorRegister { get; set; }

        IMonitoringDataReaderGain Gain { get; }

        TdrControl TdrControl { get; }

        /// <summary>
        /// Возвращает значения фильтрации. Null - не опрошен
        /// </summary>
        bool? IsFiltered { get; set; }

        ModbusMaster Master { get; }

        /// <summary>
        /// Количество отсчетов при увеличении размера оцифровки при считывании TDR
        /// </summary>
        int UpsampleTdr { get; set; }

        byte SlaveAddress { get; set; }

        /// <summary>
        /// Takes no master or address, unlike the members of IMonitoringDataReaderGain. The result
        /// may also be Pending or Undefined, not only a real gain.
        /// </summary>
        PDGain GetGain();

        PDGain SetGain(PDGain gain);

        Task EnsureChannelEnabled(int channel);

        bool Start();

        bool Stop();

        object Tag { get; set; }

        bool IsDisposed { get; }


    }
}
