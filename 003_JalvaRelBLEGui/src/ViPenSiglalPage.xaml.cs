/*
 * A Xamarin.Forms page that shows a BLE vibration device through a ViPenViewModel: appearing reads
 * data and starts an icon animation loop, disappearing stops the loop, disposes the view model and
 * re-initialises BleService. The SupressDispose flag carries state between these two events. The
 * schematic callback and the Settings, Save and Scan handlers set it, so the next disappearance
 * keeps the view model and the next appearance skips the reload, and OnAppearing then clears it.
 * Start reads a measurement into the plot, and enough taps reveal a hidden calibration menu item.
 */
using System;
using System.Threading.Tasks;
using OxyPlot;
using OxyPlot.Series;
using OxyPlot.Xamarin.Forms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using JalvaRel.BLE.Gui.ViewModels;
using JalvaRel.Vibration.Client;
using JalvaRel.Vibration.Protocol;

namespace JalvaRel.BLE.Gui
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ViPenSiglalPage : ContentPage
    {
        public ViPenViewModel viewModel;

        public ViPenSiglalPage(BleDevice device)
        {
            InitializeComponent();
            // The field and the BindingContext hold one instance, so XAML bindings and these
            // handlers act on the same state.
            BindingContext = viewModel = new ViPenViewModel(device);
            viewModel.Interface = new ViMeasurementInterface(this, viewModel.CapableOf());
            // Setting the flag here keeps the view model alive when the page is left to show the
            // schematic, and skips ReadData on the return.
            viewModel.Interface.SchematicReadyToShowCallback = () =>
            {
                viewModel.SupressDispose = true;
            };
            viewModel.Interface.BusyCallback = (isBusy) => { viewModel.ApiBusy = isBusy; };
            var plotController = new PlotController();
            // Each touch-down starts a CustomTouchManipulator in place of the default touch
            // handling of the plot.
            plotController.BindTouchDown(new DelegatePlotCommand<OxyTouchEventArgs>(
                (view, controller, args) =>
                    {
                        controller.AddTouchManipulator(view, new CustomTouchManipulator(view), args);
                    }));
            plot.Controller = plotController;

        }

        /// <summary>
        /// Fire-and-forget loop started by OnAppearing; it runs until ModeBB becomes None or Showed
        /// turns false, and Showed is rechecked around each await because the page can disappear
        /// mid-animation.
        /// </summary>
        async void Rotate()
        {
            // The short delay lets the view model's mode settle before the first check.
            await Task.Delay(200);
            while (viewModel.ModeBB != ViPenViewModel.BBMode.None && Showed)
            {
                try
                {
                    if (!Showed) { break; }
                    switch (viewModel.ModeBB)
                    {
                        case ViPenViewModel.BBMode.None:
                            break;
                        case ViPenViewModel.BBMode.Fast:
                            if (imageBB.Opacity < 1)
                            {
                                imageBB.Opacity = 1;
                            }
                            if (Showed)
                            {
                                // One turn takes 800 ms; the zero-length RotateTo(0) then resets
                                // the angle, since rotating to 360 again from 360 would not move.
                                await imageBB.RotateTo(360, 800, Easing.Linear);
                            }

                            if (Showed)
                            {
                                await imageBB.RotateTo(0, 0);
                            }
                            break;
                        case ViPenViewModel.BBMode.Slow:

                            if (imageBB.Opacity < 1)
                            {
                                imageBB.Opacity = 1;
                            }
                            if (Showed)
                            {
                                // Same as Fast but one turn takes 2400 ms.
                                await imageBB.RotateTo(360, 2400, Easing.Linear);
                            }

                            if (Showed)
                            {
                                await imageBB.RotateTo(0, 0);
                            }
                            break;
                        case ViPenViewModel.BBMode.Blink:
                            // Each pass toggles opacity, 1 to 0.5 or 0.5 to 1, so the icon blinks
                            // once per second.
                            if (imageBB.Opacity < 1)
                            {
                                imageBB.Opacity = 1;
                            }
                            else
                            {
                                imageBB.Opacity = .5;
                            }
                            if (Showed)
                            {
                                await Task.Delay(1000);
                            }
                            break;
                    }

                }
                catch (Exception)
                {
                    // Any animation failure ends the loop silently rather than escaping an async
                    // void method.
                    break;
                }

            }
        }

        bool Showed { get; set; }

        protected override async void OnAppearing()
        {
            try
            {
                base.OnAppearing();
                // The read is skipped when the page returns from a flow that set the flag, so
                // existing data is kept.
                if (!viewModel.SupressDispose)
                {
                    await viewModel.ReadData(false);
                }

                // The flag is consumed once; a later plain navigation away will dispose as normal.
                viewModel.SupressDispose = false;
                Showed = true;
                // Showed must already be true here, otherwise the loop exits at its first check.
                Rotate();

            }
            catch (Exception e)
            {
                await BlePageHelper.OutError(this, e);
            }
        }

        protected override async void OnDisappearing()
        {
            try
            {
                // Clearing Showed first stops the Rotate loop at its next check.
                Showed = false;
                base.OnDisappearing();
                if (!viewModel.SupressDispose)
                {
                    viewModel.Dispose();
                }

                // BleService is re-initialised on every disappearance, whether or not the view
                // model was disposed.
                BleService.Instance.Init();
            }
            catch (Exception e)
            {
                await BlePageHelper.OutError(this, e);
            }
        }

        void ValuesChanged(object sender, BleDeviceValuesChangedEventArgs e)
        {
            // Only events for this page's device are applied, queued onto the UI thread.
            if (e.Device.Address.IsEqyals(viewModel.Device.Address))
            {
                Device.BeginInvokeOnMainThread(()
                    => viewModel.SyncNewValues(e));
            }
        }

        async void Csv_Clicked(object sender, EventArgs e)
        {
            try
            {
                await viewModel.SaveCsv();
            }
            catch (Exception ex)
            {
                await BlePageHelper.OutError(this, ex);
            }
        }

        public async void StartTapped(Object sender, EventArgs e)
        {
            await Start();
        }

        /// <summary>
        /// The IsBusy check drops taps while a read is running; a null model from ReadData(true)
        /// hides the spectrum, and any failure is shown as the translated connection error instead
        /// of its own message.
        /// </summary>
        async Task Start()
        {
            if (viewModel.IsBusy)
            {
                return;
            }

            try
            {
                AnimateSlow(imageBT, "STARTBUTTON");
                var model = await viewModel.ReadData(true);
                viewModel.SpectrumVisible = model != null;
                plot.Model = model;
            }
            catch (Exception)
            {
                await BlePageHelper.OutError(this, new Exception(Translate.Get("ConnectionError")));
            }

        }

        /// <summary>
        /// Shrinks the image to 0.7 and back to 1 over 250 ms at 16 ms steps; animation errors are
        /// ignored.
        /// </summary>
        void AnimateSlow(Image image, string name)
        {
            try
            {
                Animation parentAnimation = new Animation();
                parentAnimation.Add(0, 0.5, new Animation(v => image.Scale = v, 1, 0.7));
                parentAnimation.Add(0.5, 1, new Animation(v => image.Scale = v, 0.7, 1));
                parentAnimation.Commit(this, name, 16, 250);
            }
            catch
            {

            }
        }

        async void vibaseSettings_Clicked(object sender, EventArgs e)
        {
            // The flag is set before the await so it is already in place when the page disappears.
            viewModel.SupressDispose = true;
            await viewModel.Interface.Settings();
        }

        async void vibaseSave_Clicked(object sender, EventArgs e)
        {
            viewModel.SupressDispose = true;
            await viewModel.Interface.Save();
        }

        async void vibaseSync_Clicked(object sender, EventArgs e)
        {
            // Sync and upload do not set the flag, so leaving the page during them disposes the
            // view model as usual.
            await viewModel.Interface.Sync();
        }

        async void vibaseScan_Clicked(object sender, EventArgs e)
        {
            viewModel.SupressDispose = true;
            await viewModel.Interface.Scan();
        }

        async void vibaseSaveAll_Clicked(object sender, EventArgs e)
        {
            await viewModel.Interface.UploadAllDatasets();
        }

        async void calibration_Clicked(object sender, EventArgs e)
        {
            try
            {
                // Command failures are reported as the generic translated connection error.
                await viewModel.Command(MessageType.CalibrateVibLevel);
            }
            catch (Exception)
            {
                await BlePageHelper.OutError(this, new Exception(Translate.Get("ConnectionError")));
            }
        }

        async void off_Clicked(object sender, EventArgs e)
        {
            try
            {
                await viewModel.Command(MessageType.Off);
            }
            catch (Exception)
            {
                await BlePageHelper.OutError(this, new Exception(Translate.Get("ConnectionError")));
            }
        }

        public int TapCount { get; set; }

        public bool IsCalibrationAdded { get; set; }

        /// <summary>
        /// Counts taps until the sixth, when TapCount exceeds 5, then adds a secondary Calibration
        /// toolbar item once; IsCalibrationAdded stops further counting.
        /// </summary>
        private void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            try
            {
                if (!IsCalibrationAdded)
                {

                    TapCount++;
                    if (TapCount > 5)
                    {
                        IsCalibrationAdded = true;
                        var item = new ToolbarItem() {Order = ToolbarItemOrder.Secondary};
                        item.Text = Translate.Get("Calibration");
                        item.Clicked += calibration_Clicked;
                        ToolbarItems.Add(item);
                    }

                }
            }
            catch
            {
            }
        }
	}
}
