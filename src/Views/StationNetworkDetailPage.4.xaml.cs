using Xamarin.Forms;
using TorveNex.App.Services;
using TorveNex.App.ViewModels;
using TorveNex.App.Renderer;
using Xamarin.Forms.Xaml;
using Rg.Plugins.Popup.Extensions;
using Xam.TabView.Control;
using TorveNex.App.Models;
using FFImageLoading.Forms;

namespace TorveNex.App.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class StationNetworkDetailPage : ContentPage
    {
        // Item template of the station facility list: icon, facility name and its position.
        private object LoadFacilityTemplate()
        {
            // Fixed 40 and 75 columns keep icons and names aligned across rows. The star column
            // gives the position text whatever width is left.
            var grid = new Grid
            {
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Auto }
                },
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = new GridLength(40) },
                    new ColumnDefinition { Width = new GridLength(75) },
                    new ColumnDefinition()
                }
            };

            var icon = new Image
            {
                Aspect = Aspect.AspectFit,
                HeightRequest = 50d,
                WidthRequest = 50d,
                Margin = new Thickness(0d, 0d, 10d, 0d)
            };
            // The resource found under "ImageConverter" must be an IValueConverter, or this cast
            // throws while the row is being built.
            icon.SetBinding(Image.SourceProperty, new Binding("ImagePath", converter: (IValueConverter)FindResource("ImageConverter")));
            grid.Children.Add(icon, 0, 0);

            var nameLabel = new Label
            {
                TextColor = Color.FromHex("#114D93"),
                VerticalOptions = LayoutOptions.Center
            };
            nameLabel.SetBinding(Label.TextProperty, "FacilityName");
            // A dynamic resource, so the size follows any later change to "FS-15" without
            // rebuilding the row.
            nameLabel.SetDynamicResource(Label.FontSizeProperty, "FS-15");
            grid.Children.Add(nameLabel, 1, 0);

            var positionLabel = new Label
            {
                VerticalOptions = LayoutOptions.Center,
                TextColor = Color.FromHex("#383838")
            };
            positionLabel.SetBinding(Label.TextProperty, "Position");
            positionLabel.SetDynamicResource(Label.FontSizeProperty, "FS-15");
            grid.Children.Add(positionLabel, 2, 0);

            // The 5 bottom margin spaces the cards apart.
            var frame = new Frame
            {
                BackgroundColor = Color.White,
                CornerRadius = 5f,
                Padding = new Thickness(5d, 0d),
                HasShadow = false,
                Margin = new Thickness(0d, 0d, 0d, 5d),
                Content = grid
            };

            // A ViewCell wraps the row because list item templates must produce a Cell.
            return new ViewCell { View = frame };
        }

        /// <summary>
        /// Looks up the page's own resources first, then the application's. The application indexer
        /// throws KeyNotFoundException when the key is in neither.
        /// </summary>
        private object FindResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;
            return Application.Current.Resources[key];
        }
    }
}
