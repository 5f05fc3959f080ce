using JalvaRel.Vibration.Client.ViewModels;
using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace JalvaRel.Vibration.Client.Views
{
    /// <summary>
    /// Lists the sensor's parameters that can still be measured; the one chosen is measured first
    /// and the others are queued in Next.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TagPage : ContentPage
    {
        public TagPage(ApiControllerContext context, SensorSelectedEventArgs args)
        {
            InitializeComponent();

            BindingContext = ViewModel = new TagPageViewModel(context, args);
        }

        public TagPageViewModel ViewModel { get; }

        private async void ListView_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            try
            {
                if (e.SelectedItem is TagPageParameter parameter)
                {
                    list.SelectedItem = null;
                    ViewModel.Args.SelectedParameter = parameter.Key;
                    ViewModel.Args.Next.Clear();
                    ViewModel.Args.Next.AddRange(ViewModel.Items.Where(i => i != parameter).Select(i => i.Key));
                    ViewModel.Context?.SensorSelectedCallback?.Invoke(ViewModel.Args);
                }
            }
            catch (Exception exc)
            {
                await this.OutErrorAsync(exc);
            }
        }
    }
}
