/*
 * Shows the high-speed rail timetables for one station in two tabs, northbound and southbound,
 * each a pull-to-refresh list bound to the page's view model. InitializeComponent builds the whole
 * visual tree in code: a title bar with a menu tap, a station header with a website tap, and a tab
 * control whose selected index binds to "Index". The constructor that takes a site runs the
 * parameterless one first, which creates the list fields and then attaches the selection handlers.
 * Tapping a row recolours every row in that direction's collection to highlight the tapped train,
 * rebinds the list and records the row as the current item.
 */
using System;
using System.Linq;

using Newtonsoft.Json;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;
using Xamarin.Forms.Shapes;
using Xam.TabView;
using Rg.Plugins.Popup.Extensions;

using TorveNex.App.ViewModels;
using TorveNex.App.Models;
using TorveNex.App.Renderer;

using Xam.TabView.Control;

namespace TorveNex.App.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TransferQuideHighSpeedRailPage : ContentPage
    {
        /// <summary>
        /// Set by both selection handlers, so it holds the row tapped most recently in either list.
        /// </summary>
        public PtxThsrDailyTimetable ptxThsrDailyTimetableCurrentItem;
        /// <summary>
        /// These three controls are created inside InitializeComponent and stay null until it has
        /// run.
        /// </summary>
        private XFTabControl Tabcomponent;
        private CustmerListView PtxThsrDailyTimetableGoNorthList;
        private CustmerListView PtxThsrDailyTimetableGoSouthList;

        public TransferQuideHighSpeedRailPage(SiteViewModel site) : this()
        {
            // The page builds its own view model from the given station, so every binding
            // resolves against the TransferQuideHighSpeedRailViewModel the row handlers cast to.
            BindingContext = new TransferQuideHighSpeedRailViewModel(site);
        }
        /// <summary>
        /// InitializeComponent must come first because it creates both lists; subscribing to
        /// ItemSelected before that would dereference null fields.
        /// </summary>
        public TransferQuideHighSpeedRailPage()
        {
            InitializeComponent();
            PtxThsrDailyTimetableGoNorthList.ItemSelected += PtxThsrDailyTimetableGoNorthList_ItemSelected;
            PtxThsrDailyTimetableGoSouthList.ItemSelected += PtxThsrDailyTimetableGoSouthList_ItemSelected;
        }
        /// <summary>
        /// Builds the page in code, with no XAML. Bindings name view model properties and resolve
        /// once BindingContext is set, and the "FS-nn" keys are looked up as dynamic resources. The
        /// controls and layouts are added in the order they appear on screen.
        /// </summary>
        private void InitializeComponent()
        {
            var titleLabel = new Label
            {
                Text = "高鐵轉乘資訊",
                TextColor = Color.FromHex("#004876"),
                HorizontalTextAlignment = TextAlignment.Center
            };
            FlexLayout.SetGrow(titleLabel, 1);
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
                        new BoxView { HeightRequest = 2, WidthRequest = 25, BackgroundColor = Color.FromHex("#309CDB") },
                        new BoxView { HeightRequest = 2, WidthRequest = 25, BackgroundColor = Color.FromHex("#309CDB") },
                        new BoxView { HeightRequest = 2, WidthRequest = 25, BackgroundColor = Color.FromHex("#309CDB") }
                    }
                }
            };
            menuFrame.GestureRecognizers.Add(menuTap);

            var titleView = new FlexLayout
            {
                AlignItems = FlexAlignItems.Center,
                Children = { titleLabel, menuFrame }
            };
            NavigationPage.SetTitleView(this, titleView);

            var stationIcon = new Image
            {
                Source = "stationnetworkdetail_header_mrt.png",
                Aspect = Aspect.AspectFill,
                HeightRequest = 20,
                WidthRequest = 20,
                Margin = new Thickness(5, 0, 0, 0)
            };
            Grid.SetRowSpan(stationIcon, 2);
            Grid.SetRow(stationIcon, 0);
            Grid.SetColumn(stationIcon, 0);

            var siteCodeSpan = new Span { FontAttributes = FontAttributes.Bold, TextColor = Color.White };
            siteCodeSpan.SetBinding(Span.TextProperty, "Site.ProjSiteCode");
            siteCodeSpan.SetDynamicResource(Span.FontSizeProperty, "FS-17");

            var siteNameSpan = new Span { FontAttributes = FontAttributes.Bold, TextColor = Color.White };
            siteNameSpan.SetBinding(Span.TextProperty, "Site.SiteName");
            siteNameSpan.SetDynamicResource(Span.FontSizeProperty, "FS-17");

            var siteNameLabel = new Label
            {
                VerticalOptions = LayoutOptions.End,
                FormattedText = new FormattedString { Spans = { siteCodeSpan, siteNameSpan } }
            };
            Grid.SetRow(siteNameLabel, 0);
            Grid.SetColumn(siteNameLabel, 1);

            var websiteTap = new TapGestureRecognizer();
            websiteTap.SetBinding(TapGestureRecognizer.CommandProperty, "OpenUrlCommand");
            var websiteFrame = new Frame
            {
                BackgroundColor = Color.Transparent,
                BorderColor = Color.White,
                Padding = new Thickness(10),
                VerticalOptions = LayoutOptions.Center,
                HasShadow = false,
                Content = new Label { Text = "高鐵官網", TextColor = Color.White }
            };
            websiteFrame.GestureRecognizers.Add(websiteTap);
            Grid.SetRowSpan(websiteFrame, 2);
            Grid.SetRow(websiteFrame, 0);
            Grid.SetColumn(websiteFrame, 2);

            var siteLineLabel = new Label { TextColor = Color.White };
            siteLineLabel.SetBinding(Label.TextProperty, "Site.SiteLine");
            siteLineLabel.SetDynamicResource(Label.FontSizeProperty, "FS-15");
            Grid.SetRow(siteLineLabel, 1);
            Grid.SetColumn(siteLineLabel, 1);

            var headerGrid = new Grid
            {
                RowDefinitions =
                {
                    new RowDefinition { Height = 30 },
                    new RowDefinition { Height = 30 }
                },
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = 70 },
                    new ColumnDefinition(),
                    new ColumnDefinition { Width = GridLength.Auto }
                }
            };
            headerGrid.Children.Add(stationIcon);
            headerGrid.Children.Add(siteNameLabel);
            headerGrid.Children.Add(websiteFrame);
            headerGrid.Children.Add(siteLineLabel);

            var headerLayout = new StackLayout
            {
                BackgroundColor = Color.FromHex("#309CDB"),
                Padding = new Thickness(20, 10),
                Children = { headerGrid }
            };

            Tabcomponent = new XFTabControl
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                SelectionColor = Color.FromHex("#FFCD69"),
                HeaderColor = Color.FromHex("#309CDB")
            };
            Tabcomponent.SetBinding(XFTabControl.SelectedIndexProperty, "Index");
            Tabcomponent.SetValue(Frame.HasShadowProperty, false);

            // Northbound tab
            var goNorthHeaderLabel = new Label
            {
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                Text = "北上",
                TextColor = Color.White
            };
            goNorthHeaderLabel.SetDynamicResource(Label.FontSizeProperty, "FS-15");
            var goNorthHeader = new XFTabHeader();
            goNorthHeader.SetValue(Frame.HasShadowProperty, false);
            goNorthHeader.SetValue(ContentView.ContentProperty, goNorthHeaderLabel);

            var goNorthMessageLabel = new Label
            {
                Text = "查無資料",
                HorizontalOptions = LayoutOptions.Center,
                Margin = new Thickness(0, 0, 0, -22)
            };
            goNorthMessageLabel.SetBinding(VisualElement.IsVisibleProperty, "PtxThsrDailyTimetableGoNorthMessageIsShow", BindingMode.TwoWay);

            PtxThsrDailyTimetableGoNorthList = new CustmerListView
            {
                HasUnevenRows = true,
                BackgroundColor = Color.FromHex("#EDEBE9"),
                SeparatorVisibility = SeparatorVisibility.None,
                IsPullToRefreshEnabled = true,
                ItemTemplate = new DataTemplate(new GoNorthItemTemplate { root = this }.LoadDataTemplate)
            };
            PtxThsrDailyTimetableGoNorthList.SetBinding(ListView.ItemsSourceProperty, "PtxThsrDailyTimetableGoNorthCollection");
            PtxThsrDailyTimetableGoNorthList.SetBinding(ListView.RefreshCommandProperty, "ReloadHighSpeedRailPageCommand");
            PtxThsrDailyTimetableGoNorthList.SetBinding(ListView.IsRefreshingProperty, "IsBusy", BindingMode.OneWay);
            Grid.SetRow(PtxThsrDailyTimetableGoNorthList, 0);
            Grid.SetColumn(PtxThsrDailyTimetableGoNorthList, 2);
            Grid.SetRowSpan(PtxThsrDailyTimetableGoNorthList, 2);

            var goNorthPage = new XFTabPage
            {
                Header = goNorthHeader,
                Content = new StackLayout
                {
                    Padding = new Thickness(5),
                    Spacing = 0,
                    BackgroundColor = Color.FromHex("#EDEBE9"),
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    Children = { goNorthMessageLabel, PtxThsrDailyTimetableGoNorthList }
                }
            };
            Tabcomponent.XFTabPages.Add(goNorthPage);

            // Southbound tab
            var goSouthHeaderLabel = new Label
            {
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                Text = "南下",
                TextColor = Color.White
            };
            goSouthHeaderLabel.SetDynamicResource(Label.FontSizeProperty, "FS-15");
            var goSouthHeader = new XFTabHeader();
            goSouthHeader.SetValue(Frame.HasShadowProperty, false);
            goSouthHeader.SetValue(ContentView.ContentProperty, goSouthHeaderLabel);

            var goSouthMessageLabel = new Label
            {
                Text = "查無資料",
                HorizontalOptions = LayoutOptions.Center,
                Margin = new Thickness(0, 0, 0, -25)
            };
            goSouthMessageLabel.SetBinding(VisualElement.IsVisibleProperty, "PtxThsrDailyTimetableGoSouthMessageIsShow", BindingMode.TwoWay);

            PtxThsrDailyTimetableGoSouthList = new CustmerListView
            {
                IsPullToRefreshEnabled = true,
                HasUnevenRows = true,
                BackgroundColor = Color.FromHex("#EDEBE9"),
                SeparatorVisibility = SeparatorVisibility.None,
                ItemTemplate = new DataTemplate(new GoSouthItemTemplate { root = this }.LoadDataTemplate)
            };
            PtxThsrDailyTimetableGoSouthList.SetBinding(ListView.ItemsSourceProperty, "PtxThsrDailyTimetableGoSouthCollection");
            PtxThsrDailyTimetableGoSouthList.SetBinding(ListView.RefreshCommandProperty, "ReloadHighSpeedRailPageCommand");
            PtxThsrDailyTimetableGoSouthList.SetBinding(ListView.IsRefreshingProperty, "IsBusy", BindingMode.OneWay);
            Grid.SetRow(PtxThsrDailyTimetableGoSouthList, 0);
            Grid.SetColumn(PtxThsrDailyTimetableGoSouthList, 2);
            Grid.SetRowSpan(PtxThsrDailyTimetableGoSouthList, 2);

            var goSouthPage = new XFTabPage
            {
                Header = goSouthHeader,
                Content = new StackLayout
                {
                    Padding = new Thickness(5),
                    BackgroundColor = Color.FromHex("#EDEBE9"),
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    Children = { goSouthMessageLabel, PtxThsrDailyTimetableGoSouthList }
                }
            };
            Tabcomponent.XFTabPages.Add(goSouthPage);

            Content = new StackLayout
            {
                BackgroundColor = Color.FromHex("#EDEBE9"),
                Spacing = 0,
                Children = { headerLayout, Tabcomponent }
            };
        }
        /// <summary>
        /// Highlights the tapped northbound train and resets the look of every other row. It needs
        /// BindingContext to be a TransferQuideHighSpeedRailViewModel, which the site constructor
        /// sets.
        /// </summary>
        private async void PtxThsrDailyTimetableGoNorthList_ItemSelected(object sender, SelectedItemChangedEventArgs e) 
        {
            var ViewModel = this.BindingContext as TransferQuideHighSpeedRailViewModel;
            // The selected item comes from the northbound collection, so it is cast to its item
            // type; a cleared selection gives null and leaves the rows as they are.
            var item = (e.SelectedItem as PtxThsrDailyTimetableGoNorthItem);
            // Clearing the selection raises this event with a null item, and that case returns
            // early.
            if (item == null) return;
            // Toggles the tapped row's shade: a row at f59429 becomes fbc98c, and a row with any
            // other value becomes f59429. Every row then copies this value below.
            item.ColorIsdelaytimeholidayarea = item.ColorIsdelaytimeholidayarea == Color.FromHex("f59429") ? Color.FromHex("fbc98c") : Color.FromHex("f59429");
            // Marks only the rows whose TrainNo equals the tapped train's, so rows sharing a train
            // number are highlighted together. ToList takes a snapshot so ForEach can run over it.
            ViewModel.PtxThsrDailyTimetableGoNorthCollection.ToList().ForEach(items => { items.IsPtxThsrDailyTimetabletNth = items.TrainNo == item.TrainNo ? true : false; });
            // Highlighted rows get the same blue for the train number and both times, with white
            // text.
            ViewModel.PtxThsrDailyTimetableGoNorthCollection.Where(items => items.IsPtxThsrDailyTimetabletNth == true).ToList().ForEach(items =>
            {
                items.ColorSanme = Color.FromHex("52c8f2");
                items.ColorDifference = Color.FromHex("52c8f2");
                items.ColorIsdelaytimeholidayarea = item.ColorIsdelaytimeholidayarea;

                items.TrainNumberTextColor = Color.White;
                items.ArrivalTimeTextColor = Color.White;
                items.DepartureTimeTextColor = Color.White;

                items.TrainNumberBackgroundColor = Color.FromHex("#41c5f4");
                items.ArrivalTimeBackgroundColor = Color.FromHex("#41c5f4");
                items.DepartureTimeBackgroundColor = Color.FromHex("#41c5f4");
            });
            ViewModel.PtxThsrDailyTimetableGoNorthCollection.Where(items => items.IsPtxThsrDailyTimetabletNth == false).ToList().ForEach(items =>
            {
                // Rows that are not highlighted alternate by stop order. For example,
                // NorthStopsSort 4 gives 222f3e and 3 gives 304860, while ColorDifference is
                // e4e7ea for either parity.
                items.ColorSanme = items.NorthStopsSort % 2 == 0 ? Color.FromHex("222f3e") : Color.FromHex("304860");
                items.ColorDifference = items.NorthStopsSort % 2 == 0 ? Color.FromHex("e4e7ea") : Color.FromHex("e4e7ea");
                items.ColorIsdelaytimeholidayarea = item.ColorIsdelaytimeholidayarea;

                items.TrainNumberTextColor = Color.FromHex("#4f5d6c");
                items.ArrivalTimeTextColor = Color.White;
                items.DepartureTimeTextColor = Color.White;

                items.TrainNumberBackgroundColor = Color.FromHex("#3a4962");
                items.ArrivalTimeBackgroundColor = Color.FromHex("#ffa200");
                items.DepartureTimeBackgroundColor = Color.FromHex("#ba3322");
            });
            // Setting ItemsSource to null and then back to the same collection makes the list
            // build its rows again from the collection.
            PtxThsrDailyTimetableGoNorthList.ItemsSource = null; PtxThsrDailyTimetableGoNorthList.ItemsSource = ViewModel.PtxThsrDailyTimetableGoNorthCollection;
            ptxThsrDailyTimetableCurrentItem = item;
        }
        /// <summary>
        /// Mirrors the northbound handler for the southbound list, using IsPtxThsrDailyTimetableSth
        /// and SouthStopsSort for the marking and the alternating shades.
        /// </summary>
        private async void PtxThsrDailyTimetableGoSouthList_ItemSelected(object sender, SelectedItemChangedEventArgs e) 
        {
            var ViewModel = this.BindingContext as TransferQuideHighSpeedRailViewModel;
            var item = (e.SelectedItem as PtxThsrDailyTimetableGoSouthItem);
            if (item == null) return;
            item.ColorIsdelaytimeholidayarea = item.ColorIsdelaytimeholidayarea == Color.FromHex("f59429") ? Color.FromHex("fbc98c") : Color.FromHex("f59429");
            ViewModel.PtxThsrDailyTimetableGoSouthCollection.ToList().ForEach(items => { items.IsPtxThsrDailyTimetableSth = items.TrainNo == item.TrainNo ? true : false; });
            ViewModel.PtxThsrDailyTimetableGoSouthCollection.Where(items => items.IsPtxThsrDailyTimetableSth == true).ToList().ForEach(items =>
            {
                items.ColorSanme = Color.FromHex("52c8f2");
                items.ColorDifference = Color.FromHex("52c8f2");
                items.ColorIsdelaytimeholidayarea = item.ColorIsdelaytimeholidayarea;

                items.TrainNumberTextColor = Color.White;
                items.ArrivalTimeTextColor = Color.White;
                items.DepartureTimeTextColor = Color.White;

                items.TrainNumberBackgroundColor = Color.FromHex("#41c5f4");
                items.ArrivalTimeBackgroundColor = Color.FromHex("#41c5f4");
                items.DepartureTimeBackgroundColor = Color.FromHex("#41c5f4");
            });
            ViewModel.PtxThsrDailyTimetableGoSouthCollection.Where(items => items.IsPtxThsrDailyTimetableSth == false).ToList().ForEach(items =>
            {
                items.ColorSanme = items.SouthStopsSort % 2 == 0 ? Color.FromHex("222f3e") : Color.FromHex("304860");
                items.ColorDifference = items.SouthStopsSort % 2 == 0 ? Color.FromHex("e4e7ea") : Color.FromHex("e4e7ea");
                items.ColorIsdelaytimeholidayarea = item.ColorIsdelaytimeholidayarea;

                items.TrainNumberTextColor = Color.FromHex("#4f5d6c");
                items.ArrivalTimeTextColor = Color.White;
                items.DepartureTimeTextColor = Color.White;

                items.TrainNumberBackgroundColor = Color.FromHex("#3a4962");
                items.ArrivalTimeBackgroundColor = Color.FromHex("#ffa200");
                items.DepartureTimeBackgroundColor = Color.FromHex("#ba3322");
            });
            PtxThsrDailyTimetableGoSouthList.ItemsSource = null; PtxThsrDailyTimetableGoSouthList.ItemsSource = ViewModel.PtxThsrDailyTimetableGoSouthCollection;
            ptxThsrDailyTimetableCurrentItem = item;
        }

		/// <summary>
		/// Every label in the train cells takes its font size from this one dynamic resource.
		/// </summary>
		private const string FontSizeResourceKey = "FS-15";

        /// <summary>
        /// The length of this array sets the grid's column count: one auto column for the train
        /// number, then one column per stop, so six entries give seven columns. Stop i goes in
        /// column i + 1.
        /// </summary>
        private static readonly string[] StopPaths =
        {
            "FirstStop", "SecondStop", "ThirdStop", "FourthStop", "FifthStop", "SixthStop"
        };

        /// <summary>
        /// Paired with StopPaths by index, so each time sits in the row below its stop.
        /// </summary>
        private static readonly string[] TimePaths =
        {
            "FirstTime", "SecondTime", "ThirdTime", "FourthTime", "FifthTime", "SixthTime"
        };

		// Card showing one high-speed rail train with its stops and times.
		private static ViewCell CreateTrainCell()
		{
			// Lays out the same two-row card as CreateTrainScheduleCell but builds the stop labels
			// and time frames through the helper methods below.
			var grid = new Grid();
			grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
			grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
			grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
			for (int i = 0; i < StopPaths.Length; i++)
			{
				// Each stop column has an equal star weight, so the six columns split the width
				// left after the auto column evenly.
				grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(25, GridUnitType.Star) });
			}

			var trainNoLabel = new Label { TextColor = Color.White };
			trainNoLabel.SetDynamicResource(Label.FontSizeProperty, FontSizeResourceKey);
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
			// Grid.Children.Add takes the column and then the row, so the train number goes at
			// column 0, row 0, and the departure time goes below it.
			grid.Children.Add(trainNoFrame, 0, 0);

			var departureLabel = new Label { HorizontalOptions = LayoutOptions.Center };
			departureLabel.SetDynamicResource(Label.FontSizeProperty, FontSizeResourceKey);
			departureLabel.SetBinding(Label.TextProperty, "DepartureTime");
			grid.Children.Add(departureLabel, 0, 1);

			for (int i = 0; i < StopPaths.Length; i++)
			{
				// Puts stop i at column i + 1 in the top row, so "ThirdStop" (i = 2) lands in
				// column 3.
				grid.Children.Add(CreateStopLabel(StopPaths[i]), i + 1, 0);
			}

			for (int i = 0; i < TimePaths.Length; i++)
			{
				grid.Children.Add(CreateTimeFrame(TimePaths[i]), i + 1, 1);
			}

			var card = new Frame
			{
				CornerRadius = 5,
				BackgroundColor = Color.White,
				Padding = new Thickness(10),
				HasShadow = false,
				Margin = new Thickness(0, 0, 0, 5),
				Content = grid
			};

			return new ViewCell { View = card };
		}

		/// <summary>
		/// Makes a grey, bottom-aligned label bound to the given stop property.
		/// </summary>
		private static Label CreateStopLabel(string path)
		{
			var label = new Label
			{
				TextColor = Color.FromHex("#585858"),
				VerticalOptions = LayoutOptions.End,
				HorizontalOptions = LayoutOptions.Center
			};
			label.SetBinding(Label.TextProperty, path);
			label.SetDynamicResource(Label.FontSizeProperty, FontSizeResourceKey);
			return label;
		}

		/// <summary>
		/// Wraps a black time label in a rounded frame with no padding, bound to the given time
		/// property.
		/// </summary>
		private static Frame CreateTimeFrame(string path)
		{
			var label = new Label { TextColor = Color.Black };
			label.SetBinding(Label.TextProperty, path);
			label.SetDynamicResource(Label.FontSizeProperty, FontSizeResourceKey);

			return new Frame
			{
				HorizontalOptions = LayoutOptions.Center,
				HasShadow = false,
				Padding = new Thickness(0),
				CornerRadius = 5,
				Content = label
			};
		}

        // Builds one row of the train list: train number, departure time and six stops with their times.
        private static ViewCell CreateTrainScheduleCell()
        {
            // Starts with only the auto column for the train number; the loop below adds one star
            // column per stop.
            var grid = new Grid
            {
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto }
                },
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Auto }
                }
            };
            for (int i = 0; i < StopPaths.Length; i++)
            {
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(25, GridUnitType.Star) });
            }

            var trainNoLabel = new Label { TextColor = Color.White };
            trainNoLabel.SetDynamicResource(Label.FontSizeProperty, FontSizeResourceKey);
            trainNoLabel.SetBinding(Label.TextProperty, "TrainNo");
            var trainNoFrame = new Frame
            {
                HorizontalOptions = LayoutOptions.Center,
                BackgroundColor = Color.FromRgb(48, 156, 219),
                Padding = new Thickness(7, 2),
                HasShadow = false,
                CornerRadius = 10,
                Content = trainNoLabel
            };
            grid.Children.Add(trainNoFrame, 0, 0);

            var departureLabel = new Label { HorizontalOptions = LayoutOptions.Center };
            departureLabel.SetDynamicResource(Label.FontSizeProperty, FontSizeResourceKey);
            departureLabel.SetBinding(Label.TextProperty, "DepartureTime");
            grid.Children.Add(departureLabel, 0, 1);

            for (int i = 0; i < StopPaths.Length; i++)
            {
                var stopLabel = new Label
                {
                    TextColor = Color.FromRgb(88, 88, 88),
                    VerticalOptions = LayoutOptions.End,
                    HorizontalOptions = LayoutOptions.Center
                };
                stopLabel.SetBinding(Label.TextProperty, StopPaths[i]);
                stopLabel.SetDynamicResource(Label.FontSizeProperty, FontSizeResourceKey);
                grid.Children.Add(stopLabel, i + 1, 0);
            }

            for (int i = 0; i < TimePaths.Length; i++)
            {
                var timeLabel = new Label { TextColor = Color.Black };
                timeLabel.SetBinding(Label.TextProperty, TimePaths[i]);
                timeLabel.SetDynamicResource(Label.FontSizeProperty, FontSizeResourceKey);
                var timeFrame = new Frame
                {
                    HorizontalOptions = LayoutOptions.Center,
                    HasShadow = false,
                    Padding = new Thickness(0),
                    CornerRadius = 5,
                    Content = timeLabel
                };
                grid.Children.Add(timeFrame, i + 1, 1);
            }

            // Separators are turned off on both lists, so the 5-unit bottom margin is what spaces
            // one card from the next.
            var cardFrame = new Frame
            {
                CornerRadius = 5,
                BackgroundColor = Color.White,
                Padding = new Thickness(10),
                HasShadow = false,
                Margin = new Thickness(0, 0, 0, 5),
                Content = grid
            };

            return new ViewCell { View = cardFrame };
        }

        /// <summary>
        /// 北上清單的列車樣板
        /// </summary>
        private sealed class GoNorthItemTemplate
        {
            internal TransferQuideHighSpeedRailPage root;
            /// <summary>
            /// Both template classes return the same cell layout, so the northbound and southbound
            /// rows look the same apart from their data.
            /// </summary>
            internal object LoadDataTemplate() => CreateTrainScheduleCell();
        }

        /// <summary>
        /// 南下清單的列車樣板
        /// </summary>
        private sealed class GoSouthItemTemplate
        {
            internal TransferQuideHighSpeedRailPage root;
            /// <summary>
            /// Its method is passed to DataTemplate as a Func&lt;object&gt;, and the list calls it
            /// for each cell it needs.
            /// </summary>
            internal object LoadDataTemplate() => CreateTrainScheduleCell();
        }
    }
}
