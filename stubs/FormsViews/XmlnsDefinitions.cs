// Stands in for the assembly names that the XAML files name (assembly=OxyPlot.Xamarin.Forms,
// SkiaSharp.Views.Forms, Forms9Patch): these namespaces live in this one assembly, so each URI is mapped here.
using Xamarin.Forms;

[assembly: XmlnsDefinition("clr-namespace:OxyPlot.Xamarin.Forms;assembly=OxyPlot.Xamarin.Forms", "OxyPlot.Xamarin.Forms")]
[assembly: XmlnsDefinition("clr-namespace:SkiaSharp.Views.Forms;assembly=SkiaSharp.Views.Forms", "SkiaSharp.Views.Forms")]
[assembly: XmlnsDefinition("clr-namespace:Forms9Patch;assembly=Forms9Patch", "Forms9Patch")]
