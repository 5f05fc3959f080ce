/*
 * A Xamarin.Forms page that shows live readings for one BLE device through the view model it is
 * given. On appearing it refreshes the reading, reads the setup if none exists yet, and applies
 * the setup's labels and velocity limits. It then subscribes to a shared timer tick and to device
 * value changes, and on disappearing it removes both handlers. A counter of appearances lets an
 * await that finishes after the page has left skip subscribing. A toolbar handler opens a further
 * page that shares the same view model.
 */
using JalvaRel.BLE.Gui.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace JalvaRel.BLE.Gui
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ViBlockPageMainPage : ContentPage
    {
        public ViBlockPageMainPage(BleDevice device, ViBlockPageViewModel model)
        {
            InitializeComponent();
            BindingContext = ViewModel = model;
        }
        /// <summary>
        /// Incremented on every appear and every disappear, so a value captured in OnAppearing
        /// still matches only if no transition happened during its awaits.
        /// </summary>
        private int _appearance;
        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // Bumping the counter here invalidates any OnAppearing still awaiting. For example,
            // appearing captures 1 and disappearing makes it 2, so the later checks fail and no
            // handler is attached.
            _appearance++;
            BleService.Instance.ValuesChanged -= Instance_ValuesChanged;
            StaticTimer.Default.Tick -= Default_Tick;
            StaticTimer.Default.Check();            
        }
        private void Default_Tick(object sender, System.EventArgs e)
        {
            try
            {
                // Errors from resetting the border color are swallowed, so a timer tick never
                // throws.
                ViewModel.ReadingModel.ResetBorderColor();
            }
            catch
            { }
        }
        protected override async void OnAppearing()
        {
            try
            {
                base.OnAppearing();
                var appearance = ++_appearance;
                try
                {
                    ViewModel.ReadingModel.Refresh(false);
                    if (!ViewModel.SetupExists)
                    {
                        // The setup is read only when none exists yet; later appearances reuse it.
                        await ViewModel.ReadSetup(true, true);
                    }
                    await ResetSetup();
                    if (appearance == _appearance)
                    {
                        StaticTimer.Default.Tick += Default_Tick;
                        StaticTimer.Default.Check();
                    }
                }
                finally
                {
                    // Subscribing in finally keeps live updates on even when reading or applying
                    // the setup throws. OnDisappearing removes both handlers, so repeated
                    // appearances never stack them. Nothing is added once the page has left.
                    if (appearance == _appearance)
                        BleService.Instance.ValuesChanged += Instance_ValuesChanged;
                }
            }
            catch (System.Exception e)
            {
                // Any failure, including one from the base call, is shown through BlePageHelper
                // instead of escaping this async void method.
                await BlePageHelper.OutError(this, e);
            }            
        }
        private async void ViewModel_SetupChanged(object sender, System.EventArgs e)
        {
            await ResetSetup();
        }
        async System.Threading.Tasks.Task ResetSetup()
        {
            try
            {
                // Without a setup there are no limits to apply, so the labels and reading
                // thresholds are left as they were.
                if (ViewModel.Setup == null)
                    return;
                // Each label is built as the short text followed by the title in parentheses, and
                // the labels are passed in C2, C1, C0 order.
                vpo.ResetVpo(ViewModel.C2.ShortText + " (" + ViewModel.C2.Title + ")",
                    ViewModel.C1.ShortText + " (" + ViewModel.C1.Title + ")",
                    ViewModel.C0.ShortText + " (" + ViewModel.C0.Title + ")");
                ViewModel.ReadingModel.Warning = ViewModel.Setup.VelocityWarning;
                ViewModel.ReadingModel.Alarm = ViewModel.Setup.VelocityAlarm;
                ViewModel.ReadingModel.Refresh(false);
            }
            catch (System.Exception e)
            {
                await BlePageHelper.OutError(this, e);
            }
        }

        private async void Tools_Clicked(object sender, System.EventArgs e)
        {
            try
            {
                await ViewModel.WaitBusy(10);               
                // The pushed page gets this same view model, so changes made there are visible
                // here on return.
                await Navigation.PushAsync(new ViBlockPage(ViewModel));               
            }
            catch (System.Exception ex)
            {
                await BlePageHelper.OutError(this, ex);
            }
        }

        private void Instance_ValuesChanged(object sender, BleDeviceValuesChangedEventArgs e)
        {
            try
            {
                // Value events arrive for every device; only those whose address matches this
                // page's device trigger a refresh.
                if (e.Device.Address.IsEqyals(ViewModel.Device.Address))
                {
                    // The refresh is marshalled to the main thread because it updates UI-bound
                    // state.
                    Device.BeginInvokeOnMainThread(() => 
                    {
                        ViewModel.ReadingModel.Refresh(true);
                    });
                }
            }
            catch { }
        }

        public ViBlockPageViewModel ViewModel { get; }
    }
}
