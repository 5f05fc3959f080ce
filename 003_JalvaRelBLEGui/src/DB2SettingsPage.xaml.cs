/*
 * Shows one BLE device's settings through a view model that is also the binding context.
 * Construction starts reading the setup without waiting for it, and uploading writes it back and
 * closes the page. Failures are shown through BlePageHelper.OutError.
 */
using System;
using JalvaRel.BLE.Gui.ViewModels;
using JalvaRel.BLE;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace JalvaRel.BLE.Gui
{
[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class DB2SettingsPage : ContentPage
{
    int TapCount = 0;

        public DB2SettingsPage(BleDevice device)
	{
		InitializeComponent ();

		this.BindingContext = this.ViewModel = new Db2SSettingsViewModel(device);
		this.Init();
	}

		void Control_Tapped(object sender, EventArgs e)
		{
			TapCount++;
			// From the fifth tap on, Admin is set, and the count is never reset.
			if (TapCount >= 5)
			{
				ViewModel.Admin = true;
			}
		}

    public Db2SSettingsViewModel ViewModel { get; }

    private async void Init()
    {
        try
        {
            await this.ViewModel.ReadSetup(true, true);
        }
        catch (Exception ex)
        {
            await BlePageHelper.OutError(this, ex);
        }
    }

    public async void UploadConfig(object sender, EventArgs e)
    {
        try
        {
            await this.ViewModel.WriteSetup();
            // Reached only after the write succeeds, so a failed upload leaves the page open.
            await this.Navigation.PopAsync();
        }
		catch (Exception ex) { await BlePageHelper.OutError(this, ex); }
    }
}
}
