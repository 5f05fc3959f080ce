/*
 * Holds a close button for the CommentPopup it is given; clicking it hides that popup, and nothing
 * happens when the popup is null.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PDUnit.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TaskDetailsView : ContentView
    {
        public CommentPopup Popup { get; }

        public TaskDetailsView(CommentPopup popup)
        {
            InitializeComponent();

            Popup = popup;
        }

        private void close_Clicked(object sender, EventArgs e)
        {
            Popup?.HidePopup();
        }
    }
}
