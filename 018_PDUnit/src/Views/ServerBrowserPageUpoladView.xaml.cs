/*
 * A cancel button handler asks the bound server-browser view model to abort its upload, then hides
 * the popup supplied at construction.
 */
using PDUnit.ViewModels;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PDUnit.Views {
    [XamlCompilation (XamlCompilationOptions.Compile)]
    public partial class ServerBrowserPageUpoladView : ContentView {
        public CommentPopup Popup { get; }

        public ServerBrowserPageUpoladView (CommentPopup popup) {
            InitializeComponent();
            Popup = popup;
        }

        void cancel_Clicked(object sender, System.EventArgs e) {
            try {
                // If BindingContext is unset or another type, the cast gives null and the abort is
                // skipped, though the popup still hides.
                ServerBrowserViewModel viewModel = BindingContext as ServerBrowserViewModel;
                if (viewModel != null) {
                    viewModel.AbortUpload();
                }
                Popup.HidePopup();
            }catch(System.Exception ex) {

            }
        }
    }
}
