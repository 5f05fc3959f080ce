/*
 * Runs a screen for one BLE device. The constructor creates the view model and its measurement
 * interface, wires their callbacks, and reads the serial and battery values that the device
 * reports at signal addresses 0 and 7. The toolbar and button handlers pass their work to
 * viewModel.Interface or to the view model. OnAppearing subscribes to BleService value changes,
 * sets Showed and starts the Rotate loop, which animates imageBB according to viewModel.ModeBB.
 * OnDisappearing clears Showed, which ends that loop, unsubscribes, restores the adapter and
 * disposes the view model.
 */
using JalvaRel.BLE.Gui.ViewModels;
using JalvaRel.BLE.Mapping;

using JalvaRel.Vibration.Client;

using OxyPlot;
using OxyPlot.Xamarin.Forms;

using System;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace JalvaRel.BLE.Gui
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ViPen2SiglalPage : ContentPage
    {
        public Stopwatch RotateWatch { get; } = new Stopwatch();
        public ViPen2SiglalPage(BleDevice device)
        {
            InitializeComponent();

            // The view model is created and bound in one statement, because the next line reads
            // viewModel.CapableOf() to build the interface.
            BindingContext = viewModel = new JalvaRel.BLE.Gui.ViewModels.ViPen2ViewModel(device,this);

            viewModel.Interface = new ViMeasurementInterface(this,viewModel.CapableOf());

            // Raises the same SupressDispose flag that the Settings and Scan handlers set before
            // awaiting the interface.
            viewModel.Interface.SchematicReadyToShowCallback = () => {

                viewModel.SupressDispose = true;
            
            };

            viewModel.Interface.BusyCallback = (isBusy) =>
            {
                viewModel.ApiBusy = isBusy;
            };
            
            //устанавливаем серийный
            viewModel.Serial = (int)device.Values.First(v => v.SourceSignal.Address == 0).Value;

            // First throws if no value has signal address 7, and the serial lookup above throws
            // the same way for address 0, so construction fails for a device lacking either value.
            viewModel.SetBattryStatus(device.Values.First(v => v.SourceSignal.Address == 7).Value);

            var plotController = new PlotController();
            // Each touch-down adds a new CustomTouchManipulator for that gesture to the plot's
            // controller.
            plotController.BindTouchDown(new DelegatePlotCommand<OxyTouchEventArgs>((v, controller, args) =>
            {

                controller.AddTouchManipulator(v, new CustomTouchManipulator(v), args);
                
            }));

            plot.Controller = plotController;

        }


        public JalvaRel.BLE.Gui.ViewModels.ViPen2ViewModel viewModel;

        async void vibaseSettings_Clicked(object sender, EventArgs e)
        {
            viewModel.SupressDispose = true;
          
            await viewModel.Interface.Settings();
        }

        /// <summary>
        /// Unlike Settings and Scan, this handler leaves SupressDispose unchanged.
        /// </summary>
        async void vibaseSync_Clicked(object sender, EventArgs e)
        {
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

        async void Tools_Clicked(object sender, EventArgs e)
        {
            try
            {
                await Navigation.PushAsync(new ViPen2ToolsPage(viewModel));
            }
            catch (Exception ex)
            {
                await BlePageHelper.OutError(this, ex);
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




        /// <summary>
        /// Restarts RotateWatch and spins imageBB, then computes diff as the duration minus the
        /// elapsed time. For example, with a duration of 800 and 300 ms elapsed, diff is 500, which
        /// is more than 400. The image is then reset and the remaining 500 ms are waited, so the
        /// call still lasts about the full duration. The final reset to 0 lets the next
        /// RotateTo(360) spin again. Each Showed check keeps the image untouched once the page is
        /// hidden.
        /// </summary>
        public async Task RotateTo(double rotation, uint duration)
        {
            RotateWatch.Restart();

            if (Showed)
            {
                await imageBB.RotateTo(rotation, duration);
                var diff = duration - RotateWatch.ElapsedMilliseconds;
                if (diff > duration / 2)
                {
                    if (Showed)
                    {
                        await imageBB.RotateTo(0, 0);
                    }
                    await Task.Delay((int)diff);
                }

                if (Showed)
                {
                    await imageBB.RotateTo(0, 0);
                }
            }
        }

        /// <summary>
        /// Loops while ModeBB is not None and the page is shown. Fast spins in 800 ms, Slow spins
        /// in 2400 ms, and Blink toggles the opacity between 1 and 0.5 every second. Any exception
        /// ends the loop.
        /// </summary>
        async void Rotate()
        {
            while (viewModel.ModeBB != ViPen2ViewModel.BBMode.None && Showed)
            {
                try
                {
                    switch (viewModel.ModeBB)
                    {
                        case ViPen2ViewModel.BBMode.Fast:
                            {
                                // Restores full opacity in case Blink left the image at 0.5.
                                if (imageBB.Opacity < 1)
                                {
                                    imageBB.Opacity = 1;
                                }
                                await RotateTo(360, 800);
                            }
                            break;
                        case ViPen2ViewModel.BBMode.Slow:
                            {
                                if (imageBB.Opacity < 1)
                                {
                                    imageBB.Opacity = 1;
                                }
                                await RotateTo(360, 2400);
                            }
                            break;

                        case ViPen2ViewModel.BBMode.Blink:
                            {
                                if (imageBB.Opacity < 1)
                                {
                                    imageBB.Opacity = 1;
                                }
                                else
                                {
                                    imageBB.Opacity = 0.5;
                                }
                                await Task.Delay(1000);
                            }
                            break;
                    }
                   
                }
                catch
                {
                    break;
                }
            }

        }

        bool Showed { get; set; }

        public PlotView Plot { get { return plot; } }

        protected override async void OnAppearing()
        {
            try
            {
                // Disabled only while this page is visible; OnDisappearing sets it back to true.
                BleService.Instance.BleAdapter.RestertAllowed = false;
                BleService.Instance.ValuesChanged += Instance_ValuesChanged;
                Showed = true;

                // Not awaited: the loop runs on its own until Showed turns false. If ModeBB is
                // None at this moment, it exits at once and this page does not start it again.
                Rotate();

                base.OnAppearing();

                await viewModel.ReloadSettings();

            }
            catch (Exception ex)
            {
                await BlePageHelper.OutError(this, ex);
            }
        }


        protected override async void OnDisappearing()
        {
            try
            {
                // Cleared first, so that Rotate and RotateTo stop touching imageBB before the
                // teardown.
                Showed = false;

                BleService.Instance.BleAdapter.RestertAllowed = true;

                BleService.Instance.ValuesChanged -= Instance_ValuesChanged;

                // When InfiniteMeasurement is on, the START command is sent once more before the
                // page leaves.
                if (viewModel.InfiniteMeasurement)
                {
                    await viewModel.Operation(VIPEN2_BT_COMMAND.START, null);
                }

                // BleService.Instance.Init runs on a thread-pool thread instead of the UI thread.
                await Task.Run(() =>
                {
                    BleService.Instance.Init();
                });
            }
            catch
            {

            }
            finally
            {
                // In finally, so the view model is disposed and the base call runs even after a
                // swallowed failure above.
                viewModel.Dispose();

                base.OnDisappearing();
            }
        }

        double Battery { get; set; }

        /// <summary>
        /// Ignores events from other devices. The battery value at address 7 is stored, and the
        /// status update is queued to the main thread because it changes bound UI state. Errors,
        /// such as a missing address 7, are swallowed.
        /// </summary>
        void Instance_ValuesChanged(object sender, BleDeviceValuesChangedEventArgs e)
        {
            try
            {
                if (e.Device.Address.IsEqyals(viewModel.Device.Address))
                {
                    Battery = e.Device.Values.First(v => v.SourceSignal.Address == 7).Value;
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        viewModel.SetBattryStatus(Battery);
                    });
                }

            }
            catch
            {
            }
        }


        public async void StartTapped(object sender, EventArgs e)
        {
            try
            {

                // The press animation starts before the command is awaited, so the tap shows
                // feedback right away.
                AnimateSlow(imageBT, "STARTBUTTON");
              
                await viewModel.Operation(VIPEN2_BT_COMMAND.START, null);
            }
            catch (Exception ex)
            {
                var error = ex;
                // The caught exception is not shown; the user sees the translated ConnectionError
                // text instead.
                await BlePageHelper.OutError(this, new Exception(Translate.Get("ConnectionError")));
            }
        }

        void AnimateSlow(Image image,string name)
        {
            try
            {
                var animation = new Animation();
                // Scales the image from 1 down to 0.7 over the first half and back to 1 over the
                // second half. Commit runs the whole animation in 250 ms, ticking every 16 ms,
                // under the given name on this page.
                animation.Add(0, 0.5, new Animation((v) => image.Scale = v, 1, 0.7));
                animation.Add(0.5, 1, new Animation((v) => image.Scale = v, 0.7, 1));

                animation.Commit(this, name, 16, 250);
            }
            catch
            {
                
            }
        }
    }
}
