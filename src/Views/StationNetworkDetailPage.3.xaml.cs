using Plugin.NFC;
using System.Collections.Generic;
using System.Dynamic;
using TorveNex.App.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TorveNex.App.Views
{
    public partial class StationNetworkDetailPage : ContentPage
    {
        private sealed partial class bc
        {
            /// <summary>
            /// Builds one ViewCell per list row. The frame around the grid draws the card.
            /// </summary>
            internal object LoadDataTemplate()
            {
                var grid = new Grid();
                grid.RowDefinitions.Add(new RowDefinition());
                // The first two columns size to their content, and the third takes the remaining
                // width for the position text.
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
                grid.ColumnDefinitions.Add(new ColumnDefinition());

                var gatewayLabel = new Label();
                Grid.SetRow(gatewayLabel, 0);
                Grid.SetColumn(gatewayLabel, 0);
                gatewayLabel.SetBinding(Label.TextProperty, "GatewayNo");
                // A dynamic resource, so the font size follows any runtime replacement of "FS-15".
                gatewayLabel.SetDynamicResource(Label.FontSizeProperty, "FS-15");
                gatewayLabel.VerticalOptions = LayoutOptions.Center;
                gatewayLabel.Margin = new Thickness(0, 0, 10, 0);
                grid.Children.Add(gatewayLabel);

                var imageStack = new StackLayout { Orientation = StackOrientation.Horizontal };
                Grid.SetRow(imageStack, 0);
                Grid.SetColumn(imageStack, 1);
                // Exactly three image slots are always created, whatever the number of attachments
                // on the bound item.
                for (int index = 0; index < 3; index++)
                {
                    var image = new Image();
                    // The lookup runs once per image, so a missing "ImageConverter" key fails the
                    // whole template build.
                    var converter = (IValueConverter)FindStaticResource("ImageConverter");
                    // The index is baked into the path string, so the images bind to
                    // "Attached[0].FilePath", "Attached[1].FilePath" and "Attached[2].FilePath" in
                    // that order.
                    image.SetBinding(Image.SourceProperty, new Binding("Attached[" + index + "].FilePath", converter: converter));
                    image.Aspect = Aspect.AspectFit;
                    image.HeightRequest = 35;
                    image.WidthRequest = 35;
                    imageStack.Children.Add(image);
                }
                grid.Children.Add(imageStack);

                var positionLabel = new Label();
                Grid.SetRow(positionLabel, 0);
                Grid.SetColumn(positionLabel, 2);
                positionLabel.SetBinding(Label.TextProperty, "Position");
                // All three colour channels are equal, which gives a gray.
                positionLabel.TextColor = new Color(0.21960784494876862, 0.21960784494876862, 0.21960784494876862, 1);
                positionLabel.SetDynamicResource(Label.FontSizeProperty, "FS-15");
                positionLabel.VerticalOptions = LayoutOptions.Center;
                grid.Children.Add(positionLabel);

                var frame = new Frame
                {
                    BackgroundColor = new Color(1, 1, 1, 1),
                    CornerRadius = 5f,
                    Padding = new Thickness(7),
                    HasShadow = false,
                    Margin = new Thickness(0, 0, 0, 5),
                    HeightRequest = 45,
                    Content = grid
                };

                var cell = new ViewCell { View = frame };
                return cell;
            }

            /// <summary>
            /// Resources are searched in parentValues in enumeration order, with the first match
            /// winning, then in the application resources. A missing key throws
            /// KeyNotFoundException rather than returning null.
            /// </summary>
            private object FindStaticResource(string key)
            {
                if (parentValues != null)
                {
                    foreach (var parent in parentValues)
                    {
                        if (parent is VisualElement element && element.Resources != null && element.Resources.TryGetValue(key, out var value))
                            return value;
                    }
                }

                if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out var applicationValue))
                    return applicationValue;

                throw new KeyNotFoundException("StaticResource not found for key " + key);
            }
        }
    }
}
