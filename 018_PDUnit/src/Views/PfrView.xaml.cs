/*
 * Applies the bound view model, when it is a PfrViewViewModel, and hides the given popup when the
 * close button is clicked; any failure is reported on the current measurement page.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PDUnit.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PfrView : ContentView
    {
        public CommentPopup Popup { get; }
        public PfrView(CommentPopup popup)
        {
            InitializeComponent();
            Popup = popup;
        }

        private async void close_Clicked(object sender, EventArgs e)
        {
            try
            {
                var viewModel = BindingContext as PDUnit.ViewModels.PfrViewViewModel;
                if (viewModel != null)
                    await viewModel.Apply();
                // Runs only after Apply finishes, so if Apply throws, the popup stays open and the
                // error is shown instead.
                Popup?.HidePopup();
            }
            catch (Exception ex)
            {
                // If there is no current ContentPage, the error is dropped.
                var page = BaseMeasurementPage.Current?.CurrentPage as ContentPage;
                if (page != null)
                    await page.OutErrorAsync(ex);
            }
        }
    }
}
