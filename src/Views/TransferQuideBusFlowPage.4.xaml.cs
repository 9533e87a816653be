using System;
using FFImageLoading.Forms;
using Plugin.NFC;
using TorveNex.App.Control;
using TorveNex.App.Models;
using TorveNex.App.Models.Request;
using TorveNex.App.ViewModels;
using Xam.TabView;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TorveNex.App.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TransferQuideBusFlowPage : ContentPage
    {
        TransferQuideBusFlowModel _viewModel;
        public TransferQuideBusFlowPage()
        {
            InitializeComponent();
            _viewModel = new TransferQuideBusFlowModel();
            // The binding context is set before loading, so the bindings receive the values the
            // load produces.
            BindingContext = _viewModel;
            _viewModel.LoadData();
        }
        public TransferQuideBusFlowPage(TransferFlowInfoView value)
        {
            InitializeComponent();
            _viewModel = new TransferQuideBusFlowModel(value);
            BindingContext = _viewModel;
            // This constructor calls RefreshData with the given transfer info, while the
            // parameterless one calls LoadData.
            _viewModel.RefreshData();
        }

        /// <summary>
        /// Looks in the page's own resources first, then the application's, so a page-level
        /// converter wins over an app-wide one with the same key. Returns null when the key is
        /// missing or the value is not an IValueConverter. A binding given a null converter then
        /// shows the raw bound value.
        /// </summary>
        IValueConverter FindStaticResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value as IValueConverter;
            if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
                return value as IValueConverter;
            return null;
        }

        DataTemplate CreateStopItemTemplate()
        {
            // The factory runs once for each cell it creates, so the converters are looked up
            // again for every row.
            return new DataTemplate(() =>
            {
                var grid = new Grid();
                grid.RowDefinitions.Add(new RowDefinition());
                // The fixed 175 width keeps the right-aligned stop names ending at the same point,
                // so every marker lines up in one vertical column.
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(175) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                grid.ColumnDefinitions.Add(new ColumnDefinition());

                // Stop name
                var stopNameLabel = new Label
                {
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalOptions = LayoutOptions.End
                };
                stopNameLabel.SetBinding(Label.TextProperty, "StopName.Zh_tw");
                stopNameLabel.SetDynamicResource(Label.FontSizeProperty, "FS-15");
                grid.Children.Add(stopNameLabel, 0, 0);

                // Route line and stop marker
                var routeLayout = new AbsoluteLayout { HeightRequest = 50 };
                var routeLine = new BoxView { Color = Color.FromHex("#309CDB") };
                // The line is 60 tall inside a 50-tall layout, so it runs past the cell's bottom
                // and joins the next row's line into one continuous route. x = 5 with width 10
                // centres it on the 20-wide marker (5 + 5 = 10).
                AbsoluteLayout.SetLayoutBounds(routeLine, new Rectangle(5, 0, 10, 60));
                routeLayout.Children.Add(routeLine);
                var markerFrame = new Frame
                {
                    BackgroundColor = Color.FromHex("#309CDB"),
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
                };
                // y = 15 with height 20 centres the marker vertically in the 50-tall layout (15 +
                // 10 = 25).
                AbsoluteLayout.SetLayoutBounds(markerFrame, new Rectangle(0, 15, 20, 20));
                routeLayout.Children.Add(markerFrame);
                grid.Children.Add(routeLayout, 1, 0);

                // Estimated arrival
                var estimateFrame = new Frame
                {
                    Margin = new Thickness(0, 0, 0, 0),
                    HorizontalOptions = LayoutOptions.Start,
                    VerticalOptions = LayoutOptions.Center,
                    Padding = new Thickness(10, 5),
                    HasShadow = false,
                    CornerRadius = 12
                };
                // The same DisplayEstimateText drives three bindings. Each converter produces a
                // different part: the badge colour here, then the main text and a suffix in the
                // two spans below.
                estimateFrame.SetBinding(VisualElement.BackgroundColorProperty, new Binding("DisplayEstimateText", converter: FindStaticResource("ColorConverter")));
                var estimateSpan = new Span { TextColor = Color.White };
                estimateSpan.SetBinding(Span.TextProperty, new Binding("DisplayEstimateText", converter: FindStaticResource("SpaceConverter")));
                estimateSpan.SetDynamicResource(Span.FontSizeProperty, "FS-15");
                var estimateSuffixSpan = new Span { TextColor = Color.White };
                estimateSuffixSpan.SetBinding(Span.TextProperty, new Binding("DisplayEstimateText", converter: FindStaticResource("VisibleConverter")));
                estimateSuffixSpan.SetDynamicResource(Span.FontSizeProperty, "FS-15");
                var estimateText = new FormattedString();
                estimateText.Spans.Add(estimateSpan);
                estimateText.Spans.Add(estimateSuffixSpan);
                estimateFrame.Content = new Label { FormattedText = estimateText };
                grid.Children.Add(estimateFrame, 2, 0);

                // Plate number
                var plateFrame = new Frame
                {
                    BackgroundColor = Color.Gray,
                    HorizontalOptions = LayoutOptions.Start,
                    VerticalOptions = LayoutOptions.Center,
                    Padding = new Thickness(10, 5),
                    HasShadow = false,
                    CornerRadius = 12
                };
                // The plate badge is hidden unless IsShowPlateNumb is true, and its column then
                // takes no visible space.
                plateFrame.SetBinding(VisualElement.IsVisibleProperty, "IsShowPlateNumb");
                var plateSpan = new Span { TextColor = Color.White };
                plateSpan.SetBinding(Span.TextProperty, new Binding("PlateNumb", converter: FindStaticResource("RemoverDotConverter")));
                plateSpan.SetDynamicResource(Span.FontSizeProperty, "FS-15");
                var plateText = new FormattedString();
                plateText.Spans.Add(plateSpan);
                plateFrame.Content = new Label { FormattedText = plateText };
                grid.Children.Add(plateFrame, 3, 0);

                var itemFrame = new Frame
                {
                    CornerRadius = 0,
                    Padding = new Thickness(0),
                    HasShadow = false,
                    Margin = new Thickness(0),
                    Content = grid
                };

                // The row is wrapped in a ViewCell because the list expects cells rather than bare
                // views.
                return new ViewCell { View = itemFrame };
            });
        }
    }
}
