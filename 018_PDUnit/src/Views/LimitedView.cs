using System;
using System.Globalization;
using Xamarin.Forms;

namespace PDUnit.Views
{
    /// <summary>
    /// A number field kept within Min..Max and on its side of Other: with IsMax it must stay above
    /// Other (the upper bound of a range), otherwise below it. A value out of bounds is not taken;
    /// the field shows the bound value again.
    /// </summary>
    public class LimitedView : ContentView, IValueValidChecker
    {
        public static readonly BindableProperty TextProperty = BindableProperty.Create(nameof(Text), typeof(double), typeof(LimitedView), 0d, BindingMode.TwoWay,
            propertyChanged: (b, o, n) => ((LimitedView)b).Show());

        public static readonly BindableProperty OtherProperty = BindableProperty.Create(nameof(Other), typeof(double), typeof(LimitedView), 0d, BindingMode.TwoWay);

        private readonly Entry _entry = new Entry { Keyboard = Keyboard.Numeric };

        public LimitedView()
        {
            Content = _entry;
            _entry.Completed += (s, e) => CommitValues();
            _entry.Unfocused += (s, e) => CommitValues();
            PropertyChanged += (s, e) =>
            {
                if (e.PropertyName == nameof(IsEnabled))
                    _entry.IsEnabled = IsEnabled;
            };
            Show();
        }

        public double Text
        {
            get => (double)GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }

        public double Other
        {
            get => (double)GetValue(OtherProperty);
            set => SetValue(OtherProperty, value);
        }

        public double Min { get; set; } = double.MinValue;

        public double Max { get; set; } = double.MaxValue;

        public bool IsMax { get; set; }

        public bool IsValid(double value)
        {
            if (value < Min || value > Max) return false;
            return IsMax ? value > Other : value < Other;
        }

        public void CommitValues()
        {
            if (double.TryParse(_entry.Text, NumberStyles.Float, CultureInfo.CurrentCulture, out var value) && IsValid(value))
                Text = value;
            Show();
        }

        private void Show()
        {
            _entry.Text = Text.ToString(CultureInfo.CurrentCulture);
        }
    }
}
