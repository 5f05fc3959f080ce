/*
 * Hosts a caller-supplied view in a page bound to a caller-supplied context; OK disposes the view
 * if it is disposable, saves the app settings, then closes the modal page.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PDUnit.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class SettingsPage : ContentPage
	{
        private readonly ContentView _view;

		public SettingsPage(ContentView view, object bindingContext)
		{
            _view = view;

			InitializeComponent();
            
            root.Children.Add(view);
            BindingContext = bindingContext;
		}

        private async void Ok_Clicked(object sender, EventArgs e)
        {
            try
            {
                (_view as IDisposable)?.Dispose();

                await AppSettings.Default.SaveAsync();
                
                // Runs only after the save succeeds, so a failed save leaves the page open.
                await Navigation.PopModalAsync();
            }
            catch (Exception ex)
            {
                ex.OutError(this);
            }
        }
	}
}
