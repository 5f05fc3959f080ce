/*
 * Code-behind for a page that loads a device setup through its view model as soon as it is built.
 * It lets the user write the setup back, sync time, restore defaults after confirming, or open a
 * calibration page. Each handler awaits one view-model call and passes any exception to OutError
 * so it does not escape the async void method.
 */
using JalvaRel.BLE.Gui.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace JalvaRel.BLE.Gui
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ViBlockPage : ContentPage
    {
        bool isAdvanved = false;

        public ViBlockPage(ViBlockPageViewModel viewModel)
        {
            InitializeComponent();

            // The page and its bindings share one view model, so XAML and handlers act on the same
            // state.
            BindingContext = ViewModel = viewModel;

            // Init is not awaited, so the constructor returns before the setup read finishes.
            Init();
        }

        public ViBlockPageViewModel ViewModel { get; }

        private async void Init()
        {
            try
            {
                await ViewModel.ReadSetup(true, true);
            }
            catch (System.Exception e)
            { await this.OutError(e); }
        }

        public bool IsAdvanved
        {
            get { return isAdvanved; }
            set
            {
                isAdvanved = value;
                // Raises change notification so XAML bound to IsAdvanved refreshes.
                OnPropertyChanged(nameof(IsAdvanved));
            }
        }

        public async void UploadConfig(object sender, System.EventArgs e)
        {
            try
            {
                await ViewModel.WriteSetup(true, true);
                // The page closes only after the write succeeds; a failed write keeps the user
                // here.
                await Navigation.PopAsync();
            }
            catch (System.Exception ex)
            { await this.OutError(ex); }
        }

        public async void SyncTime(object sender, System.EventArgs e)
        {
            try
            {
                await ViewModel.SyncTime();
            }
            catch (System.Exception ex)
            { await this.OutError(ex); }
        }

        public async void Default(object sender, System.EventArgs e)
        {
            try
            {
                bool answer = await Application.Current.MainPage.DisplayAlert(Translate.Get("Question"), Translate.Get("AreYouSure"), Translate.Get("Yes"), Translate.Get("No"));
                // Defaults are applied only on Yes; No does nothing.
                if (answer)
                    await ViewModel.Default();
            }
            catch (System.Exception ex)
            { await this.OutError(ex); }
        }

        public async void Calibration(object sender, System.EventArgs e)
        {
            try
            {
                // The calibration page is handed this page's view model instead of a new one.
                await Navigation.PushAsync(new ViBlockPageCalibration(ViewModel));
            }
            catch (System.Exception ex)
            { await this.OutError(ex); }
        }
    }
}
