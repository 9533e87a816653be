/*
 * Builds a station detail page entirely in code and binds it to a StationNetworkDetailViewModel
 * created from the site passed in. The page has a title bar whose menu tap runs OpenMenuCommand, a
 * header with the station code and names, and a tab control with four tabs in this order: fares
 * and travel times, station introduction, transfer guide, and shops. Clicking tab 1 or tab 3 asks
 * the view model to load that tab's data. List rows come from template factories. Fare and
 * facility rows are built by page methods. Gateway, transfer and store rows are built by nested
 * template classes. The gateway and store templates get the page and their containing layouts
 * through parentValues, so they can find converters in page resources before falling back to
 * application resources.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using TorveNex.App.Models;
using TorveNex.App.ViewModels;
using Xam.TabView;
using Newtonsoft.Json.Linq;
using System;
using System.Linq;
using Xamarin.Essentials;
using Xamarin.Forms.PlatformConfiguration;
using Plugin.NFC;
using System.Collections.Generic;
using System.Dynamic;
using TorveNex.App.Services;
using TorveNex.App.Renderer;
using Rg.Plugins.Popup.Extensions;
using Xam.TabView.Control;
using FFImageLoading.Forms;

namespace TorveNex.App.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class StationNetworkDetailPage : ContentPage
    {
        /// <summary>
        /// The site is handed only to the view model. Every label and list on the page gets its
        /// data through bindings against that view model.
        /// </summary>
        public StationNetworkDetailPage(SiteViewModel site)
        {
            // Must run before the tab subscription below, because Tabcomponent is only assigned
            // inside InitializeComponent. Bindings created there resolve once BindingContext is
            // set on the next line.
            InitializeComponent();

            BindingContext = new StationNetworkDetailViewModel(site);

            // Tab clicks drive the lazy loading in ChangeTabPage.
            Tabcomponent.TabClicked += ChangeTabPage;


        }
        /// <summary>
        /// Tab indices follow the AddTab order in InitializeComponent: 0 fares, 1 station
        /// introduction, 2 transfer guide, 3 shops. Only 1 and 3 trigger a load. The call is
        /// repeated on every TabClicked event carrying those indices.
        /// </summary>
        private void ChangeTabPage(object sender, OnTabClickedEventArgs args)
        {
            // The as-cast yields null if BindingContext has been replaced with another type. In
            // that case the click is ignored.
            var viewModel = BindingContext as StationNetworkDetailViewModel;

            if (viewModel != null)
            {
                // For example, clicking "車站介紹" (index 1) calls LoadSiteInfo, which feeds the info
                // tab's bindings such as SiteDeviceCollection and SiteLocker.
                if (args.SelectedIndex == 1)
                {
                    viewModel.LoadSiteInfo();
                }
                else if (args.SelectedIndex == 3)
                {
                    viewModel.LoadShopInfo();
                }
            }
        }

        /// <summary>
        /// Runs each time the page becomes visible, including when navigating back to it.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();
            // SelectedItem on the store list is bound TwoWay to SelectedSiteStore, so clearing it
            // also writes null to the view model. Picking the same store again then counts as a
            // new selection.
            SiteStoreList.SelectedItem = null;
            FareTimeList.SelectedItem = null;
            SetListViewHeightBasedOnChildren(SiteFunctionList);
        }
        private void SetListViewHeightBasedOnChildren(ListView listView)
        {
        }

        /// <summary>
        /// Assigned in InitializeComponent. The constructor subscribes to its TabClicked event.
        /// </summary>
        private XFTabControl Tabcomponent;
        /// <summary>
        /// Kept as a field so OnAppearing can clear its selection. Its rows come from
        /// LoadRouteStationTemplate.
        /// </summary>
        private CustmerListView FareTimeList;
        /// <summary>
        /// Facility list on the station introduction tab. Its height is bound to
        /// SiteDeviceListHeight.
        /// </summary>
        private CustmerListView SiteFunctionList;
        /// <summary>
        /// Store list on the shops tab. Its selection is cleared in OnAppearing.
        /// </summary>
        private CustmerListView SiteStoreList;

        /// <summary>
        /// 以程式建立畫面：標題列、車站名稱，與四個頁籤(票價車程、車站介紹、轉乘導引、景點商家)
        /// </summary>
        private void InitializeComponent()
        {
            SetValue(Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.UseSafeAreaProperty, true);

            // 清單樣板建立時會查找這兩個資源，所以要先放進頁面資源
            Resources = new ResourceDictionary
            {
                { "ImageConverter", new Converter.ImageToCacheConverter() },
                { "LabelVisibleConverter", new Converter.MerchantIntroductionEventConverter() }
            };

            var titleLabel = new Label
            {
                Text = "捷運車站",
                TextColor = Color.FromHex("#004876"),
                HorizontalTextAlignment = TextAlignment.Center
            };
            titleLabel.SetDynamicResource(Label.FontSizeProperty, "FS-16");
            FlexLayout.SetGrow(titleLabel, 1f);

            var menuIcon = new StackLayout();
            menuIcon.Children.Add(new BoxView { HeightRequest = 2, WidthRequest = 25, BackgroundColor = Color.FromHex("#309CDB") });
            menuIcon.Children.Add(new BoxView { HeightRequest = 2, WidthRequest = 25, BackgroundColor = Color.FromHex("#309CDB") });
            menuIcon.Children.Add(new BoxView { HeightRequest = 2, WidthRequest = 25, BackgroundColor = Color.FromHex("#309CDB") });

            var menuButton = new Frame
            {
                Padding = new Thickness(15, 0),
                HasShadow = false,
                BackgroundColor = Color.Transparent,
                Content = menuIcon
            };
            var menuTap = new TapGestureRecognizer();
            menuTap.SetBinding(TapGestureRecognizer.CommandProperty, "OpenMenuCommand");
            menuButton.GestureRecognizers.Add(menuTap);

            var titleView = new FlexLayout { AlignItems = FlexAlignItems.Center };
            titleView.Children.Add(titleLabel);
            titleView.Children.Add(menuButton);
            NavigationPage.SetTitleView(this, titleView);

            var content = new StackLayout
            {
                BackgroundColor = Color.FromHex("#EDEBE9"),
                Spacing = 0
            };

            // 車站代碼、站名與英文站名
            var codeLabel = new Label
            {
                TextColor = Color.FromHex("#309CDB"),
                FontAttributes = FontAttributes.Bold,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center
            };
            codeLabel.SetDynamicResource(Label.FontSizeProperty, "FS-14");
            codeLabel.SetBinding(Label.TextProperty, "SiteViewModel.ProjSiteCode");
            var codeFrame = new Frame
            {
                Padding = new Thickness(0),
                CornerRadius = 19f,
                WidthRequest = 46,
                HeightRequest = 46,
                BackgroundColor = Color.White,
                HasShadow = false,
                Content = codeLabel
            };

            var nameLabel = new Label { TextColor = Color.White, FontAttributes = FontAttributes.Bold };
            nameLabel.SetDynamicResource(Label.FontSizeProperty, "FS-17");
            nameLabel.SetBinding(Label.TextProperty, "SiteViewModel.SiteName");
            var nameEnLabel = new Label { TextColor = Color.White };
            nameEnLabel.SetDynamicResource(Label.FontSizeProperty, "FS-14");
            nameEnLabel.SetBinding(Label.TextProperty, "SiteViewModel.SiteNameEn");

            var header = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                BackgroundColor = Color.FromHex("#309CDB"),
                Padding = new Thickness(20, 10)
            };
            header.Children.Add(codeFrame);
            header.Children.Add(new StackLayout { Spacing = 0, VerticalOptions = LayoutOptions.Center, Children = { nameLabel, nameEnLabel } });
            content.Children.Add(header);

            Tabcomponent = new XFTabControl
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                SelectionColor = Color.FromHex("#FFCD69"),
                HeaderColor = Color.FromHex("#309CDB")
            };
            Tabcomponent.SetValue(Frame.HasShadowProperty, false);

            void AddTab(string title, View tabContent)
            {
                var tabLabel = new Label
                {
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Center,
                    Text = title,
                    TextColor = Color.White
                };
                tabLabel.SetDynamicResource(Label.FontSizeProperty, "FS-15");
                var tabHeader = new XFTabHeader { Content = tabLabel };
                tabHeader.SetValue(Frame.HasShadowProperty, false);
                Tabcomponent.XFTabPages.Add(new XFTabPage { Header = tabHeader, Content = tabContent });
            }

            Label CreateText(string path, string format = null, bool bold = false)
            {
                var label = new Label { TextColor = Color.FromHex("#383838"), FontAttributes = bold ? FontAttributes.Bold : FontAttributes.None };
                label.SetDynamicResource(Label.FontSizeProperty, "FS-15");
                label.SetBinding(Label.TextProperty, new Binding(path, stringFormat: format));
                return label;
            }

            Label CreateSection(string text)
            {
                var label = new Label { Text = text, TextColor = Color.FromHex("#004876"), FontAttributes = FontAttributes.Bold, Margin = new Thickness(0, 10, 0, 5) };
                label.SetDynamicResource(Label.FontSizeProperty, "FS-16");
                return label;
            }

            Label CreateCaption(string text)
            {
                var label = new Label { Text = text, TextColor = Color.FromHex("#585858") };
                label.SetDynamicResource(Label.FontSizeProperty, "FS-15");
                return label;
            }

            // 一列三欄：標題與兩個值
            Grid CreateRow(string caption, View first, View second)
            {
                var grid = new Grid { ColumnSpacing = 5 };
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(90) });
                grid.ColumnDefinitions.Add(new ColumnDefinition());
                grid.ColumnDefinitions.Add(new ColumnDefinition());
                grid.Children.Add(CreateCaption(caption), 0, 0);
                grid.Children.Add(first, 1, 0);
                grid.Children.Add(second, 2, 0);
                return grid;
            }

            // 票價車程
            FareTimeList = new CustmerListView
            {
                HasUnevenRows = true,
                BackgroundColor = Color.White,
                SeparatorVisibility = SeparatorVisibility.None,
                IsPullToRefreshEnabled = true,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            FareTimeList.SetBinding(ListView.ItemsSourceProperty, "FareTimeCollection");
            FareTimeList.SetBinding(ListView.RefreshCommandProperty, "ReLoadCommand");
            FareTimeList.SetBinding(ListView.IsRefreshingProperty, new Binding("IsBusy", BindingMode.OneWay));
            FareTimeList.ItemTemplate = new DataTemplate(LoadRouteStationTemplate);
            AddTab("票價車程", FareTimeList);

            // 車站介紹：首末班車、班距、備註、配置圖、設施、出入口與置物櫃
            var info = new StackLayout { Padding = new Thickness(10), Spacing = 5 };
            info.Children.Add(CreateSection("首末班車"));
            info.Children.Add(CreateRow("", CreateCaption("首班車"), CreateCaption("末班車")));
            var toHighSpeedRail = CreateRow("往高鐵站", CreateText("ToHighSpeedRailStartShiftDistanceTime"), CreateText("ToHighSpeedRailEndShiftDistanceTime"));
            toHighSpeedRail.SetBinding(VisualElement.IsVisibleProperty, "IsShowHighSpeedRailSite");
            info.Children.Add(toHighSpeedRail);
            var to103a = CreateRow("往103A", CreateText("To103aSiteStartShiftDistanceTime"), CreateText("To103aEndShiftDistanceTime"));
            to103a.SetBinding(VisualElement.IsVisibleProperty, "IsShowLastSite");
            info.Children.Add(to103a);
            info.Children.Add(CreateText("ServiceRemark"));
            info.Children.Add(CreateSection("班距"));
            info.Children.Add(CreateRow("", CreateCaption("平日"), CreateCaption("假日")));
            info.Children.Add(CreateRow("尖峰", CreateText("WaitingMinutesForPeakShiftsWeekday"), CreateText("WaitingMinutesForPeakShiftsHoliday")));
            info.Children.Add(CreateRow("離峰", CreateText("WaitingMinutesForOffPeakDeparturesWeekday"), CreateText("WaitingMinutesForOffPeakDeparturesHoliday")));
            info.Children.Add(CreateRow("23:00後", CreateText("WaitingMinutesForAfter2300Weekday", "{0}分鐘"), CreateText("WaitingMinutesForAfter2300Holiday", "{0}分鐘")));
            info.Children.Add(CreateText("TimeRemark"));
            info.Children.Add(CreateSection("車站資訊"));
            info.Children.Add(CreateText("SiteNote"));

            var layoutMap = new Image { Aspect = Aspect.AspectFit, HeightRequest = 200 };
            layoutMap.SetBinding(Image.SourceProperty, new Binding("SiteLayoutMapimgActualPath", converter: (IValueConverter)Resources["ImageConverter"]));
            info.Children.Add(layoutMap);

            info.Children.Add(CreateSection("車站設施"));
            SiteFunctionList = new CustmerListView
            {
                HasUnevenRows = true,
                BackgroundColor = Color.Transparent,
                SeparatorVisibility = SeparatorVisibility.None,
                SelectionMode = ListViewSelectionMode.None
            };
            SiteFunctionList.SetBinding(ListView.ItemsSourceProperty, "SiteDeviceCollection");
            SiteFunctionList.SetBinding(VisualElement.HeightRequestProperty, "SiteDeviceListHeight");
            SiteFunctionList.ItemTemplate = new DataTemplate(LoadFacilityTemplate);
            info.Children.Add(SiteFunctionList);

            info.Children.Add(CreateSection("出入口"));
            var siteGatewayList = new CustmerListView
            {
                HasUnevenRows = true,
                BackgroundColor = Color.Transparent,
                SeparatorVisibility = SeparatorVisibility.None,
                SelectionMode = ListViewSelectionMode.None
            };
            siteGatewayList.SetBinding(ListView.ItemsSourceProperty, "SiteGateWayCollection");
            siteGatewayList.SetBinding(VisualElement.HeightRequestProperty, "SiteGatewayListHeight");
            var gatewayLoader = new GatewayCellTemplate();
            var gatewayTemplate = new DataTemplate(gatewayLoader.LoadDataTemplate);
            gatewayLoader.parentValues = new object[] { gatewayTemplate, siteGatewayList, info, this };
            gatewayLoader.root = this;
            siteGatewayList.ItemTemplate = gatewayTemplate;
            info.Children.Add(siteGatewayList);

            // 置物櫃：大型(L)與中型(M)各一段
            var locker = new StackLayout { Spacing = 5 };
            locker.SetBinding(VisualElement.IsVisibleProperty, "IsShowLocker");
            locker.Children.Add(CreateSection("置物櫃服務"));
            foreach (var size in new[] { "L", "M" })
            {
                locker.Children.Add(CreateText("SiteLocker.Lockers" + size + "Name", null, true));
                locker.Children.Add(CreateText("SiteLocker.Lockers" + size + "Location", "位置：{0}"));
                var count = new Label { TextColor = Color.FromHex("#383838") };
                count.SetDynamicResource(Label.FontSizeProperty, "FS-15");
                var countText = new FormattedString();
                countText.Spans.Add(new Span { Text = "空櫃：" });
                var empty = new Span { TextColor = Color.FromHex("#80CD29"), FontAttributes = FontAttributes.Bold };
                empty.SetBinding(Span.TextProperty, "SiteLocker.Lockers" + size + "Empty");
                countText.Spans.Add(empty);
                var total = new Span();
                total.SetBinding(Span.TextProperty, new Binding("SiteLocker.Lockers" + size + "Total", stringFormat: " / {0}"));
                countText.Spans.Add(total);
                count.FormattedText = countText;
                locker.Children.Add(count);
                locker.Children.Add(CreateText("SiteLocker.Lockers" + size + "Size", "尺寸：{0}"));
                locker.Children.Add(CreateText("SiteLocker.Lockers" + size + "Fee", "費用：{0}"));
                locker.Children.Add(CreateText("SiteLocker.Lockers" + size + "Hours", "開放時間：{0}"));
                locker.Children.Add(CreateText("SiteLocker.Lockers" + size + "Pay", "付款方式：{0}"));
            }
            locker.Children.Add(CreateText("SiteLocker.DescriptionAddress", "地址：{0}"));
            info.Children.Add(locker);
            AddTab("車站介紹", new ScrollView { Content = info });

            // 轉乘導引
            var transferList = new CustmerListView
            {
                HasUnevenRows = true,
                BackgroundColor = Color.FromHex("#EDEBE9"),
                SeparatorVisibility = SeparatorVisibility.None,
                SelectionMode = ListViewSelectionMode.None,
                Margin = new Thickness(5)
            };
            transferList.SetBinding(ListView.ItemsSourceProperty, "TransferQuideMenuCollection");
            transferList.ItemTemplate = new DataTemplate(new StationItemTemplate().LoadDataTemplate);
            AddTab("轉乘導引", transferList);

            // 景點商家
            var shops = new StackLayout { Padding = new Thickness(5), Spacing = 0, VerticalOptions = LayoutOptions.FillAndExpand };
            var shopMessage = new Label { Text = "查無資料", HorizontalOptions = LayoutOptions.Center };
            shopMessage.SetBinding(VisualElement.IsVisibleProperty, "SiteStoreMessageIsShow");
            shops.Children.Add(shopMessage);
            SiteStoreList = new CustmerListView
            {
                HasUnevenRows = true,
                BackgroundColor = Color.FromHex("#EDEBE9"),
                SeparatorVisibility = SeparatorVisibility.None,
                IsPullToRefreshEnabled = true
            };
            SiteStoreList.SetBinding(ListView.ItemsSourceProperty, "SiteStoreCollection");
            SiteStoreList.SetBinding(ListView.SelectedItemProperty, new Binding("SelectedSiteStore", BindingMode.TwoWay));
            SiteStoreList.SetBinding(ListView.RefreshCommandProperty, "ReLoadShopCommand");
            SiteStoreList.SetBinding(ListView.IsRefreshingProperty, new Binding("IsBusy", BindingMode.OneWay));
            var storeLoader = new StoreCellTemplate();
            var storeTemplate = new DataTemplate(storeLoader.LoadDataTemplate);
            storeLoader.parentValues = new object[] { storeTemplate, SiteStoreList, shops, this };
            storeLoader.root = this;
            SiteStoreList.ItemTemplate = storeTemplate;
            shops.Children.Add(SiteStoreList);
            AddTab("景點商家", shops);

            content.Children.Add(Tabcomponent);
            Content = content;
        }
    }
}

namespace TorveNex.App.Views
{
    public partial class StationNetworkDetailPage : ContentPage
    {
        /// <summary>
        /// Shared by the fare row template and its helper methods, so every row uses the same
        /// palette.
        /// </summary>
        private static readonly Color LineColor = Color.FromHex("#8DC21E");
        private static readonly Color CaptionColor = Color.FromHex("#585858");
        private static readonly Color TimeColor = Color.FromHex("#80CD29");
        private static readonly Color FareColor = Color.FromHex("#309CDB");

        /// <summary>
        /// Item template factory for the fare list, called for each cell created. Each cell draws a
        /// route line segment and a round marker on the left. Next to them sit the destination code
        /// and name, and a 3x3 grid of fare captions, fare amounts and travel time.
        /// </summary>
        private object LoadRouteStationTemplate()
        {
            var cell = new ViewCell();

            // Fixed row height of 115 on iOS and 110 elsewhere. The 25 left padding leaves room
            // for the line and marker, which are placed at negative X.
            var layout = new AbsoluteLayout
            {
                BackgroundColor = Color.White,
                Padding = new Thickness(25, 0, 0, 0),
                HeightRequest = Device.RuntimePlatform == Device.iOS ? 115d : 110d
            };

            // Upper segment, 7 wide, spanning x from -18 to -11 and y from 0 to 20. IsShowUpLine
            // hides it, for example on a row where the line should not continue upward.
            var upLine = new BoxView { Color = LineColor };
            upLine.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsShowUpLine"));
            AbsoluteLayout.SetLayoutBounds(upLine, new Rectangle(-18, 0, 7, 20));
            layout.Children.Add(upLine);

            // Lower segment starts at y=10 and is 130 tall, reaching y=140, which is past the 110
            // or 115 row height. Together with the upper segment it draws a continuous line
            // through the row.
            var downLine = new BoxView { Color = LineColor };
            downLine.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsShowDownLine"));
            AbsoluteLayout.SetLayoutBounds(downLine, new Rectangle(-18, 10, 7, 130));
            layout.Children.Add(downLine);

            var dot = new BoxView
            {
                Color = Color.White,
                HeightRequest = 14,
                WidthRequest = 14,
                CornerRadius = new CornerRadius(5)
            };
            // The same behavior type is attached to the name label below.
            dot.Behaviors.Add(new TorveNex.App.Behavior.CurrentStationBehavior());

            var marker = new Frame
            {
                BackgroundColor = LineColor,
                CornerRadius = 10f,
                Padding = new Thickness(5),
                HasShadow = false,
                Content = dot
            };
            // The 19x19 marker spans x from -23 to -4, covering the 7-wide line at -18 to -11, so
            // the white dot sits over the line.
            AbsoluteLayout.SetLayoutBounds(marker, new Rectangle(-23, 0, 19, 19));
            layout.Children.Add(marker);

            var stationGrid = new Grid();
            // Proportional bounds (0,0,1,1) with AbsoluteLayoutFlags.All make the station grid
            // fill the whole cell inside the padding.
            AbsoluteLayout.SetLayoutBounds(stationGrid, new Rectangle(0, 0, 1, 1));
            AbsoluteLayout.SetLayoutFlags(stationGrid, AbsoluteLayoutFlags.All);
            stationGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            stationGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            // Column 0 (star) holds the code and name. Column 1 (auto) holds the fare grid, which
            // spans both rows.
            stationGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            stationGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

            var codeLabel = new Label
            {
                FontAttributes = FontAttributes.Bold,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                HorizontalTextAlignment = TextAlignment.Center
            };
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
            Grid.SetRowSpan(nameLabel, 2);
            nameLabel.SetDynamicResource(Label.FontSizeProperty, "FS-15");
            nameLabel.SetBinding(Label.TextProperty, new Binding("EndStation"));
            nameLabel.Behaviors.Add(new TorveNex.App.Behavior.CurrentStationBehavior());
            stationGrid.Children.Add(nameLabel);

            // Fare grid layout: row 0 holds the captions, row 1 holds the amounts, and row 2 holds
            // the travel time across all three columns. Columns 0, 1 and 2 are regular, electronic
            // and senior fares.
            var fareGrid = new Grid();
            Grid.SetRow(fareGrid, 0);
            Grid.SetColumn(fareGrid, 1);
            Grid.SetRowSpan(fareGrid, 2);
            fareGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            fareGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            fareGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            fareGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            fareGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            fareGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

            fareGrid.Children.Add(CreateCaptionLabel("普通", 0));
            fareGrid.Children.Add(CreateCaptionLabel("電子", 1));
            fareGrid.Children.Add(CreateCaptionLabel("敬老", 2));

            // Resolved once per cell. If the key is not found anywhere, this is null and the
            // visibility bindings below run without a converter.
            var visibleConverter = FindConverter("LabelVisibleConverter");

            var timeLabel = new Label { Padding = new Thickness(10, 0) };
            Grid.SetRow(timeLabel, 2);
            Grid.SetColumn(timeLabel, 0);
            Grid.SetColumnSpan(timeLabel, 3);
            timeLabel.SetDynamicResource(Label.FontSizeProperty, "FS-15");
            // Visibility is keyed to GeneralFare, the same as the fare labels. The time line
            // therefore shows and hides together with the fares.
            timeLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("GeneralFare", converter: visibleConverter));

            // Produces text like "乘車時間" followed by the bound SpendTime in bold green and "分". For
            // example, SpendTime 12 reads 乘車時間12分.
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

            // Each call places one amount in row 1 under the matching caption from row 0.
            fareGrid.Children.Add(CreateFareLabel("GeneralFare", 0, visibleConverter));
            fareGrid.Children.Add(CreateFareLabel("ElectronicFare", 1, visibleConverter));
            fareGrid.Children.Add(CreateFareLabel("RespectFare", 2, visibleConverter));

            stationGrid.Children.Add(fareGrid);
            layout.Children.Add(stationGrid);

            cell.View = layout;
            return cell;
        }

        /// <summary>
        /// Places a caption in row 0 at the given column. End alignment keeps it at the bottom of
        /// its star row, next to the amount below.
        /// </summary>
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

        /// <summary>
        /// Builds a "$" prefix plus the value bound at farePath, in row 1 at the given column. For
        /// example, ("ElectronicFare", 1, c) shows $ and the ElectronicFare value under "電子".
        /// </summary>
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
            // Visibility is bound to GeneralFare regardless of farePath, so all three amounts
            // appear or disappear together.
            label.SetBinding(VisualElement.IsVisibleProperty, new Binding("GeneralFare", converter: visibleConverter));
            label.SetDynamicResource(Label.FontSizeProperty, "FS-15");

            var text = new FormattedString();
            text.Spans.Add(new Span { Text = "$" });
            var value = new Span();
            value.SetBinding(Span.TextProperty, new Binding(farePath));
            text.Spans.Add(value);

            label.FormattedText = text;
            return label;
        }

        /// <summary>
        /// Checks page resources first and then application resources. If the key is found but the
        /// value is not an IValueConverter, the as-cast returns null and the application dictionary
        /// is not consulted. A missing key also returns null.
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

namespace TorveNex.App.Views
{
    public partial class StationNetworkDetailPage : ContentPage
    {
        private sealed partial class GatewayCellTemplate : ItemTemplateContext
        {
            /// <summary>
            /// Row template for the gateway list, built per cell. It lays out one row in three
            /// columns: the gateway number, up to three attached images, and the position text,
            /// inside a white 45-high frame.
            /// </summary>
            internal object LoadDataTemplate()
            {
                var grid = new Grid();
                grid.RowDefinitions.Add(new RowDefinition());
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
                grid.ColumnDefinitions.Add(new ColumnDefinition());

                var gatewayLabel = new Label();
                Grid.SetRow(gatewayLabel, 0);
                Grid.SetColumn(gatewayLabel, 0);
                gatewayLabel.SetBinding(Label.TextProperty, "GatewayNo");
                gatewayLabel.SetDynamicResource(Label.FontSizeProperty, "FS-15");
                gatewayLabel.VerticalOptions = LayoutOptions.Center;
                gatewayLabel.Margin = new Thickness(0, 0, 10, 0);
                grid.Children.Add(gatewayLabel);

                var imageStack = new StackLayout { Orientation = StackOrientation.Horizontal };
                Grid.SetRow(imageStack, 0);
                Grid.SetColumn(imageStack, 1);
                // Always three image slots, bound by index 0, 1 and 2 of Attached. Any attachment
                // after the third is not shown.
                for (int index = 0; index < 3; index++)
                {
                    var image = new Image();
                    // Looked up once per image. FindStaticResource throws if the key exists
                    // nowhere, so cell creation would fail.
                    var converter = (IValueConverter)FindStaticResource("ImageConverter");
                    // For index 1 the path is "Attached[1].FilePath", and the converter turns that
                    // path into the image source.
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
                // Equals 56/255 per channel, i.e. #383838, the body text color used by the other
                // labels on this page.
                positionLabel.TextColor = new Color(0.21960784494876862, 0.21960784494876862, 0.21960784494876862, 1);
                positionLabel.SetDynamicResource(Label.FontSizeProperty, "FS-15");
                positionLabel.VerticalOptions = LayoutOptions.Center;
                grid.Children.Add(positionLabel);

                var frame = new Frame
                {
                    BackgroundColor = Color.White,
                    CornerRadius = 5f,
                    Padding = new Thickness(7),
                    HasShadow = false,
                    Margin = new Thickness(0, 0, 0, 5),
                    HeightRequest = 45,
                    Content = grid
                };

                return new ViewCell { View = frame };
            }

            /// <summary>
            /// Walks parentValues in order and returns the first match from a VisualElement's
            /// resources. The array is the DataTemplate, list, info layout and page; the
            /// DataTemplate is not a VisualElement and is skipped. Falls back to application
            /// resources. Unlike StoreCellTemplate.FindResource, a missing key throws
            /// KeyNotFoundException instead of returning null.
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

namespace TorveNex.App.Views
{
    public partial class StationNetworkDetailPage : ContentPage
    {
        // Item template of the station facility list: icon, facility name and its position.
        private object LoadFacilityTemplate()
        {
            // Fixed widths of 40 for the icon column and 75 for the name. The position text takes
            // the remaining width.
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
            // FindResource returns the page's ImageConverter registered in InitializeComponent. If
            // the page lacks it, the application dictionary's indexer is used, which throws for a
            // missing key.
            icon.SetBinding(Image.SourceProperty, new Binding("ImagePath", converter: (IValueConverter)FindResource("ImageConverter")));
            grid.Children.Add(icon, 0, 0);

            var nameLabel = new Label
            {
                TextColor = Color.FromHex("#114D93"),
                VerticalOptions = LayoutOptions.Center
            };
            nameLabel.SetBinding(Label.TextProperty, "FacilityName");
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

            var frame = new Frame
            {
                BackgroundColor = Color.White,
                CornerRadius = 5f,
                Padding = new Thickness(5d, 0d),
                HasShadow = false,
                Margin = new Thickness(0d, 0d, 0d, 5d),
                Content = grid
            };

            return new ViewCell { View = frame };
        }

        /// <summary>
        /// Returns the raw resource object; the caller casts it. The second branch uses the indexer
        /// rather than TryGetValue, so an absent key raises an exception instead of returning null.
        /// </summary>
        private object FindResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;
            return Application.Current.Resources[key];
        }
    }
}

namespace TorveNex.App.Views
{
    public partial class StationNetworkDetailPage : ContentPage
    {
        private sealed partial class StationItemTemplate
        {
            /// <summary>
            /// Row template for the transfer guide list. Each row is tappable through the item's
            /// own TapCommand, resolved against the row's binding context. The icon spans both
            /// rows, with the title above the tail-truncated description. It binds IconSource
            /// directly with no converter, so it needs no resource lookup and does not take a
            /// parentValues context.
            /// </summary>
            internal object LoadDataTemplate()
            {
                var tapGesture = new TapGestureRecognizer();
                tapGesture.SetBinding(TapGestureRecognizer.CommandProperty, "TapCommand");

                var grid = new Grid();
                grid.GestureRecognizers.Add(tapGesture);
                grid.RowDefinitions.Add(new RowDefinition());
                grid.RowDefinitions.Add(new RowDefinition());
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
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
                Grid.SetRowSpan(icon, 2);
                icon.SetBinding(Image.SourceProperty, "IconSource");
                grid.Children.Add(icon);

                var titleLabel = new Label { FontAttributes = FontAttributes.Bold };
                Grid.SetRow(titleLabel, 0);
                Grid.SetColumn(titleLabel, 1);
                titleLabel.SetBinding(Label.TextProperty, "Title");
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

                return new ViewCell { View = frame };
            }
        }

        private partial class ItemTemplateContext
        {
            /// <summary>
            /// Set by InitializeComponent right after the template object is created and before any
            /// cell is built. It holds the DataTemplate, the list view, its containing layout and
            /// the page, in that order. The resource lookups search it front to back.
            /// </summary>
            internal object[] parentValues;
            internal StationNetworkDetailPage root;

            public ItemTemplateContext()
            {
            }
        }
    }
}

namespace TorveNex.App.Views
{
    public partial class StationNetworkDetailPage : ContentPage
    {
        private sealed partial class StoreCellTemplate : ItemTemplateContext
        {
            /// <summary>
            /// Row template for the store list. A default logo and the store's own logo are stacked
            /// in one AbsoluteLayout. The store logo is added second, so it draws on top, and the
            /// default logo shows when the store logo has no image. Name and address sit in the
            /// right column.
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
                // Proportional bounds with AbsoluteLayoutFlags.All stretch the default logo over
                // the whole logo area.
                AbsoluteLayout.SetLayoutBounds(defaultLogo, new Rectangle(0, 0, 1, 1));
                AbsoluteLayout.SetLayoutFlags(defaultLogo, AbsoluteLayoutFlags.All);

                var storeLogo = new Image
                {
                    Aspect = Aspect.AspectFill,
                    HeightRequest = 80.0,
                    WidthRequest = 70.0,
                    Margin = new Thickness(0, 0, 5, 0)
                };
                // If the converter is not found, FindResource returns null and the binding runs
                // without a converter.
                storeLogo.SetBinding(Image.SourceProperty, new Binding("StoreLogoFileActualPath", converter: FindResource("ImageConverter") as IValueConverter));

                var logoLayout = new AbsoluteLayout();
                logoLayout.Children.Add(defaultLogo);
                logoLayout.Children.Add(storeLogo);
                Grid.SetRow(logoLayout, 0);
                Grid.SetColumn(logoLayout, 0);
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
                // The 70-wide first column matches the 70 logo width. The second column takes the
                // rest.
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(70) });
                grid.ColumnDefinitions.Add(new ColumnDefinition());
                grid.Children.Add(logoLayout);
                grid.Children.Add(nameLabel);
                grid.Children.Add(addressLabel);

                // The 80 height matches the logo height. IsClippedToBounds trims the AspectFill
                // logo to the rounded 5-corner frame.
                var frame = new Frame
                {
                    CornerRadius = 5f,
                    BackgroundColor = Color.White,
                    Padding = new Thickness(0),
                    HasShadow = false,
                    Margin = new Thickness(0, 0, 0, 5),
                    HeightRequest = 80.0,
                    IsClippedToBounds = true,
                    Content = grid
                };

                return new ViewCell { View = frame };
            }

            /// <summary>
            /// Same search order as GatewayCellTemplate.FindStaticResource: VisualElements in
            /// parentValues, then application resources. The difference is that an unknown key
            /// returns null instead of throwing.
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
