/*
 * Page bound to the given view model that, each time it appears, reads a measurement only when
 * none is held yet and shows any failure through the shared error helper.
 */
using System;
using JalvaRel.BLE.Gui.ViewModels;
using JalvaRel.Data;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace JalvaRel.BLE.Gui {
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ViBlockPageData : ContentPage {
		public ViBlockPageData(BleDevice device, ViBlockPageViewModel model) {
			InitializeComponent();
			BindingContext = ViewModel = model;
		}

		public ViBlockPageViewModel ViewModel { get; }

		protected override async void OnAppearing() {
			try {
				if (!ViewModel.CurrentMeasure.HasValue)
					await ViewModel.ReadMeasure();
			}
			catch (Exception e) {
				await BlePageHelper.OutError(this, e);
			}
			// Base handling runs after the read finishes or fails.
			base.OnAppearing();
		}
	}
}
