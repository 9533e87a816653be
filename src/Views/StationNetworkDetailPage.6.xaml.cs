using Xamarin.Forms;

namespace TorveNex.App.Views
{
    public partial class StationNetworkDetailPage : ContentPage
    {
        private sealed partial class StoreCellTemplate
        {
            /// <summary>
            /// Builds one shop row as a ViewCell whose white Frame is fixed at 80 high and clips
            /// its content, so the 80-high logo fills the card height.
            /// </summary>
            internal object LoadDataTemplate()
            {
                var defaultLogo = new Image
                {
                    Source = ImageSource.FromFile("default_logo"),
                    Aspect = Aspect.AspectFill,
                    HeightRequest = 80.0,
                    WidthRequest = 70.0,
                    Margin = new Thickness(0, 0, 5, 0)
                };
                // Bounds (0,0,1,1) with the All flag are proportional, so the default picture
                // stretches over the whole logo area.
                AbsoluteLayout.SetLayoutBounds(defaultLogo, new Rectangle(0, 0, 1, 1));
                AbsoluteLayout.SetLayoutFlags(defaultLogo, AbsoluteLayoutFlags.All);

                var storeLogo = new Image
                {
                    Aspect = Aspect.AspectFill,
                    HeightRequest = 80.0,
                    WidthRequest = 70.0,
                    Margin = new Thickness(0, 0, 5, 0)
                };
                // The logo binding goes through the "ImageConverter" resource; if no resource with
                // that key is found, the binding runs with no converter.
                storeLogo.SetBinding(Image.SourceProperty, new Binding("StoreLogoFileActualPath", converter: FindResource("ImageConverter") as IValueConverter));

                var logoLayout = new AbsoluteLayout();
                logoLayout.Children.Add(defaultLogo);
                // Added after the default picture, so the store logo is drawn on top of it and the
                // default shows through only where no logo image is drawn.
                logoLayout.Children.Add(storeLogo);
                Grid.SetRow(logoLayout, 0);
                Grid.SetColumn(logoLayout, 0);
                // Spanning both rows keeps the logo beside the name and the address for the full
                // card height.
                Grid.SetRowSpan(logoLayout, 2);

                var nameLabel = new Label
                {
                    FontAttributes = FontAttributes.Bold,
                    Padding = new Thickness(0, 10, 0, 0),
                    VerticalOptions = LayoutOptions.End
                };
                nameLabel.SetBinding(Label.TextProperty, "StoreName");
                nameLabel.SetDynamicResource(Label.FontSizeProperty, "FS-15");
                Grid.SetRow(nameLabel, 0);
                Grid.SetColumn(nameLabel, 1);

                var addressLabel = new Label
                {
                    Opacity = 0.7,
                    LineBreakMode = LineBreakMode.TailTruncation
                };
                addressLabel.SetBinding(Label.TextProperty, "StoreAddress");
                addressLabel.SetDynamicResource(Label.FontSizeProperty, "FS-15");
                Grid.SetRow(addressLabel, 1);
                Grid.SetColumn(addressLabel, 1);

                var grid = new Grid();
                grid.RowDefinitions.Add(new RowDefinition());
                grid.RowDefinitions.Add(new RowDefinition());
                // The 70-wide first column matches the logo's WidthRequest, and the second column
                // takes the remaining width.
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(70) });
                grid.ColumnDefinitions.Add(new ColumnDefinition());
                grid.Children.Add(logoLayout);
                grid.Children.Add(nameLabel);
                grid.Children.Add(addressLabel);

                var frame = new Frame
                {
                    CornerRadius = 5f,
                    BackgroundColor = new Color(1, 1, 1, 1),
                    Padding = new Thickness(0),
                    HasShadow = false,
                    Margin = new Thickness(0, 0, 0, 5),
                    HeightRequest = 80.0,
                    IsClippedToBounds = true,
                    Content = grid
                };

                var viewCell = new ViewCell();
                viewCell.View = frame;
                return viewCell;
            }

            /// <summary>
            /// Looks in the resources of each parent value in order and returns the first match,
            /// then falls back to the application resources, and returns null if the key is found
            /// nowhere.
            /// </summary>
            private object FindResource(string key)
            {
                object value;
                if (parentValues != null)
                {
                    foreach (var parent in parentValues)
                    {
                        var element = parent as VisualElement;
                        if (element != null && element.Resources != null && element.Resources.TryGetValue(key, out value))
                            return value;
                    }
                }
                if (Application.Current != null && Application.Current.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
                    return value;
                return null;
            }
        }
    }
}
