/*
 * Scans for BLE advertisements on Android and raises NewData for each one that carries
 * manufacturer-specific data under id 13, or under 0xFFFF as a fallback. Start turns the adapter
 * on if needed, starts a low-latency scan with this object as the callback, and arms a 30-second
 * timer. Every scan result resets that timer, so it fires only after 30 s without results. When it
 * fires, the scan is stopped and started again on a worker task. Scan failures trigger the same
 * restart, up to 50 in a row. Start and Stop serialize on _lock, and _isRestarting marks a restart
 * in progress.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using Android;
using Android.App;
using Android.Bluetooth;
using Android.Bluetooth.LE;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Widget;
using JalvaRel.BLE.Gui.Droid;
using PDUnit.Communication;
using Application = global::Android.App.Application;
using Timer = System.Timers.Timer;

namespace JalvaRel.BLE.Gui.Droid
{
  public class BleDataAdapter : ScanCallback, IBleDataAdapter
  {
    /// <summary>
    /// Id looked up first in each scan record; 0xFFFF is tried only if this one is absent.
    /// </summary>
    public const int MANUFACTURER = 13;

    private BluetoothAdapter _adapter;
    private Timer _restartTimer;
    private int _errorCount;
    private bool _isRestarting;

    private readonly object _lock = new object();

    public BleDataAdapter ()
    {
    }

    public BleDataAdapter (IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
    {
    }


    /// <summary>
    /// Reads and writes the static CanRestart, so setting it affects every instance.
    /// </summary>
    public bool RestertAllowed {
      get { return CanRestart; }
      set { CanRestart = value; }
    }

    /// <summary>
    /// Any failure is rethrown as BluetoothExceprion, with IsRunning left false; the timer is
    /// created once and reused across restarts.
    /// </summary>
    public void Start ()
    {
      lock ( _lock ) {
        try {
          IsRunning = false;
          var manager = ForceEnableBluettoth();
          _adapter = manager.Adapter;
          StartScan();
          IsRunning = true;

          if ( _restartTimer == null ) {
            // Because OnScanResult stops and starts this timer on every result, the 30 s count
            // always runs from the last result seen.
            _restartTimer = new Timer(30 * 1000);
            _restartTimer.Elapsed += _restartTimer_Elapsed;
          }
          _restartTimer.Start();
        }
        catch {
          throw new BluetoothExceprion();
        }
      }
    }

    private static BluetoothManager ForceEnableBluettoth()
    {
      var manager = (BluetoothManager)Application.Context.GetSystemService(Service.BluetoothService);
      // Enable returns before the radio is on, so State is polled up to 64 times at 100 ms (about
      // 6.4 s); the method returns after that even if the adapter is still off.
      if ( !manager.Adapter.IsEnabled ) {
        // Set only on this path; if the adapter was already on, ForceEnabled keeps its earlier
        // value.
        ForceEnabled= false;
        manager.Adapter.Enable();
        ForceEnabled = true;
        for ( var i = 0; i < 64; i++ ) {
          if ( manager.Adapter.State == State.On ) {
            break;
          }
          Thread.Sleep(100);
        }
      }

      return manager;
    }

    /// <summary>
    /// Has no body, so DisableAndRestart only stops and restarts the scan.
    /// </summary>
    public void DisableBluetooth ()
    {}

    private void StartScan ()
    {
      var builder = new ScanSettings.Builder();
      // An empty filter list reports every advertisement; report delay 0 delivers each result at
      // once instead of in batches; SetLegacy(false) includes extended advertisements.
      builder.SetScanMode(global::Android.Bluetooth.LE.ScanMode.LowLatency);
      builder.SetLegacy(false);
      builder.SetReportDelay(0);

      var settings = builder.Build();
      _adapter.BluetoothLeScanner.StartScan(new List<ScanFilter>(), settings, this);
    }

    /// <summary>
    /// Incrementing _errorCount is what lets DisableAndRestart pass its _errorCount &gt; 0 check;
    /// exceptions are swallowed because an async void handler has no caller to receive them.
    /// </summary>
    private async void _restartTimer_Elapsed (object sender, ElapsedEventArgs e)
    {
      try {
        if ( CanRestart ) {
          _restartTimer.Start();
          _errorCount++;
          await Task.Run(() => {
            DisableAndRestart();
          });
        }
      }catch {}
    }

    public bool IsRunning { get; private set; }

    /// <summary>
    /// During a restart the timer is left running so the watchdog keeps going; errors, such as
    /// _adapter already being null, are swallowed.
    /// </summary>
    public void Stop ()
    {
      lock ( _lock ) {
        try {
          if ( !_isRestarting ) {
            _restartTimer?.Stop();
          }
          IsRunning = false;
          _adapter.BluetoothLeScanner.StopScan(this);
          _adapter = null;
        }
        catch {}
      }
    }

    public static bool ForceEnabled {
      get; private set;
    }

    public static bool CanRestart { get; set; } = true;

    public event BleDataEventHandler NewData;

    protected virtual void OnNewData (BleData data)
    {
      NewData?.Invoke(this, new BleDataEventArgs(data));
    }

    /// <summary>
    /// Runs on a task started from OnScanResult, so NewData handlers run off the scan callback
    /// thread; state that is not a BleData is ignored.
    /// </summary>
    protected virtual void OnNewDataAsync (object state)
    {
      var data = state as BleData;
      if ( data == null )
        return;
      OnNewData(data);
    }

    protected override void Dispose (bool disposing)
    {
      try {
        if ( disposing ) {
          Stop();
          _restartTimer?.Dispose();
        }
      }
      catch {
      }
      finally {
        base.Dispose(disposing);
      }
    }

    /// <summary>
    /// Failures during a restart are ignored. Each failure raises _errorCount, which is reset only
    /// by a result, so from the 51st consecutive failure on this method stops restarting.
    /// </summary>
    public override async void OnScanFailed ([GeneratedEnum] ScanFailure errorCode)
    {
      try {
        if ( _isRestarting ) {
          return;
        }
        _errorCount++;
        if ( _errorCount > 50 ) {
          return;
        }
        await Task.Run(() => {
          DisableAndRestart();
        });
        base.OnScanFailed(errorCode);
      }
      catch {}
    }

    /// <summary>
    /// Called on a thread-pool task; the 500 ms pause separates Stop from Start, and clearing
    /// _isRestarting in finally keeps a failed Start from leaving it set.
    /// </summary>
    private void DisableAndRestart ()
    {
      try {
        _isRestarting = true;
        if ( _errorCount > 0 ) {
          Stop();
          DisableBluetooth();
          System.Threading.Thread.Sleep(500);
          Start();
        }
      }
      catch {
      }
      finally {
        _isRestarting = false;
      }
    }

    public override void OnScanResult ([GeneratedEnumAttribute] ScanCallbackType callbackType, ScanResult result)
    {
      try {
        // Stop then Start restarts the 30 s countdown from this result.
        _restartTimer?.Stop();
        _restartTimer?.Start();
        _errorCount = 0;
        var manufacturerData = result.ScanRecord.GetManufacturerSpecificData(MANUFACTURER);
        if ( manufacturerData == null ) {
          manufacturerData = result.ScanRecord.GetManufacturerSpecificData(0xFFFF);
        }
        if ( manufacturerData != null ) {
          if ( result.Device == null )
            return;
          // Android reports addresses colon-separated, hence ':' here.
          var mac = BleAddress.Parse(result.Device.Address, ':');
          // The event is raised on a worker task so handler work does not block further scan
          // callbacks.
          Task.Factory.StartNew(OnNewDataAsync, new BleData {Rssi = result.Rssi, Address = mac.Data, Payload = manufacturerData, DeviceName = result.ScanRecord.DeviceName});
        }
      }
      catch{}
      finally {
        base.OnScanResult(callbackType, result);
      }
    }

    /// <summary>
    /// Unlike Start, this swallows errors, so a failed restart shows up only as IsRunning being
    /// false.
    /// </summary>
    public void Restart ()
    {
      try {
        Stop();
        Start();
      }
      catch {}
    }
  }
}
