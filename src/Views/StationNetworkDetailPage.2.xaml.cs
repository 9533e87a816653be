using Newtonsoft.Json.Linq;
using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;
using Xamarin.Forms.PlatformConfiguration;

namespace TorveNex.App.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class StationNetworkDetailPage : ContentPage
    {
        private static readonly Color LineColor = Color.FromHex("#8DC21E");
        private static readonly Color CaptionColor = Color.FromHex("#585858");
        private static readonly Color TimeColor = Color.FromHex("#80CD29");
        private static readonly Color FareColor = Color.FromHex("#309CDB");

        /// <summary>
        /// Builds one list row: a left rail (line segments plus a station marker) drawn in negative
        /// x inside the 25-unit left padding, and a grid with the station code, name, three fares
        /// and travel time.
        /// </summary>
        private object LoadRouteStationTemplate()
        {
            var cell = new ViewCell();

            var layout = new AbsoluteLayout
            {
                BackgroundColor = Color.White,
                Padding = new Thickness(25, 0, 0, 0),
                HeightRequest = Device.RuntimePlatform == Device.iOS ? 115d : 110d
            };

            var upLine = new BoxView { Color = LineColor };
            upLine.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsShowUpLine"));
            // x=-18 lies inside the 25-unit left padding, so the rail sits left of the content
            // area; width 7 centres it under the 19-wide marker placed at x=-23 (-23 + 6 = -17).
            AbsoluteLayout.SetLayoutBounds(upLine, new Rectangle(-18, 0, 7, 20));
            layout.Children.Add(upLine);

            var downLine = new BoxView { Color = LineColor };
            downLine.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsShowDownLine"));
            // Starts at y=10 and runs 130 units, taller than the 110/115 row, so it reaches into
            // the next row and the rail looks continuous; the up segment covers the first 20
            // units.
            AbsoluteLayout.SetLayoutBounds(downLine, new Rectangle(-18, 10, 7, 130));
            layout.Children.Add(downLine);

            var dot = new BoxView
            {
                Color = Color.White,
                HeightRequest = 14,
                WidthRequest = 14,
                CornerRadius = new CornerRadius(5)
            };
            // This behaviour is attached to both the dot and the name label, so current-station
            // styling applies to both.
            dot.Behaviors.Add(new TorveNex.App.Behavior.CurrentStationBehavior());

            var marker = new Frame
            {
                BackgroundColor = LineColor,
                CornerRadius = 10f,
                Padding = new Thickness(5),
                HasShadow = false,
                Content = dot
            };
            // Added after both line segments so the marker draws over them.
            AbsoluteLayout.SetLayoutBounds(marker, new Rectangle(-23, 0, 19, 19));
            layout.Children.Add(marker);

            var stationGrid = new Grid();
            // Proportional bounds (0,0,1,1) with All flags make the grid fill the layout's content
            // area.
            AbsoluteLayout.SetLayoutBounds(stationGrid, new Rectangle(0, 0, 1, 1));
            AbsoluteLayout.SetLayoutFlags(stationGrid, AbsoluteLayoutFlags.All);
            stationGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            stationGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            stationGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            stationGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

            var codeLabel = new Label
            {
                FontAttributes = FontAttributes.Bold,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                HorizontalTextAlignment = TextAlignment.Center
            };
            // FS-15 is a dynamic resource, so changing it in resources resizes text in rows
            // already built.
            codeLabel.SetDynamicResource(Label.FontSizeProperty, "FS-15");
            codeLabel.SetBinding(Label.TextProperty, new Binding("EndStationProjSiteCode"));

            var codeFrame = new Frame
            {
                VerticalOptions = LayoutOptions.Start,
                BackgroundColor = Color.FromHex("#F1F1F1"),
                Padding = new Thickness(0),
                HasShadow = false,
                CornerRadius = 10f,
                Margin = new Thickness(0, 0, 10, 0),
                Content = codeLabel
            };
            Grid.SetRow(codeFrame, 0);
            Grid.SetColumn(codeFrame, 0);
            stationGrid.Children.Add(codeFrame);

            var nameLabel = new Label
            {
                FontAttributes = FontAttributes.Bold,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                HorizontalTextAlignment = TextAlignment.Center,
                LineBreakMode = LineBreakMode.NoWrap
            };
            Grid.SetRow(nameLabel, 1);
            Grid.SetColumn(nameLabel, 0);
            // Spans two rows though only two rows exist, so from row 1 it takes just the second
            // row.
            Grid.SetRowSpan(nameLabel, 2);
            nameLabel.SetDynamicResource(Label.FontSizeProperty, "FS-15");
            nameLabel.SetBinding(Label.TextProperty, new Binding("EndStation"));
            nameLabel.Behaviors.Add(new TorveNex.App.Behavior.CurrentStationBehavior());
            stationGrid.Children.Add(nameLabel);

            var fareGrid = new Grid();
            Grid.SetRow(fareGrid, 0);
            Grid.SetColumn(fareGrid, 1);
            // Sits in the Auto column beside the code/name column and spans both station rows; its
            // own rows are caption, fare amount, travel time.
            Grid.SetRowSpan(fareGrid, 2);
            fareGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            fareGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            fareGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            fareGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            fareGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            fareGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

            // Captions go in row 0, columns 0-2; fare labels use the same column numbers in row 1
            // so each amount sits under its caption.
            fareGrid.Children.Add(CreateCaptionLabel("普通", 0));
            fareGrid.Children.Add(CreateCaptionLabel("電子", 1));
            fareGrid.Children.Add(CreateCaptionLabel("敬老", 2));

            var visibleConverter = FindConverter("LabelVisibleConverter");

            var timeLabel = new Label { Padding = new Thickness(10, 0) };
            Grid.SetRow(timeLabel, 2);
            Grid.SetColumn(timeLabel, 0);
            // Spans all three fare columns so the time line is not squeezed into one.
            Grid.SetColumnSpan(timeLabel, 3);
            timeLabel.SetDynamicResource(Label.FontSizeProperty, "FS-15");
            // Travel time shares the GeneralFare visibility binding with all three fare labels, so
            // the whole fare block shows or hides together based only on the regular fare.
            timeLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("GeneralFare", converter: visibleConverter));

            var timeText = new FormattedString();
            var timeCaption = new Span { Text = "乘車時間", TextColor = CaptionColor };
            timeCaption.SetDynamicResource(Span.FontSizeProperty, "FS-15");
            timeText.Spans.Add(timeCaption);

            var timeValue = new Span { TextColor = TimeColor, FontAttributes = FontAttributes.Bold };
            timeValue.SetBinding(Span.TextProperty, new Binding("SpendTime"));
            timeValue.SetDynamicResource(Span.FontSizeProperty, "FS-15");
            timeText.Spans.Add(timeValue);

            var timeUnit = new Span { Text = "分", TextColor = TimeColor };
            timeUnit.SetDynamicResource(Span.FontSizeProperty, "FS-15");
            timeText.Spans.Add(timeUnit);

            timeLabel.FormattedText = timeText;
            fareGrid.Children.Add(timeLabel);

            fareGrid.Children.Add(CreateFareLabel("GeneralFare", 0, visibleConverter));
            fareGrid.Children.Add(CreateFareLabel("ElectronicFare", 1, visibleConverter));
            fareGrid.Children.Add(CreateFareLabel("RespectFare", 2, visibleConverter));

            stationGrid.Children.Add(fareGrid);
            layout.Children.Add(stationGrid);

            cell.View = layout;
            return cell;
        }

        private static Label CreateCaptionLabel(string text, int column)
        {
            var label = new Label
            {
                Text = text,
                TextColor = CaptionColor,
                Padding = new Thickness(10, 0),
                VerticalOptions = LayoutOptions.End
            };
            Grid.SetRow(label, 0);
            Grid.SetColumn(label, column);
            label.SetDynamicResource(Label.FontSizeProperty, "FS-15");
            return label;
        }

        private static Label CreateFareLabel(string farePath, int column, IValueConverter visibleConverter)
        {
            var label = new Label
            {
                Padding = new Thickness(10, 0),
                TextColor = FareColor,
                FontAttributes = FontAttributes.Bold
            };
            Grid.SetRow(label, 1);
            Grid.SetColumn(label, column);
            // Visibility is bound to GeneralFare whatever farePath is; an electronic or senior
            // fare shows only when the regular fare passes the converter.
            label.SetBinding(VisualElement.IsVisibleProperty, new Binding("GeneralFare", converter: visibleConverter));
            label.SetDynamicResource(Label.FontSizeProperty, "FS-15");

            var text = new FormattedString();
            // The currency sign is a fixed span; only the number is bound, so an empty value
            // leaves "$" alone while the label is visible.
            text.Spans.Add(new Span { Text = "$" });
            var value = new Span();
            value.SetBinding(Span.TextProperty, new Binding(farePath));
            text.Spans.Add(value);

            label.FormattedText = text;
            return label;
        }

        /// <summary>
        /// Page resources are checked before application resources, so a page-level key shadows an
        /// app-level one. Returns null when the key is absent everywhere or the value is not an
        /// IValueConverter; bindings then run with no converter.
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
