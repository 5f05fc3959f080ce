// XAML names Xamarin.Forms.Platform.Android's types by the assembly Xamarin.Forms.Platform.Android; this stand-in
// assembly holds them, so the XAML namespace is pointed here.
[assembly: Xamarin.Forms.XmlnsDefinition ("clr-namespace:Xamarin.Forms;assembly=Xamarin.Forms.Platform.Android;targetPlatform=Android", "Xamarin.Forms")]
