using PDUnit.ViewModels;
using Xamarin.Forms;

namespace PDUnit.Views
{
    /// <summary>
    /// The PRPD tab of a stored measurement: its PD expert result and description.
    /// </summary>
    public class PrpdPage : ContentPage
    {
        private PrpdViewModel _viewModel;

        public PrpdPage()
        {
            Title = Translate.Get("PRPD");
            var result = new Label { FontSize = 20 };
            result.SetBinding(Label.TextProperty, nameof(PrpdViewModel.ExpertResult));
            var description = new Label();
            description.SetBinding(Label.FormattedTextProperty, nameof(PrpdViewModel.Formatted));
            Content = new StackLayout { Padding = 10, Children = { result, description } };
        }

        public Page PrpdParent { get; set; }

        public PrpdViewModel ViewModel
        {
            get => _viewModel;
            set
            {
                _viewModel = value;
                BindingContext = value;
            }
        }
    }
}
