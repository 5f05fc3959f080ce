/*
 * Settings page for one BLE device. The constructor sets the device address in PinCodeService,
 * binds a new BaseUniversalSettingsModelModbus, then starts Init without awaiting it. Init asks
 * for a PIN and reads the device setup only if SetPin returns true; otherwise, or on any
 * exception, it closes the page. Button handlers write the setup, or after confirmation generate
 * or reset the AES key, close the page on success and report exceptions through BlePageHelper.
 */
using JalvaRel.BLE.Gui.ViewModels;
using System;
using System.Runtime.CompilerServices;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace JalvaRel.BLE.Gui
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class UniversalSettingsPage : ContentPage
    {
       

        public UniversalSettingsPage(BleDevice device)
        {
            
            InitializeComponent();
            // Runs before Init, so the device address is already set when SetPin is called.
            PinCodeService.SetDevice(device.Address.Address);
            this.BindingContext = this.ViewModel = new BaseUniversalSettingsModelModbus(device) ;
            // Init is async void, so the constructor returns before the PIN prompt finishes and
            // Init must catch its own exceptions.
            this.Init();
            
        }

        private async void Init()
        {
            
            try
            {
                var r = await PinCodeService.SetPin(this);
                if (r)
                {
                    await this.ViewModel.ReadSetup(true, true);
                }
                else
                {
                    // A rejected or cancelled PIN closes the page without reading the setup.
                    await this.Navigation.PopAsync();
                }
            }
            catch (Exception e)
            {
                await BlePageHelper.OutError(this, e);
                await this.Navigation.PopAsync();
            }
        }

        public BaseUniversalSettingsModelModbus ViewModel { get; }


        public async void UploadConfig(object sender, EventArgs e)
        {
          
            try
            {
                await this.ViewModel.WriteSetup(null);
                // Reached only if WriteSetup completes; after an exception the page stays open
                // with the error shown.
                await this.Navigation.PopAsync();//auto back
            }
            catch (Exception exception)
            {
                await BlePageHelper.OutError(this, exception);
            }
        }

        private async void generateAesKey_Clicked(object sender, EventArgs e)
        {

            try
            {
                if (await BlePageHelper.AreYouSure(this))
                {
                    // The page closes only when GenerateAes returns true; false leaves it open.
                    if (await ViewModel.GenerateAes(this))
                    {
                        await this.Navigation.PopAsync();
                    }
                }
            }
            catch (Exception exception)
            {
                await BlePageHelper.OutError(this, exception);
            }

        }

      
        private async void ResetAes_Clicked(object sender, EventArgs e)
        {
            try
            {
                if (await BlePageHelper.AreYouSure(this))
                {
                    // Same as key generation: the page closes only on a true result.
                    if (await ViewModel.ResetAes(this))
                    {
                        await this.Navigation.PopAsync();
                    }
                }
            }
            catch (Exception exception)
            {
                await BlePageHelper.OutError(this, exception);
            }
        }
    }
}
