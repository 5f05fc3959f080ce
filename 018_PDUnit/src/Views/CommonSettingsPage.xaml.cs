using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PDUnit.Views
{
    /// <summary>
    /// First tab of the common settings: AC units and band, gain, audio, sensor types and
    /// general switches of AppSettings.Default.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CommonSettingsPage : ContentPage
    {
        public CommonSettingsPage()
        {
            InitializeComponent();
            BindingContext = AppSettings.Default;
        }

        private async void Save_Clicked(object sender, EventArgs e)
        {
            try
            {
                await SaveAsync();
            }
            catch (Exception ex)
            {
                await this.OutErrorAsync(ex);
            }
        }

        /// <summary>
        /// The Save of both tabs: the band is checked, then the settings are saved.
        /// </summary>
        internal static Task SaveAsync()
        {
            var ac = AppSettings.Default.Ac;
            // The band setters do not check each other.
            if (!ACBandCheck.IsAllowed(ac.FEnd.Value, ac.FStart.Value))
                throw new Exception(Translate.Get("WrongBand"));

            return AppSettings.Default.SaveAsync();
        }
    }
}
