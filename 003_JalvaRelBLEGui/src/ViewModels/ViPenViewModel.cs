using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;

using JalvaRel.BLE.Client;
using JalvaRel.Vibration.Client;
using JalvaRel.Vibration.Data;
using JalvaRel.Vibration.Data.Api;
using JalvaRel.Vibration.Protocol;

using OxyPlot;
using OxyPlot.Axes;
using OxyPlot.Series;

using Plugin.Firmware;

using Xamarin.Essentials;

namespace JalvaRel.BLE.Gui.ViewModels
{
    /// <summary>
    /// The ViPen page: readings from the pen's user data and its velocity spectrum (1600 lines,
    /// 1 Hz apart), read over GATT through IVPenControl.
    /// </summary>
    public class ViPenViewModel : BaseViewModel, IDisposable
    {
        public enum BBMode
        {
            None,
            Fast,
            Slow,
            Blink
        }

        private bool _apiBusy;
        private bool _spectrumVisible;
        private double _velocity = double.NaN;
        private double _acceleration = double.NaN;
        private double _excess = double.NaN;
        private double _temperature = double.NaN;
        private string _title;

        public ViPenViewModel(BleDevice device)
        {
            Device = device;
            Title = device.Title;
            SetValues();
        }

        public BleDevice Device { get; }

        public BBMode ModeBB { get; set; } = BBMode.Fast;

        public OperationToken Token { get; private set; } = new OperationToken();

        public ViMeasurementInterface Interface { get; set; }

        public bool SupressDispose { get; set; }

        public IVPenControl CurrentController { get; private set; }

        public IEnumerable<string> CapableOf()
        {
            yield return "V_T_ENV";
            yield return "V_V_RMS";
            yield return "V_ACC_RMS";
            yield return "V_KUR";

            yield return "V_V_RMS::V";
            yield return "V_V_RMS::P";
            yield return "V_V_RMS::O";
            yield return "V_V_SPEC::1600";
        }

        public bool ApiBusy
        {
            get => _apiBusy;
            set
            {
                _apiBusy = value;
                OnPropertyChanged(nameof(ApiBusy));
            }
        }

        private DeviceConnectionInfo GetConnection()
        {
            return new DeviceConnectionInfo { DeviceId = Device.Type, Connection = Device.Address.Address };
        }

        private async Task<IVPenControl> Connect()
        {
            if (CurrentController == null)
                CurrentController = VPenControlManager.GetController();
            if (!CurrentController.IsConnected)
                await CurrentController.ConnectAsync(GetConnection(), Token);
            if (!CurrentController.IsConnected)
                throw new Exception("GATT connection error!");
            return CurrentController;
        }

