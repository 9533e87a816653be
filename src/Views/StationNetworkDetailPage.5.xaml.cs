using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TorveNex.App.Views
{
    public partial class StationNetworkDetailPage : ContentPage
    {
        private sealed partial class StationItemTemplate
        {
            internal object LoadDataTemplate()
            {
                // Bindings here carry no source, so they resolve against the cell's
                // BindingContext, the list entry; the entry must expose TapCommand, IconSource,
                // Title and Description.
                var tapGesture = new TapGestureRecognizer();
                tapGesture.SetBinding(TapGestureRecognizer.CommandProperty, "TapCommand");

                var grid = new Grid();
                grid.GestureRecognizers.Add(tapGesture);
                grid.RowDefinitions.Add(new RowDefinition());
                grid.RowDefinitions.Add(new RowDefinition());
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
                // The star-sized second column takes the width left after the icon, which lets the
                // description truncate at its tail rather than wrap.
                grid.ColumnDefinitions.Add(new ColumnDefinition());

                var icon = new Image
                {
                    Aspect = Aspect.AspectFit,
                    HeightRequest = 40.0,
                    WidthRequest = 40.0,
                    Margin = new Thickness(0.0, 0.0, 5.0, 0.0)
                };
                Grid.SetRow(icon, 0);
                Grid.SetColumn(icon, 0);
                // Spanning both rows centres the 40x40 icon beside the title and description
                // instead of stretching the first row.
                Grid.SetRowSpan(icon, 2);
                icon.SetBinding(Image.SourceProperty, "IconSource");
                grid.Children.Add(icon);

                var titleLabel = new Label { FontAttributes = FontAttributes.Bold };
                Grid.SetRow(titleLabel, 0);
                Grid.SetColumn(titleLabel, 1);
                titleLabel.SetBinding(Label.TextProperty, "Title");
                // A dynamic resource keeps following the "FS-15" key, so replacing that resource
                // at runtime resizes the text; a missing key leaves the default size.
                titleLabel.SetDynamicResource(Label.FontSizeProperty, "FS-15");
                grid.Children.Add(titleLabel);

                var descriptionLabel = new Label { LineBreakMode = LineBreakMode.TailTruncation };
                Grid.SetRow(descriptionLabel, 1);
                Grid.SetColumn(descriptionLabel, 1);
                descriptionLabel.SetBinding(Label.TextProperty, "Description");
                descriptionLabel.SetDynamicResource(Label.FontSizeProperty, "FS-15");
                grid.Children.Add(descriptionLabel);

                var frame = new Frame
                {
                    CornerRadius = 5f,
                    Padding = new Thickness(10.0),
                    BackgroundColor = Color.White,
                    HasShadow = false,
                    Margin = new Thickness(0.0, 0.0, 0.0, 5.0),
                    Content = grid
                };

                // List views expect a Cell, so the frame is wrapped in a ViewCell before being
                // returned.
                var viewCell = new ViewCell { View = frame };
                return viewCell;
            }
        }

        private sealed partial class ItemTemplateContext
        {
            internal object[] parentValues;
            internal StationNetworkDetailPage root;

            public ItemTemplateContext()
            {
            }
        }
    }
}
