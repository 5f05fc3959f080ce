/*
 * Xamarin.Forms content view whose only code-behind work is building its XAML layout.
 */
using JalvaRel.Data;
using JalvaRel.IO;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PDUnit.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HFWFSettingsView : ContentView
    {
        public HFWFSettingsView()
        {
            // Builds the XAML-declared elements; any later constructor code must follow it.
            InitializeComponent();
        }
    }
}
