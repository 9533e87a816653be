/*
 * Builds the high-speed-rail transfer page entirely in code and binds it to
 * TransferGuideHighSpeedRailViewModel. The constructor builds a view tree with a title bar and a
 * header holding a site picker and a website button. Below them, a two-tab control holds one
 * timetable list per direction, and both lists pull-to-refresh through the same view-model
 * command. Each row comes from a DataTemplate whose loader calls a static cell factory, which lays
 * out a train-number badge, departure time and six stop/time pairs. When the page disappears, it
 * flags the view model as closed.
 */
using System;
using TorveNex.App.Models;
using TorveNex.App.ViewModels;
using System.Collections.ObjectModel;
using TorveNex.App.Renderer;
using Xam.TabView;
using Xam.TabView.Control;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using static TorveNex.App.Common.AppConfig;

namespace TorveNex.App.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TransferGuideHighSpeedRailPage : ContentPage
    {
        /// <summary>
        /// Stays null when the parameterless constructor is used, which is why OnDisappearing
        /// checks it.
        /// </summary>
        TransferGuideHighSpeedRailViewModel vm;
        private Picker picker;
        private XFTabControl Tabcomponent;
        private CustmerListView PtxThsrDailyTimetableGoNorthList;
        private CustmerListView PtxThsrDailyTimetableGoSouthList;

        /// <summary>
        /// The tree is built first and the view model is then set as BindingContext, which the
        /// tree's elements inherit, so paths such as SiteList, Index and IsBusy resolve against it.
        /// siteCollection is passed through unchanged and may be null.
        /// </summary>
        public TransferGuideHighSpeedRailPage(SiteViewModel site, ObservableCollection<Site> siteCollection = null)
        {
            InitializeComponent();
            vm = new TransferGuideHighSpeedRailViewModel(site, siteCollection);
            BindingContext = vm;
        }

        /// <summary>
        /// Builds the same tree but sets no BindingContext, so the bindings have no source and vm
        /// stays null.
        /// </summary>
        public TransferGuideHighSpeedRailPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Sets IsClosePage before the base handler runs; the null guard covers pages made with the
        /// parameterless constructor.
        /// </summary>
        protected override void OnDisappearing()
        {
            if (vm != null)
            {
                vm.IsClosePage = true;
            }
            base.OnDisappearing();
        }

        /// <summary>
        /// The header grid has two 35-high rows and three columns: a 70-wide icon, a star-width
        /// picker and an auto-width website button, each spanning both rows. The arrow label's -16
        /// left margin pulls it back over the picker's right edge. Each tab stacks a message label,
        /// bound TwoWay to its MessageIsShow property, above its list. The label's negative bottom
        /// margin lets the list ride up underneath it. Both lists show the refresh spinner from
        /// IsBusy, one way.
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

        #region 列車時刻樣板
        /// <summary>
        /// Shared by CreateStopLabel so every stop name uses one grey.
        /// </summary>
        private static readonly Color StopTextColor = Color.FromHex("#585858");

        /// <summary>
        /// Makes a two-row card with seven equal star columns. Column 0 holds the train-number
        /// badge above the departure time. Columns 1 to 6 each hold a stop name in row 0 over its
        /// time in row 1. A fresh cell is built on every call, so no views are shared between rows.
        /// </summary>
        private static ViewCell CreateTrainScheduleCell()
        {
            var grid = new Grid();
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            // Seven columns: one for the train plus six stops, matching the column indexes 1–6
            // passed to the helpers.
            for (int column = 0; column < 7; column++)
            {
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            }

            var trainNoLabel = new Label { TextColor = Color.White };
            trainNoLabel.SetDynamicResource(Label.FontSizeProperty, "FS-14");
            trainNoLabel.SetBinding(Label.TextProperty, "TrainNo");
            var trainNoFrame = new Frame
            {
                HorizontalOptions = LayoutOptions.Center,
                BackgroundColor = Color.FromHex("#309CDB"),
                Padding = new Thickness(7, 2),
                HasShadow = false,
                CornerRadius = 10,
                Content = trainNoLabel
            };
            Grid.SetRow(trainNoFrame, 0);
            Grid.SetColumn(trainNoFrame, 0);
            grid.Children.Add(trainNoFrame);

            var departureLabel = new Label { HorizontalOptions = LayoutOptions.Center };
            Grid.SetRow(departureLabel, 1);
            Grid.SetColumn(departureLabel, 0);
            departureLabel.SetDynamicResource(Label.FontSizeProperty, "FS-14");
            departureLabel.SetBinding(Label.TextProperty, "DepartureTime");
            grid.Children.Add(departureLabel);

            grid.Children.Add(CreateStopLabel(1, "FirstStop"));
            grid.Children.Add(CreateStopLabel(2, "SecondStop"));
            grid.Children.Add(CreateStopLabel(3, "ThirdStop"));
            grid.Children.Add(CreateStopLabel(4, "FourthStop"));
            grid.Children.Add(CreateStopLabel(5, "FifthStop"));
            grid.Children.Add(CreateStopLabel(6, "SixthStop"));

            grid.Children.Add(CreateTimeFrame(1, "FirstTime"));
            grid.Children.Add(CreateTimeFrame(2, "SecondTime"));
            grid.Children.Add(CreateTimeFrame(3, "ThirdTime"));
            grid.Children.Add(CreateTimeFrame(4, "FourthTime"));
            grid.Children.Add(CreateTimeFrame(5, "FifthTime"));
            grid.Children.Add(CreateTimeFrame(6, "SixthTime"));

            // Because list separators are off, this bottom margin of 5 is the only gap between
            // consecutive cards.
            var cardFrame = new Frame
            {
                CornerRadius = 5,
                BackgroundColor = Color.White,
                Padding = new Thickness(2),
                HasShadow = false,
                Margin = new Thickness(0, 0, 0, 5),
                Content = grid
            };

            // A horizontal ScrollView lets the seven-column card scroll sideways when it is wider
            // than the screen.
            var scrollView = new ScrollView
            {
                Orientation = ScrollOrientation.Horizontal,
                Content = cardFrame
            };

            return new ViewCell { View = scrollView };
        }

        /// <summary>
        /// Places a stop name in row 0 at the given column, bottom-aligned so it sits right above
        /// its time. For example, (3, "ThirdStop") binds ThirdStop into column 3.
        /// </summary>
        private static Label CreateStopLabel(int column, string path)
        {
            var label = new Label
            {
                TextColor = StopTextColor,
                VerticalOptions = LayoutOptions.End,
                HorizontalOptions = LayoutOptions.Center
            };
            Grid.SetRow(label, 0);
            Grid.SetColumn(label, column);
            label.SetBinding(Label.TextProperty, path);
            label.SetDynamicResource(Label.FontSizeProperty, "FS-14");
            return label;
        }

        /// <summary>
        /// Wraps a time label in a zero-padding frame in row 1 at the given column. Callers pair it
        /// with the stop label of the same column.
        /// </summary>
        private static Frame CreateTimeFrame(int column, string path)
        {
            var label = new Label { TextColor = Color.Black };
            label.SetBinding(Label.TextProperty, path);
            label.SetDynamicResource(Label.FontSizeProperty, "FS-15");

            var frame = new Frame
            {
                HorizontalOptions = LayoutOptions.Center,
                HasShadow = false,
                Padding = new Thickness(0),
                CornerRadius = 5,
                Content = label
            };
            Grid.SetRow(frame, 1);
            Grid.SetColumn(frame, column);
            return frame;
        }
        #endregion 列車時刻樣板

        /// <summary>
        /// StopPaths and TimePaths are parallel arrays: index i feeds column i + 1. For example, i
        /// = 0 puts "FirstStop" over "FirstTime" in column 1.
        /// </summary>
        private static readonly string[] StopPaths =
        {
            "FirstStop", "SecondStop", "ThirdStop", "FourthStop", "FifthStop", "SixthStop"
        };

        private static readonly string[] TimePaths =
        {
            "FirstTime", "SecondTime", "ThirdTime", "FourthTime", "FifthTime", "SixthTime"
        };


        /// <summary>
        /// Builds the same layout as CreateTrainScheduleCell but with loops over StopPaths and
        /// TimePaths, and with the stop colour written as a literal. An edit to one of the two
        /// factories is not reflected in the other.
        /// </summary>
        private static ViewCell CreateTrainTimeCell()
        {
            var grid = new Grid();
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            for (int column = 0; column < 7; column++)
            {
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            }

            var trainNoLabel = new Label { TextColor = Color.White };
            trainNoLabel.SetDynamicResource(Label.FontSizeProperty, "FS-14");
            trainNoLabel.SetBinding(Label.TextProperty, "TrainNo");
            var trainNoFrame = new Frame
            {
                HorizontalOptions = LayoutOptions.Center,
                BackgroundColor = Color.FromHex("#309CDB"),
                Padding = new Thickness(7, 2),
                HasShadow = false,
                CornerRadius = 10f,
                Content = trainNoLabel
            };
            Grid.SetRow(trainNoFrame, 0);
            Grid.SetColumn(trainNoFrame, 0);
            grid.Children.Add(trainNoFrame);

            var departureLabel = new Label { HorizontalOptions = LayoutOptions.Center };
            Grid.SetRow(departureLabel, 1);
            Grid.SetColumn(departureLabel, 0);
            departureLabel.SetDynamicResource(Label.FontSizeProperty, "FS-14");
            departureLabel.SetBinding(Label.TextProperty, "DepartureTime");
            grid.Children.Add(departureLabel);

            // Six passes place the stop labels in columns 1 through 6.
            for (int i = 0; i < StopPaths.Length; i++)
            {
                var stopLabel = new Label
                {
                    TextColor = Color.FromHex("#585858"),
                    VerticalOptions = LayoutOptions.End,
                    HorizontalOptions = LayoutOptions.Center
                };
                Grid.SetRow(stopLabel, 0);
                Grid.SetColumn(stopLabel, i + 1);
                stopLabel.SetBinding(Label.TextProperty, StopPaths[i]);
                stopLabel.SetDynamicResource(Label.FontSizeProperty, "FS-14");
                grid.Children.Add(stopLabel);
            }

            for (int i = 0; i < TimePaths.Length; i++)
            {
                var timeLabel = new Label { TextColor = Color.Black };
                timeLabel.SetBinding(Label.TextProperty, TimePaths[i]);
                timeLabel.SetDynamicResource(Label.FontSizeProperty, "FS-15");
                var timeFrame = new Frame
                {
                    HorizontalOptions = LayoutOptions.Center,
                    HasShadow = false,
                    Padding = new Thickness(0),
                    CornerRadius = 5f,
                    Content = timeLabel
                };
                Grid.SetRow(timeFrame, 1);
                Grid.SetColumn(timeFrame, i + 1);
                grid.Children.Add(timeFrame);
            }

            var card = new Frame
            {
                CornerRadius = 5f,
                BackgroundColor = Color.White,
                Padding = new Thickness(2),
                HasShadow = false,
                Margin = new Thickness(0, 0, 0, 5),
                Content = grid
            };

            var scrollView = new ScrollView
            {
                Orientation = ScrollOrientation.Horizontal,
                Content = card
            };

            return new ViewCell { View = scrollView };
        }

        /// <summary>
        /// 北上清單的列車樣板
        /// </summary>
        private sealed class GoNorthTemplateLoader
        {
            /// <summary>
            /// Set in InitializeComponent to the template, its list, tab content, tab page, tab
            /// control, root layout and page. root is the page itself.
            /// </summary>
            internal object[] parentValues;
            internal TransferGuideHighSpeedRailPage root;
            /// <summary>
            /// The DataTemplate calls this each time the list needs a new cell.
            /// </summary>
            internal object LoadDataTemplate() => CreateTrainScheduleCell();
        }

        /// <summary>
        /// 南下清單的列車樣板
        /// </summary>
        private sealed class GoSouthTemplateLoader
        {
            internal object[] parentValues;
            internal TransferGuideHighSpeedRailPage root;
            /// <summary>
            /// Calls the same factory as the other loader, so both direction lists render identical
            /// cells.
            /// </summary>
            internal object LoadDataTemplate() => CreateTrainScheduleCell();
        }
    }
}
