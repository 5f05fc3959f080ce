/*
 * Polls a Modbus monitoring device on a background thread and raises events with each decoded
 * frame. Start sends the ASCII command SINGLE 2; and waits for the status register to read 2, then
 * runs Loop, which repeats TryRead and TryReadErrors and sleeps ReadInterval. TryRead has Tools
 * build a descriptor, may upsample its TDR trace, and passes it to NewDataObtained on the thread
 * pool and to NewTdr inline. _lock serialises Modbus exchanges. _isDisposed is both the disposed
 * flag and the loop's stop signal, so Stop and Dispose both end polling through it.
 */
#nullable disable
using System;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using JalvaRel.Data;
using JalvaRel.Data.TDM;
using JalvaRel.IO.Core;
using JalvaRel.IO.Readers;
using Modbus.Device;
using Modbus.Message;

namespace JalvaRel.IO.F73
{
    public class DefaultMonitoringDataReader
         : IMonitoringDataReader
    {
        #region Fields

        /// <summary>
        /// Set by Stop, TryStop, Dispose and a Start that throws, and cleared only by a successful
        /// Start. Loop checks it between steps.
        /// </summary>
        protected bool _isDisposed;
        /// <summary>
        /// Monitor locks are re-entrant, so TryStop can hold this lock while Stop and SendStop take
        /// it again on the same thread.
        /// </summary>
        protected readonly object _lock = new object();
        /// <summary>
        /// Frames with no ready channel are forwarded at most once every 2.5 seconds.
        /// </summary>
        private const float EMPTYFARMEINTERVAL = 2500f / 1000f;

        private GetMasterCallback _callback;
        private bool? _isFiltered;
        /// <summary>
        /// Starts at construction time, so the first battery read comes no sooner than ten seconds
        /// after the reader is created.
        /// </summary>
        private DateTime _lastBatteryTime = DateTime.Now;
        /// <summary>
        /// Both timestamps start at MinValue, so the first empty frame and the first error read are
        /// not held back.
        /// </summary>
        private DateTime _lastEmptyFrame = DateTime.MinValue;
        private DateTime _lastErrorRead = DateTime.MinValue;
        private Thread _loopThread;
        private ModbusMaster _master;
        private byte _slaveAddress;
        #endregion

        #region Properties

        public TdrControl TdrControl { get; } = new TdrControl();

        public virtual IMonitoringDataReaderGain Gain { get; } = new GISDMGainSetter(); 
        
        internal virtual DefaultMonitoringDataConverter Tools { get; } = new DefaultMonitoringDataConverter();

        /// <summary>
        /// Starts at Int32.MinValue, so the first assignment of a real channel counts as a change
        /// and clears the filters.
        /// </summary>
        private int _selectedChannel = Int32.MinValue;

        /// <summary>
        /// Only 2 and 4 have an effect in TryRead; any other value leaves the TDR trace as read.
        /// </summary>
        public virtual int UpsampleTdr { get; set; } = 1;

        public DefaultMonitoringDataReader()
        {
            
        }

        /// <summary>
        /// Completes at once without any device access.
        /// </summary>
        public Task EnsureChannelEnabled(int channel)
        {
            return Task.CompletedTask;
        }

        public bool AllowStream { get; set; }

        public DefaultMonitoringDataReader(GetMasterCallback master, byte slaveAddrtess)
            : this()
        {
            _callback = master;
            _slaveAddress = slaveAddrtess;
        }

        #endregion

        #region Events

        public event ReaderErrorEventHandler DeviceError;
        public event ReaderExceptionEventHandler Error;
        public event MonitorDataObtainedEventHandler NewDataObtained;
        public event MonitorDataObtainedEventHandler NewTdr;
        public event EventHandler Started;

        protected virtual void OnStarted()
        {
            this.Started?.Invoke(this, new EventArgs());
        }

        #endregion

        #region Implimentation of the interfaces

        public Func<ModbusMaster, object> BatteryCallback { get; set; }

        public GetMasterCallback Callback
        {
            get => _callback; 
            set => _callback = value;
        }

        public int? ChanelToRead { get; set; }
        public ushort? ErrorRegister { get; set; }

        public bool IsActive
        {
            get { return !_isDisposed && _loopThread != null && _loopThread.ThreadState == ThreadState.Running; }
        }

        public bool? IsFiltered
        {
            get => _isFiltered;
            // Assigning the same value again does nothing. A new value is written to the device at
            // once through SetIsFiltered.
            set
            {
                if (_isFiltered == value) return;
                _isFiltered = value;
                SetIsFiltered();
            }
        }

        public ModbusMaster Master
        {
            get { return _master; }
            protected set { _master = value; }
        }

        public byte SlaveAddress
        {
            get { return _slaveAddress; }
            set { _slaveAddress = value; }
        }

        public object Tag { get; set; }

        /// <summary>
        /// Derived readers override this to add the divider registers to each poll.
        /// </summary>
        protected virtual bool ReadDevider => false;
        
        /// <summary>
        /// Pause in milliseconds between loop iterations.
        /// </summary>
        protected virtual int ReadInterval => 25;

        public FrequencyTable FrequencyTable { get; set; }
        
        public FrequencyFilter FrequencyFilter { get; set; }

        public int SelectedChannel
        {
            get { return _selectedChannel; }
            // A change discards FrequencyTable and FrequencyFilter, which stay null until they are
            // assigned again.
            set
            {
                if (_selectedChannel == value) return;
                
                _selectedChannel = value;
                DumpFilters();
            }
        }

        private void DumpFilters()
        {
            FrequencyTable = null;
            FrequencyFilter = null;
        }

        public bool IsDisposed => _isDisposed;

        /// <summary>
        /// The callback is cleared first, so no reconnect can create a new master, and _isDisposed
        /// ends the loop at its next check. If a master exists, TryStop may send the stop command
        /// before the master is disposed. The thread is interrupted in finally, even if that
        /// throws.
        /// </summary>
        public void Dispose()
        {
            _callback = null;
            _isDisposed = true;
            Thread.Sleep(50);
            try
            {
                if (_master != null)
                {
                    TryStop();
                    _master.Dispose();
                    _master = null;
                }
            }
            finally
            {
                TryAbortThread();
            }
        }

        /// <summary>
        /// Interrupt wakes the loop thread when it sleeps, and Loop catches that. Any exception
        /// here is swallowed, and the reference is dropped either way.
        /// </summary>
        private void TryAbortThread()
        {
            try
            {
                _loopThread?.Interrupt();
            }
            catch
            {
            }
            finally
            {
                _loopThread = null;
            }
        }
        #endregion

        #region Common methods

        /// <summary>
        /// Returns Undefined when there is no gain setter or the device call throws.
        /// </summary>
        public PDGain GetGain()
        {
            if (Gain == null) 
                return PDGain.Undefined;
            
            try
            {
                lock (_lock)
                {
                    return Gain.GetGain(_master, _slaveAddress);
                }
            }
            catch
            {
                return PDGain.Undefined;
            }
        }

        /// <summary>
        /// Polling is stopped before the write and restarted in finally, whether or not the write
        /// succeeded. Stop leaves _isDisposed set, so that Start keeps the current master and does
        /// not reconnect.
        /// </summary>
        public PDGain SetGain(PDGain gain)
        {
            if (Gain == null)
                return PDGain.Undefined;

            try
            {
                this.Stop();
                lock (_lock)
                {
                    return Gain.SetGain(_master, _slaveAddress, gain);
                }
            }
            catch
            {
                return PDGain.Undefined;
            }
            finally
            {
                Start();
            }
        }
        
        /// <summary>
        /// Returns null when there is no master or the reply is shorter than count.
        /// </summary>
        public ushort[] ReadRange(ushort start, ushort count)
        {
            lock (_lock)
            {
                var res = _master?.ReadHoldingRegisters(_slaveAddress, start, count);
                if (res == null || res.Length < count)
                    return null;
                
                return res; 
            }
        }

        /// <summary>
        /// Runs entirely under _lock. After Stop, _isDisposed is still set, so ConnectMaster
        /// returns early and the current master and cache are kept. A failed SendStart starts no
        /// thread and leaves _isDisposed unchanged. Any exception marks the reader disposed and is
        /// then rethrown.
        /// </summary>
        public bool Start()
        {
            lock (_lock)
            {
                try
                {
                    DumpFilters();
                    ConnectMaster();
                    // Group readers reload their settings from the device before acquisition
                    // starts.
                    if (this is IMonitoringDataReaderGroup monitoringDataReaderGroup)
                    {
                        monitoringDataReaderGroup.CurrentGroupSettings = monitoringDataReaderGroup.GetGroupSettings();
                    }

                    var result = SendStart();
                    if (result)
                    {
                        _isDisposed = false;
                        _loopThread = new Thread(Loop) { IsBackground = true };
                        _loopThread.Start();
                        OnStarted();
                    }

                    // Errors are checked even when the start command failed, within the ten-second
                    // limit.
                    TryReadErrors();
                    return result;
                }
                catch
                {
                    _isDisposed = true;
                    throw;
                }
            }
        }

        /// <summary>
        /// _isDisposed is set in finally whatever the outcome, so the loop ends even when SendStop
        /// reports failure. An ObjectDisposedException gives false; other exceptions propagate.
        /// </summary>
        public bool Stop()
        {
            lock (_lock)
            {
                var res = false;
                try
                {
                    res = SendStop();
                    _loopThread?.Interrupt();
                    _loopThread = null;
                }
                catch (ObjectDisposedException)
                {
                    return false;
                }
                catch (Exception)
                {
                    throw;
                }
                finally
                {
                    _isDisposed = true;
                }

                return res;
            }
        }

        /// <summary>
        /// True when the status register is non-zero or the reply is empty. Any exception counts as
        /// not stoppable.
        /// </summary>
        protected virtual bool
            CanStop()
        {
            try
            {
                var readRes = _master.ReadHoldingRegisters(_slaveAddress, OnlineValues.Status , 1);
                return readRes.Length == 0 || readRes[0] > 0;
            }
            catch
            {
                return false;
            }
        }

        protected virtual void OnDeviceError(ushort value)
        {
            this.DeviceError?.Invoke(this, new ReaderErrorEventArgs(value));
        }

        protected virtual void OnError(Exception exc)
        {
            this.Error?.Invoke(this, new ReaderExceptionEventArgs(exc));
        }

        /// <summary>
        /// Frames with at least one ready channel are always forwarded; other frames are forwarded
        /// at most once per EMPTYFARMEINTERVAL. ReadBattery is called only for frames that are
        /// forwarded.
        /// </summary>
        protected void OnNewDataAndReadBattery(RegisterMap map, MonitorDataDescriptor desc)
        {
            var dtNow = DateTime.Now;
            if (desc == null || desc.Data == null)
                return;
            if (desc.Data.Any(d => d.IsReady))
            {
                OnNewDataObtained(desc, map, ReadBattery());
            }
            else if ((dtNow - _lastEmptyFrame).TotalSeconds > EMPTYFARMEINTERVAL)
            {
                _lastEmptyFrame = dtNow;
                OnNewDataObtained(desc, map, ReadBattery());
            }
        }

        /// <summary>
        /// Runs only when there is a subscriber and at least one channel is enabled. The handler is
        /// queued on the thread pool, so it runs outside _lock and does not hold up the loop.
        /// </summary>
        protected virtual void OnNewDataObtained(MonitorDataDescriptor desc, RegisterMap map, object batteryInfo)
        {
            if (this.NewDataObtained != null 
                && desc.Data.Any(d => d.IsEnabled))
            {
                Task.Factory.StartNew(OnNewDataObtainedAsync, new MonitorDataObtainedEventArgs(desc, map, batteryInfo, null));
            }
        }

        protected void OutDebugMessage(Exception exc)
        {
                OnError(exc);

        }
        /// <summary>
        /// Takes a master from Callback if there is none, sends SINGLE 2; and requires the reply to
        /// contain that text in any case. It then polls the status register up to 20 times until it
        /// reads 2, sleeping 100 ms after any other value. An empty reply retries at once.
        /// Exceptions are reported through Error and give false.
        /// </summary>
        protected virtual bool SendStart()
        {
            try
            {
                if (_master == null)
                {
                    _master = this.Callback?.Invoke();
                }
                
                var startRes = _master.UserStrFunctionCode(_slaveAddress, Encoding.ASCII.GetBytes("SINGLE 2;"));
                if (startRes == null) return false;
                
                if (!Encoding.ASCII.GetString(startRes.CustomDataArray.ToArray()).ToLowerInvariant().Contains("single 2")) return false;

                for (byte attempt = 0; attempt < 20; attempt++)
                {
                    var d41 = _master.ReadHoldingRegisters(_slaveAddress, OnlineValues.Status, 1);
                    if (d41 == null || d41.Length == 0) continue;
                    
                    if (d41[0] != 2)
                    {
                        Thread.Sleep(100);
                        continue;
                    }
                    
                    return true;
                }
                
                return false;
            }
            catch (Exception exc)
            {
                OutDebugMessage(exc);
                return false;
            }
        }

        /// <summary>
        /// Succeeds only when the reply contains stop in any case and the status register then
        /// reads 0. A missing master gives false. An empty status reply or any other exception also
        /// gives false and raises Error.
        /// </summary>
        protected virtual bool SendStop()
        {
            lock (_lock)
            {
                try
                {
                    var stopRes = _master?.UserStrFunctionCode(_slaveAddress, Encoding.ASCII.GetBytes("STOP;"));
                    if (stopRes == null) return false;
                    
                    if (!Encoding.ASCII.GetString(stopRes.CustomDataArray.ToArray()).ToLowerInvariant().Contains("stop")) return false;
                    var stopStatus = _master.ReadHoldingRegisters(_slaveAddress, OnlineValues.Status, 1);
                    if (stopStatus[0] > 0) return false;
                }
                catch (Exception exc)
                {
                    OutDebugMessage(exc);
                    return false;
                }

                return true;
            }
        }

        protected void TryConnect()
        {
            try
            {
                ConnectMaster();
            }
            catch (Exception exc)
            {
                this.OutDebugMessage(exc);
            }
        }

        /// <summary>
        /// Holds _lock for the whole poll, including the NewTdr handlers, which run on the loop
        /// thread.
        /// </summary>
        protected virtual void TryRead()
        {
            lock (_lock)
            {
                try
                { 
                    // The TDR trace is resampled before the data event is queued, so subscribers to
                    // NewDataObtained and NewTdr see the same resampled trace.
                    var desc = Tools.GetTdmMonitoringDescriptor(this, this._master, this._slaveAddress, out var map, ChanelToRead, ReadDevider, out var state);
                    // desc is null whenever the register read did not succeed; then only the
                    // reconnect check below runs.
                    if (desc != null)
                    {
                        // Dt is divided by the same factor. For factor 4, DoubleSample is applied
                        // twice and Dt 10 becomes 2.5.
                        if (desc.Tdr != null && UpsampleTdr == 2)
                        {
                            desc.Tdr.Dt = desc.Tdr.Dt / 2;
                            foreach (var tdrItem in desc.Tdr.Items)
                            {
                                tdrItem.TDR = JalvaRel.Data.VirtualUpSample.DoubleSample(tdrItem.TDR);
                            }
                        }
                        else if (desc.Tdr != null && UpsampleTdr == 4)
                        {
                            desc.Tdr.Dt = desc.Tdr.Dt / 4;
                            foreach (var tdrItem in desc.Tdr.Items)
                            {
                                tdrItem.TDR = JalvaRel.Data.VirtualUpSample.DoubleSample(JalvaRel.Data.VirtualUpSample.DoubleSample(tdrItem.TDR));
                            }
                        }

                        OnNewDataAndReadBattery(map, desc);

                        if (desc.Tdr != null)
                            this.NewTdr?.Invoke(this, 
                                new MonitorDataObtainedEventArgs(desc, map, null));
                    }

                    // A Faulted read disposes and recreates the master through TryConnect, which
                    // also clears the converter's cache.
                    if (state == RegisterReader.State.Faulted)
                    {
                        TryConnect();
                    }
                }
                catch (Exception exc)
                {
                    this.OutDebugMessage(exc);
                }
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Does nothing once the reader is disposed or stopped. Otherwise it clears the cache,
        /// disposes the current master and waits 100 ms before asking the callback for a new one.
        /// With no callback, _master ends up null.
        /// </summary>
        private void ConnectMaster()
        {
            if (IsDisposed)
            {
                return;
            }

            Tools.ClearCache();

            if (_master != null)
            {
                _master.Dispose();
                Thread.Sleep(100);
            }

            _master = this._callback?.Invoke();
        }

        /// <summary>
        /// The flag is checked again between steps, so a stop takes effect before the next device
        /// access. An interrupt ends the loop and is reported through Error.
        /// </summary>
        private void Loop()
        {
            try
            {
                while (!_isDisposed)
                {
                    if (_isDisposed) return;
                    TryRead();
                    if (_isDisposed) return;
                    TryReadErrors();

                    if (_isDisposed) return;
                    Thread.Sleep(this.ReadInterval);
                }
            }
            catch (ThreadInterruptedException exc)
            {
                OutDebugMessage(exc);
            }
        }

        private void OnNewDataObtainedAsync(object state)
        {
            this.NewDataObtained?.Invoke(this, state as MonitorDataObtainedEventArgs);
        }
       
        /// <summary>
        /// Calls BatteryCallback at most once every ten seconds. Skipped calls and a missing
        /// callback return null.
        /// </summary>
        private object ReadBattery()
        {
            try
            {
                if (this.BatteryCallback == null) return null;
                var now = DateTime.Now;
                if ((now - _lastBatteryTime).TotalSeconds < 10) return null;
                _lastBatteryTime = now;
                return this.BatteryCallback(_master);
            }
            catch
            {
                return true;
            }
        }

        /// <summary>
        /// Writes 0x3F to register 42 when filtering is on and 0 when it is off. With no master, or
        /// once disposed, nothing is written and the value is not sent later.
        /// </summary>
        private void SetIsFiltered()
        {
            try
            {
                if (this._isFiltered.HasValue && _master != null && !_isDisposed)
                {
                    lock (_lock)
                    {
                        _master.WriteSingleRegister(_slaveAddress, 42, this._isFiltered.Value ? (ushort)0x3F : (ushort)0);
                    }
                }
            }
            catch (Exception exc)
            {
                OutDebugMessage(exc);
            }

        }

        /// <summary>
        /// Runs at most once every ten seconds and only when ErrorRegister is set. The timestamp is
        /// updated before the read, so a failing read waits just as long. Three registers are read
        /// starting one below ErrorRegister, but only the first word reaches DeviceError. Failures
        /// are ignored.
        /// </summary>
        protected void TryReadErrors()
        {
            if (!this.ErrorRegister.HasValue) return;
            
            if ((DateTime.Now - this._lastErrorRead).TotalSeconds < 10) return;
            
            lock (this._lock)
            {
                try
                {
                    if (_master == null) return;
                    _lastErrorRead = DateTime.Now;
                    var errorMsg = _master.ReadHoldingRegisters(_slaveAddress, (ushort)(this.ErrorRegister.Value - 1), 3);
                    if (errorMsg.Length == 0) return;
                    OnDeviceError(errorMsg[0]);
                }
                catch
                {
                    // skip
                }
            }
        }

        /// <summary>
        /// Marks the reader stopped before taking the lock, so Loop stops at its next check. The
        /// stop command is then sent only when CanStop allows it.
        /// </summary>
        private void TryStop()
        {
            _isDisposed = true;
            lock (_lock)
            {
                try
                {
                    if (CanStop())
                    {
                        Stop();
                    }
                }
                catch
                {
                }
            }
        }
        #endregion
    }

    /// <summary>
    /// Carries one frame: the descriptor, the register map it was decoded from and the battery
    /// result. The battery result is null for NewTdr and for skipped battery reads.
    /// </summary>
    public class MonitorDataObtainedEventArgs 
        : EventArgs
    {
        public MonitorDataObtainedEventArgs(MonitorDataDescriptor descriptor, RegisterMap map, object batteryInfo, object initialData = null)
        {
            BatteryInfo = batteryInfo;
            Descriptor = descriptor;
            Map = map;
            InitialData = initialData;
        }
        
        /// <summary>
        /// The only settable member; nothing in this reader assigns it.
        /// </summary>
        public int PeriodPerPart { get; set; }
        public object BatteryInfo { get; }
        public MonitorDataDescriptor Descriptor { get; }
        public RegisterMap Map { get;}
        public object InitialData { get; }
    }

    public class ReaderErrorEventArgs 
        : EventArgs
    {
        /// <summary>
        /// Holds the first word read by TryReadErrors.
        /// </summary>
        public ReaderErrorEventArgs(ushort? errors)
        {
            this.Errors = errors;
        }

        public ushort? Errors { get; set; }
    }

    public class ReaderExceptionEventArgs
        : EventArgs
    {
        public ReaderExceptionEventArgs(Exception exc)
        {
            this.Exceprion = exc;
        }

        public Exception Exceprion { get; set; }
    }
}
