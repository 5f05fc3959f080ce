/*
 * Shows raw readings and harmonics from a view model and lets the user share them. The page loads
 * data when it first appears, as long as the raw plot has no series, and loads again on Refresh.
 * Errors from loading or export are shown through BlePageHelper.OutError, not thrown from the
 * async void handlers.
 */
using System;
using JalvaRel.BLE.Gui.ViewModels;
using OxyPlot;
using OxyPlot.Xamarin.Forms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace JalvaRel.BLE.Gui
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ViBlockPageRaw : ContentPage
    {
        public ViBlockPageRaw(BleDevice device, ViBlockPageViewModel model)
        {
            InitializeComponent();
            // The same model is both the binding source and ViewModel, so bindings and handlers
            // act on one instance.
            this.BindingContext = ViewModel = model;
            SetPlotController(plot);
            SetPlotController(plotHarm);
        }

        public ViBlockPageViewModel ViewModel { get; }

        private async void Share_Clicked(object sender, EventArgs e)
        {
            try
            {
                await ViewModel.ExportAsync();
            }
            catch (Exception ex)
            {
                await BlePageHelper.OutError(this, ex);
            }
        }

        private void SetPlotController(PlotView plot)
        {
            var controller = new PlotController();
            // Each touch-down hands the gesture to a CustomTouchManipulator built for that plot
            // view.
            controller.BindTouchDown(new DelegatePlotCommand<OxyTouchEventArgs>((v, c, a) =>
            {
                c.AddTouchManipulator(v, new CustomTouchManipulator(v), a);
            }));
            plot.Controller = controller;
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            try
            {
                // No series means nothing has loaded yet, so coming back to the page keeps the
                // existing data.
                if (ViewModel.RawModel.Series.Count == 0)
                {
                    await ViewModel.ReadDataAndHarmonicsAsync();
                }
            }
            catch (Exception ex)
            {
                await BlePageHelper.OutError(this, ex);
            }
        }

        // call for refresh data
        public async void Refresh(object sender, EventArgs e)
        {
            try
            {
                await ViewModel.ReadDataAndHarmonicsAsync();
            }
            catch (Exception ex)
            {
                await BlePageHelper.OutError(this, ex);
            }

        }
    }
}
