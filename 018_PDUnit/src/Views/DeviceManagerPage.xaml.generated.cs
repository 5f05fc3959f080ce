/*
 * Builds the device manager page in code: a header, a pull-to-refresh device list over a bound
 * background image and an empty-state label, and a panel of three tappable action rows. The list
 * binds ItemsSource to VisibleDevices and IsRefreshing to IsBusy. Each list property change or
 * collection change runs UpdateActionLabel, which keeps the empty-state label in step. Colors come
 * from FindResource and text from Translate.
 */
using System;
using System.Collections.Specialized;
using System.ComponentModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PDUnit.Views
{
    public partial class DeviceManagerPage : ContentPage
    {
        /// <summary>
        /// Row 1 stacks the background image, the list and the empty-state label in one cell. The
        /// lambda runs once right away, so the label starts with the right visibility and
        /// collection hook.
        /// </summary>
        private void InitializeComponent()
        {
            var bgImageConverter = new BGImageConverter();
            Resources.Add("BGImageConverter", bgImageConverter);

            var rootGrid = new Grid();
            rootGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            rootGrid.RowDefinitions.Add(new RowDefinition());
            rootGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            rootGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            var headerGrid = new Grid();
            Grid.SetRow(headerGrid, 0);
            var headerLabel = new Label
            {
                VerticalOptions = LayoutOptions.Center,
                Margin = new Thickness(5, 0, 0, 0),
                TextColor = (Color)FindResource("Primary"),
                FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label)),
                Text = Translate("Devices")
            };
            headerGrid.Children.Add(headerLabel);
            rootGrid.Children.Add(headerGrid);

            var backgroundImage = new Image();
            backgroundImage.SetBinding(Image.SourceProperty, new Binding(".", converter: bgImageConverter));
            Grid.SetRow(backgroundImage, 1);
            rootGrid.Children.Add(backgroundImage);

            deviceList = new ListView(ListViewCachingStrategy.RecycleElement)
            {
                StyleId = "deviceList",
                BackgroundColor = Color.Transparent,
                IsPullToRefreshEnabled = true,
                HasUnevenRows = true,
                SeparatorVisibility = SeparatorVisibility.None
            };
            deviceList.Refreshing += DeviceList_Refreshing;
            Grid.SetRow(deviceList, 1);
            deviceList.SetBinding(ListView.ItemsSourceProperty, "VisibleDevices");
            deviceList.SetBinding(ListView.IsRefreshingProperty, "IsBusy", BindingMode.TwoWay);
            deviceList.ItemSelected += OnSelection;
            var templateLoader = new DeviceTemplateLoader { root = this };
            var deviceTemplate = new DataTemplate(templateLoader.LoadDataTemplate);
            templateLoader.parentValues = new object[] { deviceTemplate, deviceList, rootGrid, this };
            deviceList.ItemTemplate = deviceTemplate;
            rootGrid.Children.Add(deviceList);

            actionLabel = new Label
            {
                StyleId = "actionLabel",
                Margin = new Thickness(5),
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.End,
                FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label)),
                TextColor = Color.Gray,
                FontAttributes = FontAttributes.Italic,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Center,
                Text = Translate("NoSensorFound")
            };
            Grid.SetRow(actionLabel, 1);
            INotifyCollectionChanged observedDevices = null;
            PropertyChangedEventHandler syncActionLabel = (s, e) =>
            {
                if (e.PropertyName == ListView.ItemsSourceProperty.PropertyName)
                {
                    if (observedDevices != null)
                        observedDevices.CollectionChanged -= DeviceItems_CollectionChanged;
                    observedDevices = deviceList.ItemsSource as INotifyCollectionChanged;
                    if (observedDevices != null)
                        observedDevices.CollectionChanged += DeviceItems_CollectionChanged;
                }
                UpdateActionLabel();
            };
            deviceList.PropertyChanged += syncActionLabel;
            syncActionLabel(deviceList, new PropertyChangedEventArgs(ListView.ItemsSourceProperty.PropertyName));
            rootGrid.Children.Add(actionLabel);

            actionSelection = new Grid { StyleId = "actionSelection" };
            Grid.SetRow(actionSelection, 2);
            actionSelection.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            actionSelection.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            actionSelection.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            actionSelection.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            actionSelection.RowDefinitions.Add(new RowDefinition());

            var actionsLabel = new Label
            {
                Margin = new Thickness(5, 0, 0, 0),
                TextColor = (Color)FindResource("Primary"),
                FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label)),
                Text = Translate("Actions")
            };
            actionSelection.Children.Add(actionsLabel);

            var archiveIcon = new Image();
            archiveIcon.SetBinding(Image.SourceProperty, "Icon");
            var archiveTitle = new Label();
            archiveTitle.SetBinding(Label.TextProperty, "Name");
            var archiveDescription = new Label();
            archiveDescription.SetBinding(Label.TextProperty, "Desc");
            var archiveItem = CreateActionItem(1, archiveIcon, archiveTitle, archiveDescription, Archive_Tapped);
            archiveItem.SetBinding(BindableObject.BindingContextProperty, "Archive");
            actionSelection.Children.Add(archiveItem);

            var tasksItem = CreateActionItem(2,
                new Image { Source = "tasks.png" },
                new Label { Text = Translate("Tasks") },
                new Label { Text = Translate("TasksDesc") },
                Tasks_Tapped);
            actionSelection.Children.Add(tasksItem);

            var settingsItem = CreateActionItem(3,
                new Image { Source = "settings.png" },
                new Label { Text = Translate("CommonSettings") },
                new Label { Text = Translate("SettingsDesc") },
                Settings_Tapped);
            actionSelection.Children.Add(settingsItem);

            rootGrid.Children.Add(actionSelection);

            Content = rootGrid;
        }

        /// <summary>
        /// Places the item at the given row of actionSelection, whose row 0 holds the Actions
        /// heading, so callers pass 1 to 3. The icon sits in a fixed 30 by 30 auto column.
        /// </summary>
        private Grid CreateActionItem(int row, Image icon, Label title, Label description, EventHandler tapped)
        {
            var item = new Grid { ColumnSpacing = 2 };
            Grid.SetRow(item, row);
            var tap = new TapGestureRecognizer();
            tap.Tapped += tapped;
            item.GestureRecognizers.Add(tap);
            item.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            item.ColumnDefinitions.Add(new ColumnDefinition());

            icon.Margin = new Thickness(5);
            icon.WidthRequest = 30;
            icon.HeightRequest = 30;
            item.Children.Add(icon);

            var textGrid = new Grid();
            Grid.SetColumn(textGrid, 1);
            textGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            textGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            textGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            Grid.SetRow(title, 0);
            title.HorizontalOptions = LayoutOptions.Start;
            title.FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label));
            textGrid.Children.Add(title);

            Grid.SetRow(description, 1);
            description.TextColor = Color.Gray;
            description.FontSize = Device.GetNamedSize(NamedSize.Micro, typeof(Label));
            textGrid.Children.Add(description);

            var separator = new BoxView
            {
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.End,
                HeightRequest = 1,
                Color = (Color)FindResource("SeparatorColor")
            };
            Grid.SetRow(separator, 2);
            textGrid.Children.Add(separator);

            item.Children.Add(textGrid);
            return item;
        }

        private void DeviceItems_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            UpdateActionLabel();
        }

        private void UpdateActionLabel()
        {
            var items = deviceList.ItemsSource;
            // Only the first element is probed. For example, an empty list while IsRefreshing is
            // true keeps the label hidden.
            var empty = items == null || !items.GetEnumerator().MoveNext();
            actionLabel.IsVisible = !deviceList.IsRefreshing && empty;
        }

        private object FindResource(string key)
        {
            // Page resources take priority, with the application dictionary as the fallback.
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;
            return Application.Current.Resources[key];
        }

        private static string Translate(string key)
        {
            return (string)((IMarkupExtension)new TranslateExtension { Text = key }).ProvideValue(null);
        }
    }
}
