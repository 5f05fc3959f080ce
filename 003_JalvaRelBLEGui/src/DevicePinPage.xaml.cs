/*
 * Shows device PIN entries through a DevicePinPageViewModel and passes it two callbacks: one that
 * reports errors and one that asks the user a yes/no question. When the page appears and the
 * shared key storage is a BleKeyStorage with no default store, a password dialog starts that
 * store. The pending check that follows then either closes the page or rebuilds the view model.
 * Each item's settings button finds the matching BLE device by address and opens its settings.
 * Enough taps make the settings buttons visible on every item.
 */
using JalvaRel.BLE.Gui.ViewModels;
using System;
using System.Linq;
using System.Threading.Tasks;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace JalvaRel.BLE.Gui
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DevicePinPage : ContentPage
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public DevicePinPage()
        {
            InitializeComponent();
            // The view model gets this page's ErrorHandler and CanSave, so its errors and
            // questions appear as dialogs on this page.
            BindingContext = ViewModel = new DevicePinPageViewModel(ErrorHandler, CanSave);
        }


        protected override async void OnAppearing()
        {
            try
            {
                IBleKeyStorage ks = BleService.Instance.KeyStorage;
                if (ks is BleKeyStorage storage)
                {
                    // The password dialog appears only when no default store exists, and it is
                    // given InitializeDefaultStorageAsync to run.
                    if (storage.DefaultKeyStorege == null)
                    {
                        if (await BlePageHelper.PasswordDialod(this, Translate.Get("UseDefaultKeyStorage"), storage.InitializeDefaultStorageAsync))
                        {
                            await CheckAndRemove(storage);
                        }
                    }
                }
                base.OnAppearing();
                return;
            }
            catch (Exception exc)
            {
                // Errors are shown in a dialog here because nothing awaits an async void method
                // that could catch them.
                await BlePageHelper.OutError(this, exc);
            }
        }

        private async Task CheckAndRemove(BleKeyStorage storage)
        {
            // A result of zero pops the page. Any other result replaces the view model, so the
            // bindings are rebuilt from the storage's current state.
            if (await storage.CheckAndRemovePendingAsync() == 0)
            {
                await Navigation.PopAsync();
            }
            else
            {
                BindingContext = ViewModel = new DevicePinPageViewModel(ErrorHandler, CanSave);
            }
        }

        /// <summary>
        /// CanSave
        /// </summary>
        public async Task<bool> CanSave(string text)
        {
            // Returns the user's answer to the question in text.
            return await BlePageHelper.OutQuestion(this, text);
        }

        /// <summary>
        /// Current view model
        /// </summary>
        public DevicePinPageViewModel ViewModel { get; private set; }

        /// <summary>
        /// Error handler
        /// </summary>
        /// <param name="exc">Exception</param>
        private async void ErrorHandler(Exception exc)
        {
            await BlePageHelper.OutError(this, exc);
        }

        /// <summary>
        /// Settings_Clicked
        /// </summary>
        private async void Settings_Clicked(object sender, EventArgs e)
        {
            try
            {
                if (sender is Button b)
                {
                    if (b.BindingContext is DevicePinViewModel dev)
                    {
                        // The button's item is matched to a device by address. If there is no
                        // match, or the device has no settings, nothing happens.
                        BleDevice d = BleService.Instance.Devices.FirstOrDefault(i => i.Address.Address == dev.Address);
                        if (d == null) return;
                        if (!DetailsManager.HasSettings(d)) return;
                        await DetailsManager.ShowSettings(Navigation, d);
                    }
                }
                base.OnAppearing();
            }
            catch (Exception exc)
            {
                await BlePageHelper.OutError(this, exc);
            }
        }

        public int Tapcount { get; private set; }

        private async void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            try
            {
                // The count is only ever increased. Taps one to five do nothing, and every tap
                // from the sixth on sets SettingsVisivle on all items in the current view model.
                Tapcount++;
                if (Tapcount > 5)
                {
                    foreach(DevicePinViewModel model in ViewModel.Items)
                    {
                        model.SettingsVisivle = true;
                    }
                }
            }
            catch (Exception exc)
            {
                await BlePageHelper.OutError(this, exc);
            }
        }
    }
}
