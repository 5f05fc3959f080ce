using Xamarin.Forms;
using Xamarin.Forms.Xaml;



namespace PDUnit.Views
{
    /// <summary>
    /// Represents a SelectChannelView object that can be used to select a channel by an user interface
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SelectChannelView : ContentView
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SelectChannelView" /> class.
        /// </summary>
        public SelectChannelView()
        {    
            InitializeComponent();

            // Builds exactly four items, so valid channel indexes are 0 to 3 and the label shows
            // index plus one.
            for (int i = 0; i < 4; ++i)
            {
                picker.Items.Add(Translate.Get("Channel") + " " + (i + 1));
            }       
        }

        public bool SyncSelectedChannel { get; set; } = true;

        public void OnAppearing()
        {
            if (SyncSelectedChannel)
            {
                // Compared first so that an equal value causes no SetValue and no write back into
                // the settings.
                if (SelectedChannel != AppSettings.Default.UserSelectedChannel)
                    SelectedChannel = AppSettings.Default.UserSelectedChannel;
            }
        }

        /// <summary>
        /// Gets or sets the selected channels
        /// </summary>
        /// <value>
        /// The selected channels index
        /// </value>
        public int SelectedChannel
        {
            get
            {
                // Starts at -1, meaning no picker item is selected until a value is set.
                int index = (int)GetValue(SelectedChannelProperty);
                return index;
            }
            set
            {
                SetValue(SelectedChannelProperty, value);
            }
        }

        /// <summary>
        /// Identifies the SelectedChannel bindable property.
        /// </summary>
        public static readonly BindableProperty SelectedChannelProperty
                        = BindableProperty.Create("SelectedChannel",typeof(int),typeof(SelectChannelView),-1,BindingMode.OneWay,
                                                  propertyChanged: OnSelectedChannelPropertyChanged);

        /// <summary>
        /// Called when [selected channel property changed].
        /// </summary>
        /// <param name="bindable">The bindable.</param>
        /// <param name="oldValue">The old value.</param>
        /// <param name="newValue">The new value.</param>
        static private void OnSelectedChannelPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            // Fires for every change, including the picker's TwoWay binding and the write in
            // OnAppearing, so a user pick is persisted straight away while syncing is on.
            var control = bindable as SelectChannelView;

            if (control != null)
            {
                if (control.SyncSelectedChannel)
                {
                    if (AppSettings.Default.UserSelectedChannel != control.SelectedChannel)
                    {
                        // Narrowed to byte, so the default of -1 (nothing picked) would not
                        // round-trip; valid indexes are 0 to 3.
                        AppSettings.Default.UserSelectedChannel = (byte)control.SelectedChannel;
                    }
                }
            }
        }

        public bool GetFromDataset
        {
            get
            {
                // True only while the control is shown and not tied to the saved setting.
                return ((IsVisible == true) && (SyncSelectedChannel == false));
            }
        }
    }
}
