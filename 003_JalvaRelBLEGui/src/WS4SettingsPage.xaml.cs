/*
 * A Xamarin.Forms page for viewing and changing a BLE device's settings behind a PIN. The
 * constructor passes the device address to PinCodeService, binds the page to a
 * BaseUniversalSettingsModelWithPin and starts Init without awaiting it. Init asks for the PIN and
 * then reads the setup. The button handlers ask for confirmation and then write the setup,
 * generate an AES key or reset it. Errors are shown through BlePageHelper.
 */
using System;
using JalvaRel.BLE.Gui.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace JalvaRel.BLE.Gui
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WS4SettingsPage : ContentPage
    {
        public WS4SettingsPage(BleDevice device)
        {
            InitializeComponent();
            // The address is handed to PinCodeService before Init calls SetPin.
            PinCodeService.SetDevice(device.Address.Address);

            BindingContext = ViewModel = new BaseUniversalSettingsModelWithPin(device);
            // Init is async void, so the constructor returns while the PIN prompt and read are
            // still running. Init catches its own exceptions.
            Init();
        }

        public BaseUniversalSettingsModelWithPin ViewModel { get; }

        private async void Init()
        {
            try
            {
                // A false result closes the page without reading the setup.
                if (await PinCodeService.SetPin(this))
                {
                    await ViewModel.ReadSetup(true, true);
                }
                else
                {
                    await Navigation.PopAsync();
                }
            }
            catch (Exception ex)
            {
                await BlePageHelper.OutError(this, ex);
                // The page also closes after a failed PIN step or read.
                await Navigation.PopAsync();
            }
        }

        public async void UploadConfig(object sender, EventArgs e)
        {
            try
            {
                if (await BlePageHelper.AreYouSure(this))
                {
                    await ViewModel.WriteSetup(null);
                    // The page closes only after WriteSetup finishes without throwing. After an
                    // error it stays open.
                    await Navigation.PopAsync();
                }
            }
            catch (Exception ex)
            {
                await BlePageHelper.OutError(this, ex);
            }
        }

        private async void generateAesKey_Clicked(object sender, EventArgs e)
        {
            try
            {
                if (await BlePageHelper.AreYouSure(this))
                {
                    if (await ViewModel.GenerateAes(this))
                    {
                        // The page stays open if confirmation is declined or GenerateAes returns
                        // false.
                        await Navigation.PopAsync();
                    }
                }
            }
            catch (Exception ex)
            {
                await BlePageHelper.OutError(this, ex);
            }
        }

        private async void ResetAes_Clicked(object sender, EventArgs e)
        {
            try
            {
                if (await BlePageHelper.AreYouSure(this))
                {
                    if (await ViewModel.ResetAes(this))
                    {
                        // This follows the same rule: the page closes only when ResetAes returns
                        // true.
                        await Navigation.PopAsync();
                    }
                }
            }
            catch (Exception ex)
            {
                await BlePageHelper.OutError(this, ex);
            }
        }
    }
}
