/*
 * Runs one vibration-measuring BLE device from a single page: it reads and writes the device
 * setup, syncs its clock, restores defaults, calibrates channels, reads harmonics and raw
 * waveforms, draws them with OxyPlot and exports them to xlsx. Every device operation follows one
 * pattern: stop BleService.Instance, set IsBusy, connect the controller, act, then in a finally
 * block disconnect, clear IsBusy and call Init on the service again. Setup, CurrentVpo,
 * SourceSignals, CurrentMeasure and the two plot models are shared between readers, redraws and
 * the export. CreatePlotModels must run before any read or redraw, because those methods
 * dereference HarmonicsModel and RawModel. Calibration also subscribes to BleService value events
 * and collects samples from them while it waits.
 */
using JalvaRel.BLE.Mapping;
using JalvaRel.Data;
using OxyPlot;
using OxyPlot.Axes;
using OxyPlot.Series;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Essentials;
using Xamarin.Forms;
using Forms9Patch;
using Plugin.Firmware;
using ClosedXML.Excel;
using Axis = OxyPlot.Axes.Axis;
using Command = Xamarin.Forms.Command;
using JalvaRel.Lora;

namespace JalvaRel.BLE.Gui.ViewModels
{

    public class ViBlockPageViewModel : BaseViewModel
    {
        /// <summary>
        /// This field is static, so every instance of this view model shares one value, and setting
        /// CalibrationVisible on one page changes what all the others read.
        /// </summary>
        private static bool calibrationVisible;
        private bool _isMeasureRefreshing;
        private string _title;
        private PlotModel _harmonicsModel;
        private PlotModel _rawModel;
        /// <summary>
        /// This is the number of samples per axis in a waveform block. It sizes both the
        /// short[2048,3] copy buffer and each ViBlockSignal.SourceSignal.
        /// </summary>
        private const int VIBLOCK_MEASURE_SIZE = 2048;
        /// <summary>
        /// This is the number of axes or channels in a waveform block, and it is also the column
        /// count of the copy buffer.
        /// </summary>
        private const int VIBLOCK_AXES = 3;
        /// <summary>
        /// ReadWaveforms passes this command byte to Controller.ReadBlock to request the signal
        /// block.
        /// </summary>
        public const byte DATA_CMD_SIGNAL = 1;
        public const byte DATA_CMD_HARMONICS = 2;
        /// <summary>
        /// Export file names start with this prefix, and Export only deletes aged .xlsx files whose
        /// names contain it.
        /// </summary>
        private const string XLSXPREFIX = "ViBlock-";


        /// <summary>
        /// The display starts in Spectrum mode, with labels taken from GetDisplayType.
        /// </summary>
        private EnumWrapper<ViBlockDataDisplayType> displayType = EnumWrapper<ViBlockDataDisplayType>.Create(ViBlockDataDisplayType.Spectrum, GetDisplayType);
        private ViBlockSetupViewModel _setup = ViBlockSetupViewModel.Empty();

        /// <summary>
        /// These hold one entry per hardware channel index 0..2. Their Position values are turned
        /// into the vpo mapping by SetNewVPO and checked for duplicates in WriteSetup.
        /// </summary>
        public ChannelInfo C0 { get; } = new ChannelInfo(0);
        public ChannelInfo C1 { get; } = new ChannelInfo(1);
        public ChannelInfo C2 { get; } = new ChannelInfo(2);

        /// <summary>
        /// These hold the calibration state for each channel. Calibrate finds an entry by its
        /// Channel number through AllCalibration.
        /// </summary>
        public ViBlockCalibration Cal0 { get; } = new ViBlockCalibration(0);
        public ViBlockCalibration Cal1 { get; } = new ViBlockCalibration(1);
        public ViBlockCalibration Cal2 { get; } = new ViBlockCalibration(2);

        /// <summary>
        /// ReadWaveforms refills this list with one entry per axis. RedrawWaveforms and Export then
        /// read it.
        /// </summary>
        public List<ViBlockSignal> SourceSignals { get; } = new List<ViBlockSignal>();
        /// <summary>
        /// This is the vpo array from the last waveform block. Its slot index is the position (0
        /// vertical, 1 cross, 2 axis) and its value is channel index + 1, as GetName decodes it.
        /// </summary>
        public byte[] CurrentVpo { get; private set; } = new byte[3];


