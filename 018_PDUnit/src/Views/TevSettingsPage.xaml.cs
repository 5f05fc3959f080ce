/*
 * Hooks every change-notifying property object of the bound AppSettings so that any change
 * invalidates the settings. Each binding context change unhooks the previously hooked instance
 * before hooking the new one and records it for Dispose.
 */
using RALVETRA.XamForms.Popup;
using PDUnit.Effects;
using System;
using System.ComponentModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

#nullable enable

namespace PDUnit.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TevSettingsPage : ContentView, IDisposable, IValueValidChecker
    {
        public TevSettingsPage()
        {
            InitializeComponent();
        }


        protected override void OnBindingContextChanged()
        {
            try
            {
                base.OnBindingContextChanged();
                // Unhooks from the old settings first, so a replaced context stops invalidating
                // and handlers are not attached twice.
                Dispose();    

                foreach (INotifyPropertyChanged ip in CurrentSettings.GetINPCProperties())
                {
                    ip.PropertyChanged += P_PropertyChanged;
                }
                // Recorded so Dispose detaches from this instance even after BindingContext
                // changes.
                _hookedSettings = CurrentSettings;

            }
            catch (Exception ex)
            {
            }
        }
        public AppSettings? CurrentSettings => BindingContext as AppSettings;

        private AppSettings? _hookedSettings;

       

        public void Dispose()
        {
            // Falls back to the current context when nothing is recorded as hooked.
            AppSettings? settings = _hookedSettings ?? CurrentSettings;
            foreach (INotifyPropertyChanged ip in settings.GetINPCProperties())
            {
                ip.PropertyChanged -= P_PropertyChanged;
            }
            _hookedSettings = null;
        }

        private void P_PropertyChanged(object? sender, PropertyChangedEventArgs e)
        {
            // Invalidates whatever settings are bound at event time, not the recorded instance.
            CurrentSettings.Invalidate();
        }


        public void CommitValues()
        {
            VisualTreeHelper.CommitAll(this);
        }

    }
}
