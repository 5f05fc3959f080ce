/*
 * Hosts an editor for UHF settings and marks the bound AppSettings as changed whenever any of its
 * nested notifying objects raises PropertyChanged. Each binding-context change unhooks the
 * previously hooked settings, hooks the new ones, and records them so a later Dispose can unhook
 * the same objects.
 */
using System;
using System.ComponentModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PDUnit.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class UhfSettingsPage : ContentView, IDisposable, IValueValidChecker
    {
        /// <summary>
        /// Remembers which settings were hooked, because by the time the context changes,
        /// CurrentSettings already returns the new object.
        /// </summary>
        private AppSettings subscribedSettings;

        public UhfSettingsPage()
        {
            this.InitializeComponent();
        }

        protected override void OnBindingContextChanged()
        {
            // Any exception here is swallowed, and hooking stops at the step that threw.
            try
            {
                base.OnBindingContextChanged();
                // Unhooking first keeps handlers from stacking when the context is set again.
                this.Dispose();
                foreach (INotifyPropertyChanged notifyPropertyChanged in this.CurrentSettings.GetINPCProperties())
                {
                    notifyPropertyChanged.PropertyChanged += this.P_PropertyChanged;
                }
                this.subscribedSettings = this.CurrentSettings;
            }
            catch
            {
            }
        }

        public AppSettings CurrentSettings
        {
            get
            {
                // Null when the context is not an AppSettings.
                return base.BindingContext as AppSettings;
            }
        }

        public void Dispose()
        {
            // Unhooks the settings hooked last, else the current ones; with neither this throws.
            foreach (INotifyPropertyChanged notifyPropertyChanged in (this.subscribedSettings ?? this.CurrentSettings).GetINPCProperties())
            {
                notifyPropertyChanged.PropertyChanged -= this.P_PropertyChanged;
            }
            this.subscribedSettings = null;
        }

        private void P_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // A change to any nested property invalidates the whole settings object.
            this.CurrentSettings.Invalidate();
        }

        public void CommitValues()
        {
            VisualTreeHelper.CommitAll(this);
        }
    }
}
