using System;
using JalvaRel.IO;
using PDUnit.DataModel;
using PDUnit.DeviceControllers;
using PDUnit.Online;
using Xamarin.Forms;

namespace PDUnit.Views
{
    /// <summary>
    /// What the tabs of a measurement screen share: the reading text, the filter/sync line, the
    /// channel selector and the button strip (GainView), and the readings of the screen
    /// (BaseMeasurementPage.OnlineEvent) while the tab is part of one.
    /// </summary>
    public abstract class OnlineViewPage : ContentPage, IBrowserPage
    {
        private BaseMeasurementPage _owner;

        protected OnlineViewPage()
        {
            Gain = new GainView();
            ChannelSelector = new SelectChannelView { IsVisible = false };
            MessageLabel = new Label { TextColor = Color.White, AutomationId = "message" };
            FilterLabel = new Label { TextColor = Color.Gray, AutomationId = "filter" };
        }

        internal FilterMessageBuilder FilterInfo { get; } = new FilterMessageBuilder(", ");

        public PdMessageBuilder MessageBuilder { get; } = new PdMessageBuilder();

        public SelectChannelView ChannelSelector { get; }

        public GainView Gain { get; }

        public Label MessageLabel { get; }

        public Label FilterLabel { get; }

        /// <summary>
        /// Lays out the tab: the two text lines and the channel selector on top, the content, the
        /// button strip below.
        /// </summary>
        protected void Build(View content)
        {
            var grid = new Grid { BackgroundColor = Color.FromHex("#4C4C4C") };
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            grid.RowDefinitions.Add(new RowDefinition());
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            grid.Children.Add(new StackLayout { Children = { FilterLabel, MessageLabel, ChannelSelector } });
            Grid.SetRow(content, 1);
            grid.Children.Add(content);
            Grid.SetRow(Gain, 2);
            grid.Children.Add(Gain);
            Content = grid;
        }

        protected override void OnParentSet()
        {
            base.OnParentSet();
            if (_owner != null) _owner.OnlineEvent -= Owner_OnlineEvent;
            _owner = Parent as BaseMeasurementPage;
            if (_owner != null) _owner.OnlineEvent += Owner_OnlineEvent;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            ChannelSelector.OnAppearing();
        }

        private void Owner_OnlineEvent(object state, OnlineEventEventArgs e)
        {
            try
            {
                if (FilterInfo.GetMessage(e, out var filter))
                    FilterLabel.Text = filter;
                var message = MessageBuilder.GetMessage(e);
                if (message != null)
                    MessageLabel.Text = message;
                var controller = DeviceControllerManager.Current.GetController(_owner.Context.Device);
                Gain.SetGain(controller is AR700Controller ? AR700OnlineReader.GainLevel : PDUnitOnlineReader.GainLevel, 0);
                Gain.AppendValue(e.Data.Amp, e.Data.Source.MeasurementType);
                OnData(e);
            }
            catch
            {
            }
        }

        /// <summary>
        /// A reading for this tab's own view.
        /// </summary>
        protected abstract void OnData(OnlineEventEventArgs e);

        public virtual void ResetMeasurementModeState() => Gain.ResetMeasurementModeState();

        public virtual void RefreshData()
        {
            DeviceController.Current?.ClearPrpd();
        }

        public bool IsGainVisible { get => Gain.GainVisible; set => Gain.GainVisible = value; }

        public bool IsScaleVisible { get => Gain.ScaleVisible; set => Gain.ScaleVisible = value; }

        public bool IsPanelVisible { get => Gain.IsActionPanelVisible; set => Gain.IsActionPanelVisible = value; }

        public bool IsFilterVisible { get => Gain.FilterVisible; set => Gain.FilterVisible = value; }

        public RuntimePlayer CurrentPlayer { get => Gain.CurrentPlayer; set => Gain.CurrentPlayer = value; }
    }
}
