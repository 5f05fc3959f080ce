// Stands in for Forms9Patch.Label: a Xamarin.Forms Label that fits its font to its width or lines.
// Headless nothing is measured, so the font size stays as set.
namespace Forms9Patch
{
    public enum AutoFit
    {
        None,
        Width,
        Lines
    }

    public class Label : Xamarin.Forms.Label
    {
        public static readonly Xamarin.Forms.BindableProperty LinesProperty = Xamarin.Forms.BindableProperty.Create(nameof(Lines), typeof(int), typeof(Label), 0);

        public static readonly Xamarin.Forms.BindableProperty AutoFitProperty = Xamarin.Forms.BindableProperty.Create(nameof(AutoFit), typeof(AutoFit), typeof(Label), AutoFit.None);

        public int Lines
        {
            get => (int)GetValue(LinesProperty);
            set => SetValue(LinesProperty, value);
        }

        public AutoFit AutoFit
        {
            get => (AutoFit)GetValue(AutoFitProperty);
            set => SetValue(AutoFitProperty, value);
        }
    }
}
