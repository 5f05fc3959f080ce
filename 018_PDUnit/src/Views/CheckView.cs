using Xamarin.Forms;

namespace PDUnit.Views
{
    /// <summary>
    /// A tick box for list rows: a tap toggles IsChecked (two-way bound).
    /// </summary>
    public class CheckView : ContentView
    {
        public static readonly BindableProperty IsCheckedProperty = BindableProperty.Create(nameof(IsChecked), typeof(bool), typeof(CheckView), false, BindingMode.TwoWay,
            propertyChanged: (b, o, n) => { ((CheckView)b).Show(); ((CheckView)b).CheckedChanged?.Invoke(b, System.EventArgs.Empty); });

        private readonly Label _mark = new Label { HorizontalTextAlignment = TextAlignment.Center, VerticalTextAlignment = TextAlignment.Center };

        public CheckView()
        {
            Content = _mark;
            var tap = new TapGestureRecognizer();
            tap.Tapped += (s, e) => IsChecked = !IsChecked;
            GestureRecognizers.Add(tap);
            Show();
        }

        /// <summary>
        /// Raised when IsChecked changes (FileBrowserDetailsPage updates its select-all text).
        /// </summary>
        public event System.EventHandler CheckedChanged;

        public bool IsChecked
        {
            get => (bool)GetValue(IsCheckedProperty);
            set => SetValue(IsCheckedProperty, value);
        }

        private void Show()
        {
            _mark.Text = IsChecked ? "☑" : "☐";
        }
    }
}
