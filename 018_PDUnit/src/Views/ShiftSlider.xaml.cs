/*
 * Code-behind for a content view whose XAML is compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PDUnit.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ShiftSlider : ContentView
	{
		public ShiftSlider ()
		{
			// Builds the XAML-declared children.
			InitializeComponent ();
		}
	}
}
