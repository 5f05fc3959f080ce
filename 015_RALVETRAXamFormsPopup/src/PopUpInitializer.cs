/*
 * A hidden, disabled view that, once placed inside a ContentPage, hands that page to
 * PopupPageInitializer.GetPopUpInitializer. The Initialized flag makes sure this happens only
 * once.
 */
using Xamarin.Forms;
using System.Runtime.CompilerServices;

namespace RALVETRA.XamForms.Popup
{
    public class PopUpInitializer : View
    {
        public PopUpInitializer()
        {
            // Hidden views are not laid out, so the marker takes no space and gets no input.
            this.IsVisible = false;
            this.IsEnabled = false;
        }

        public bool Initialized { get; private set; }

        void CheckInit(ContentPage page = null, bool lateInit = false)
        {            
            if (Initialized) return;
            // If the view is not yet inside a ContentPage, Initialized stays false. The next
            // parent change or property change tries again.
            if (page == null) page = this.FindParent<ContentPage>();            
            if (page != null)
            {
                var pi = PopupPageInitializer.GetPopUpInitializer(page, null, lateInit);
                if (lateInit) { pi.LateInit(); }
                Initialized = true;
            }
        }

        protected override void OnParentSet()
        {
            base.OnParentSet();
            // Both overrides call CheckInit with its defaults, so lateInit is false on these
            // paths.
            CheckInit();
        }
        protected override void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);
            CheckInit();
        }
    }
}
