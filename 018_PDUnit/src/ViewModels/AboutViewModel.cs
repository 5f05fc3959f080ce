/*
 * View model for the About page: sets its title and exposes a command that opens a fixed web page.
 */
using System;
using System.Windows.Input;
using Xamarin.Forms;

namespace PDUnit.ViewModels
{
    class AboutViewModel : BaseViewModel
    {
        public AboutViewModel()
        {
            Title = "About";

            OpenWebCommand = new Command(() => Device.OpenUri(new Uri("https://xamarin.com/platform")));
        }

        public ICommand OpenWebCommand { get; }
    }
}
