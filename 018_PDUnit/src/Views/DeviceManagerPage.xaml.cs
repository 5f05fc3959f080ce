/*
 * Builds in code the list row used for each device and picks that row's separator color. The
 * DataTemplate factory builds a fresh ViewCell tree for every row it makes. Each label binds to a
 * property of the row's item: Title, UniqueId, Version, Battery, Description and IsDemo, plus
 * Opacity on the whole row. The separator color comes from FindColorResource, which checks the
 * page's resources before the application's.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using PDUnit;

namespace PDUnit.Views
{
    public partial class DeviceManagerPage : ContentPage
    {
        private DataTemplate CreateDeviceTemplate()
        {
            // The factory lambda runs once per cell the list creates, so rows share no controls.
            // Each row's bindings resolve against that row's own item.
            return new DataTemplate(() =>
            {
                var cell = new ViewCell();

                // Two columns: an Auto column sized to the icon (30 wide plus a 5 margin on each
                // side, so 40) and a default star column that takes the rest of the row's width.
                var rootGrid = new Grid { ColumnSpacing = 2 };
                // Binding Opacity on the root fades the icon and all text of a row together,
                // driven by the item's Opacity value.
                rootGrid.SetBinding(VisualElement.OpacityProperty, "Opacity");
                Grid.SetRow(rootGrid, 0);
                rootGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
                rootGrid.ColumnDefinitions.Add(new ColumnDefinition());

                var deviceImage = new Image
                {
                    Margin = new Thickness(5),
                    WidthRequest = 30,
                    HeightRequest = 30,
                    Source = ImageSource.FromFile("device.png")
                };
                rootGrid.Children.Add(deviceImage);

                // Three Auto rows. Row 0 holds the title and the battery, row 1 the description
                // and the version, and row 2 the separator.
                var infoGrid = new Grid();
                Grid.SetColumn(infoGrid, 1);
                infoGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                infoGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                infoGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

                // Name and serial number
                var titleStack = new StackLayout { Orientation = StackOrientation.Horizontal };

                var titleLabel = new Label
                {
                    FontAttributes = FontAttributes.Bold,
                    FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label))
                };
                Grid.SetRow(titleLabel, 0);
                titleLabel.SetBinding(Label.TextProperty, "Title");
                titleStack.Children.Add(titleLabel);

                var serialCaptionLabel = new Label
                {
                    TextColor = Color.Gray,
                    VerticalOptions = LayoutOptions.End,
                    FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                    Text = Translate("SN")
                };
                titleStack.Children.Add(serialCaptionLabel);

                var serialLabel = new Label
                {
                    TextColor = Color.Gray,
                    VerticalOptions = LayoutOptions.End,
                    FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label))
                };
                serialLabel.SetBinding(Label.TextProperty, "UniqueId");
                titleStack.Children.Add(serialLabel);

                // No row is set on titleStack, so it takes the default row 0. It shares that cell
                // with batteryStack, which sits at the right edge through HorizontalOptions.End.
                infoGrid.Children.Add(titleStack);

                // Firmware version
                var versionStack = new StackLayout
                {
                    Margin = new Thickness(0, 0, 5, 0),
                    HorizontalOptions = LayoutOptions.End,
                    Orientation = StackOrientation.Horizontal
                };
                // Row 1 with End alignment places the version on the right, opposite the
                // description, which starts on the left of the same row.
                Grid.SetRow(versionStack, 1);

                var versionCaptionLabel = new Label
                {
                    Text = Translate("Version"),
                    FontSize = Device.GetNamedSize(NamedSize.Micro, typeof(Label))
                };
                versionStack.Children.Add(versionCaptionLabel);

                var versionLabel = new Label { FontAttributes = FontAttributes.Bold };
                versionLabel.SetBinding(Label.TextProperty, "Version");
                versionLabel.FontSize = Device.GetNamedSize(NamedSize.Micro, typeof(Label));
                versionStack.Children.Add(versionLabel);

                infoGrid.Children.Add(versionStack);

                // Battery level
                var batteryStack = new StackLayout
                {
                    Margin = new Thickness(0, 0, 5, 0),
                    HorizontalOptions = LayoutOptions.End,
                    Orientation = StackOrientation.Horizontal
                };
                // Battery shares row 0 with the title and is kept on the right by End alignment.
                // The right margin of 5 matches the version stack so both right-hand values line
                // up.
                Grid.SetRow(batteryStack, 0);

                var batteryLabel = new Label { FontAttributes = FontAttributes.Bold };
                batteryLabel.SetBinding(Label.TextProperty, "Battery");
                batteryLabel.FontSize = Device.GetNamedSize(NamedSize.Micro, typeof(Label));
                batteryStack.Children.Add(batteryLabel);

                // A fixed "%" follows the bound value, so a Battery of 80 shows as "80%".
                var percentLabel = new Label
                {
                    Text = "%",
                    FontSize = Device.GetNamedSize(NamedSize.Micro, typeof(Label))
                };
                batteryStack.Children.Add(percentLabel);

                infoGrid.Children.Add(batteryStack);

                // Description and demo marker
                var descriptionStack = new StackLayout { Orientation = StackOrientation.Horizontal };
                Grid.SetRow(descriptionStack, 1);

                var descriptionLabel = new Label
                {
                    VerticalOptions = LayoutOptions.Center,
                    TextColor = Color.Gray,
                    FontSize = Device.GetNamedSize(NamedSize.Micro, typeof(Label))
                };
                descriptionLabel.SetBinding(Label.TextProperty, "Description");
                descriptionStack.Children.Add(descriptionLabel);

                var demoLabel = new Label { VerticalOptions = LayoutOptions.Center };
                // The red marker shows only when the item's IsDemo is true. Its caption is still
                // set below, so it is hidden rather than empty.
                demoLabel.SetBinding(VisualElement.IsVisibleProperty, "IsDemo");
                demoLabel.TextColor = Color.Red;
                demoLabel.FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label));
                demoLabel.Text = Translate("Demo");
                descriptionStack.Children.Add(demoLabel);

                infoGrid.Children.Add(descriptionStack);

                // Separator
                var separator = new BoxView
                {
                    HorizontalOptions = LayoutOptions.Fill,
                    VerticalOptions = LayoutOptions.End,
                    HeightRequest = 1,
                    Color = FindColorResource("SeparatorColor")
                };
                Grid.SetRow(separator, 2);
                infoGrid.Children.Add(separator);

                rootGrid.Children.Add(infoGrid);

                cell.View = rootGrid;
                return cell;
            });
        }

        /// <summary>
        /// Looks up the page's own resources first, so a page-level entry overrides an
        /// application-level entry with the same key. The result is cast to Color, so a value of
        /// another type under that key throws InvalidCastException.
        /// </summary>
        private Color FindColorResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return (Color)value;
            // When the page has no resources or lacks the key, the lookup falls back to the
            // application's resource dictionary through its indexer.
            return (Color)Application.Current.Resources[key];
        }
    }
}
