/*
 * Calibration page whose six button handlers each call ViewModel.Calibrate with a fixed pair of
 * arguments: the first is 0–2 and the second is 1 or 2. Any exception is shown on this page
 * through BlePageHelper.OutError. Repeated taps reveal the calibration controls.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using JalvaRel.BLE.Gui.ViewModels;
using PDUnit.Communication;

namespace JalvaRel.BLE.Gui
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ViBlockPageCalibration : ContentPage
	{
		public ViBlockPageCalibration (ViBlockPageViewModel viewModel)
		{
			InitializeComponent ();
			Title = Translate.Get("Additional");
			// ViewModel and BindingContext hold the same instance, so the handlers act on what the
			// XAML bindings show.
			BindingContext = ViewModel = viewModel;
		}

		public ViBlockPageViewModel ViewModel { get; }

		/// <summary>
		/// Handlers named P0 pass 1 as the second argument and those named P1 pass 2.
		/// </summary>
		async public void C0P0(object sender, EventArgs e)
		{
			// An async void handler has no caller to catch for it, so an unhandled error here
			// would escape to the UI thread.
			try
			{
				await ViewModel.Calibrate(0, 1);

			}
			catch (Exception exc)
			{
				await BlePageHelper.OutError(this, exc);
			}
		}
		async public void C0P1(object sender, EventArgs e)
		{
			try
			{
				await ViewModel.Calibrate(0, 2);

			}
			catch (Exception exc)
			{
				await BlePageHelper.OutError(this, exc);
			}
		}
		async public void C1P0(object sender, EventArgs e)
		{
			try
			{
				await ViewModel.Calibrate(1, 1);

			}
			catch (Exception exc)
			{
				await BlePageHelper.OutError(this, exc);
			}
		}
		async public void C1P1(object sender, EventArgs e)
		{
			try
			{
				await ViewModel.Calibrate(1, 2);

			}
			catch (Exception exc)
			{
				await BlePageHelper.OutError(this, exc);
			}
		}
		async public void C2P0(object sender, EventArgs e)
		{
			try
			{
				await ViewModel.Calibrate(2, 1);

			}
			catch (Exception exc)
			{
				await BlePageHelper.OutError(this, exc);
			}
		}
		async public void C2P1(object sender, EventArgs e)
		{
			try
			{
				await ViewModel.Calibrate(2, 2);

			}
			catch (Exception exc)
			{
				await BlePageHelper.OutError(this, exc);
			}
		}

		/// <summary>
		/// The count is never reset.
		/// </summary>
		int TapCount { get; set; }
		void TapGestureRecognizer_Tapped(object sender, EventArgs e)
		{
			TapCount += 1;
			// The first five taps do nothing and the sixth sets the flag; later taps set it again.
			if (TapCount > 5)
			{
				ViewModel.CalibrationVisible = true;
			}
		}
	}
}
