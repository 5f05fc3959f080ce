using System;
using System.ComponentModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PDUnit.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class UhfSettingsPage : ContentView, IDisposable, IValueValidChecker
    {
        private AppSettings subscribedSettings;

        public UhfSettingsPage()
        {
            this.InitializeComponent();
        }

        protected override void OnBindingContextChanged()
        {
            // A context that is not AppSettings makes CurrentSettings null; the exception is
            // swallowed and nothing gets subscribed.
            try
            {
                base.OnBindingContextChanged();
                if (this.subscribedSettings != null)
                {
                    foreach (INotifyPropertyChanged notifyPropertyChanged in this.subscribedSettings.GetINPCProperties())
                    {
                        notifyPropertyChanged.PropertyChanged -= this.P_PropertyChanged;
                    }
                }
                this.subscribedSettings = this.CurrentSettings;
                // Removing the handlers first stops them being attached twice when the same
                // settings object is bound again.
                this.Dispose();
                foreach (INotifyPropertyChanged notifyPropertyChanged in this.CurrentSettings.GetINPCProperties())
                {
                    notifyPropertyChanged.PropertyChanged += this.P_PropertyChanged;
                }
            }
            catch
            {
            }
        }

        public AppSettings CurrentSettings
        {
            get
            {
                return base.BindingContext as AppSettings;
            }
        }

        public void Dispose()
        {
            // Needs an AppSettings binding context; otherwise CurrentSettings is null and this
            // throws.
            foreach (INotifyPropertyChanged notifyPropertyChanged in this.CurrentSettings.GetINPCProperties())
            {
                notifyPropertyChanged.PropertyChanged -= this.P_PropertyChanged;
            }
        }

        private void P_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            this.CurrentSettings.Invalidate();
        }

        public void CommitValues()
        {
            VisualTreeHelper.CommitAll(this);
        }
    }
}
