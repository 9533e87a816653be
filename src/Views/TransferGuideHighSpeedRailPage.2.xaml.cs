using System;
using TorveNex.App.Renderer;
using Xam.TabView;
using Xam.TabView.Control;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TorveNex.App.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TransferGuideHighSpeedRailPage : ContentPage
    {
        /// <summary>
        /// Builds the whole page in code; every interactive element binds to properties and
        /// commands on the BindingContext.
        /// </summary>
        public TransferGuideHighSpeedRailPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Both tabs share one reload command and IsBusy, so pulling either refreshes both.
        /// </summary>
        private void InitializeComponent()
        {
            SetValue(Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.UseSafeAreaProperty, true);

            var titleLabel = new Label
            {
                Text = "高鐵轉乘資訊",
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

            var header = new StackLayout
            {
                BackgroundColor = Color.FromHex("#309CDB"),
                Padding = new Thickness(20, 10),
                Margin = new Thickness(0, 0, 0, 5)
            };

            var headerGrid = new Grid();
            headerGrid.RowDefinitions.Add(new RowDefinition { Height = 35 });
            headerGrid.RowDefinitions.Add(new RowDefinition { Height = 35 });
            headerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = 70 });
            headerGrid.ColumnDefinitions.Add(new ColumnDefinition());
            headerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

            var headerImage = new Image
            {
                Source = "stationnetworkdetail_header_mrt.png",
                Aspect = Aspect.AspectFit,
                HeightRequest = 20,
                WidthRequest = 20,
                Margin = new Thickness(5, 0, 0, 0)
            };
            Grid.SetRowSpan(headerImage, 2);
            Grid.SetRow(headerImage, 0);
            Grid.SetColumn(headerImage, 0);
            headerGrid.Children.Add(headerImage);

            var pickerLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Spacing = 0,
                BackgroundColor = Color.Transparent,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            };
            Grid.SetRowSpan(pickerLayout, 2);
            Grid.SetRow(pickerLayout, 0);
            Grid.SetColumn(pickerLayout, 1);

            picker = new Picker
            {
                HorizontalOptions = LayoutOptions.EndAndExpand,
                HorizontalTextAlignment = TextAlignment.Center,
                BackgroundColor = Color.Transparent,
                WidthRequest = 135,
                TextColor = Color.White,
                TitleColor = Color.White
            };
            picker.SetDynamicResource(Picker.FontSizeProperty, "FS-15");
            picker.SetBinding(Picker.ItemsSourceProperty, "SiteList");
            picker.ItemDisplayBinding = new Binding("SiteName");
            picker.SetBinding(Picker.SelectedItemProperty, "SelectedSite");
            pickerLayout.Children.Add(picker);

            var pickerArrow = new Label
            {
                Text = "▼",
                VerticalOptions = LayoutOptions.Center,
                Margin = new Thickness(-16, 0, 0, 0),
                TextColor = Color.White
            };
            pickerArrow.SetDynamicResource(Label.FontSizeProperty, "FS-15");
            pickerLayout.Children.Add(pickerArrow);
            headerGrid.Children.Add(pickerLayout);

            var websiteButton = new Frame
            {
                BackgroundColor = Color.Transparent,
                BorderColor = Color.White,
                Padding = new Thickness(10),
                VerticalOptions = LayoutOptions.Center,
                HasShadow = false,
                Content = new Label { Text = "高鐵官網", TextColor = Color.White }
            };
            Grid.SetRowSpan(websiteButton, 2);
            Grid.SetRow(websiteButton, 0);
            Grid.SetColumn(websiteButton, 2);
            var websiteTap = new TapGestureRecognizer();
            websiteTap.SetBinding(TapGestureRecognizer.CommandProperty, "OpenUrlCommand");
            websiteButton.GestureRecognizers.Add(websiteTap);
            headerGrid.Children.Add(websiteButton);

            header.Children.Add(headerGrid);
            content.Children.Add(header);

            Tabcomponent = new XFTabControl
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                SelectionColor = Color.FromHex("#FFCD69"),
                HeaderColor = Color.FromHex("#309CDB")
            };
            Tabcomponent.SetBinding(XFTabControl.SelectedIndexProperty, "Index");
            Tabcomponent.SetValue(Frame.HasShadowProperty, false);

            var northLabel = new Label
            {
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                Text = "北上",
                TextColor = Color.White
            };
            northLabel.SetDynamicResource(Label.FontSizeProperty, "FS-15");
            var northHeader = new XFTabHeader { Content = northLabel };
            northHeader.SetValue(Frame.HasShadowProperty, false);
            var northTab = new XFTabPage { Header = northHeader };

            var northContent = new StackLayout
            {
                Padding = new Thickness(5),
                Spacing = 0,
                BackgroundColor = Color.FromHex("#EDEBE9"),
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            var northMessage = new Label
            {
                Text = "查無資料",
                HorizontalOptions = LayoutOptions.Center,
                Margin = new Thickness(0, 0, 0, -22)
            };
            northMessage.SetBinding(VisualElement.IsVisibleProperty, new Binding("PtxThsrDailyTimetableGoNorthMessageIsShow", BindingMode.TwoWay));
            northContent.Children.Add(northMessage);

            PtxThsrDailyTimetableGoNorthList = new CustmerListView
            {
                HasUnevenRows = true,
                BackgroundColor = Color.FromHex("#EDEBE9"),
                SeparatorVisibility = SeparatorVisibility.None,
                IsPullToRefreshEnabled = true
            };
            PtxThsrDailyTimetableGoNorthList.SetBinding(ListView.ItemsSourceProperty, "PtxThsrDailyTimetableGoNorthCollection");
            PtxThsrDailyTimetableGoNorthList.SetBinding(ListView.RefreshCommandProperty, "ReloadHighSpeedRailPageCommand");
            PtxThsrDailyTimetableGoNorthList.SetBinding(ListView.IsRefreshingProperty, new Binding("IsBusy", BindingMode.OneWay));
            Grid.SetRow(PtxThsrDailyTimetableGoNorthList, 0);
            Grid.SetColumn(PtxThsrDailyTimetableGoNorthList, 2);
            Grid.SetRowSpan(PtxThsrDailyTimetableGoNorthList, 2);
            var goNorthLoader = new GoNorthTemplateLoader();
            var goNorthTemplate = new DataTemplate(goNorthLoader.LoadDataTemplate);
            goNorthLoader.parentValues = new object[] { goNorthTemplate, PtxThsrDailyTimetableGoNorthList, northContent, northTab, Tabcomponent, content, this };
            goNorthLoader.root = this;
            PtxThsrDailyTimetableGoNorthList.ItemTemplate = goNorthTemplate;
            northContent.Children.Add(PtxThsrDailyTimetableGoNorthList);
            northTab.Content = northContent;
            Tabcomponent.XFTabPages.Add(northTab);

            var southLabel = new Label
            {
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                Text = "南下",
                TextColor = Color.White
            };
            southLabel.SetDynamicResource(Label.FontSizeProperty, "FS-15");
            var southHeader = new XFTabHeader { Content = southLabel };
            southHeader.SetValue(Frame.HasShadowProperty, false);
            var southTab = new XFTabPage { Header = southHeader };

            var southContent = new StackLayout
            {
                Padding = new Thickness(5),
                BackgroundColor = Color.FromHex("#EDEBE9"),
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            var southMessage = new Label
            {
                Text = "查無資料",
                HorizontalOptions = LayoutOptions.Center,
                Margin = new Thickness(0, 0, 0, -25)
            };
            southMessage.SetBinding(VisualElement.IsVisibleProperty, new Binding("PtxThsrDailyTimetableGoSouthMessageIsShow", BindingMode.TwoWay));
            southContent.Children.Add(southMessage);

            PtxThsrDailyTimetableGoSouthList = new CustmerListView
            {
                IsPullToRefreshEnabled = true,
                HasUnevenRows = true,
                BackgroundColor = Color.FromHex("#EDEBE9"),
                SeparatorVisibility = SeparatorVisibility.None
            };
            PtxThsrDailyTimetableGoSouthList.SetBinding(ListView.ItemsSourceProperty, "PtxThsrDailyTimetableGoSouthCollection");
            PtxThsrDailyTimetableGoSouthList.SetBinding(ListView.RefreshCommandProperty, "ReloadHighSpeedRailPageCommand");
            PtxThsrDailyTimetableGoSouthList.SetBinding(ListView.IsRefreshingProperty, new Binding("IsBusy", BindingMode.OneWay));
            Grid.SetRow(PtxThsrDailyTimetableGoSouthList, 0);
            Grid.SetColumn(PtxThsrDailyTimetableGoSouthList, 2);
            Grid.SetRowSpan(PtxThsrDailyTimetableGoSouthList, 2);
            var goSouthLoader = new GoSouthTemplateLoader();
            var goSouthTemplate = new DataTemplate(goSouthLoader.LoadDataTemplate);
            goSouthLoader.parentValues = new object[] { goSouthTemplate, PtxThsrDailyTimetableGoSouthList, southContent, southTab, Tabcomponent, content, this };
            goSouthLoader.root = this;
            PtxThsrDailyTimetableGoSouthList.ItemTemplate = goSouthTemplate;
            southContent.Children.Add(PtxThsrDailyTimetableGoSouthList);
            southTab.Content = southContent;
            Tabcomponent.XFTabPages.Add(southTab);

            content.Children.Add(Tabcomponent);
            Content = content;
        }
    }
}