        /// <summary>
        /// Reads the pen's readings; with measure, also runs a measurement and returns its spectrum
        /// plot (null when the pen gave no data).
        /// </summary>
        public async Task<PlotModel> ReadData(bool measure)
        {
            if (IsBusy)
                return null;
            // Dispose (the page leaving) aborts this token: a read not yet connected then stops.
            var token = Token = new OperationToken();
            try
            {
                IsBusy = true;
                await Task.Run(() => { BleService.Instance.Stop(500); });
                if (token.IsAborted)
                    return null;
                var controller = await Connect();
                if (!measure)
                {
                    SetValues(await controller.ReadUserData(GetConnection(), Token));
                    return null;
                }

                if (!await controller.StartMeasurementAsync(GetConnection(), Token))
                    throw new Exception("Can't start measurement!");
                SetValues(await controller.ReadUserData(GetConnection(), Token));
                var data = await controller.Download(GetConnection(), Token);
                var (plot, spectrum) = await GetPlot(data);
                if (Interface != null)
                    Interface.PendingDataset = new VPendingDataset();
                await ViPen2ViewModel.UpdatePendingDataset(Interface, Temperature, Velocity, Acceleration, Excess, spectrum, "V_V_SPEC::1600");
                return plot;
            }
            catch
            {
                Dispose();
                throw;
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Sends one control command to the pen.
        /// </summary>
        public async Task Command(MessageType command)
        {
            try
            {
                IsBusy = true;
                await Task.Run(() => { BleService.Instance.Stop(500); });
                var controller = await Connect();
                if (!await controller.CustomCommand(GetConnection(), ViPenControl.SERVICE, ViPenControl.C_CTRL, BitConverter.GetBytes((ushort)command)))
                    throw new Exception("Characteristics set error!");
            }
            catch
            {
                Dispose();
                throw;
            }
            finally
            {
                IsBusy = false;
            }
        }

        public List<KeyValuePair<float, float>> LastValues { get; } = new List<KeyValuePair<float, float>>();

        public DateTime SaveTime { get; private set; }

        /// <summary>
        /// Spectrum lines are 1 Hz apart; any failure gives (null, null).
        /// </summary>
        public async Task<(PlotModel Plot, VSpectrum Spectrum)> GetPlot(VPenData data)
        {
            try
            {
                if (data == null)
                    return (null, null);
                var arr = await data.CheckAndConvert();
                var model = new PlotModel();
                var y = new LinearAxis
                {
                    Position = AxisPosition.Left,
                    MajorGridlineStyle = LineStyle.Solid,
                    MinorGridlineStyle = LineStyle.Solid,
                    MinorGridlineColor = OxyColor.FromArgb(128, 0xd3, 0xd3, 0xd3),
                    TextColor = OxyColors.Red,
                    TickStyle = TickStyle.Inside,
                    Title = Translate.Get(nameof(Translate.MMpS))
                };
                var x = new LinearAxis
                {
                    Position = AxisPosition.Bottom,
                    MajorGridlineStyle = LineStyle.Solid,
                    MinorGridlineStyle = LineStyle.Solid,
                    MinorGridlineColor = OxyColor.FromArgb(128, 0xd3, 0xd3, 0xd3),
                    TextColor = OxyColors.Blue,
                    TickStyle = TickStyle.Inside,
                    Title = Translate.Get(nameof(Translate.Hz))
                };
                model.Axes.Add(y);
                model.Axes.Add(x);
                var series = new LineSeries { Decimator = global::OxyPlot.Decimator.Decimate, StrokeThickness = 1, Color = OxyColors.DarkBlue };
                LastValues.Clear();
                for (var i = 0; i < arr.Length; i++)
                {
                    series.Points.Add(new DataPoint(i, arr[i]));
                    LastValues.Add(new KeyValuePair<float, float>(i, arr[i]));
                }
                model.Series.Add(series);
                if (series.Points.Max(p => p.Y) < 1)
                    y.Maximum = 1;
                SaveTime = DateTime.Now;
                return (model, new VSpectrum(arr, 1, VDirection.Undefined));
            }
            catch
            {
                return (null, null);
            }
        }

        public async Task SaveCsv()
        {
            if (LastValues.Count == 0)
                return;
            var builder = new StringBuilder();
            foreach (var i in LastValues)
            {
                builder.AppendLine($"{i.Key};{i.Value}");
            }
            var path = Path.Combine(FileSystemTools.RootPath, $"ViPen-sp-vel-{SaveTime:dd_MM_yyyy_h_mm_ss}.csv");
            await Task.Run(() => { File.WriteAllText(path, builder.ToString()); });
            await FileSystemTools.Instance.StartScanFilesAsync(new[] { path });
            FileSystemTools.Instance.LongAlert(path);
            await Share.RequestAsync(new ShareFileRequest { Title = Path.GetFileName(path), File = new ShareFile(path) });
        }

        public void SyncNewValues(BleDeviceValuesChangedEventArgs e)
        {
            try
            {
                Title = Translate.Get("Refreshed") + Device.Updated.ToLongTimeString();
                SetValues();
            }
            catch { }
        }

        /// <summary>
        /// The readings the advertisement carries (addresses 3 to 6, as ViPen-2).
        /// </summary>
        private void SetValues()
        {
            Velocity = GetValue(3);
            Acceleration = GetValue(4);
            Excess = GetValue(5);
            Temperature = GetValue(6);
            SetMode();
        }

        private void SetValues(ViPenControl.stUser_DataViPen data)
        {
            Velocity = data.Velocity * 0.01;
            Acceleration = data.Acceleration * 0.1;
            Excess = data.Kurtosis * 0.01;
            Temperature = data.Temperature * 0.01;
            SetMode();
        }

        private void SetMode()
        {
            if (Excess < 0) ModeBB = BBMode.Fast;
            else if (Excess >= 0 && Excess <= 2) ModeBB = BBMode.Slow;
            else if (Excess > 2) ModeBB = BBMode.Blink;
        }

        private double GetValue(int address)
        {
            var val = Device.Values.FirstOrDefault(i => i.SourceSignal.Address == address);
            return val != null ? val.Value : double.NaN;
        }

        public void Dispose()
        {
            Token.IsAborted = true;
            try
            {
                CurrentController?.Dispose();
            }
            finally
            {
                CurrentController = null;
            }
        }

        public bool SpectrumVisible
        {
            get => _spectrumVisible;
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

        public string V => "V=" + VibrationValueFormat.FormatVibration(Velocity);

        public string Units => $"{Translate.Get(nameof(Translate.Rms))} {Translate.Get(nameof(Translate.MMpS))}";

        public string Other =>
            $"t={Temperature:0} °C{Environment.NewLine}a={VibrationValueFormat.FormatVibrationAcc(Acceleration)} {Translate.Get(nameof(Translate.MpSS))}";

        public double Velocity
        {
            get => _velocity;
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
            get => _acceleration;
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
            get => _excess;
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
            get => _temperature;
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
            get => _title;
            set
            {
                _title = value;
                OnPropertyChanged(nameof(Title));
            }
        }
    }
}
