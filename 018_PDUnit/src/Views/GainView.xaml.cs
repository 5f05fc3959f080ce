/*
 * Control bar for a measurement screen, keeping one GainViewModel as its binding context and
 * relaying playback position between that view model and an assigned RuntimePlayer. On big screens
 * it rearranges its buttons into two rows whenever the set of visible buttons changes. Click
 * handlers act on the global DeviceController: refresh, start recording or open the archive,
 * switch tabs, cycle the UHF filter band, step the gain and step the display scale. Gain steps are
 * clamped to the active device controller's limits, stored in the reader's static GainLevel and
 * applied by SendStartCommand. AppendValue remembers the latest measurement type and value, which
 * SetScale later uses to choose whether UHF or HF scale settings change.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using JalvaRel.Data;
using JalvaRel.IO;
using PDUnit.DataModel;
using PDUnit.DeviceControllers;
using PDUnit.Online;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PDUnit.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class GainView : ContentView
    {
        /// <summary>
        /// Same instance as BindingContext; the Gain, Scale and Filter visibility properties read
        /// and write it directly.
        /// </summary>
        private readonly GainViewModel viewModel;
        /// <summary>
        /// Nullable so the first assignment is always applied, even when it is false.
        /// </summary>
        private bool? _isActionPanelVisible;
        private RuntimePlayer _currentPlayer;
        /// <summary>
        /// Last control state passed to SetGain(int, byte); viewModel.SetState runs only when it
        /// differs, so an initial control of 0 never triggers it.
        /// </summary>
        public byte _currentControl = 0;
        /// <summary>
        /// Last gain reported through SetGain(int, byte); the gain buttons add or subtract one step
        /// from this value, not from what they sent.
        /// </summary>
        private int _currentGain = 0;
        /// <summary>
        /// Stays None until AppendValue runs, and SetScale has no case for None, so the scale
        /// buttons then only animate.
        /// </summary>
        MeasurementType CurrentMeasyrementType = MeasurementType.None;
        double CurrentValue = 0;

        public GainView()
        {
            InitializeComponent();
            BindingContext = viewModel = new GainViewModel();
            viewModel.IndexChanged += ViewModel_IndexChanged;
            viewModel.PropertyChanged += ViewModel_PropertyChanged;
            // Save and Rec are kept opposite: while the device is recording only saving is
            // offered.
            viewModel.SaveEnabled = PDUnit.DataModel.DeviceController.Current.IsRec;
            viewModel.RecEnabled = !PDUnit.DataModel.DeviceController.Current.IsRec;
            // Hooks the view model can invoke to pulse the gain buttons without triggering a gain
            // change.
            viewModel.IAction = () => { AnimateSlow(gainButtonI, "ibs"); };
            viewModel.DAction = () => { AnimateSlow(gainButtonD, "dbs"); };
            // Runs after the view model exists because the layout reads its visibility flags.
            ResetButtons();
        }

        public bool IsActionPanelVisible
        {
            get => _isActionPanelVisible ?? false;
            set
            {
                // Returns early only once a value is stored and matches; the first assignment
                // always updates the layout.
                if (_isActionPanelVisible.HasValue && _isActionPanelVisible.Value == value)
                    return;
                _isActionPanelVisible = value;
                // The button grid and the time slider are shown one at a time.
                mainGrid.IsVisible = value;
                timeSlider.IsVisible = !value;
                if(!IsVisible)
                    IsVisible = true;
            }
        }
        public RuntimePlayer CurrentPlayer
        {
            get => _currentPlayer;
            set
            {
                // Detaches the old player first so its index updates stop reaching this view.
                if (_currentPlayer != null) _currentPlayer.IndexChanged -= _currentPlayer_IndexChanged;
                _currentPlayer = value;
                if (_currentPlayer != null)
                {
                    // The slider is fixed to 0..1, while the view model's index range is set in
                    // DateTime ticks from the player's bounds.
                    timeSlider.Minimum = 0;
                    timeSlider.Maximum = 1;
                    viewModel.IndexMin = _currentPlayer.Min.Ticks;
                    viewModel.IndexMax = _currentPlayer.Max.Ticks;
                    _currentPlayer.IndexChanged += _currentPlayer_IndexChanged;
                }
            }
        }

        /// <summary>
        /// The view model reports a new index in ticks; it becomes the player's time, and the
        /// enclosing browser page, if any, reloads its data. Exceptions are discarded.
        /// </summary>
        private void ViewModel_IndexChanged(object sender, long e)
        {
            try
            {
                if (CurrentPlayer == null) return;
                CurrentPlayer.Time = new DateTime(e);
                IBrowserPage p = FindPage<IBrowserPage>(this.Parent);
                p?.RefreshData();
            }
            catch
            {
            }
        }

        /// <summary>
        /// Queued onto the main thread so the view model is updated there, whatever thread raised
        /// the player's event.
        /// </summary>
        private void _currentPlayer_IndexChanged(object sender, long e)
        {
            Device.BeginInvokeOnMainThread(() => { viewModel.SetIndex(e); });
        }

        private void SetupTimeSlider()
        {
            try
            {
                // Subscribes to the global reader's player; any exception on the way, such as an
                // absent reader, is ignored.
                DeviceController.Current.Reader.Player.IndexChanged += Player_IndexChanged;
            }
            catch
            {
            }
        }

        private void Player_IndexChanged(object sender, long e)
        {
            Console.WriteLine(e);
        }


        /// <summary>
        /// Big screens only: splits the visible buttons so the first Count/2 go in row 0 and the
        /// rest in row 1. With five buttons, two go in row 0 and three in row 1, giving three Auto
        /// columns plus a trailing column.
        /// </summary>
        void ResetButtons()
        {
            try
            {
                if (!ScreenSizeInfo.IsBigScreen) return;
                var list = VisibleChildren(true).ToList();
                // VisibleChildren(true) always yields the three fixed buttons, so more than three
                // means at least one optional pair or the filter button is showing; otherwise the
                // layout is left as it is.
                if (list.Count > 3)
                {
                    mainGrid.RowDefinitions.Clear();
                    mainGrid.ColumnDefinitions.Clear();
                    // With false only move, rec and refresh are yielded, so only those are reset
                    // to cell 0,0 here; visible optional buttons are placed below.
                    foreach (var c in this.VisibleChildren(false))
                    {
                        Grid.SetColumn(c, 0);
                        Grid.SetRow(c, 0);
                    }
                    mainGrid.RowDefinitions.Add(new RowDefinition());
                    mainGrid.RowDefinitions.Add(new RowDefinition());
                    var columnCount = 0;
                    var column = 0;
                    for (var i = 0; i < (list.Count / 2); i++)
                    {
                        var c = list[i];
                        c.HorizontalOptions = LayoutOptions.Start;
                        Grid.SetRow(c, 0);
                        Grid.SetColumn(c, column++);
                        // On tablets the first button in each row is indented 30 units.
                        if (Device.Idiom == TargetIdiom.Tablet && i == 0)
                        {
                            c.Margin = new Thickness(30, 0, 0, 0);
                        }
                        else
                        {
                            c.Margin = new Thickness(0, 0, 0, 0);
                        }
                    }
                    // Row 1 holds as many buttons as row 0 or one more, so the larger count sets
                    // the number of columns.
                    columnCount = Math.Max(columnCount, column);
                    column = 0;
                    for (var i = (list.Count / 2); i < list.Count; i++)
                    {
                        var c = list[i];
                        c.HorizontalOptions = LayoutOptions.Start;
                        Grid.SetRow(c, 1);
                        Grid.SetColumn(c, column++);

                        if (Device.Idiom == TargetIdiom.Tablet && i == (list.Count / 2))
                        {
                            c.Margin = new Thickness(30, 0, 0, 0);
                        }
                        else
                        {
                            c.Margin = new Thickness(0, 0, 0, 0);
                        }
                    }
                    columnCount = Math.Max(columnCount, column);
                    // One Auto column per button, then a default star column that takes the
                    // remaining width, keeping the buttons packed at the start.
                    for(var i = 0;i < columnCount; i++) mainGrid.ColumnDefinitions.Add(new ColumnDefinition() { Width = GridLength.Auto });
                    mainGrid.ColumnDefinitions.Add(new ColumnDefinition());
                }
            }
            catch
            {
            }
        }
        /// <summary>
        /// The yield order sets grid placement: fixed buttons first, then filter, scale and gain
        /// buttons when their flag is set and visible is true.
        /// </summary>
        public IEnumerable<View> VisibleChildren(bool visible)
        {
            yield return moveButton;
            yield return recButton;
            yield return refreshButton;
            if (this.FilterVisible && visible)
                yield return filterButton;
            if (this.ScaleVisible && visible)
            {
                yield return scaleButton1;
                yield return scaleButton2;
            }
            if (this.GainVisible && visible)
            {
                yield return gainButton1;
                yield return gainButton2;
            }
        }
        private void ViewModel_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            try
            {
                // A change of RefreshIncon pulses the refresh image.
                if (e.PropertyName == nameof(viewModel.RefreshIncon))
                {
                    this.Animate(revresh, "rbf");
                }
            }
            catch
            {
            }
        }
        /// <summary>
        /// Called with the gain and control state reported from outside. Outside single mode it
        /// resyncs Rec and Save with the recording state; the gain is stored only while the gain
        /// buttons are shown; CheckRecOp always runs last.
        /// </summary>
        public void SetGain(int gain, byte control)
        {
            try
            {
                if (!viewModel.IsSingleMode)
                {
                    viewModel.SaveEnabled = PDUnit.DataModel.DeviceController.Current.IsRec;
                    viewModel.RecEnabled = !PDUnit.DataModel.DeviceController.Current.IsRec;
                }
                if (GainVisible)
                {
                    viewModel.Gain = gain;
                    _currentGain = gain;
                    if (this._currentControl != control)
                    {
                        this._currentControl = control;
                        viewModel.SetState(control);
                    }
                }
                viewModel.CheckRecOp();
            }
            catch
            {
            }
        }

        public bool GainVisible
        {
            get => this.viewModel.GainVisible;
            set
            {
                // Each visibility setter skips unchanged values and otherwise relays the buttons,
                // since the visible count changes.
                if (viewModel.GainVisible == value) return;
                viewModel.GainVisible = value;
                this.ResetButtons();
            }
        }
        public bool ScaleVisible
        {
            get => this.viewModel.ScaleVisible;
            set
            {
                if (viewModel.ScaleVisible == value) return;
                viewModel.ScaleVisible = value;
                this.ResetButtons();
            }
        }
        public bool FilterVisible
        {
            get => this.viewModel.FilterVisible;
            set
            {
                if (viewModel.FilterVisible == value) return;
                viewModel.FilterVisible = value;
                this.ResetButtons();
            }
        }
        /// <summary>
        /// Shrinks the image from scale 1 to 0.7 in the first half and back in the second, over 250
        /// ms at 16 ms ticks.
        /// </summary>
        void AnimateSlow(Image image, string name)
        {
            try
            {
                Animation a = new Animation();
                a.Add(0, 0.5, new Animation((v) => { image.Scale = v; }, 1, 0.7));
                a.Add(0.5, 1, new Animation((v) => { image.Scale = v; }, 0.7, 1));
                a.Commit(this, name, 16, 250);
            }
            catch
            {
            }
        }
        /// <summary>
        /// Looks first at the global current page, then at the selected child when that page is a
        /// MultiPage&lt;Page&gt;, and finally walks up the parents of the given element.
        /// </summary>
        public static T FindPage<T>(Element element) where T : class
        {
            if (BaseMeasurementPage.Current is T)
                return BaseMeasurementPage.Current as T;

            var ret = (BaseMeasurementPage.Current as MultiPage<Page>)?.CurrentPage as T;
            if (ret != null) return ret;
            return FindPageInTree<T>(element);
        }
        /// <summary>
        /// Recursive walk up the Parent chain that returns null at the root; the starting element
        /// must not be null.
        /// </summary>
        public static T FindPageInTree<T>(Element element) where T : class
        {
            T ret = element as T;
            if (ret != null) return ret;
            if (element.Parent != null) return FindPageInTree<T>(element.Parent);
            return null;
        }
        public void ResetMeasurementModeState()
        {
            viewModel.ResetMeasurementModeState();
        }
        private void Refresh_Clicked(object sender, EventArgs e)
        {
            try
            {
                this.Animate(revresh, "rbf");
                // Readers that support single mode restart it; otherwise the enclosing browser
                // page reloads its data.
                if (PDUnit.DataModel.DeviceController.Current?.Reader != null && PDUnit.DataModel.DeviceController.Current.Reader.CanUseSingleMode)
                {
                    PDUnit.DataModel.DeviceController.Current.Reader.RestartSingleMode();
                }
                else
                {
                    IBrowserPage p = FindPage<IBrowserPage>(this.Parent);
                    p?.RefreshData();
                }
            }
            catch { }
        }
        private async void Rec_Clicked(object sender, EventArgs e)
        {
            try
            {
                // In single mode the button works only once the stage is Completed: it records the
                // player's file as last saved and opens the archive.
                if (this.viewModel.IsSingleMode)
                {
                    if (PDUnit.DataModel.DeviceController.Current.Reader.SingleModeStage == SingleModeStage.Completed)
                    {
                        this.Animate(rec, "recbf");
                        PDUnit.DataModel.DeviceController.Current.LastSavedFile = PDUnit.DataModel.DeviceController.Current.Reader.Player.Filename;
                        var page = FindPage<BaseMeasurementPage>(Parent);
                        if (page != null)
                            await page.ShowArchivePage(false);
                    }
                }
                else
                {
                    // Outside single mode the first press starts recording and swaps the buttons;
                    // a later press opens the archive and re-enables Rec, but only when a page was
                    // found.
                    if (viewModel.RecEnabled)
                    {
                        PDUnit.DataModel.DeviceController.Current.Rec(true);
                        this.Animate(rec, "recbf");
                        viewModel.SaveEnabled = true;
                        viewModel.RecEnabled = false;
                    }
                    else
                    {
                        var page = FindPage<BaseMeasurementPage>(Parent);
                        if (page != null)
                        {
                            viewModel.RecEnabled = true;
                            await page.ShowArchivePage(false);
                        }
                    }
                }
            }
            catch { }
        }
        private void Move_Clicked(object sender, EventArgs e)
        {
            try
            {
                this.Animate(move, "movebf");
                var page = FindPage<BaseMeasurementPage>(this.Parent);
                if (page != null)
                    page.SwitchTab();
            }
            catch
            {
            }
        }
        private void Filter_Clicked(object sender, EventArgs e)
        {
            try
            {
                this.Animate(imageFilter, "filter_btn");
                // Band values cycle 0, 1, 2 and back: (2 + 1) % 3 gives 0.
                var v = (ushort)AppSettings.Default.Uhf.Band.Value;
                AppSettings.Default.Uhf.Band.Value = (UHFFilter)(((v) + 1) % 3);
                MessageManager.ShortAlert(AppSettings.Default.Uhf.Band.SelectedValue.Name);
            }
            catch { }
        }
        private void GainD_Clicked(object sender, EventArgs e)
        {
            try
            {
                // DEnabled and IEnabled gate the gain buttons.
                if (!viewModel.DEnabled) return;
                SetGain(_currentGain - GetGainStep(), gainButtonD, "dfast");
            }
            catch { }
        }
        private void GainI_Clicked(object sender, EventArgs e)
        {
            try
            {
                if (!viewModel.IEnabled) return;
                SetGain(_currentGain + GetGainStep(), gainButtonI, "ifast");
            }
            catch { }
        }

        /// <summary>
        /// Rounds a positive gain down to a multiple of step, for example 37 with step 10 becomes
        /// 30; zero and negative gains pass unchanged.
        /// </summary>
        static void CheckGain(ref int gain, int step)
        {
            if (gain <= 0) return;
            if (gain % step != 0)
                gain -= gain % step;
        }

        /// <summary>
        /// Falls back to a step of 10 when there is no device or no controller for it.
        /// </summary>
        int GetGainStep()
        {
            var device = PDUnit.DataModel.DeviceController.Current?.Context?.Device;
            if (device == null) return 10;
            var c = DeviceControllerManager.Current.GetController(device);
            if (c == null) return 10;
            return c.GainStep;
        }

        /// <summary>
        /// Clamps to the controller's [MinGain, MaxGain]; with a maximum of 60, 55 + 10 becomes 60.
        /// _currentGain is not changed here; it follows the next reported value.
        /// </summary>
        void SetGain(int newGain, Image button, string name)
        {
            try
            {
                var device = PDUnit.DataModel.DeviceController.Current?.Context?.Device;
                if (device == null) return;
                var c = DeviceControllerManager.Current.GetController(device);
                if (c == null) return;
                if (newGain < c.MinGain) newGain = c.MinGain;
                if (newGain > c.MaxGain) newGain = c.MaxGain;
                // The two controller checks are independent; only PDUnit gains are rounded to the
                // step.
                if (c is PDUnitController)
                {
                    CheckGain(ref newGain, c.GainStep);
                    PDUnitOnlineReader.GainLevel = newGain;
                }
                if (c is AR700Controller)
                    AR700OnlineReader.GainLevel = newGain;
                // The stored GainLevel reaches the device only through this start command.
                PDUnit.DataModel.DeviceController.Current.SendStartCommand();
                this.Animate(button, name);
            }
            catch { }
        }
        private void ScaleD_Clicked(object sender, EventArgs e)
        {
            try
            {
                if (!viewModel.ScaleVisible) return;
                SetScale(sender as Image, "scale_d", false);
            }
            catch { }
        }
        private void ScaleI_Clicked(object sender, EventArgs e)
        {
            try
            {
                if (!viewModel.ScaleVisible) return;
                SetScale(sender as Image, "scale_i", true);
            }
            catch { }
        }
        void SetScale(Image image, string aname, bool increase)
        {
            AnimateSlow(image, aname);
            // Uses the type remembered by AppendValue, so the buttons act on whichever measurement
            // arrived last.
            switch (CurrentMeasyrementType)
            {
                case MeasurementType.UHF:
                    if (!AppSettings.Default.Uhf.Scale.Fixed)
                    {
                        // Any manual step pins the scale to fixed so later values do not rescale
                        // it.
                        AppSettings.Default.Uhf.Scale.Fixed = true;
                    }
                    var step = 10;
                    // The cast truncates toward zero before stepping: a Max of -23 becomes -20,
                    // then -10 on increase or -30 on decrease, and the result is clamped to [-50,
                    // 0].
                    var newvalue = (int)AppSettings.Default.Uhf.Scale.Max / step * step + (increase ? step : -step); 
                    if (newvalue < -50)
                        newvalue = -50;
                    if (newvalue > 0)
                        newvalue = 0;
                    AppSettings.Default.Uhf.Scale.Max = newvalue;
                    break;
                case MeasurementType.HF:
                    if (!AppSettings.Default.Hf.NcScale)
                    {
                        if (!AppSettings.Default.Hf.Scale.Fixed)
                        {
                            AppSettings.Default.Hf.Scale.Fixed = true;
                        }
                        // The HF step is 10% of the current maximum and is skipped entirely when
                        // NcScale is set.
                        var s = AppSettings.Default.Hf.Scale.Max * 0.1;
                        if (!increase) s = s * -1;
                        var scale = AppSettings.Default.Hf.Scale.Max;
                        scale += s;
                        // The cascade rounds by magnitude: 1500 increased to 1650 becomes 1600;
                        // 500 increased to 550 stays 550; the result is held within [10, 20000],
                        // so 10 decreased to 9 returns to 10.
                        if (scale > 1000)
                            scale = ((int)scale / 100) * 100;
                        if (scale > 100)
                            scale = ((int)scale / 10) * 10;
                        if (scale > 10)
                            scale = ((int)scale);
                        if (scale < 10)
                            scale = 10;
                        if (scale > 20000)
                            scale = 20000;
                        AppSettings.Default.Hf.Scale.Max = scale;
                    }
                    break;
            }
        }
        /// <summary>
        /// Called per incoming value; besides remembering type and value for SetScale, it shows the
        /// red scale-up icon when the value exceeds the scale maximum.
        /// </summary>
        public void AppendValue(double value, MeasurementType type)
        {
            try
            {
                CurrentMeasyrementType = type;
                CurrentValue = value;
                switch (type)
                {
                    case MeasurementType.UHF:
                        // The icon changes only while the UHF scale is fixed; otherwise it keeps
                        // whatever was set last.
                        if (AppSettings.Default.Uhf.Scale.Fixed)
                        {
                            if (CurrentValue > AppSettings.Default.Uhf.Scale.Max)
                            {
                                this.viewModel.ScaleUp = "increase_r.png";
                            }
                            else
                            {
                                this.viewModel.ScaleUp = "increase.png";
                            }
                        }
                        break;
                    case MeasurementType.HF:
                        // For HF the icon check applies only when NcScale is off, matching the
                        // condition SetScale uses.
                        if (!AppSettings.Default.Hf.NcScale)
                        {
                            if (CurrentValue > AppSettings.Default.Hf.Scale.Max)
                            {
                                this.viewModel.ScaleUp = "increase_r.png";
                            }
                            else
                            {
                                this.viewModel.ScaleUp = "increase.png";
                            }
                        }
                        break;
                }
            }
            catch
            {
            }
        }
    }
}
