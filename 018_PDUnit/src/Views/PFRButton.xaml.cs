/*
 * Code-behind for a reusable view whose button click asks the current measurement page to show its
 * PFR popup.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PDUnit.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PFRButton : ContentView
    {
        public PFRButton()
        {
            InitializeComponent();
        }

        async void select_Clicked(object sender, EventArgs e)
        {
            await BaseMeasurementPage.Current?.ShowPfrPopup();
        }
    }
}
