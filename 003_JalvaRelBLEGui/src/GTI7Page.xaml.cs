/*
 * Shows and drives one BLE device through a GTI7ViewModel bound to this page. On appearing, it
 * stops the shared BleService scan on a background thread, starts a 10-second heartbeat timer and
 * subscribes to device value updates. On disappearing, it reverses these steps: it stops the
 * timer, disposes the view model's controller, unsubscribes and re-initialises BleService. The
 * button handlers change the view model's on state or voltage and then play a short press
 * animation on the matching image.
 */
using System;
using System.Threading.Tasks;
using JalvaRel.BLE.Gui.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Device = Xamarin.Forms.Device;

namespace JalvaRel.BLE.Gui
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class GTI7Page
    {
        /// <summary>
        /// True only between a completed OnAppearing and the next OnDisappearing; both the timer
        /// callback and Heartbeat check it.
        /// </summary>
        private bool _timerAlive;

        public GTI7Page(BleDevice device)
        {
            InitializeComponent();
            this.BindingContext = this.ViewModel = new GTI7ViewModel(device, e => this.OutError(e));
        }

        /// <summary>
        /// Device.StartTimer repeats while this returns true, so clearing _timerAlive ends the loop
        /// on the next tick.
        /// </summary>
        private bool OnTimerTick()
        {
            if (_timerAlive)
            {
                this.Heartbeat();
              
            }
            return this._timerAlive;
        }

        /// <summary>
        /// Sends the idle command as a keep-alive; any failure is swallowed so one bad send does
        /// not stop the heartbeat.
        /// </summary>
        private async void Heartbeat()
        {
            try
            {
                if (this._timerAlive)
                {
                    await this.ViewModel.Operation(GTI7ViewModel.GTI7_Command_Idle, 0);
                }
            }
            catch
            {
            }
        }

        public GTI7ViewModel ViewModel { get; }

        /// <summary>
        /// Appearance generation counter, bumped by both OnAppearing and OnDisappearing.
        /// </summary>
        private int _appearance;

        protected override async void OnAppearing()
        {
            try
            {
                // Captures this appearance's generation so the check after the awaited stop can
                // detect a disappearance in between.
                var appearance = ++_appearance;
                await Task.Run(
                    () =>
                    {
                        // Runs off the UI thread because stopping the scan is given up to 500 and
                        // would otherwise block the page.
                        BleService.Instance.Stop(500);
                    });

                // Nothing is started once the page has left while scanning stopped.
                if (appearance != _appearance)
                    return;
                this._timerAlive = true;
                Device.StartTimer(TimeSpan.FromSeconds(10), this.OnTimerTick);
                base.OnAppearing();
                BleService.Instance.ValuesChanged += this.ValuesChanged;
            }
            catch (Exception exc)
            {
                await BlePageHelper.OutError(this, exc);
            }
        }

        protected override async void OnDisappearing()
        {
            this._timerAlive = false;
            // Invalidates any OnAppearing still waiting on the scan stop, so it returns before
            // starting the timer or subscribing.
            _appearance++;
            await this.ViewModel.DisposeController();
            base.OnDisappearing();
            BleService.Instance.ValuesChanged -= this.ValuesChanged;
            await Task.Run(
                () =>
                {
                    // Re-initialises BleService only after this page has unsubscribed from its
                    // events.
                    BleService.Instance.Init();
                });
        }

        private void ValuesChanged(object sender, BleDeviceValuesChangedEventArgs e)
        {
            // The service raises events for every device, so only those matching this page's
            // device address are applied.
            if (e.Device.Address.IsEqyals(this.ViewModel.Device.Address))
            {
                // Updates go to the main thread because the view model is bound to the UI.
                Device.BeginInvokeOnMainThread(
                    () =>
                    {
                        this.ViewModel.SyncNewValues(e);
                    });
            }
        }

        public async void StartTapped(object state, EventArgs e)
        {
            try
            {
                this.ViewModel.IsOn = true;
                this.AnimateSlow(this.istop, "STOP");
            }
            catch (Exception exc)
            {
                await BlePageHelper.OutError(this, exc);
            }
        }

        public async void StopTapped(object state, EventArgs e)
        {
            try
            {
                this.ViewModel.IsOn = false;
                this.AnimateSlow(this.istart, "START");
            }
            catch (Exception exc)
            {
                await BlePageHelper.OutError(this, exc);
            }
        }

        public async void AddTapped(object state, EventArgs e)
        {
            try
            {
                // A failed voltage change skips the animation, because the exception jumps
                // straight to the error handler.
                await ViewModel.SetVoltageValue(this.ViewModel.Voltage + 1);
                this.AnimateSlow(this.iadd, "ADD");
            }
            catch (Exception exc)
            {
                await BlePageHelper.OutError(this, exc);
            }
        }

        public async void RemTapped(object state, EventArgs e)
        {
            try
            {
                await ViewModel.SetVoltageValue(this.ViewModel.Voltage - 1);
                this.AnimateSlow(this.irem, "REM");
            }
            catch (Exception exc)
            {
                await BlePageHelper.OutError(this, exc);
            }
        }

        private void AnimateSlow(Image image, string name)
        {
            try
            {

                var animation = new Animation();

                // With 250 ms in total, the image shrinks to 0.7 over the first 75 ms, grows back
                // over the next 75 ms, and stays still for the last 100 ms.
                animation.Add(0, 0.3, new Animation(v => image.Scale = v, 1, 0.7));
                animation.Add(0.3, 0.6, new Animation(v => image.Scale = v, 0.7, 1));
                animation.Commit(this, name, 16, 250);
            }
            catch
            {
            }
        }
    }
}
