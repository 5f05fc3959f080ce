/*
 * Code-behind for a Xamarin.Forms tabbed page whose tabs are defined in its build-compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PDUnit.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CommonSettingsPageTabbed : TabbedPage
    {
        public CommonSettingsPageTabbed()
        {
            // Builds the page's tabs from its XAML; this must run before named elements are used.
            InitializeComponent();
        }
    }
}
