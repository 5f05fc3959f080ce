using System;
using System.Linq;
using System.Threading.Tasks;
using JalvaRel.Data;
using JalvaRel.Data.TDM;
using JalvaRel.IO.F73;
using JalvaRel.SharedControls;
using PDUnit.DataModel;
using PDUnit.DeviceControllers;
using PDUnit.Online;
using PDUnit.ViewModels;
using Xamarin.Forms;

namespace PDUnit.Views
{
    /// <summary>
    /// Tabbed screen of one live measurement (or of a stored entry, when the context has one). It
    /// owns the measurement (DeviceController), starts the device's reader when it appears, turns
    /// every reading into an OnlineEvent for its tabs and stops the reader when it is left.
    /// </summary>
    public class BaseMeasurementPage : TabbedPage
    {
        public static BaseMeasurementPage Current { get; private set; }

        private bool _panel, _gain, _scale, _filter;

        public BaseMeasurementPage(DeviceControllerContext context)
        {
            Context = context;
            Controller = new DeviceController(context);
            Controller.NewDataObtained += Controller_NewDataObtained;
            CurrentAppSettings = AppSettings.Default;
            Current = this;
            CurrentPageChanged += (s, e) => ApplyPanelState();
        }

        public DeviceControllerContext Context { get; }

        public DeviceController Controller { get; }

        public AppSettings CurrentAppSettings { get; }

        /// <summary>
        /// Amp of the last reading.
        /// </summary>
        public double Amplitude { get; private set; }

        /// <summary>
        /// Every reading of the selected channel, raised on the main thread.
        /// </summary>
        public event OnlineEventEventHandler OnlineEvent;

        /// <summary>
        /// What the tabs' button strips show: the strip itself, gain, scale and filter buttons.
        /// </summary>
        public void SetPanelState(bool panel, bool gain, bool scale, bool filter)
        {
            _panel = panel;
            _gain = gain;
            _scale = scale;
            _filter = filter;
            ApplyPanelState();
        }

        private void ApplyPanelState()
        {
            foreach (var page in Children.OfType<IBrowserPage>())
            {
                page.IsPanelVisible = _panel;
                page.IsGainVisible = _gain;
                page.IsScaleVisible = _scale;
                page.IsFilterVisible = _filter;
            }
        }

        public void InitMenu()
        {
            ToolbarItems.Add(new ToolbarItem(Translate.Get("CommonSettings"), "settings.png", async () => await OpenSettings()));
            ToolbarItems.Add(new ToolbarItem(Translate.Get("Done"), null, async () => await Navigation.PopAsync()));
        }

        private async Task OpenSettings()
        {
            switch (Controller.Action)
            {
                case DeviceActionType.UHFRoot:
                    await Navigation.PushModalAsync(new SettingsPage(new UhfSettingsPage(), CurrentAppSettings));
                    break;
                case DeviceActionType.TEVRoot:
                case DeviceActionType.ACRoot:
                    await Navigation.PushModalAsync(new SettingsPage(new TevSettingsPage(), CurrentAppSettings));
                    break;
                case DeviceActionType.HFRoot:
                    await Navigation.PushModalAsync(new SettingsPage(new HFWFSettingsView(), CurrentAppSettings.Waveform));
                    break;
            }
        }

        /// <summary>
        /// Lets the user pick the wireless phase reference (PFR) for external sync.
        /// </summary>
        public Task ShowPfrPopup()
        {
            if (CurrentPage is ContentPage page)
            {
                var popup = new CommentPopup(page, p => new PfrView(p));
                var model = new PfrViewViewModel(CurrentAppSettings);
                popup.BindAndShow(model);
                return model.LoadAsync();
            }
            return Task.CompletedTask;
        }

        public void SwitchTab()
        {
            if (Children.Count == 0) return;
            var index = Children.IndexOf(CurrentPage);
            CurrentPage = Children[(index + 1) % Children.Count];
        }

        /// <summary>
        /// Ends recording and opens the file browser to save the recorded file with the task and
        /// device.
        /// </summary>
        public async Task ShowArchivePage(bool navigateBack)
        {
            Controller.Rec(false);
            var result = new ActionFileResult(new DeviceAction(null, Controller.Action))
            {
                File = Controller.LastSavedFile,
                Device = Context.Device,
                Task = Context.Task,
                Waveforms = Controller.Reader?.Waveforms,
                Amplitude = Amplitude,
            };
            await Navigation.PushAsync(new FileBrowserTabbedPage(result) { NavigateBack = true });
        }

        /// <summary>
        /// Starts the device's reader; false when there is no device or it does not answer.
        /// </summary>
        public bool StartReading()
        {
            if (Context.Entry != null || Context.Device == null) return false;
            var controller = DeviceControllerManager.Current.GetController(Context.Device);
            return controller != null && Controller.Start(controller);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            Current = this;
            if (Controller.Reader == null)
                StartReading();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            if (Navigation.NavigationStack.Contains(this)) return;
            Controller.NewDataObtained -= Controller_NewDataObtained;
            Controller.Dispose();
            if (Current == this) Current = null;
        }

        private void Controller_NewDataObtained(object sender, MonitorDataObtainedEventArgs e)
        {
            var args = CreateEvent(e, Controller.Reader?.SelectedChannel ?? 0, CurrentAppSettings);
            if (args == null) return;
            Amplitude = args.Data.Amp;
            Device.BeginInvokeOnMainThread(() => OnlineEvent?.Invoke(this, args));
        }

        public static OnlineEventEventArgs CreateEvent(MonitorDataObtainedEventArgs e, int channel, AppSettings settings)
        {
            var data = e.Descriptor.Data.FirstOrDefault(d => d.Channel == channel) ?? e.Descriptor.Data.FirstOrDefault();
            if (data == null) return null;
            var amps = data.Pulses.Select(p => (double)p.ActualAmplitude).ToList();
            var units = GetUnits(data.MeasurementType);
            var result = new IntergralOnlineData
            {
                // the strongest pulse: in dB the largest value, in mV and V the largest magnitude with its sign
                Amp = amps.Count == 0 ? 0 : units == MeasurmentUnits.mV || units == MeasurmentUnits.V ? amps.OrderByDescending(Math.Abs).First() : amps.Max(),
                Power = amps.Count > 0 ? amps.Sum(a => a * a) / amps.Count : 0,
                Count = data.PulseCount,
                Units = units,
                Source = data,
                SourceEvent = e,
            };
            if (data.MeasurementType == MeasurementType.Millivolt || data.MeasurementType == MeasurementType.dBmV)
                result.Features = ACCalculator.TryCalculate(data, settings);
            return new OnlineEventEventArgs { Type = OnlineEventType.NewData, Data = result };
        }

        public static MeasurmentUnits GetUnits(MeasurementType type)
        {
            switch (type)
            {
                case MeasurementType.UHF: return MeasurmentUnits.Dbm;
                case MeasurementType.dBmV: return MeasurmentUnits.dBmV;
                case MeasurementType.ACO_dBmkV: return MeasurmentUnits.dBmkV;
                case MeasurementType.ACO_V: return MeasurmentUnits.V;
                default: return MeasurmentUnits.mV;
            }
        }
    }
}
