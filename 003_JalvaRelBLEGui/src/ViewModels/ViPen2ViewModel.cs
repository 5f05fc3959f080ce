/*
 * Backs a page for a Bluetooth vibration pen: it shows live readings taken from the device's
 * broadcast values, runs measurements through an IVPen2Control controller, draws the downloaded
 * block as an OxyPlot chart, hands the readings to a pending measurement dataset and can export
 * the last plot as CSV. A measurement goes Operation, then StartMeasurement, then Download (once,
 * or repeatedly from InfiniteLoop), then GetWaveform, SetValues, GetPlot and UpdatePendingDataset.
 * CurrentController, Token, InfiniteMeasurement and Settings are shared by these steps. Dispose
 * clears the controller, and the next Operation then fetches a new one. Init must have loaded
 * Settings before ResetUnits or Operation run, because both read it without a null check.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Timers;

using JalvaRel.BLE.Client;
using JalvaRel.BLE.Mapping;
using JalvaRel.Data;
using JalvaRel.Vibration.Client;
using JalvaRel.Vibration.Data;
using JalvaRel.Vibration.Data.Api;

using OxyPlot;
using OxyPlot.Axes;
using OxyPlot.Series;

using Plugin.Firmware;

using Xamarin.Essentials;
using Xamarin.Forms;

namespace JalvaRel.BLE.Gui.ViewModels
{
    public class ViPen2ViewModel : BaseViewModel, IDisposable
    {
        /// <summary>
        /// Chosen in SetValues from Excess: below 0 gives Fast, 0 to 2 inclusive gives Slow, above
        /// 2 gives Blink.
        /// </summary>
        public enum BBMode
        {
            None,
            Fast,
            Slow,
            Blink
        }

        private bool _apiBusy;

        /// <summary>
        /// Only stored and announced here; nothing in this class reads it back.
        /// </summary>
        private int _serial;

        private bool _isCharging;
        private bool _spectrumVisible;
        private double _velocity;
        private double _acceleration;
        private double _excess;
        private double _temperature;

        private string _title;

        /// <summary>
        /// The first SetValues fills the readings from values the device already holds. Restarting
        /// HoldOnWatch starts the idle period that Operation checks before it reuses the
        /// controller.
        /// </summary>
        public ViPen2ViewModel(BleDevice device, ViPen2SiglalPage owner)
        {
            Owner = owner;
            Device = device;
            SetValues();
            HoldOnWatch.Restart();
        }

        public ViPen2SiglalPage Owner { get; }
        /// <summary>
        /// Restarted at construction and after every download that returns data. Operation disposes
        /// the controller once more than three minutes have passed, unless a continuous measurement
        /// is running.
        /// </summary>
        public Stopwatch HoldOnWatch { get; } = new Stopwatch();
        /// <summary>
        /// Shows "~" until SetBattryStatus or another caller sets a real value.
        /// </summary>
        private string _battery = "~";

        public BBMode ModeBB { get; set; } = BBMode.Fast;

        /// <summary>
        /// Operation sets IsAborted on the current token and replaces it, so connect, start and
        /// download calls from an earlier operation see the abort.
        /// </summary>
        public OperationToken Token { get; private set; } = new OperationToken();

        #region Measurement Interface

        public ViMeasurementInterface Interface { get; set; } = null;

        /// <summary>
        /// These keys match the ones UpdatePendingDataset writes. The three "::" keys are the
        /// direction-specific velocity values, and the last key is the spectrum key used by the
        /// instance overload.
        /// </summary>
        public IEnumerable<string> CapableOf()
        {
            yield return "V_T_ENV";
            yield return "V_V_RMS";
            yield return "V_ACC_RMS";
            yield return "V_KUR";

            yield return "V_V_RMS::V";
            yield return "V_V_RMS::P";
            yield return "V_V_RMS::O";
            yield return "V_V_SPEC::2000";
        }

        #endregion

        #region RestAPI Client Link
        public bool ApiBusy
        {
            get { return _apiBusy; }
            set
            {
                _apiBusy = value;
                OnPropertyChanged(nameof(ApiBusy));
            }
        }

        /// <summary>
        /// Uses the current readings and this pen's spectrum key. It is called from Download after
        /// a fresh pending dataset has been created.
        /// </summary>
        private Task UpdatePendingDataset(VSpectrum spectrum = null) =>
            UpdatePendingDataset(Interface, Temperature, Velocity, Acceleration, Excess, spectrum, "V_V_SPEC::2000");

        /// <summary>
        /// Writes a pen's readings into the pending dataset of measurement, as above; ViPen and ViPen-2
        /// differ only in the spectrum's key.
        /// </summary>
        internal static async Task UpdatePendingDataset(ViMeasurementInterface measurement, double temperature, double velocity,
            double acceleration, double excess, VSpectrum spectrum, string spectrumKey)
        {
            // Does nothing without a pending dataset or when that dataset is already completed, so
            // a dataset gets readings only once.
            if (measurement?.PendingDataset != null)
            {
                if (!measurement.PendingDataset.IsCompleted)
                {
                    measurement.PendingDataset.Add("V_T_ENV", VValueJson.CreateFloat(0, (float) temperature));
                    // The requested direction picks which velocity key is written. For example,
                    // VDirection.P stores velocity under "V_V_RMS::P", and any other direction
                    // uses the plain "V_V_RMS".
                    switch (measurement.DirectionRequest)
                    {
                        case VDirection.V:
                            measurement.PendingDataset.Add("V_V_RMS::V", VValueJson.CreateFloat(0, (float) velocity));
                            break;
                        case VDirection.P:
                            measurement.PendingDataset.Add("V_V_RMS::P", VValueJson.CreateFloat(0, (float) velocity));
                            break;
                        case VDirection.O:
                            measurement.PendingDataset.Add("V_V_RMS::O", VValueJson.CreateFloat(0, (float) velocity));
                            break;
                        default:
                            measurement.PendingDataset.Add("V_V_RMS", VValueJson.CreateFloat(0, (float) velocity));
                            break;
                    }
                    measurement.PendingDataset.Add("V_ACC_RMS", VValueJson.CreateFloat(0, (float) acceleration));
                    measurement.PendingDataset.Add("V_KUR", VValueJson.CreateFloat(0, (float) excess));
                    // A spectrum is added only when it carries data. It is stamped with the
                    // requested direction before it is converted.
                    if (spectrum?.Data != null)
                    {
                        spectrum.Direction = measurement.DirectionRequest;
                        measurement.PendingDataset.Add(spectrumKey, await VValueJson.CreateFloatSpectrumAscync(0, spectrum));
                    }

                    // The dataset is marked completed before the interface is told, so a second
                    // call for the same dataset stops at the IsCompleted check.
                    measurement.PendingDataset.IsCompleted = true;
                    measurement?.MeasurementCompleted();
                }
            }
        }

        #endregion
        public bool SupressDispose { get; set; }

        /// <summary>
        /// Only the low byte of the value, cast to ushort, is used; on a little-endian platform
        /// buf[0] is that low byte. Bit 7 is the charging flag and bits 0 to 6 are the percentage.
        /// For example, 213 (0xD5) has bit 7 set and 213 &amp; 0x7F = 85, so it shows "85 %"
        /// followed by the translated charging text.
        /// </summary>
        public void SetBattryStatus(double dvalue)
        {
            var buf = BitConverter.GetBytes((ushort)dvalue);


            var value = buf[0];
            IsCharging = (value & 0x80) > 0;

            if (IsCharging)
                Battery = string.Format("{0} % ({1})", (value & 0x7f), Translate.Get(nameof(IsCharging)));
            else
                Battery = string.Format("{0} %", (value & 0x7f));
        }

        public int Serial
        {
            get { return _serial; }
            set
            {
                _serial = value;
                OnPropertyChanged(nameof(Serial));
            }
        }

        public string Battery
        {
            get { return _battery; }
            set
            {
                _battery = value; OnPropertyChanged(nameof(Battery));
            }
        }

        public bool IsCharging
        {
            get { return _isCharging; }
            set
            {
                _isCharging = value;
                OnPropertyChanged(nameof(IsCharging));
            }
        }

        /// <summary>
        /// Reads device values at addresses 3 to 6. A missing address gives NaN, and every
        /// comparison with NaN is false, so ModeBB then keeps its previous value.
        /// </summary>
        private void SetValues()
        {
            Velocity = GetValue(3);
            Acceleration = GetValue(4);
            Excess = GetValue(5);
            Temperature = GetValue(6);
            if (Excess < 0) ModeBB = BBMode.Fast;
            else if (Excess >= 0 && Excess <= 2) ModeBB = BBMode.Slow;
            else if (Excess > 2) ModeBB = BBMode.Blink;
        }

        /// <summary>
        /// Raw header values are scaled to physical values: for example, raw 1234 gives velocity
        /// 12.34, acceleration 123.4, excess 12.34 and temperature 12.34. ResetUnits runs first so
        /// the labels follow the current Settings.
        /// </summary>
        private void SetValues(VPen2Data data)
        {
            if (data == null)
                return;
            ResetUnits();
            Velocity = data.Header.Header.Values[0] * 0.01;
            Acceleration = data.Header.Header.Values[1] * 0.1;
            Excess = data.Header.Header.Values[2] * 0.01;
            Temperature = data.Header.Header.Values[3] * 0.01;
            if (Excess < 0) ModeBB = BBMode.Fast;
            else if (Excess >= 0 && Excess <= 2) ModeBB = BBMode.Slow;
            else if (Excess > 2) ModeBB = BBMode.Blink;
        }

        /// <summary>
        /// Refreshes the title with the device's last update time and rereads the values. Any
        /// exception is ignored, so a bad update leaves the previous values in place.
        /// </summary>
        public void SyncNewValues(BleDeviceValuesChangedEventArgs e)
        {
            try
            {
                Title = Translate.Get("Refreshed") + Device.Updated.ToLongTimeString();
                SetValues();
            }
            catch {}
        }

        /// <summary>
        /// CurrentController is checked after each step that may await. Once Dispose has cleared
        /// it, the method returns false rather than continuing, and Operation treats that false as
        /// a cancel, not an error. IsBusy is reset in finally even when an exception is thrown.
        /// </summary>
        public async Task<bool> StartMeasurement(IVPen2Control controller, byte[] setup)
        {
            try
            {
                IsBusy = true;
                var info = new DeviceConnectionInfo
                {
                    DeviceId = Device.Type,
                    Connection = Device.Address.Address
                };
                if (CurrentController == null)
                    return false;

                if (!controller.IsConnected)
                    await controller.ConnectAsync(info, Token);

                if (CurrentController == null)
                    return false;

                // A connect attempt that finishes without leaving the controller connected is
                // reported as an exception, not as false.
                if (!controller.IsConnected)
                    throw new Exception("GATT connection error!");

                if (CurrentController == null)
                    return false;

                var ret = await controller.StartMeasurementAsync(info, Token, setup);
                return ret;
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Connects using the device type and address, and keeps IsBusy set while the download
        /// runs. A null result from the controller is passed on; Download treats it as "nothing to
        /// show".
        /// </summary>
        public async Task<VPen2Data> GetWaveform(IVPen2Control controller)
        {
            try
            {
                IsBusy = true;
                var info = new DeviceConnectionInfo
                {
                    DeviceId = Device.Type,
                    Connection = Device.Address.Address
                };
                var data = await controller?.Download(info, Token);
                return data;
            }
            finally
            {
                IsBusy = false;
            }
        }

        public bool InfiniteMeasurement { get; set; }

        public ViPen2Settings Settings { get; private set; }

        /// <summary>
        /// Class-controller
        /// </summary>
        public IVPen2Control CurrentController { get; set; }

        /// <summary>
        /// async void: exceptions from loading settings or resetting units are swallowed, so a
        /// failed load leaves Settings as it was.
        /// </summary>
        public async void Init()
        {
            try
            {
                await ReloadSettings();
                ResetUnits();
            }
            catch {}
        }

        /// <summary>
        /// Copies the saved type and units into CurrentType and CurrentUnits, then refreshes the
        /// unit labels. V and Other are announced here because they are computed text that depends
        /// on these labels.
        /// </summary>
        private void ResetUnits()
        {
            CurrentType = Settings.MeasType.Value;
            CurrentUnits = Settings.Units.Value;
            GetUnits(out var x, out var y, out var yn);
            YUnius = y;
            Yn = yn;
            OnPropertyChanged(nameof(V));
            OnPropertyChanged(nameof(Other));
        }

        public async Task ReloadSettings()
        {
            Settings = await ViPen2Settings.Load();
        }

        /// <summary>
        /// CurrentController is cleared in finally, so it is null afterwards even if the
        /// controller's own Dispose throws.
        /// </summary>
        public void Dispose()
        {
            try
            {
                CurrentController?.Dispose();
            }
            finally
            {
                CurrentController = null;
            }
        }

        public bool IsOperating { get; private set; }

        /// <summary>
        /// With an interface selection present, the settings are forced to velocity spectrum. That
        /// is the only combination for which GetPlot builds a VSpectrum for the dataset.
        /// </summary>
        private void PrepareForViBaseMeasurement()
        {
            if (Interface?.CurrentSelection != null)
            {
                Settings.MeasType.Value = MEAS_TYPE.SPECTRUM;
                Settings.Units.Value = MEAS_UNITS.VELOCITY;
            }
        }

        /// <summary>
        /// Acts as a start/stop toggle: while a continuous measurement runs, a second call sends
        /// the stop command and returns. Otherwise it starts either a single measurement (start,
        /// download once, stop) or a continuous one that InfiniteLoop keeps downloading.
        /// </summary>
        public async Task Operation(VIPEN2_BT_COMMAND command = VIPEN2_BT_COMMAND.START,
            byte[] customOperationData = null)
        {
            // IsOperating blocks a second concurrent call; that call returns at once without doing
            // anything.
            if (IsOperating)
                return;
            try
            {
                PrepareForViBaseMeasurement();
                IsOperating = true;
                // The BLE service is stopped (argument 500) on a pool thread before the pen is
                // used. Stop later calls Init to bring it back.
                await Task.Run(() => { BleService.Instance.Stop(500); });
                // A controller idle for more than three minutes is dropped so that a fresh one is
                // created below. A continuous run is exempt, because its downloads keep
                // HoldOnWatch restarted.
                if (HoldOnWatch.Elapsed.TotalMinutes > 3
                    && !InfiniteMeasurement)
                    Dispose();
                Token.IsAborted = true;
                Token = new OperationToken();
                // This finally clears InfiniteMeasurement and IsBusy on both paths: after the
                // toggle-stop return, and before a new mode is chosen below.
                try
                {
                    if (CurrentController != null
                        && InfiniteMeasurement)
                    {
                        InfiniteMeasurement = false;
                        await Stop();
                        return;
                    }
                }
                finally
                {
                    StopInfinite();
                }
                // Waveform types always run continuously. Other types run continuously only when
                // averaging is AVG_999 or AVG_NO.
                switch (Settings.MeasType.Value)
                {
                    case MEAS_TYPE.WAVEFORM:
                    case MEAS_TYPE.WAVEFORM_ENV:
                    case MEAS_TYPE.WAVEFORM_SLOW:
                        InfiniteMeasurement = true;
                        break;
                    default:
                        InfiniteMeasurement =
                            (Settings.Avg.Value == SETUP_AVG.AVG_999 ||
                             Settings.Avg.Value == SETUP_AVG.AVG_NO);
                        break;
                }

                if (CurrentController == null)
                    CurrentController = VPen2ControlManager.GetController();


                // Only a single measurement shows as busy; a continuous one leaves the page usable
                // so the user can stop it.
                IsBusy = !InfiniteMeasurement;


                // Only START can run continuously. Any other command is sent once, with no
                // download afterwards.
                if (command != VIPEN2_BT_COMMAND.START)
                    InfiniteMeasurement = false;

                var setup = TVipen2MeasureSetup.Measurement(command, Settings).Serialize();

                #region custom data
                // Custom data replaces the setup built from Settings: 4 bytes of the command code
                // (in BitConverter's platform byte order) followed by the payload.
                if (customOperationData != null)
                {
                    using (var writer = new MemoryStream())
                    {
                        writer.Write(BitConverter.GetBytes((uint)command), 0, 4);
                        writer.Write(customOperationData, 0, customOperationData.Length);
                        setup = writer.ToArray();
                    }
                }
                #endregion

                if (await StartMeasurement(CurrentController, setup))
                {
                    // InfiniteLoop is started without awaiting, so Operation returns while
                    // downloads continue in the background.
                    if (InfiniteMeasurement)
                    {
                        InfiniteLoop();
                        return;
                    }
                    else
                    {
                        if (command == VIPEN2_BT_COMMAND.START)
                        {
                            await Download(() => true);
                            await Stop();
                        }
                    }
                }
                else
                {
                    // A null controller means Dispose ran during the start, so the call ends
                    // quietly instead of raising an error.
                    if (CurrentController == null)
                        return;
                    throw new Exception("Can't start measurement!");
                }
            }
            catch
            {
                // On any failure the controller is dropped and continuous mode is cleared before
                // the exception is rethrown to the caller.
                Dispose();
                StopInfinite();
                throw;
            }
            finally
            {
                // In continuous mode IsBusy keeps its value here, because the loop is still
                // running after Operation returns.
                if (!InfiniteMeasurement)
                    IsBusy = false;
                IsOperating = false;
            }
        }

        /// <summary>
        /// Sends the stop setup through StartMeasurement and ignores any failure. The BLE service
        /// is re-initialised on a pool thread in every case, including when the stop throws.
        /// </summary>
        private async Task Stop()
        {
            try
            {
                var stop = TVipen2MeasureSetup
                    .Stop()
                    .Serialize();
                try
                {
                    await StartMeasurement(CurrentController, stop);
                }
                catch
                {
                    //pass
                }
            }
            finally
            {
                await Task.Run(() =>
                {
                    BleService.Instance.Init();
                });
            }
        }

        /// <summary>
        /// async void loop: each pass downloads again while InfiniteMeasurement stays true. The
        /// flag is also the display predicate, so a pass in progress discards its data once the
        /// flag is cleared.
        /// </summary>
        private async void InfiniteLoop()
        {
            try
            {
                while (InfiniteMeasurement)
                {
                    await Download(() => InfiniteMeasurement);
                }
            }
            catch (Exception exc)
            {
                Dispose();
                // An error is shown only when the loop was still meant to run. A failure caused by
                // the user stopping the run, which clears the flag first, only disposes the
                // controller.
                if (InfiniteMeasurement)
                {
                    StopInfinite();
                    await BlePageHelper.OutError(Owner, exc);
                }
            }
        }

        private void StopInfinite()
        {
            InfiniteMeasurement = false;
            IsBusy = false;
        }

        public MEAS_UNITS CurrentUnits { get; private set; }

        public MEAS_TYPE CurrentType { get; private set; }

        /// <summary>
        /// The y label comes from the units and the x label from the type (seconds for waveforms,
        /// hertz otherwise). An envelope or slow waveform then replaces the y label with the
        /// acceleration unit, whatever the units setting is. The outputs stay null for units or
        /// types that no case covers.
        /// </summary>
        public void GetUnits(out string x, out string y, out string yn)
        {
            x = null;
            y = null;
            yn = null;
            switch (CurrentUnits)
            {
                case MEAS_UNITS.ACCELERATION:
                    y = Translate.Get(Translate.Get(nameof(Translate.MpSS)));
                    yn = "a";
                    break;
                case MEAS_UNITS.VELOCITY:
                    y = Translate.Get(Translate.Get(nameof(Translate.MMpS)));
                    yn = "v";
                    break;
                case MEAS_UNITS.DISPLACEMENT:
                    y = Translate.Get(Translate.Get(nameof(Translate.UM)));
                    yn = "s";
                    break;
            }

            switch (CurrentType)
            {
                case MEAS_TYPE.WAVEFORM:
                case MEAS_TYPE.WAVEFORM_ENV:
                case MEAS_TYPE.WAVEFORM_SLOW:
                    x = Translate.Get(Translate.Get(nameof(Translate.Sec)));
                    break;
                default:
                    x = Translate.Get(Translate.Get(nameof(Translate.Hz)));
                    break;
            }

            {
                switch (CurrentType)
                {
                    case MEAS_TYPE.WAVEFORM_SLOW:
                    case MEAS_TYPE.WAVEFORM_ENV:
                        y = Translate.Get(Translate.Get(nameof(Translate.MpSS)));
                        break;
                }
            }
        }

        public bool IsDownloading { get; private set; }


        /// <summary>
        /// allowDisplay is checked after connecting and again after downloading, so data that
        /// arrives after a stop is dropped. Each successful download creates a new pending dataset
        /// and then fills it.
        /// </summary>
        private async Task Download(Func<bool> allowDisplay)
        {
            try
            {
                IsDownloading = true;
                
                var info = new DeviceConnectionInfo
                {
                    DeviceId = Device.Type,
                    Connection = Device.Address.Address
                };
                if (CurrentController == null)
                    return;

                if (!CurrentController.IsConnected)
                    await CurrentController.ConnectAsync(info, Token);

                if (!allowDisplay()) return;
                var data = await GetWaveform(CurrentController);

                if (data == null) return;

                // A non-null download counts as activity and resets the idle timer that Operation
                // checks.
                HoldOnWatch.Restart();
                if (!allowDisplay()) return;
                SetValues(data);
                var (plot, spectrum) = await GetPlot(data);
                Owner.Plot.Model = plot;
                if (Interface != null)
                    Interface.PendingDataset = new VPendingDataset();
                await UpdatePendingDataset(spectrum);
            }
            finally
            {
                // Runs even on early returns or exceptions, so the chart and message visibility
                // always follow whether a plot model is present.
                SpectrumVisible = (Owner.Plot.Model != null);
                IsDownloading = false;
            }
        }

        public DateTime SaveTime { get; set; }

        /// <summary>
        /// Any failure, including an empty series for Max, returns (null, null).
        /// </summary>
        public async Task<(PlotModel Plot, VSpectrum Spectrum)> GetPlot(VPen2Data blocks)
        {
            VSpectrum spectrum = null;
            try
            {
                if (blocks == null)
                    return (null, null);
                // The converted samples are indexed by position below, with DataLen points spaced
                // DataDX apart.
                var arr = await blocks.CheckAndConvert();

                var myModel = new PlotModel();
                var yAxis = new LinearAxis
                {
                    Position = AxisPosition.Left,
                    MajorGridlineStyle = LineStyle.Solid,
                    MinorGridlineStyle = LineStyle.Solid,
                    MinorGridlineColor = OxyColor.FromArgb(128, 0xd3, 0xd3, 0xd3),
                    TextColor = OxyColors.Red,
                    TickStyle = TickStyle.Inside
                };
                myModel.Axes.Add(yAxis);


                var xAxis = new LinearAxis
                {
                    MajorGridlineStyle = LineStyle.Solid,
                    MinorGridlineStyle = LineStyle.Solid,
                    MinorGridlineColor = OxyColor.FromArgb(128, 0xd3, 0xd3, 0xd3),
                    Position = AxisPosition.Bottom,
                    TextColor = OxyColors.Blue,
                    TickStyle = TickStyle.Inside
                };
                // YUnius is set without raising Other, so the Other text refreshes only on a later
                // temperature, acceleration or ResetUnits change.
                GetUnits(out var dx, out var dy, out var dyn);
                xAxis.Title = dx;
                yAxis.Title = dy;
                YUnius = dy;
                // LastValues is cleared and refilled with the same points as the chart; SaveCsv
                // writes exactly this list.
                LastValues.Clear();
                var series = new LineSeries
                {
                    Decimator = global::OxyPlot.Decimator.Decimate,
                    StrokeThickness = 1,
                    Color = OxyColors.DarkBlue
                };
                // A VSpectrum is built only for a velocity spectrum; every other result leaves
                // spectrum null, and UpdatePendingDataset then skips the spectrum key.
                if (CurrentType == MEAS_TYPE.SPECTRUM
                    && CurrentUnits == MEAS_UNITS.VELOCITY)
                    spectrum = new VSpectrum(arr, blocks.Header.Header.DataDX, VDirection.Undefined);
                for (var i = 0; i < blocks.Header.Header.DataLen; i++)
                {
                    
                    // For example, with DataDX 0.5 sample 4 is placed at x = 2.0.
                    var x = i * blocks.Header.Header.DataDX;
                    var v = arr[i];
                    series.Points.Add(new DataPoint(x, v));
                    LastValues.Add(new KeyValuePair<float, float>(x, v));
                }
                
                SaveTime = DateTime.Now;
                myModel.Series.Add(series);
                var max = series.Points.Max(p => p.Y);
                var min = series.Points.Min(p => p.Y);
                // d is a minimum axis span so that tiny signals are not stretched to fill the
                // chart: 10 for displacement, 1 otherwise.
                var d = 1.0;
                if (CurrentUnits == MEAS_UNITS.DISPLACEMENT)
                    d = 10;
                else d = 1;
                switch (CurrentType)
                {
                    case MEAS_TYPE.SPECTRUM:
                    case MEAS_TYPE.SPECTRUM_SLOW:
                    case MEAS_TYPE.SPECTRUM_ENV:
                        {
                            // A spectrum whose peak is below d gets its top fixed at d. For
                            // example, a velocity peak of 0.3 shows on a 0 to 1 axis instead of
                            // being scaled up.
                            if (max < d)
                                yAxis.Maximum = d;
                            break;
                        }
                    case MEAS_TYPE.WAVEFORM:
                    case MEAS_TYPE.WAVEFORM_SLOW:
                    case MEAS_TYPE.WAVEFORM_ENV:
                        {
                            // A waveform whose peak-to-peak range is below d gets a symmetric ±d
                            // axis. For example, values from -0.3 to 0.2 span 0.5 < 1, so the axis
                            // runs from -1 to 1.
                            if (System.Math.Abs(max - min) < d)
                            {
                                yAxis.Maximum = d;
                                yAxis.Minimum = -d;
                            }
                            break;
                        }
                }

                return (myModel, spectrum);
            }
            catch
            {
                return (null, null);
            }
        }

        /// <summary>
        /// Writes nothing when no plot has been built. Each line is "x;y". The name includes short
        /// type and unit tags and the plot's SaveTime. An existing file with that name is deleted
        /// and rewritten, then scanned, announced and offered through the share sheet.
        /// </summary>
        public async Task SaveCsv()
        {
            if (LastValues.Count == 0)
                return;
            var builder = new StringBuilder();
            foreach (var i in LastValues)
            {
                builder.AppendLine($"{i.Key};{i.Value}");
            }

            var mt = "na";
            // Types outside both groups keep the tag "na"; the same applies to unmatched units
            // below.
            switch (CurrentType)
            {
                case MEAS_TYPE.SPECTRUM:
                case MEAS_TYPE.SPECTRUM_SLOW:
                case MEAS_TYPE.SPECTRUM_ENV:
                    mt = "sp";
                    break;
                case MEAS_TYPE.WAVEFORM:
                case MEAS_TYPE.WAVEFORM_SLOW:
                case MEAS_TYPE.WAVEFORM_ENV:
                    mt = "wav";
                    break;
            }

            var st = "na";
            switch (CurrentUnits)
            {
                case MEAS_UNITS.ACCELERATION:
                    st = "acc";
                    break;
                case MEAS_UNITS.VELOCITY:
                    st = "vel";
                    break;
                case MEAS_UNITS.DISPLACEMENT:
                    st = "dis";
                    break;
            }

            var path = Path.Combine(FileSystemTools.RootPath, $"ViPen-2-{mt}-{st}-{SaveTime:dd_MM_yyyy_h_mm_ss}.csv");
            if (File.Exists(path))
            {
                await Task.Run(() => { File.Delete(path);});
            }

            await Task.Run(() => { File.WriteAllText(path, builder.ToString()); });
            await FileSystemTools.Instance.StartScanFilesAsync(new[] { path });
            FileSystemTools.Instance.LongAlert(path);
            await Share.RequestAsync(new ShareFileRequest{Title = Path.GetFileName(path), File = new ShareFile(path)});
        }

        /// <summary>
        /// Returns the first value whose source signal has the given address, or NaN when the
        /// device has none.
        /// </summary>
        private double GetValue(int address)
        {
            var val = Device.Values.FirstOrDefault(i => i.SourceSignal.Address == address);
            if (val != null)
                return val.Value;
            return double.NaN;
        }

        /// <summary>
        /// Setting the same value again does nothing. A change also announces MessageVisible, which
        /// is always the opposite.
        /// </summary>
        public bool SpectrumVisible
        {
            get { return _spectrumVisible; }
            set
            {
                if (_spectrumVisible == value)
                    return;
                _spectrumVisible = value;
                OnPropertyChanged(nameof(SpectrumVisible));
                OnPropertyChanged(nameof(MessageVisible));
            }
        }

        public bool MessageVisible => !_spectrumVisible;

        /// <summary>
        /// Recomputed on every read; the Velocity setter announces it.
        /// </summary>
        public string V => "V=" + VibrationValueFormat.FormatVibration(Velocity);

        public string Units => $"{Translate.Get(nameof(Translate.Rms))} {Translate.Get(nameof(Translate.MMpS))}";

        public string NL => Environment.NewLine;

        private string _yUnius = Translate.Get(nameof(Translate.MpSS));
        public List<KeyValuePair<float, float>> LastValues { get; } = new List<KeyValuePair<float, float>>();

        public string YUnius
        {
            get => _yUnius;
            set
            {
                _yUnius = value;
                OnPropertyChanged(nameof(YUnius));
            }
        }

        private string _yn = "a";

        public string Yn
        {
            get => _yn;
            set
            {
                _yn = value;
                OnPropertyChanged(nameof(Yn));
            }
        }

        /// <summary>
        /// Depends on Temperature, Acceleration, Yn and YUnius. The Temperature and Acceleration
        /// setters and ResetUnits announce it.
        /// </summary>
        public string Other =>
            $"t={Temperature:0} °C{Environment.NewLine}{Yn}={VibrationValueFormat.FormatVibrationAcc(Acceleration)} {YUnius}";

        /// <summary>
        /// The equality check means repeated identical readings raise no change events. NaN never
        /// equals itself, so NaN readings always do.
        /// </summary>
        public double Velocity
        {
            get { return _velocity; }
            set
            {
                if (value == _velocity)
                    return;
                _velocity = value;
                OnPropertyChanged(nameof(Velocity));
                OnPropertyChanged(nameof(V));
            }
        }

        public double Acceleration
        {
            get { return _acceleration; }
            set
            {
                if (value == _acceleration)
                    return;
                _acceleration = value;
                OnPropertyChanged(nameof(Acceleration));
                OnPropertyChanged(nameof(Other));
            }
        }

        public double Excess
        {
            get { return _excess; }
            set
            {
                if (value == _excess)
                    return;
                _excess = value;
                OnPropertyChanged(nameof(Excess));
            }
        }

        public double Temperature
        {
            get { return _temperature; }
            set
            {
                if (value == _temperature)
                    return;
                _temperature = value;
                OnPropertyChanged(nameof(Temperature));
                OnPropertyChanged(nameof(Other));
            }
        }

        public string Title
        {
            get { return _title; }
            set
            {
                _title = value;
                OnPropertyChanged(nameof(Title));
            }
        }

        public BleDevice Device { get; }
    }
}
