using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PDUnit.Views
{
    /// <summary>
    /// Second tab of the common settings: the minor and major alarm levels of the AC readings.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CommonSettingsPageThresholds : ContentPage
    {
        public CommonSettingsPageThresholds()
        {
            InitializeComponent();
            BindingContext = AppSettings.Default;
        }

        private async void Save_Clicked(object sender, EventArgs e)
        {
            try
            {
                await CommonSettingsPage.SaveAsync();
            }
            catch (Exception ex)
            {
                await this.OutErrorAsync(ex);
            }
        }
    }
}
