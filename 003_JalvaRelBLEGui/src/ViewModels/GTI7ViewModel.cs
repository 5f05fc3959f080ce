/*
 * View model that drives a GTI7 device by writing two-byte commands to one GATT characteristic:
 * voltage, frequency, and run or stop. SetDefaults seeds state, voltage, frequency and battery
 * from the device's values at addresses 0 to 3. Voltage changes are debounced by a 200 ms timer
 * that posts SetVoltage to the main thread. Frequency and on/off changes are sent at once. Every
 * command passes through Operation(byte[]), which connects the controller lazily and drops a
 * command if another one is still running. After a voltage or frequency command, ResetState
 * resends run or stop to match IsOn.
 */
using JalvaRel.BLE.Mapping;
using Plugin.Firmware;
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Timers;

namespace JalvaRel.BLE.Gui.ViewModels
{
    public class GTI7ViewModel : BaseViewModel
    {

        /// <summary>
        /// Command codes 1 to 4 are sent alone, while the voltage and frequency codes leave the low
        /// byte free for the value that Operation ORs in.
        /// </summary>
        public const ushort GTI7_Command_HighVoltage = 0x0001;
        public const ushort GTI7_Command_Stop = 0x0002;
        public const ushort GTI7_Command_Off = 0x0003;
        public const ushort GTI7_Command_Idle = 0x0004;
        public const ushort GTI7_Command_Voltage = 0x0600;
        public const ushort GTI7_Command_Freq = 0x0500;


        /// <summary>
        /// Service and characteristic identifiers that every CustomCommand call writes to.
        /// </summary>
        public const string SERVICE = "32E67E4E-054D-4527-8790-28AC2E500000";
        public const string CHAR = "346F756F-D837-4622-B687-E7A0D1F60002";

        /// <summary>
        /// Таймер переключения напряжений
        /// </summary>
        private Timer _timer = new Timer(200);

        #region Операции

        public bool CanWrite { get; set; } = true;

        public OperationToken Token { get; } = new OperationToken();

        #endregion


        #region Значения


        /// <summary>
        /// Frequency choices. All of them fit in the byte that Operation ORs into the command.
        /// </summary>
        public int[] Freqs { get; } = new int[] { 50, 51, 60, 61 };

        /// <summary>
        /// These start-up defaults stay in place only if SetDefaults fails before it overwrites
        /// them.
        /// </summary>
        private int _voltage = 250;

        private int _freq = 50;

        private double _battery = 100; // Значение батареи 0 - 100%


        #endregion

        /// <summary>
        /// Время последней операции
        /// </summary>
        public DateTime LastOperationTime { get; private set; } = DateTime.MinValue;

        /// <summary>
        /// SetDefaults runs before Connection is built. Connection carries the device type and
        /// address to the controller on every connect and command.
        /// </summary>
        public GTI7ViewModel(BleDevice device, AsyncErrorHandler errorHandler)
        {
            Device = device;

            SetDefaults();

            Connection = new DeviceConnectionInfo()
            {
                DeviceId = Device.Type,
                Connection = Device.Address.Address
            };

            ErrorHandler = errorHandler;
            _timer.Elapsed += _timer_Elapsed;
        }

        /// <summary>
        /// Stopping here makes the timer fire once per burst of changes. Elapsed comes on a pool
        /// thread, so the send is marshalled to the main thread.
        /// </summary>
        private void _timer_Elapsed(object sender, ElapsedEventArgs e)
        {
            _timer.Stop();
            Xamarin.Forms.Device.BeginInvokeOnMainThread(SetVoltage);
        }


        /// <summary>
        /// Because this is async void, failures cannot reach a caller and are routed to
        /// ErrorHandler instead.
        /// </summary>
        private async void SetVoltage()
        {
            try
            {

                await Operation(GTI7_Command_Voltage, (byte)_voltage);
                await ResetState();
            }
            catch (Exception ex)
            {
                await ErrorHandler?.Invoke(ex);
            }
        }

        public async Task SetVoltageValue(int value)
        {
            // Clamped to 0..205, so 300 becomes 205 and -5 becomes 0, and the byte cast below is
            // exact. Unlike the Voltage setter, this path sends at once without the timer.
            _voltage = Math.Min(205, Math.Max(0, value));
            OnPropertyChanged(nameof(Voltage));
            await Operation(GTI7_Command_Voltage, (byte)_voltage);
            await ResetState();
        }



        public AsyncErrorHandler ErrorHandler { get; }

        public DeviceConnectionInfo Connection { get; }

        public BleDevice Device { get; }

        public IVPenControl Controller { get; private set; }

        /// <summary>
        /// The controller is created once and reused. After a fresh connect, the BLE service is
        /// stopped, and a connect that still fails ends in an exception.
        /// </summary>
        async Task CreateController()
        {
            if (Controller == null)
                Controller = VPenControlManager.GetController();

            if (!Controller.IsConnected)
            {
                await Controller.ConnectAsync(Connection, Token);
                await Task.Run(() => BleService.Instance.Stop(500));
            }

            if (!Controller.IsConnected)
                throw new Exception("GATT connection error!");
        }



