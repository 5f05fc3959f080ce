using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PDUnit.Views
{
    /// <summary>
    /// Service settings of AppSettings.Default that no other page shows (factors, EMC delay,
    /// auto sync, HF charge scale); the About view opens it after five taps on the version.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HiddenSettingsPage : ContentPage
    {
        public HiddenSettingsPage()
        {
            InitializeComponent();
            BindingContext = AppSettings.Default;
        }

        private async void Save_Clicked(object sender, EventArgs e)
        {
            try
            {
                await AppSettings.Default.SaveAsync();

                await Navigation.PopModalAsync();
            }
            catch (Exception ex)
            {
                await this.OutErrorAsync(ex);
            }
        }
    }
}
