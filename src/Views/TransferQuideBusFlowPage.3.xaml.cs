using System;
using System.Runtime.CompilerServices;
using TorveNex.App.Converter;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TorveNex.App.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TransferQuideBusFlowPage : ContentPage
    {
        /// <summary>
        /// Builds one stop row: name, route marker, arrival badge and plate badge. The binding
        /// paths are resolved against each row's item, so that item must expose StopName.Zh_tw,
        /// DisplayEstimateText, IsShowPlateNumb and PlateNumb.
        /// </summary>
        private ViewCell CreateBusFlowCell()
        {
            // The fixed 180 width on the name column keeps the station markers lined up from row
            // to row, whatever the stop name's length.
            var grid = new Grid
            {
                RowDefinitions = { new RowDefinition() },
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = new GridLength(180) },
                    new ColumnDefinition { Width = GridLength.Auto },
                    new ColumnDefinition { Width = GridLength.Auto },
                    new ColumnDefinition()
                }
            };

            var stopNameLabel = new Label
            {
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.End
            };
            stopNameLabel.SetBinding(Label.TextProperty, "StopName.Zh_tw");
            stopNameLabel.SetDynamicResource(Label.FontSizeProperty, "FS-15");
            grid.Children.Add(stopNameLabel, 0, 0);

            var lineColor = Color.FromRgb(48, 156, 219);
            var stationMark = new AbsoluteLayout { HeightRequest = 50 };
            // The line is 60 tall inside a 50-high layout, so it reaches past the bottom edge and
            // meets the next row's line, drawing a continuous route.
            stationMark.Children.Add(new BoxView { Color = lineColor }, new Rectangle(5, 0, 10, 60));
            // Added after the line so the marker is drawn over it; at (0,15) with size 20 it sits
            // centred on the 10-wide line that starts at x 5.
            stationMark.Children.Add(new Frame
            {
                BackgroundColor = lineColor,
                CornerRadius = 10,
                Padding = new Thickness(5),
                HasShadow = false,
                Content = new BoxView
                {
                    Color = Color.White,
                    HeightRequest = 15,
                    WidthRequest = 15,
                    CornerRadius = new CornerRadius(5)
                }
            }, new Rectangle(0, 15, 20, 20));
            grid.Children.Add(stationMark, 1, 0);

            var estimateFrame = new Frame
            {
                Margin = new Thickness(0, 0, 0, 0),
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Center,
                Padding = new Thickness(10, 5),
                HasShadow = false,
                CornerRadius = 12
            };
            // The badge colour and both text spans read the same DisplayEstimateText, so each
            // converter decides its own part from that one value.
            estimateFrame.SetBinding(VisualElement.BackgroundColorProperty, "DisplayEstimateText", converter: FindConverter("ColorConverter"));
            var estimateSpan = new Span { TextColor = Color.White };
            estimateSpan.SetBinding(Span.TextProperty, "DisplayEstimateText", converter: FindConverter("SpaceConverter"));
            estimateSpan.SetDynamicResource(Span.FontSizeProperty, "FS-15");
            var estimateSuffixSpan = new Span { TextColor = Color.White };
            estimateSuffixSpan.SetBinding(Span.TextProperty, "DisplayEstimateText", converter: FindConverter("VisibleConverter"));
            estimateSuffixSpan.SetDynamicResource(Span.FontSizeProperty, "FS-15");
            estimateFrame.Content = new Label
            {
                FormattedText = new FormattedString { Spans = { estimateSpan, estimateSuffixSpan } }
            };
            grid.Children.Add(estimateFrame, 2, 0);

            var plateFrame = new Frame
            {
                BackgroundColor = Color.Gray,
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Center,
                Padding = new Thickness(10, 5),
                HasShadow = false,
                CornerRadius = 12
            };
            // When IsShowPlateNumb is false the whole plate badge is hidden, not just its text.
            plateFrame.SetBinding(VisualElement.IsVisibleProperty, "IsShowPlateNumb");
            var plateSpan = new Span { TextColor = Color.White };
            plateSpan.SetBinding(Span.TextProperty, "PlateNumb", converter: FindConverter("RemoverDotConverter"));
            plateSpan.SetDynamicResource(Span.FontSizeProperty, "FS-15");
            plateFrame.Content = new Label
            {
                FormattedText = new FormattedString { Spans = { plateSpan } }
            };
            grid.Children.Add(plateFrame, 3, 0);

            return new ViewCell
            {
                View = new Frame
                {
                    CornerRadius = 0,
                    Padding = new Thickness(0),
                    HasShadow = false,
                    Margin = new Thickness(0),
                    Content = grid
                }
            };
        }

        /// <summary>
        /// Looks in the page's own resources before the application's, so a page entry wins over an
        /// app-wide one with the same key. Gives null when the key is missing or its value is not
        /// an IValueConverter, and the binding then passes the raw value through.
        /// </summary>
        private IValueConverter FindConverter(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value as IValueConverter;
            if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
                return value as IValueConverter;
            return null;
        }
    }
}