        /// <summary>
        /// Errors from disconnect are swallowed. Controller is cleared in every case, so the next
        /// Operation gets a new controller and reconnects.
        /// </summary>
        public async Task DisposeController()
        {
            if (Controller == null)
                return;

            try
            {
                await Controller.Disconnect();
                Controller.Dispose();
            }
            catch
            {

            }
            finally
            {
                Controller = null;
            }
        }




        private void SetDefaults()
        {
            try
            {
                // Addresses map as 0 = state, 1 = voltage, 2 = frequency, 3 = battery. If a value
                // is missing, the null access throws, fields set before it keep their new values
                // and the rest keep their defaults.
                var stateValue = Device.Values.FirstOrDefault(v => v.SourceSignal.Address == 0);
                var voltageValue = Device.Values.FirstOrDefault(v => v.SourceSignal.Address == 1);
                var freqValue = Device.Values.FirstOrDefault(v => v.SourceSignal.Address == 2);
                var batteryValue = Device.Values.FirstOrDefault(v => v.SourceSignal.Address == 3);

                _voltage = Convert.ToInt32(voltageValue.Value);
                _freq = Convert.ToInt32(freqValue.Value);
                _state = Convert.ToUInt16(stateValue.Value);
                // Battery is clamped to 0..100, so a reading of 120 shows as 100.
                _battery = Math.Max(0, Math.Min(batteryValue.Value, 100));
                // State 2 means on, the same value that ResetState writes when switching on.
                _isOn = _state == 2;
            }
            catch
            {

            }
        }

        public void SyncNewValues(BleDeviceValuesChangedEventArgs e)
        {

        }




        #region Текущее напряжения
        public int Voltage
        {
            get => _voltage;
            set
            {
                if (_voltage == value)
                    return;

                _voltage = value;
                OnPropertyChanged(nameof(Voltage));

                // Restarting the timer on each change means only the last value is sent, after 200
                // ms without further changes.
                _timer.Stop();
                _timer.Start();
            }
        }



        #endregion

        #region Частота

        public int Freq
        {
            get => _freq;
            set
            {
                if (_freq == value)
                    return;
                _freq = value;
                // SetFreq is async void: it starts the send and returns at its first await, before
                // PropertyChanged is raised.
                SetFreq();
                OnPropertyChanged(nameof(Freq));
            }
        }


        #endregion

        #region Заряд батареи
        public double Battery
        {
            get => _battery;
            set
            {
                if (_battery == value)
                    return;
                _battery = value;
                OnPropertyChanged(nameof(Battery));
            }
        }


        #endregion


        #region Состояние устройства

        ushort _state;

        /// <summary>
        /// Состояние устройства
        /// </summary>
        public ushort State
        {
            get => _state;
            set
            {
                if (_state == value)
                    return;

                _state = value;
                OnPropertyChanged(nameof(State));
            }

        }



        #endregion


        #region Состояние кнопки

        bool _isOn;


        public bool IsOn
        {
            get => _isOn;
            set
            {
                // There is no equality guard, so assigning the same value still resends the run or
                // stop command.
                _isOn = value;
                OnPropertyChanged(nameof(IsOn));
                OnPropertyChanged(nameof(IsOff));
                SetState();
            }
        }

        public bool IsOff => !IsOn;

        #endregion

        #region Установка значений 


        private async void SetFreq()
        {
            try
            {
                await Operation(GTI7_Command_Freq, (byte)_freq);
                // Waits 75 ms after the frequency command before sending run or stop.
                await ResetState(75);
            }
            catch (Exception ex)
            {
                await ErrorHandler?.Invoke(ex);
            }
        }


        private async void SetState()
        {
            try
            {
                await ResetState();
            }
            catch (Exception ex)
            {
                await ErrorHandler?.Invoke(ex);
            }
        }


        private async Task ResetState(int pause = 0)
        {
            if (pause > 0)
                await Task.Delay(pause);

            // The same run or stop command follows every voltage and frequency change, and State
            // is then set to 2 (on) or 1 (off).
            if (_isOn)
                await Operation(GTI7_Command_HighVoltage);
            else
                await Operation(GTI7_Command_Stop);

            State = (ushort)(_isOn ? 2 : 1);
        }

        /// <summary>
        /// Концтрольная команда
        /// </summary>
        /// <param name="payload"></param>
        /// <returns></returns>
        public async Task Operation(ushort command, byte value = default)
        {
            // The command and value share one 16-bit word: 0x0600 | 200 = 0x06C8, which on a
            // little-endian machine goes out as bytes C8 06.
            var payload = BitConverter.GetBytes((ushort)(command | value));
            await Operation(payload);
        }

        public bool IsOperation { get; private set; }

        /// <summary>
        /// Кнаднда управления
        /// </summary>
        /// <param name="payload"></param>
        /// <returns></returns>
        public async Task Operation(byte[] payload)
        {
            try
            {
                // A command issued while another is running is dropped, not queued.
                if (IsOperation)
                    return;

                // Stopping the timer cancels any pending debounced voltage send.
                _timer.Stop();
                IsOperation = true;
                IsBusy = true;
                LastOperationTime = DateTime.Now;
                await CreateController();
                Controller?.CustomCommand(Connection, SERVICE, CHAR, payload);
            }
            finally
            {
                // The flags are cleared even when connecting throws. The exception still reaches
                // the caller, but later commands are not blocked.
                IsBusy = false;
                IsOperation = false;
            }
        }
        #endregion
    }
}
