/*
 * Builds in code a page that lists a bus route's stops for two directions, one tab each, and binds
 * every view to a TransferQuideBusFlowViewModel. The main constructor builds the view tree,
 * creates the view model from the station and arrival data, and sets it as the BindingContext. The
 * inbound and outbound lists build their rows from two cell factories, which look up value
 * converters by key from the page resources added in InitializeComponent. OnAppearing and
 * OnDisappearing share a counter and a reset flag, and use them to decide when to call the view
 * model's CountDownTimer again after the page comes back.
 */
namespace TorveNex.App.Views
{
    using TorveNex.App.Models;
    using TorveNex.App.ViewModels;
    using Xamarin.Forms;
    using TorveNex.App.Converter;
    using TorveNex.App.Renderer;
    using Xam.TabView;
    using Xam.TabView.Control;
    using Xamarin.Forms.Xaml;

    /// <summary>
    /// 轉乘導覽-客運流程.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TransferQuideBusFlowPage : ContentPage
    {
        /// <summary>
        /// Null when the parameterless constructor is used, so both lifecycle overrides check it
        /// before use.
        /// </summary>
        private TransferQuideBusFlowViewModel VM;
        /// <summary>
        /// Set in OnDisappearing only when a view model exists, and cleared once CountDownTimer has
        /// been called again.
        /// </summary>
        private bool IsNeedReset;
        /// <summary>
        /// Both OnAppearing and OnDisappearing increment this counter, so it counts appear and
        /// disappear events together, and it returns to 0 when the timer restarts.
        /// </summary>
        private int InAppearingCount;
        /// <summary>
        /// The tab control and the two lists are kept as fields so that the instance template
        /// methods can build their rows.
        /// </summary>
        private XFTabControl Tabcomponent;
        private CustmerListView InboundList;
        private CustmerListView OutboundList;

        /// <summary>
        /// 轉乘導覽-客運流程.
        /// </summary>
        /// <param name="site">此站點.</param>
        /// <param name="stopEstimated">次班公車到站時間.</param>
        public TransferQuideBusFlowPage(SiteViewModel site, PublicSiteTransfer stopEstimated)
        {
            // Runs before the view model exists, so the bindings created here only resolve once
            // BindingContext is set two lines later.
            this.InitializeComponent();
            this.VM = new TransferQuideBusFlowViewModel(site, stopEstimated);
            this.BindingContext = this.VM;
        }

        /// <summary>
        /// 離開畫面.
        /// </summary>
        protected override void OnDisappearing()
        {
            // Incremented whether or not a view model exists; OnAppearing compares the running
            // total against a per-platform threshold.
            this.InAppearingCount++;

            if (this.VM != null)
            {
                // Set to true here and back to false in OnAppearing.
                this.VM.IsClosePage = true;
                this.IsNeedReset = true;
            }

            base.OnDisappearing();
        }

        /// <summary>
        /// 在頁面出現的可重寫方法.
        /// </summary>
        protected override void OnAppearing()
        {
            if (this.VM != null)
            {
                this.VM.IsClosePage = false;

                // Only Android and iOS can restart the timer; on other platforms the flag and
                // counter are never reset here.
                switch (Device.RuntimePlatform)
                {
                    case Device.Android:
                        // Worked trace starting from 0: appear gives 1, disappear gives 2, appear
                        // (2 is not 4) gives 3, disappear gives 4, and the next appear restarts
                        // the timer. On Android this happens on the second return to the page.
                        if (this.IsNeedReset && this.InAppearingCount == 4)
                        {
                            this.VM.CountDownTimer();
                            this.IsNeedReset = false;
                            this.InAppearingCount = 0;
                        }

                        break;
                    case Device.iOS:
                        // Worked trace starting from 0: appear gives 1, disappear gives 2, and the
                        // next appear restarts the timer. On iOS this happens on the first return.
                        if (this.IsNeedReset && this.InAppearingCount == 2)
                        {
                            this.VM.CountDownTimer();
                            this.IsNeedReset = false;
                            this.InAppearingCount = 0;
                        }

                        break;
                }
            }

            // Placed after the switch, so after a restart the counter reads 1 and not 0.
            this.InAppearingCount++;
            base.OnAppearing();
        }

        /// <summary>
        /// Builds the same layout with no view model, so the bindings have no source and the
        /// lifecycle overrides skip the timer logic.
        /// </summary>
        public TransferQuideBusFlowPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Builds the whole page: a title bar with a menu button, a status strip showing the reload
        /// countdown and last update time, the station and route header, and a tab control whose
        /// selected tab is bound to Index. The converters go into Resources first because both cell
        /// factories fetch them by key when each row is created.
        /// </summary>
        private void InitializeComponent()
        {
            var accentColor = Color.FromHex("#309CDB");

            SetValue(Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.UseSafeAreaProperty, true);
            Resources.Add("VisibleConverter", new NullBusConverter());
            Resources.Add("ColorConverter", new NullBusColorConverter());
            Resources.Add("SpaceConverter", new NullBusSpaceConverter());
            Resources.Add("RemoverDotConverter", new RemoveDotConverter());

            // Title bar with the menu button
            var titleLabel = new Label
            {
                Text = "公車路線資訊",
                TextColor = Color.FromHex("#004876"),
                HorizontalTextAlignment = TextAlignment.Center
            };
            FlexLayout.SetGrow(titleLabel, 1f);
            titleLabel.SetDynamicResource(Label.FontSizeProperty, "FS-16");

            var menuTap = new TapGestureRecognizer();
            menuTap.SetBinding(TapGestureRecognizer.CommandProperty, "OpenMenuCommand");

            var menuFrame = new Frame
            {
                Padding = new Thickness(15, 0),
                HasShadow = false,
                BackgroundColor = Color.Transparent,
                Content = new StackLayout
                {
                    Children =
                    {
                        new BoxView { HeightRequest = 2, WidthRequest = 25, BackgroundColor = accentColor },
                        new BoxView { HeightRequest = 2, WidthRequest = 25, BackgroundColor = accentColor },
                        new BoxView { HeightRequest = 2, WidthRequest = 25, BackgroundColor = accentColor }
                    }
                }
            };
            menuFrame.GestureRecognizers.Add(menuTap);

            var titleView = new FlexLayout { AlignItems = FlexAlignItems.Center };
            titleView.Children.Add(titleLabel);
            titleView.Children.Add(menuFrame);
            NavigationPage.SetTitleView(this, titleView);

            // Countdown and last update time
            var countDownSpan = new Span();
            countDownSpan.SetBinding(Span.TextProperty, "ReloadCountDown");
            var updateTimeSpan = new Span();
            updateTimeSpan.SetBinding(Span.TextProperty, new Binding("UpdateTime", stringFormat: "{0:HH:mm:ss}"));

            var countDownLabel = new Label
            {
                HorizontalTextAlignment = TextAlignment.End,
                TextColor = Color.White,
                Margin = new Thickness(0, 0, 10, 0),
                Padding = new Thickness(0, 5),
                FontSize = new OnPlatform<double> { iOS = 14d },
                FormattedText = new FormattedString
                {
                    Spans =
                    {
                        countDownSpan,
                        new Span { Text = "秒後自動更新" },
                        new Span { Text = "  最後更新時間 : " },
                        updateTimeSpan
                    }
                }
            };

            var statusGrid = new Grid
            {
                BackgroundColor = accentColor,
                HeightRequest = 50
            };
            statusGrid.Children.Add(countDownLabel);

            // Station and route header
            var headerGrid = new Grid();
            headerGrid.RowDefinitions.Add(new RowDefinition { Height = 30 });
            headerGrid.RowDefinitions.Add(new RowDefinition { Height = 30 });
            headerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = 70 });
            headerGrid.ColumnDefinitions.Add(new ColumnDefinition());
            headerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = 70 });

            var stationImage = new Image
            {
                Source = "stationnetworkdetail_header_mrt.png",
                Aspect = Aspect.AspectFill,
                HeightRequest = 20,
                WidthRequest = 20,
                Margin = new Thickness(5, 0, 0, 0)
            };
            Grid.SetRowSpan(stationImage, 2);
            Grid.SetRow(stationImage, 0);
            Grid.SetColumn(stationImage, 0);
            headerGrid.Children.Add(stationImage);

            var siteCodeSpan = new Span { FontAttributes = FontAttributes.Bold, TextColor = Color.White };
            siteCodeSpan.SetBinding(Span.TextProperty, "Site.ProjSiteCode");
            siteCodeSpan.SetDynamicResource(Span.FontSizeProperty, "FS-17");
            var siteNameSpan = new Span { FontAttributes = FontAttributes.Bold, TextColor = Color.White };
            siteNameSpan.SetBinding(Span.TextProperty, "Site.SiteName");
            siteNameSpan.SetDynamicResource(Span.FontSizeProperty, "FS-17");

            var siteLabel = new Label
            {
                VerticalOptions = LayoutOptions.End,
                FormattedText = new FormattedString { Spans = { siteCodeSpan, siteNameSpan } }
            };
            Grid.SetRow(siteLabel, 0);
            Grid.SetColumn(siteLabel, 1);
            headerGrid.Children.Add(siteLabel);

            var siteLineLabel = new Label { TextColor = Color.White };
            Grid.SetRow(siteLineLabel, 1);
            Grid.SetColumn(siteLineLabel, 1);
            siteLineLabel.SetBinding(Label.TextProperty, "Site.SiteLine");
            siteLineLabel.SetDynamicResource(Label.FontSizeProperty, "FS-15");
            headerGrid.Children.Add(siteLineLabel);

            var busImage = new Image
            {
                Source = "stationnetworkdetail_transfer_bus.png",
                Aspect = Aspect.AspectFit,
                HeightRequest = 30,
                HorizontalOptions = LayoutOptions.Center,
                Margin = new Thickness(5, 0, 0, 0)
            };
            Grid.SetRow(busImage, 0);
            Grid.SetColumn(busImage, 2);
            headerGrid.Children.Add(busImage);

            var routeLabel = new Label
            {
                HorizontalOptions = LayoutOptions.Center,
                TextColor = Color.White,
                FontAttributes = FontAttributes.Bold
            };
            Grid.SetRow(routeLabel, 1);
            Grid.SetColumn(routeLabel, 2);
            routeLabel.SetBinding(Label.TextProperty, "BusStopEstimatedInfo.SubRouteNameTW");
            routeLabel.SetDynamicResource(Label.FontSizeProperty, "FS-15");
            headerGrid.Children.Add(routeLabel);

            var headerStack = new StackLayout
            {
                BackgroundColor = accentColor,
                Padding = new Thickness(20, 10)
            };
            headerStack.Children.Add(headerGrid);

            // Direction tabs
            Tabcomponent = new XFTabControl
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                SelectionColor = Color.FromHex("#FFCD69"),
                HeaderColor = accentColor
            };
            Tabcomponent.SetBinding(XFTabControl.SelectedIndexProperty, "Index");
            Tabcomponent.SetValue(Frame.HasShadowProperty, false);

            // Inbound tab
            var inboundHeaderLabel = new Label
            {
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                TextColor = Color.White
            };
            inboundHeaderLabel.SetBinding(Label.TextProperty, "InboundBusSite");
            inboundHeaderLabel.SetDynamicResource(Label.FontSizeProperty, "FS-15");
            var inboundHeader = new XFTabHeader();
            inboundHeader.SetValue(Frame.HasShadowProperty, false);
            inboundHeader.SetValue(ContentView.ContentProperty, inboundHeaderLabel);

            var inboundMessage = new Label
            {
                Text = "查無資料",
                HorizontalOptions = LayoutOptions.Center,
                Margin = new Thickness(0, 0, 0, -25)
            };
            inboundMessage.SetBinding(VisualElement.IsVisibleProperty, "InboundMessageIsShow", BindingMode.TwoWay);

            InboundList = new CustmerListView
            {
                SelectionMode = ListViewSelectionMode.None,
                IsPullToRefreshEnabled = true,
                HasUnevenRows = true,
                BackgroundColor = Color.Transparent,
                SeparatorVisibility = SeparatorVisibility.None,
                ItemTemplate = new DataTemplate(CreateBusFlowCell)
            };
            Grid.SetRow(InboundList, 0);
            Grid.SetColumn(InboundList, 2);
            Grid.SetRowSpan(InboundList, 2);
            InboundList.SetBinding(ListView.ItemsSourceProperty, "InboundCollection");
            InboundList.SetBinding(ListView.RefreshCommandProperty, "ReloadBusFlowPageCommand");
            InboundList.SetBinding(ListView.IsRefreshingProperty, "IsBusy", BindingMode.OneWay);

            var inboundStack = new StackLayout
            {
                BackgroundColor = Color.White,
                Padding = new Thickness(10, 0)
            };
            inboundStack.Children.Add(inboundMessage);
            inboundStack.Children.Add(InboundList);

            var inboundPage = new XFTabPage
            {
                Header = inboundHeader,
                Content = inboundStack
            };
            Tabcomponent.XFTabPages.Add(inboundPage);

            // Outbound tab
            var outboundHeaderLabel = new Label
            {
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                TextColor = Color.White
            };
            outboundHeaderLabel.SetBinding(Label.TextProperty, "OutboundBusSite");
            outboundHeaderLabel.SetDynamicResource(Label.FontSizeProperty, "FS-15");
            var outboundHeader = new XFTabHeader();
            outboundHeader.SetValue(Frame.HasShadowProperty, false);
            outboundHeader.SetValue(ContentView.ContentProperty, outboundHeaderLabel);

            var outboundMessage = new Label
            {
                Text = "查無資料",
                HorizontalOptions = LayoutOptions.Center,
                Margin = new Thickness(0, 0, 0, -25)
            };
            outboundMessage.SetBinding(VisualElement.IsVisibleProperty, "OutboundIsShow", BindingMode.TwoWay);

            OutboundList = new CustmerListView
            {
                IsPullToRefreshEnabled = true,
                SelectionMode = ListViewSelectionMode.None,
                HasUnevenRows = true,
                BackgroundColor = Color.Transparent,
                SeparatorVisibility = SeparatorVisibility.None,
                ItemTemplate = CreateStopItemTemplate()
            };
            Grid.SetRow(OutboundList, 0);
            Grid.SetColumn(OutboundList, 2);
            Grid.SetRowSpan(OutboundList, 2);
            OutboundList.SetBinding(ListView.ItemsSourceProperty, "OutboundCollection");
            OutboundList.SetBinding(ListView.RefreshCommandProperty, "ReloadBusFlowPageCommand");
            OutboundList.SetBinding(ListView.IsRefreshingProperty, "IsBusy", BindingMode.OneWay);

            var outboundStack = new StackLayout
            {
                BackgroundColor = Color.White,
                Padding = new Thickness(10, 0)
            };
            outboundStack.Children.Add(outboundMessage);
            outboundStack.Children.Add(OutboundList);

            var outboundPage = new XFTabPage
            {
                Header = outboundHeader,
                Content = outboundStack
            };
            Tabcomponent.XFTabPages.Add(outboundPage);

            var rootStack = new StackLayout
            {
                BackgroundColor = accentColor,
                Spacing = 0
            };
            rootStack.Children.Add(statusGrid);
            rootStack.Children.Add(headerStack);
            rootStack.Children.Add(Tabcomponent);

            Content = rootStack;
        }

        /// <summary>
        /// Row template for the inbound list. It has four columns: the stop name in a fixed
        /// 180-unit column, the route marker, the arrival estimate badge and the plate number
        /// badge.
        /// </summary>
        private ViewCell CreateBusFlowCell()
        {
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
            // The path is resolved on each item in InboundCollection, not on the page's view
            // model.
            stopNameLabel.SetBinding(Label.TextProperty, "StopName.Zh_tw");
            stopNameLabel.SetDynamicResource(Label.FontSizeProperty, "FS-15");
            grid.Children.Add(stopNameLabel, 0, 0);

            // These RGB values match #309CDB, the accent colour used elsewhere on the page.
            var lineColor = Color.FromRgb(48, 156, 219);
            var stationMark = new AbsoluteLayout { HeightRequest = 50 };
            // The bar spans x 5–15, and the 20-wide circle at x 0 has its centre at x 10, so the
            // marker sits centred on the line.
            stationMark.Children.Add(new BoxView { Color = lineColor }, new Rectangle(5, 0, 10, 60));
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
            // The same DisplayEstimateText value drives three converters: one for the badge
            // colour, one for the main text, one for the suffix span. If a key is missing,
            // FindConverter returns null and the binding shows the raw value.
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
            // The plate badge is shown or hidden per item by IsShowPlateNumb.
            plateFrame.SetBinding(VisualElement.IsVisibleProperty, "IsShowPlateNumb");
            var plateSpan = new Span { TextColor = Color.White };
            plateSpan.SetBinding(Span.TextProperty, "PlateNumb", converter: FindConverter("RemoverDotConverter"));
            plateSpan.SetDynamicResource(Span.FontSizeProperty, "FS-15");
            plateFrame.Content = new Label
            {
                FormattedText = new FormattedString { Spans = { plateSpan } }
            };
            grid.Children.Add(plateFrame, 3, 0);

            // A zero-padding, shadowless frame, so rows sit flush against each other.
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
        /// Checks the page's Resources first, then the application's. Returns null when the key is
        /// absent in both, or when the stored object is not an IValueConverter.
        /// </summary>
        private IValueConverter FindConverter(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value as IValueConverter;
            if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
                return value as IValueConverter;
            return null;
        }

        /// <summary>
        /// Same lookup order and null result as FindConverter; the outbound template uses this one.
        /// </summary>
        IValueConverter FindStaticResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value as IValueConverter;
            if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
                return value as IValueConverter;
            return null;
        }

        /// <summary>
        /// Row template for the outbound list. It matches the inbound cell, except that the first
        /// column is 175 wide and the third is star-sized, not auto-sized.
        /// </summary>
        DataTemplate CreateStopItemTemplate()
        {
            return new DataTemplate(() =>
            {
                var grid = new Grid();
                grid.RowDefinitions.Add(new RowDefinition());
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(175) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
                // Both this column and the next default ColumnDefinition are 1*, so they split the
                // remaining width equally.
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
                // Same bounds as the inbound cell: the bar spans x 5–15 and is centred under the
                // 20-wide marker placed at x 0.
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
                // Converter lookup happens each time the factory builds a row, not once for the
                // whole template.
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

                // Each call of the factory returns a new cell, so no views are shared between
                // rows.
                return new ViewCell { View = itemFrame };
            });
        }
    }
}
