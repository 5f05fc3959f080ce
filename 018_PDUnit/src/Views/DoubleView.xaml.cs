using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PDUnit.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DoubleView : ContentView, IValueValidChecker
    {
        /// <summary>
        /// Holds a double despite its name. It is two-way by default, so edits flow back to the
        /// bound source.
        /// </summary>
        public static readonly BindableProperty TextProperty =
            BindableProperty.Create(
                "Text",
                typeof(double), 
                typeof(DoubleView),
                0d, 
                BindingMode.TwoWay,
                propertyChanged: TextPropertyChangingDelegate);

        public string ValueFormat { get; set; } = "{0:0.00}";

        public DoubleView()
        {
            InitializeComponent();
            this.PropertyChanged += DoubleView_PropertyChanged;
        }

        /// <summary>
        /// Mirrors IsEnabled onto the inner entry so the entry is enabled and disabled with this
        /// view.
        /// </summary>
        private void DoubleView_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(IsEnabled))
                entry.IsEnabled = IsEnabled;
        }

        /// <summary>
        /// Runs on both Completed and Unfocused, so leaving the field also commits. Text that does
        /// not parse reverts to Previous.
        /// </summary>
        void Entry_Completed(object sender, EventArgs e)
        {
            if (double.TryParse(entry.Text, out var val))
            {
                Text = val;
            }
            else
            {
                Text = Previous;
            }
        }

        public double Text
        {
            set
            {
                SetValue(TextProperty, value);
            }
            get
            {
                return (double)GetValue(TextProperty);
            }
        }

        public double Previous { get; set; }

        /// <summary>
        /// Commits the text still in the entry, as leaving the field would.
        /// </summary>
        public void CommitValues()
        {
            Entry_Completed(entry, EventArgs.Empty);
        }

        /// <summary>
        /// Every new value is redisplayed through ValueFormat, e.g. 2.5 shows as "2.50", while the
        /// stored double keeps full precision.
        /// </summary>
        static void TextPropertyChangingDelegate(BindableObject bindable, object oldValue, object newValue)
        {
            if (bindable is DoubleView view)
            {
                if (newValue is double dbl)
                {
                    view.Previous = dbl;
                    view.entry.Text = string.Format(view.ValueFormat, dbl);
                }
            }
        }
    }
}
