/*
 * A bindable view model for a gain and playback control panel that keeps icon names, enabled flags
 * and opacities for a UI and raises PropertyChanged for each change, including derived values such
 * as IOP, DOP, SaveOP, RecOP and GainText. SetState turns a status byte into which gain button is
 * active and red, starts the shared stopwatch and runs the matching action. CheckRecOp, meant to
 * be called repeatedly, waits until more than 900 ms have passed on that stopwatch, then flashes
 * the record opacity, repeats the active gain action and restarts the watch. PlaybackIndex and
 * SetIndex convert between a 0 to 1 position and the IndexMin to IndexMax range through Scale.
 * ResetMeasurementModeState picks the refresh icon from the current reader's single-mode stage.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using PDUnit.DataModel;
using PDUnit.Online;

namespace PDUnit.Views
{
    public class GainViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// These defaults match what SetState applies for status 0.
        /// </summary>
        private string _inIcon = "g_add_green.png";
        private string _deIcon = "g_rem_green.png";

        private bool _iEnabled = true;
        private bool _dEnabled = true;
        /// <summary>
        /// Opacity used while a button is enabled; nothing in this class reassigns these, so an
        /// enabled button reads 1.
        /// </summary>
        private double _iope = 1;
        private double _dope = 1;
        /// <summary>
        /// Set by SetState (true for 1 and 2, false for 0) and read by CheckRecOp to decide whether
        /// to repeat the gain actions.
        /// </summary>
        private bool _canFlash;


        public string  InIcon
        {
            get => _inIcon;
            set
            {
                _inIcon = value;
                OnPropertyChanged("InIcon");
            }
        }

        public string DeIcon
        {
            get => _deIcon;
            set
            {
                _deIcon = value;
                OnPropertyChanged("DeIcon");
            }
        }


        /// <summary>
        /// There is no equality check, so every assignment notifies; IOP is raised as well because
        /// its value depends on this flag.
        /// </summary>
        public bool IEnabled
        {
            get => _iEnabled;
            set
            {
                _iEnabled = value;
                OnPropertyChanged("IEnabled");
                OnPropertyChanged("IOP");
            }
        }
        public bool DEnabled
        {
            get => _dEnabled;
            set
            {
                _dEnabled = value;
                OnPropertyChanged("DEnabled");
                OnPropertyChanged("DOP");
            }
        }

        /// <summary>
        /// A disabled button is shown at 0.3 opacity instead of its normal value.
        /// </summary>
        public double IOP { get => IEnabled ? _iope : 0.3; }
        public double DOP { get => DEnabled ? _dope : 0.3; }

        public Action IAction { get; set; }
        public Action DAction { get; set; }

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged([CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Starts at -1, so assigning -1 first returns early and raises nothing; only GainText is
        /// raised, never Gain itself.
        /// </summary>
        private int _gain = -1;

        public int Gain
        {
            get => _gain;
            set
            {
                if (_gain == value)
                    return;
                _gain = value;

                OnPropertyChanged("GainText");
            }
        }

        /// <summary>
        /// For example, Gain 12 gives "12 dB".
        /// </summary>
        public string GainText => $"{Gain} dB";

        /// <summary>
        /// Any status other than 0, 1 or 2 leaves all state untouched. For 1 and 2 the watch is
        /// started only if stopped, so the 900 ms interval in CheckRecOp is not reset by repeated
        /// calls.
        /// </summary>
        public void SetState(byte status)
        {
            switch (status)
            {
                case 0:
                    _canFlash = false;
                    IEnabled = true;
                    DEnabled = true;
                    InIcon = "g_add_green.png";
                    DeIcon = "g_rem_green.png";
                    break;

                case 1:
                    if (!_watch.IsRunning)
                        _watch.Start();
                    _canFlash = true;
                    IEnabled = true;
                    DEnabled = false;
                    InIcon = "g_add_red.png";
                    DeIcon = "g_rem_green.png";

                    // The action runs once here and then again on each CheckRecOp tick while
                    // _canFlash stays true.
                    IAction?.Invoke();

                    break;

                case 2:
                    if (!_watch.IsRunning)
                        _watch.Start();

                    _canFlash = true;
                    IEnabled = false;
                    DEnabled = true;
                    InIcon = "g_add_green.png";
                    DeIcon = "g_rem_red.png";

                    DAction?.Invoke();
                    break;
            }
        }

        private bool _saveEnabled;

        public bool SaveEnabled
        {
            get => _saveEnabled;
            set
            {
                if (_saveEnabled == value)
                    return;
                _saveEnabled = value;
                OnPropertyChanged("SaveEnabled");
                OnPropertyChanged("SaveOP");
                // Starting the watch lets CheckRecOp begin flashing RecOP once 900 ms have passed.
                if (value && !_watch.IsRunning)
                    _watch.Start();
            }
        }

        private bool _recEnabled = true;

        public bool RecEnabled
        {
            get => _recEnabled;
            set
            {
                if (_recEnabled == value)
                    return;
                _recEnabled = value;
                OnPropertyChanged("RecEnabled");

                // Re-enabling puts RecOP back to full opacity, so a flash that stopped at 0.4 does
                // not stay dimmed.
                if (value)
                    _rop = 1;
                OnPropertyChanged("RecOP");
            }
        }

        /// <summary>
        /// Toggles between 1 and 0.4: a value below 1 becomes 1, anything else becomes 0.4, so
        /// repeated calls alternate 1, 0.4, 1.
        /// </summary>
        private static void Flash(ref double value)
        {
            if (value < 1)
                value = 1;
            else
                value = 0.4;
        }

        /// <summary>
        /// False when there is no current controller or no reader.
        /// </summary>
        public bool IsSingleMode => DeviceController.Current?.Reader != null && DeviceController.Current.Reader.CanUseSingleMode;
        /// <summary>
        /// Early returns leave the watch running, so the next call past 900 ms acts; if the watch
        /// was never started, elapsed time is 0 and nothing happens. Called every 500 ms, the 500
        /// ms call returns and the 1000 ms call flashes and restarts.
        /// </summary>
        public void CheckRecOp()
        {
            if (_watch.ElapsedMilliseconds <= 900 || IsSingleMode)
                return;

            if (SaveEnabled)
            {
                Flash(ref _rop);
                OnPropertyChanged("RecOP");
            }

            if (GainVisible && _canFlash)
            {
                if (IEnabled)
                    IAction?.Invoke();
                if (DEnabled)
                    DAction?.Invoke();
            }

            _watch.Restart();
        }

        /// <summary>
        /// Full opacity when saving is enabled, 0.3 otherwise.
        /// </summary>
        public double SaveOP => _saveEnabled ? 1 : 0.3;
        private double _rop = 1;

        public double RecOP => _rop;

        private bool _gainVisible;

        public bool GainVisible
        {
            get => _gainVisible;
            set
            {
                _gainVisible = value;
                OnPropertyChanged("GainVisible");
            }
        }

        private bool _scaleVisible;

        public bool ScaleVisible
        {
            get => _scaleVisible;
            set
            {
                _scaleVisible = value;
                OnPropertyChanged("ScaleVisible");
            }
        }

        private string _scaleUp = "increase.png";

        public string ScaleUp
        {
            get => _scaleUp;
            set
            {
                if (_scaleUp == value)
                    return;
                _scaleUp = value;
                OnPropertyChanged("ScaleUp");
            }
        }

        private string _scaleDown = "decrease.png";

        public string ScaleDown
        {
            get => _scaleDown;
            set
            {
                if (_scaleDown == value)
                    return;
                _scaleDown = value;
                OnPropertyChanged("ScaleDown");
            }
        }


        private bool _filterVisible;

        public bool FilterVisible
        {
            get => _filterVisible;
            set
            {
                _filterVisible = value;
                OnPropertyChanged("FilterVisible");
            }
        }

        private string _refreshIncon = "refresh.png";

        public string RefreshIncon
        {
            get => _refreshIncon;
            set
            {
                if (_refreshIncon == value)
                    return;
                _refreshIncon = value;
                OnPropertyChanged("RefreshIncon");
            }
        }

        private double _playbackIndex;

        public double PlaybackIndex
        {
            get => _playbackIndex;
            set
            {
                if (_playbackIndex == value)
                    return;
                _playbackIndex = value;
                // The setter raises IndexChanged but not PropertyChanged. With IndexMin 0 and
                // IndexMax 1000, a value of 0.25 scales to 250; fractional results are truncated
                // by the long cast.
                IndexChanged?.Invoke(this, (long)Scale(value, 0, 1, IndexMin, IndexMax));
            }
        }

        public event EventHandler<long> IndexChanged;

        public long IndexMin { get; set; }
        public long IndexMax { get; set; }

        private Stopwatch _watch = new Stopwatch();

        public void SetIndex(long index)
        {
            // Writes the backing field directly, so this reverse mapping does not raise
            // IndexChanged back to its caller.
            _playbackIndex = Scale(index, IndexMin, IndexMax, 0, 1);
            OnPropertyChanged("PlaybackIndex");
        }

        /// <summary>
        /// Linear mapping clamped to the target range: 5 in 0..10 mapped to 0..1 gives 0.5, and 15
        /// is clamped to 1. When max equals min the division yields NaN or infinity, and minScale
        /// is returned. The clamping assumes minScale is not above maxScale.
        /// </summary>
        public static double Scale(double value, double min, double max, double minScale, double maxScale)
        {
            var s = minScale + (value - min) / (max - min) * (maxScale - minScale);
            if (double.IsNaN(s) || double.IsInfinity(s))
                return minScale;

            if (s < minScale)
                return minScale;
            if (s > maxScale)
                return maxScale;

            return s;
        }

        /// <summary>
        /// The gray icon is chosen only when the reader supports single mode and its stage is Idle;
        /// every other case uses the normal icon.
        /// </summary>
        public void ResetMeasurementModeState()
        {
            if (DeviceController.Current?.Reader != null && DeviceController.Current.Reader.CanUseSingleMode)
            {
                if (DeviceController.Current.Reader.SingleModeStage == SingleModeStage.Idle)
                {
                    RefreshIncon = "refresh_gray.png";
                }
                else
                {
                    RefreshIncon = "refresh.png";
                }
            }
            else
            {
                RefreshIncon = "refresh.png";
            }
        }
    }
}
