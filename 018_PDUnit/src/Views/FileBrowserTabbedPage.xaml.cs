/*
 * Hosts the file list and its details as two tabs of one page. The details view model wraps the
 * file list's view model, so both tabs work on the same data. Mode and NavigateBack pass straight
 * through to the file list page.
 */
using System.Threading.Tasks;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using PDUnit.ViewModels;

namespace PDUnit.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FileBrowserTabbedPage : TabbedPage
    {
        public FileBrowserTabbedPage(ActionFileResult result = null)
        {
            InitializeComponent();

            // A result that has no Task switches the file list to FileBrowserMode(false, true).
            // With no result, or with a result that carries a Task, the mode is left as the page
            // already set it.
            if(result != null && result.Task == null)
            {
                Mode = new FileBrowserMode(false, true);
            }

            files.ActionResult = result;
            details.ViewModel = new FileBrowserDetailsViewModel(files.ViewModel);

            NavigationPage.SetHasBackButton(this, false);
        }

        public FileBrowserMode Mode
        {
            get
            {
                return Browser.Mode;
            }
            // The setter ignores the value when there is no browser page, while the getter reads
            // Browser.Mode without a null check.
            set
            {
                if (Browser == null)
                    return;

                Browser.Mode = value;
            }
        }

        public FileBrowserPage Browser => files;
        public FileBrowserDetailsPage Details => details;

        public bool NavigateBack
        {
            get => files.NavigateBack;
            set => files.NavigateBack = value;
        }
    }
}