        /// <summary>
        /// The reading and diagnostic models get a back reference to this instance. The plot models
        /// are not created here, so CreatePlotModels has to be called separately.
        /// </summary>
        public ViBlockPageViewModel(BleDevice device, Action<Exception> errorHandler)
        {
            this.ErrorHandler = errorHandler;

            Device = device;
            Title = device.Title;

            ReadingModel = new ViBlockReadingsModel(this);
            Diagnostic = new ViBlockDiagnosticModel(this);

            Controller = ViBlockManager.GetController();
            MeasureRefresh = new Command(MeasureRefreshHandler);

            DisplayType.PropertyChanged += DisplayType_PropertyChanged;
        }

        /// <summary>
        /// Changing the selected display type redraws the raw plot and resets the axes, so the new
        /// units are not shown with the old zoom. Any exception is discarded, for instance while
        /// RawModel is still null.
        /// </summary>
        private void DisplayType_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(DisplayType.Value))
            {
                try
                {
                    this.RedrawWaveforms(true);
                }
                catch
                {
                }
            }
        }

        public bool CalibrationVisible
        {
            get
            {
                return calibrationVisible;
            }

            set
            {
                calibrationVisible = value;
                OnPropertyChanged();
            }
        }



        /// <summary>
        /// Raw and Spectrum map to translated labels. Any other value falls back to its enum name.
        /// </summary>
        public static string GetDisplayType(ViBlockDataDisplayType value)
        {
            switch (value)
            {
                case ViBlockDataDisplayType.Raw:
                    return Translate.Get("Acceleration");
                case ViBlockDataDisplayType.Spectrum:
                    return Translate.Get("Spectrum");
            }
            return value.ToString();

        }

        public EnumWrapper<ViBlockDataDisplayType> DisplayType
        {
            get => displayType;
            set
            {
                displayType = value;
                // A replacement wrapper gets the same label function, so its labels match those of
                // the default one.
                displayType.Setup(GetDisplayType);
                OnPropertyChanged();

            }
        }



        public Action<Exception> ErrorHandler { get; }

        public ICommand MeasureRefresh { get; }

        /// <summary>
        /// Async void is used because the handler backs an ICommand. For that reason every
        /// exception is routed to ErrorHandler instead of being thrown. The refreshing flag is
        /// cleared before the read starts.
        /// </summary>
        public async void MeasureRefreshHandler()
        {
            try
            {
                IsMeasureRefreshing = false;
                await ReadMeasure();

            }
            catch (Exception ex)
            {
                ErrorHandler?.Invoke(ex);
            }
        }


        public bool IsMeasureRefreshing
        {
            get => _isMeasureRefreshing;
            set
            {
                _isMeasureRefreshing = value;
                OnPropertyChanged();
            }
        }

        public ViBlockReadingsModel ReadingModel { get; }
        public ViBlockDiagnosticModel Diagnostic { get; }

        public string Title
        {
            get => _title;
            set
            {
                _title = value;
                OnPropertyChanged();
            }
        }

        public OperationToken Token { get; set; }

        /// <summary>
        /// Identifies the device to the controller by its Type and its address.
        /// </summary>
        private DeviceConnectionInfo GetConnection()
        {
            return new DeviceConnectionInfo
            { DeviceId = Device.Type, Connection = Device.Address.Address };
        }


        public ViBlockSetupViewModel Setup
        {
            get => _setup;
            set
            {
                _setup = value;
                OnPropertyChanged(nameof(Setup));
                OnPropertyChanged(nameof(DeviceTitle));
            }
        }

        /// <summary>
        /// Builds a title such as Name - "SetupName". Null parts become empty text through
        /// concatenation, so a missing template or setup never throws.
        /// </summary>
        public string DeviceTitle => Device?.Template?.Name + " - \"" + Setup?.Name + "\"";

        public bool SetupExists { get; private set; }
        public DateTime SourceSignalsTime { get; private set; }

        /// <summary>
        /// SetupExists is cleared first, so it stays false if the read fails. With connect=false
        /// the caller's open connection is reused, as Calibrate does. The finally block disconnects
        /// regardless of connect. resetBusy=false leaves IsBusy set for the caller.
        /// </summary>
        public async Task ReadSetup(bool connect = true, bool resetBusy = true)
        {
            try
            {
                this.SetupExists = false;
                await Task.Run(() =>
                {
                    BleService.Instance.Stop(500);
                });


                IsBusy = true;
                if (connect)
                {
                    await Controller.ConnectAsync(GetConnection(), Token);
                }
                var s = await Controller.ReadSetup();
                // Applies the struct just read to the UI state and the channels while the
                // connection is still open, because ResetSetup may read the device time.
                await ResetSetup(s);
            }
            finally
            {
                await Task.Run(() =>
                {
                    BleService.Instance.Init();
                });


                await Controller.Disconnect();
                if (resetBusy)
                {
                    IsBusy = false;
                }

            }
        }

        /// <summary>
        /// Wraps the raw struct in a new setup view model and marks it as existing. The device time
        /// is only queried when the setup says it is visible, and that query needs a live
        /// connection. Each channel then takes its position from vpo, and slow mode follows the
        /// measure type.
        /// </summary>
        private async Task ResetSetup(stSetupViblock setupStruct)
        {
            var setup = new ViBlockSetupViewModel(setupStruct);
            this.Setup = setup;
            this.SetupExists = true;
            if (setup.TimeVisible)
            {
                Setup.TimeInfo = $"{Translate.Get("DeviceTime")} {await Controller.ReadTime()}";
            }

            C0.Set(setup.Setup.vpo);
            C1.Set(setup.Setup.vpo);
            C2.Set(setup.Setup.vpo);

            ReadingModel.SlowModeEnabled = setup.MeasureType.Value == enMeasureType.MEASURE_SLOW;
        }

        /// <summary>
        /// Yields C0, C1, C2 in that order, so the enumeration order matches the channel index.
        /// </summary>
        private IEnumerable<ChannelInfo> Channels()
        {
            yield return C0;
            yield return C1;
            yield return C2;
        }

        /// <summary>
        /// Writes the phone's current local time to the device. TimeInfo shows that same local
        /// value rather than a time read back from the device.
        /// </summary>
        public async Task SyncTime()
        {
            try
            {
                await Task.Run(() =>
                {
                    BleService.Instance.Stop(500);
                });

                IsBusy = true;
                DateTime time = DateTime.Now;
                await Controller.ConnectAsync(GetConnection(), Token);
                await Controller.WriteTime(time);
                Setup.TimeInfo = $"{Translate.Get("DeviceTime")} {time}";
            }
            finally
            {
                await Controller.Disconnect();
                IsBusy = false;

                await Task.Run(() =>
                {
                    BleService.Instance.Init();
                });
            }
        }

        /// <summary>
        /// Sends the controller's Default command, using the same stop/connect/disconnect/Init
        /// wrapping as the other device operations.
        /// </summary>
        public async Task Default()
        {
            try
            {
                await Task.Run(() =>
                {
                    BleService.Instance.Stop(500);
                });


                IsBusy = true;
                await Controller.ConnectAsync(GetConnection(), Token);
                await Controller.Default();

            }
            finally
            {
                await Controller.Disconnect();
                IsBusy = false;
                await Task.Run(() =>
                {
                    BleService.Instance.Init();
                });
            }
        }

        /// <summary>
        /// A dummy setup writes nothing, but the service still stops and restarts and the
        /// controller still disconnects. With disconnect=false the link stays open for the
        /// ReadSetup(false, false) call that follows in Calibrate.
        /// </summary>
        public async Task WriteSetup(bool disconnect = true, bool resetBusy = true)
        {
            try
            {
                await Task.Run(() =>
                {
                    BleService.Instance.Stop(500);
                });


                if (!Setup.IsDummy)
                {
                    IsBusy = true;
                    Setup.NewVpo = null;

                    // Channels set to None are ignored. Any position claimed by two channels
                    // aborts the write. For example, C0 and C2 both set to Vertical form a group
                    // of 2, and the method throws the translated IncorrectAxisMapping message.
                    if (Channels().Where(c => c.Position.Value != ChannelPosition.None).GroupBy(c => c.Position.Value).Any(c => (c.Count() > 1)))
                    {
                        throw new Exception(Translate.Get("IncorrectAxisMapping"));
                    }

                    SetNewVPO();

                    await Controller.ConnectAsync(GetConnection(), Token);
                    // The struct sent to the device is also passed to ResetSetup, so the UI shows
                    // what was written without a second read.
                    var setupStruct = Setup.Restore();
                    await Controller.WriteSetup(setupStruct);


                    ReadingModel.SlowModeEnabled = Setup.MeasureType.Value == enMeasureType.MEASURE_SLOW;

                    await this.ResetSetup(setupStruct);
                }
            }
            finally
            {
                if (disconnect)
                {
                    await Controller.Disconnect();
                }
                if (resetBusy)
                {
                    IsBusy = false;
                }

                await Task.Run(() =>
                {
                    BleService.Instance.Init();
                });
            }
        }

        /// <summary>
        /// Slot (int)Position - 1 receives channel Index + 1. For example, C2 at a position whose
        /// value is 1 sets NewVpo[0] = 3. Slots no channel claims stay 0.
        /// </summary>
        private void SetNewVPO()
        {
            Setup.NewVpo = new byte[3];
            foreach (var item in Channels())
            {
                if (item.Position.Value != ChannelPosition.None)
                {
                    Setup.NewVpo[(int)item.Position.Value - 1] = (byte)(item.Index + 1);
                }
            }
        }

        /// <summary>
        /// The event handler is attached before anything else, and the finally block always
        /// detaches it, including on the early returns. CurrentItem is set to null first, so
        /// samples that arrive before setup is complete are ignored.
        /// </summary>
        public async Task Calibrate(int channelNum, int stepIndex)
        {
            this.CurrentItem = null;
            BleService.Instance.ValuesChanged += this.Instance_ValuesChanged;
            var channel = AllCalibration().FirstOrDefault(c => c.Channel == channelNum);
            var item = channel.Items.FirstOrDefault(i => i.Step == stepIndex);
            try
            {
                item.Accumulator.Clear();
                channel.Calculated = false;

                IsBusy = true;
                SetNewVPO();
                // Finds the vpo slot that holds this channel. A channel with no position gives -1,
                // and calibration then stops without changing the coefficient.
                var valueIndex = Setup.NewVpo.ToList().IndexOf((byte)(channelNum + 1));
                if (valueIndex < 0)
                {
                    return;
                }

                // The handler picks samples whose source address equals VelocityAddress plus the
                // slot. For example, a channel in slot 2 is read at VelocityAddress + 2.
                item.ValueAddress = ViBlockReadingsModel.VelocityAddress + valueIndex;
                this.CurrentItem = item;//for data callback
                Setup.CheckFactor();
                // Writing a coefficient of 1 first makes the device report unscaled values, so the
                // factor is computed from raw readings.
                Setup.NewCoeff[channelNum] = 1;
                await WriteSetup(false, false);

                // Reads the setup back over the still-open link. ReadSetup's finally then
                // disconnects and calls Init on BleService, and the wait below collects values
                // from the service's events.
                await this.ReadSetup(false, false);

                var watch = new Stopwatch();
                watch.Start();
                // Polls every 100 ms for at most 30 s. It leaves early once the accumulator holds
                // MinSamples values. Otherwise Verify runs on whatever was collected.
                while (watch.Elapsed.TotalSeconds < 30)
                {
                    if (item.Accumulator.Count >= ViBlockCalibrationItem.MinSamples)
                    {
                        break;
                    }
                    await Task.Delay(100);
                }

                item.Verify();
                if (!channel.Enough)
                {
                    return;
                }

                // The factor is only stored in Setup.NewCoeff and the channel is marked
                // calculated. This method does not write it to the device.
                var coeff = (float)channel.CalculateFactor();
                Setup.CheckFactor();
                Setup.NewCoeff[channelNum] = coeff;
                channel.Calculated = true;

            }
            finally
            {
                BleService.Instance.ValuesChanged -= this.Instance_ValuesChanged;
                // UpdateState runs whether calibration succeeded, returned early or threw.
                channel.UpdateState();
                this.IsBusy = false;
            }
        }

        /// <summary>
        /// Only events from this device's address are used, and only while a calibration item is
        /// active. The first value at the item's address is added to its accumulator. Exceptions
        /// are discarded, so they never reach the event raiser.
        /// </summary>
        private void Instance_ValuesChanged(object sender, BleDeviceValuesChangedEventArgs e)
        {
            try
            {
                if (CurrentItem != null && e.Device.Address.IsEqyals(Device.Address))
                {
                    var value = e.Device.Values.FirstOrDefault(v => v.SourceSignal.Address == CurrentItem.ValueAddress);
                    if (value != null)
                    {
                        CurrentItem.Accumulator.Add(value.Value);
                    }
                }
            }
            catch
            {
            }
        }

        public ViBlockCalibrationItem CurrentItem { get; set; }

        public IEnumerable<ViBlockCalibration> AllCalibration()
        {
            yield return Cal0;
            yield return Cal1;
            yield return Cal2;
        }

        public BleDevice Device { get; }
        IViBlockControl Controller { get; }



        /// <summary>
        /// Polls every 100 ms and returns false as soon as the view model is idle. It returns true
        /// only if the view model is still busy after the timeout. Callers treat true as a reason
        /// to skip their work.
        /// </summary>
        public async Task<bool> WaitBusy(int seconds = 10)
        {
            var watch = new Stopwatch();
            watch.Start();
            while (watch.Elapsed.TotalSeconds < seconds)
            {
                if (IsBusy == false)
                {
                    return false;
                }
                await Task.Delay(100);
            }

            return IsBusy;
        }

        public async Task ReadMeasure()
        {
            await ConnectAndRead(() => ReadHarmonisc());


        }

        public stMeasureViBlock? CurrentMeasure { get; private set; } = null;

        /// <summary>
        /// Expects an open connection and the plot models from CreatePlotModels. GetValid yields
        /// harmonics keyed by channel 0..2. The chart is rebuilt from scratch each time: old series
        /// and category labels are cleared first.
        /// </summary>
        private async Task ReadHarmonisc()
        {
            CurrentMeasure = await Controller.ReadMeasure(Token);
            Diagnostic.Update();

            var vpoValue = CurrentMeasure.Value.GetValid();

            HarmonicsModel.Series.Clear();

            var ax = HarmonicsModel.Axes.OfType<CategoryAxis>().FirstOrDefault();
            ax.Labels.Clear();


            if (vpoValue.Values.Any(v => v != null && v.Length > 0))
            {
                // Harmonics below 5% of the largest amplitude across all channels are left out of
                // the frequency labels. For example, a maximum of 4.0 gives a threshold of 0.2.
                var maxamp = vpoValue.SelectMany(p => p.Value).Max(a => a.Amplitude) * 0.05;
                // Frequencies are rounded to whole hertz, sorted and de-duplicated. For example,
                // 49.6 and 50.3 both become the single label "50".
                var freqs = vpoValue
                    .SelectMany(p => p.Value)
                    .Where(a => a.Amplitude > maxamp)
                    .Select(f => Math.Round(f.Frequency))
                    .OrderBy(f => f)
                    .Distinct().ToArray();
                foreach (var baseFreq in freqs)
                {
                    ax.Labels.Add(baseFreq.ToString());
                }

                // One bar series per channel, titled by that channel's position in the measure's
                // vpo.
                BarSeries[] bars = new BarSeries[3];
                for (byte i = 0; i < 3; i++)
                {
                    bars[i] = new BarSeries
                    {
                        Title = GetName(i, CurrentMeasure.Value.vpo)
                    };
                    HarmonicsModel.Series.Add(bars[i]);
                }

                // For each label, each channel adds either the amplitude of its first harmonic
                // that rounds to that frequency or 0. This keeps the bar order aligned with the
                // labels, and a category index of -1 lets the item position choose the category. A
                // channel missing from the dictionary gets no bars.
                foreach (var baseFreq in freqs)
                {
                    for (int i = 0; i < 3; i++)
                    {
                        if (vpoValue.ContainsKey(i))
                        {
                            if (vpoValue[i].Any(f => Math.Round(f.Frequency) == baseFreq))
                            {
                                bars[i].Items.Add(new BarItem(vpoValue[i].First(f => Math.Round(f.Frequency) == baseFreq).Amplitude, -1));
                            }
                            else
                            {
                                bars[i].Items.Add(new BarItem(0, -1));
                            }

                        }

                    }
                }
            }
            HarmonicsModel.InvalidatePlot(true);
        }

        /// <summary>
        /// The channel's position is the index of channel + 1 in vpo. For example, with vpo
        /// {2,3,1}, channel 0 finds 1 at index 2 and is named D_Axis. A channel not present in vpo
        /// gets "N/A".
        /// </summary>
        public static string GetName(byte channel, byte[] vpo)
        {
            switch (vpo.ToList().IndexOf((byte)(channel + 1)))
            {
                case 0:
                    return Translate.Get("D_Vert");
                case 1:
                    return Translate.Get("D_Cross");
                case 2:
                    return Translate.Get("D_Axis");

            }
            return "N/A";
        }

        /// <summary>
        /// Uses the same lookup as GetName but returns short labels, which Export uses for sheet
        /// names.
        /// </summary>
        public static string GetShortName(byte channel, byte[] vpo)
        {
            switch (vpo.ToList().IndexOf((byte)(channel + 1)))
            {
                case 0:
                    return Translate.Get("D_V");
                case 1:
                    return Translate.Get("D_P");
                case 2:
                    return Translate.Get("D_O");

            }
            return "N/A";
        }

        /// <summary>
        /// Both models start with the MMpS title. RedrawWaveforms retitles the raw model's axes for
        /// the current display type.
        /// </summary>
        public void CreatePlotModels()
        {
            this.HarmonicsModel = GetPlotModel(Translate.Get("MMpS"));
            this.RawModel = GetPlotModelRaw(Translate.Get("MMpS"));
        }

        public PlotModel HarmonicsModel
        {
            get => _harmonicsModel;
            set
            {
                _harmonicsModel = value;
                OnPropertyChanged();
            }
        }

        public PlotModel RawModel
        {
            get => _rawModel;
            set
            {
                _rawModel = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Puts values on a linear bottom axis and frequency labels on a left CategoryAxis.
        /// ReadHarmonisc looks up that CategoryAxis to fill its labels.
        /// </summary>
        private PlotModel GetPlotModel(string title)
        {
            var model = new PlotModel();

            var valueAxis = new LinearAxis
            {
                Position = AxisPosition.Bottom,
                MajorGridlineStyle = OxyPlot.LineStyle.Solid,
                MinorGridlineStyle = OxyPlot.LineStyle.Solid,
                MinorGridlineColor = OxyColor.FromArgb(128, 211, 211, 211),
                TextColor = OxyColors.Blue,
                Title = title,
                TickStyle = OxyPlot.Axes.TickStyle.Inside
            };

            var labelAxis = new CategoryAxis
            {
                MajorGridlineStyle = OxyPlot.LineStyle.Solid,
                MinorGridlineStyle = OxyPlot.LineStyle.Solid,
                MinorGridlineColor = OxyColor.FromArgb(128, 211, 211, 211),
                Position = AxisPosition.Left,
                TextColor = OxyColors.Red,
                Title = Translate.Get("Hz"),
                TickStyle = OxyPlot.Axes.TickStyle.Inside
            };



            model.Axes.Add(valueAxis);
            model.Axes.Add(labelAxis);


            return model;
        }

        /// <summary>
        /// The value axis is added first and the frequency/time axis second. RedrawWaveforms relies
        /// on that order when it sets Axes[0] and Axes[1] titles.
        /// </summary>
        private PlotModel GetPlotModelRaw(string title)
        {
            var model = new PlotModel();
            model.IsLegendVisible = true;
            model.Legends.Add(new OxyPlot.Legends.Legend { LegendPosition = OxyPlot.Legends.LegendPosition.TopRight });

            var valueAxis = new LinearAxis
            {
                Position = AxisPosition.Left,
                MajorGridlineStyle = OxyPlot.LineStyle.Solid,
                MinorGridlineStyle = OxyPlot.LineStyle.Solid,
                MinorGridlineColor = OxyColor.FromArgb(128, 211, 211, 211),
                TextColor = OxyColors.Red,
                Title = title,
                TickStyle = OxyPlot.Axes.TickStyle.Inside
            };

            model.Axes.Add(valueAxis);

            var labelAxis = new LinearAxis
            {
                MajorGridlineStyle = OxyPlot.LineStyle.Solid,
                MinorGridlineStyle = OxyPlot.LineStyle.Solid,
                MinorGridlineColor = OxyColor.FromArgb(128, 211, 211, 211),
                Position = AxisPosition.Bottom,
                TextColor = OxyColors.Blue,
                Title = Translate.Get("Hz"),
                TickStyle = OxyPlot.Axes.TickStyle.Inside
            };
            model.Axes.Add(labelAxis);


            return model;
        }


        public async Task ReadDataAndHarmonicsAsync()
        {
            await ConnectAndRead(() => ReadDataAndHarmonics());
        }

        /// <summary>
        /// Does not connect by itself, so it must run inside ConnectAndRead. The waveforms are read
        /// before the harmonics.
        /// </summary>
        public async Task ReadDataAndHarmonics()
        {
            await this.ReadWaveforms();
            await this.ReadHarmonisc();
        }

        public async Task ReadRaw()
        {
            await this.ConnectAndRead(() => ReadWaveforms());
        }

        /// <summary>
        /// If the view model is still busy after the 10 s default wait, the read is skipped without
        /// an error. Otherwise the callback runs on an open connection, and the finally block
        /// always disconnects, clears IsBusy and calls Init on BleService again.
        /// </summary>
        public async Task ConnectAndRead(Func<Task> readCallback)
        {
            if (await WaitBusy())
            {
                return;
            }

            try
            {
                await Task.Run(() =>
                {
                    BleService.Instance.Stop(500);
                });


                IsBusy = true;
                await Controller.ConnectAsync(GetConnection(), Token);

                await readCallback();
            }
            finally
            {
                await Controller.Disconnect();
                IsBusy = false;
                await Task.Run(() =>
                {
                    BleService.Instance.Init();
                });
            }
        }

        /// <summary>
        /// Does nothing while busy or before any waveform has been read. The file name is the
        /// prefix plus SourceSignalsTime in the dd_MM_yyyy_HH_mm_ss format. An existing file of
        /// that name is replaced. The workbook is built off the UI thread and then handed to the
        /// share sheet.
        /// </summary>
        public async Task ExportAsync()
        {
            if (await WaitBusy())
            {
                return;
            }

            if (!this.SourceSignals.Any())
            {
                return;
            }
            try
            {

                IsBusy = true;
                var path = Path.Combine(FileSystemTools.RootPath,
                    XLSXPREFIX + SourceSignalsTime.ToString("dd_MM_yyyy_HH_mm_ss") + ".xlsx");
                if (File.Exists(path))
                {
                    File.Delete(path);
                }

                await Task.Run(() =>
                {
                    Export(path, FileSystemTools.RootPath);
                });
                var name = Path.GetFileName(path);
                await Xamarin.Essentials.Share.RequestAsync(new ShareFileRequest
                {
                    Title = name,
                    File = new ShareFile(path)
                });


            }
            finally
            {
                IsBusy = false;
            }




        }

        /// <summary>
        /// First removes prefixed exports in root whose name-encoded time is more than 7 days old.
        /// Files whose names do not parse, or that cannot be deleted, are skipped silently. Each
        /// signal then gets two sheets, one for acceleration and one for spectrum.
        /// </summary>
        private void Export(string path, string root)
        {
            foreach (var item in Directory.EnumerateFiles(root, "*.xlsx", SearchOption.TopDirectoryOnly))
            {
                try
                {
                    if (item.Contains(XLSXPREFIX))
                    {
                        var name = Path.GetFileNameWithoutExtension(item).Replace(XLSXPREFIX, string.Empty);

                        var time = DateTime.ParseExact(name, "dd_MM_yyyy_HH_mm_ss", CultureInfo.InvariantCulture);
                        if ((DateTime.Now - time).TotalDays > 7)
                        {
                            File.Delete(item);
                        }
                    }
                }
                catch
                {

                }
            }

            using (var workbook = new XLWorkbook())
            {
                foreach (var data in SourceSignals)
                {
                    var name = GetShortName(data.Channel, this.CurrentVpo);
                    // This value is used as the x step of the acceleration sheet, so row i holds i
                    // * (1 / Freq).
                    double freqSecond = 1 / data.Freq;

                    // Subtracts the mean so the exported acceleration is centred on zero, matching
                    // the Raw plot.
                    var ave = data.SourceSignal.Average();
                    AddXLWorkbook(workbook, name + "-" + Translate.Get("Acceleration"),
                        Translate.Get("Sec"), Translate.Get("MpSS"),
                        data.SourceSignal.Select(s => s - ave).ToArray(), 0, data.SourceSignal.Length, freqSecond);

                    // Exports spectrum bins 1 up to SourceSignal.Length / 2 - 1. Bin 0 is skipped,
                    // and the x value is bin * SpectrumStep.
                    AddXLWorkbook(workbook, name + "-" + Translate.Get("Spectrum"),
                        Translate.Get("Hz"), Translate.Get("MMpS"),
                        data.Spectrum, 1, data.SourceSignal.Length/2, data.SpectrumStep);
                }
                workbook.SaveAs(path);
            }
        }

        /// <summary>
        /// Row 1 holds the axis names and data starts at row 2. Element i is written with x = i *
        /// step. For example, with from=1 and step 0.5, row 2 holds 0.5 and data[1].
        /// </summary>
        private void AddXLWorkbook(XLWorkbook workbook, string sheetName, string xName, string yName, double[] data, int from, int to, double step)
        {
            // Excel takes at most 31 characters in a sheet name.
            var worksheet = workbook.Worksheets.Add(sheetName.Length > 31 ? sheetName.Substring(0, 31) : sheetName);

            worksheet.Cell("A" + 1).Value = xName;
            worksheet.Cell("B" + 1).Value = yName;

            int index = 2;
            for (int i = from; i < to; i++)
            {
                worksheet.Cell("A" + index).Value = i * step;
                worksheet.Cell("B" + index).Value = data[i];
                index++;
            }
        }

        private async Task ReadWaveforms()
        {
            // Requests exactly as many bytes as the stSignalViBlock struct occupies, then
            // deserializes them into it.
            var size = Marshal.SizeOf(typeof(stSignalViBlock));
            var buffer = await Controller.ReadBlock(Token, size, DATA_CMD_SIGNAL);
            var signal = buffer.Deserialize<stSignalViBlock>();


            short[,] array = new short[VIBLOCK_MEASURE_SIZE, VIBLOCK_AXES];


            // Buffer.BlockCopy fills the 2D array row by row. Row j therefore holds the three axis
            // values of sample j, and array[j, i] is axis i at sample j.
            Buffer.BlockCopy(signal.measure_buf, 0, array, 0, signal.measure_buf.Length);



            // CurrentVpo is updated together with the signals, so the plot and export names match
            // this block.
            this.CurrentVpo = signal.vpo;
            this.SourceSignals.Clear();
            for (byte i = 0; i < VIBLOCK_AXES; i++)
            {
                var v = new ViBlockSignal
                {
                    Channel = i,
                    SourceSignal = new double[VIBLOCK_MEASURE_SIZE],
                    Freq = signal.freq
                };
                for (var j = 0; j < VIBLOCK_MEASURE_SIZE; j++)
                {
                    // Each raw short is scaled by its axis coefficient from the same block.
                    v.SourceSignal[j] = array[j, i] * signal.coeff[i];
                }
                this.SourceSignals.Add(v);
            }

            // ProcessMany runs off the UI thread. The timestamp is taken only after processing
            // finishes, and Export later builds its file name from it.
            await Task.Run(()=> ViBlockMath.ProcessMany(this.SourceSignals, false));
            SourceSignalsTime = DateTime.Now;
            this.RedrawWaveforms();

        }

        /// <summary>
        /// Clears the old series. resetAxes resets each axis's view, and the display-type handler
        /// requests this when switching modes.
        /// </summary>
        private void RedrawWaveforms(bool resetAxes = false)
        {
            this.RawModel.Series.Clear();
            if(resetAxes)
            {
                foreach (var item in this.RawModel.Axes)
                {
                    item.Reset();
                }
            }

            if (DisplayType.Value == ViBlockDataDisplayType.Spectrum)
            {
                this.RawModel.Axes[0].Title = Translate.Get("MMpS");
                this.RawModel.Axes[1].Title = Translate.Get("Hz");

                foreach (var data in this.SourceSignals)
                {
                    var series = new LineSeries
                    {
                        Title = GetName(data.Channel, CurrentVpo),
                        Decimator = OxyPlot.Decimator.Decimate
                    };
                    // Starts at bin 1 and stops before half the spectrum length. The x value is
                    // bin * SpectrumStep, so with a step of 0.5, bin 4 is drawn at 2 Hz.
                    for (int j = 1; j < data.Spectrum.Length / 2; j++)
                    {
                        series.Points.Add(new DataPoint(j * data.SpectrumStep, data.Spectrum[j]));
                    }
                    this.RawModel.Series.Add(series);
                }
            }
            else
            {
                this.RawModel.Axes[0].Title = Translate.Get("MpSS");
                this.RawModel.Axes[1].Title = Translate.Get("Sec");

                foreach (var data in this.SourceSignals)
                {

                    var series = new LineSeries
                    {
                        Title = GetName(data.Channel, CurrentVpo),
                        Decimator = OxyPlot.Decimator.Decimate
                    };

                    // Each sample j is drawn at time j * (1 / Freq), with the signal's mean
                    // subtracted so the trace is centred on zero.
                    double freqSecond = 1 / data.Freq;
                    var ave = data.SourceSignal.Average();

                    for (int j = 0; j < data.SourceSignal.Length; j++)
                    {
                        series.Points.Add(new DataPoint(j * freqSecond, data.SourceSignal[j] - ave));
                    }
                    this.RawModel.Series.Add(series);
                }
            }
            // Passing true makes OxyPlot refresh its data before the plot is redrawn.
            this.RawModel.InvalidatePlot(true);
        }

    }
}
