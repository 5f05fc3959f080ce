/*
 * Shows a spectrum plot for one BLE device. Refresh pauses the shared BLE service and downloads
 * data through the firmware manager using the page's OperationToken, and the view model turns the
 * bytes into the plot model. Save writes the view model's points to a timestamped CSV. The token
 * is shared with the download: its Progress changes are posted to the UI thread, and Cancel or
 * leaving the page sets IsAborted.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Text;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Plugin.Firmware;

using OxyPlot;
using OxyPlot.Annotations;
using OxyPlot.Axes;
using OxyPlot.Series;

using JalvaRel.BLE.Gui.ViewModels;

namespace JalvaRel.BLE.Gui
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SpectrumPage : ContentPage
    {
        private SpectrumPageViewModel viewModel;

        private readonly BleDevice _device;

        public OperationToken Token { get; } = new OperationToken();

        public SpectrumPage(BleDevice device)
        {
            _device = device;

            InitializeComponent();

            var controller = new PlotController();
            // Touch-down on the plot is handed to a CustomTouchManipulator rather than the default
            // controller behaviour.
            controller.BindTouchDown(
                new DelegatePlotCommand<OxyTouchEventArgs>((v, c, a) =>
                {
                    c.AddTouchManipulator(v, new CustomTouchManipulator(v), a);
                }));

            this.plot.Controller = controller;

            this.BindingContext = this.viewModel = new SpectrumPageViewModel();

            Token.PropertyChanged += Token_PropertyChanged;
        }

        private void Token_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(OperationToken.Progress))
            {
                // PropertyChanged may be raised off the UI thread during the download, so the
                // view-model update is posted to the main thread.
                Device.BeginInvokeOnMainThread(() => viewModel.Progress = Token.Progress);
            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // Leaving the page aborts any download still running on the shared token.
            Token.IsAborted = true;
        }

        public string SensorName { get; set; }

        async void RefreshClicked(object sender, EventArgs e)
        {
            await this.Load();
        }

        void CancelClicked(object sender, EventArgs e)
        {
            this.Token.IsAborted = true;
            viewModel.Progress = 0;
        }

        async void SaveClicked(object sender, EventArgs e)
        {
            try
            {
                if (viewModel.Points.Count == 0) return;

                StringBuilder sb = new StringBuilder();

                foreach (var point in viewModel.Points)
                {
                    // One line per point, key and value separated by a semicolon.
                    sb.AppendLine($"{point.Key};{point.Value}");
                }

                // Timestamp has one-second resolution, so two saves within the same second target
                // the same file, and WriteAllText overwrites it.
                string filepath = Path.Combine(FileSystemTools.RootPath, DateTime.Now.ToString("dd_MM_yyyy_HH_mm_ss") + ".csv");

                File.WriteAllText(filepath, sb.ToString());

                await FileSystemTools.Instance.StartScanFilesAsync(new string[] { filepath });

                FileSystemTools.Instance.LongAlert(filepath);
            }
            catch (Exception ex)
            {
                await BlePageHelper.OutError(this, ex);
            }
        }

        async Task Load()
        {
            try
            {
                viewModel.IsBusy = true;
                viewModel.Points.Clear();
                viewModel.SetCanSave();

                // Without connection info nothing is downloaded; the points stay cleared.
                var connectionInfo = VersionReaderManager.GetConnectionInfo(_device);
                if (connectionInfo != null)
                {
                    try
                    {
                        // The shared BLE service is stopped and given three seconds before the
                        // download; the finally block re-inits it even if the download throws or
                        // is aborted.
                        BleService.Instance.Stop(500);
                        await Task.Delay(3000);

                        // Cancel or a previous disappearance leaves the flag set, so it must be
                        // cleared before each new download.
                        Token.IsAborted = false;
                        // Data type id 2 is used when no type is selected.
                        var data = await CrossFirmwareManager.Current.Download(connectionInfo, Token, viewModel.DataType?.Id ?? 2);
                        if (data != null && data.Length > 0)
                        {
                            var model = await viewModel.GetPlotModel(data, viewModel.DataType?.Id ?? 2);
                            plot.Model = model;
                        }
                    }
                    finally
                    {
                        await Task.Run(() => BleService.Instance.Init());
                    }
                }
            }
            catch (Exception ex)
            {
                await BlePageHelper.OutError(this, ex);
            }
            finally
            {
                // Runs on success, error or abort, so the progress bar and busy state are always
                // reset.
                viewModel.Progress = 0;
                viewModel.IsBusy = false;
            }
        }
    }
}
