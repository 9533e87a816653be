using System;
using TorveNex.App.Converter;
using TorveNex.App.Renderer;
using Xam.TabView;
using Xam.TabView.Control;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TorveNex.App.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TransferQuideBusFlowPage : ContentPage
    {
        /// <summary>
        /// Builds the whole page in code; the view model bound later supplies every bound path used
        /// here.
        /// </summary>
        public TransferQuideBusFlowPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Tab order fixes indexes: inbound is 0, outbound is 1, matching the bound Index.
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
                ItemTemplate = new DataTemplate(new InboundItemTemplate().LoadDataTemplate)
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
                ItemTemplate = new DataTemplate(new OutboundItemTemplate().LoadDataTemplate)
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
    }
}
