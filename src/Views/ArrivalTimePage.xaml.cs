/*
 * Builds a station arrival-time page in code and binds its controls by path to an
 * ArrivalTimeViewModel made from the current location and site collection. InitializeComponent
 * assembles a station picker, two direction columns with next and second train buttons, a memo, a
 * reload countdown with a progress bar, and a grouped schedule list whose cells come from
 * CreateArrivalTimeCell. OnBackButtonPressed and OnAppearing share the view model's IsClosePage
 * flag. A back press sets it; the next appearance clears it, refreshes the data and restarts the
 * countdown.
 */
using System;
using System.Linq;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Services;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using TorveNex.App.Renderer;
using TorveNex.App.Services;
using TorveNex.App.ViewModels;
using TorveNex.App.Models;
using System.Collections.ObjectModel;


namespace TorveNex.App.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ArrivalTimePage : ContentPage
    {
        /// <summary>
        /// Created in the constructor and used as BindingContext, so every path-based binding on
        /// the page resolves against this view model.
        /// </summary>
        ArrivalTimeViewModel VM;

        public ArrivalTimePage(Location currentLocation , ObservableCollection<Site> siteCollection)
        {
            InitializeComponent();
            VM = new ArrivalTimeViewModel(currentLocation , siteCollection);
            // Set after the controls are built; the context passes down to the children, so their
            // bindings take effect from here on.
            this.BindingContext = VM;
        }


        protected override void OnDisappearing()
        {
            base.OnDisappearing();
        }



        protected override void OnAppearing()
        {
            // The refresh runs only when a back press has set the flag. Clearing it first stops a
            // second appearance from refreshing again until the next back press.
            if(VM != null && VM.IsClosePage)
            {
                VM.IsClosePage = false;
                VM.UpdateArrivalTime(); //基本功能需求 進站剩餘時間更新
                VM.ResetCountDownTimer();//基本功能需求 單站預估進站剩餘時間更新
                // Polls every 50 ms. Returning true keeps the timer running, and returning false
                // stops it. The countdown therefore starts once, as soon as this page type is on
                // top of the navigation stack or the stack is empty.
                Device.StartTimer(TimeSpan.FromMilliseconds(50), () =>
                {
                    if(Application.Current.MainPage.Navigation.NavigationStack.Count == 0||Application.Current.MainPage.Navigation.NavigationStack.Last().GetType() == typeof(ArrivalTimePage))
                    {
                        VM.CountDownTimer();//基本功能需求 單站預估進站剩餘時間倒數
                        return false;
                    }                        
                    else
                    {
                        return true;
                    }
                 
                });
            }
            base.OnAppearing();
        }

        #region == Hardware Back Button Override (方法) ==
        /// <summary>
        /// 覆寫Android上硬體返回鍵事件
        /// </summary>
        /// <returns>有popup時只關掉popup，不使用系統預設返回方式</returns>
        protected override bool OnBackButtonPressed()
        {
            // A back press with a popup open closes only the popup and never reaches the page's
            // own back handling below.
            if (PopupNavigation.PopupStack.Count > 0)
            {
                // Not awaited and not animated, so the popup closes without delaying the back press.
                Navigation.PopPopupAsync(false);//關掉popup
                // Returning true marks the press as handled, so the page stays under the popup.
                return true;//Always return false on Xamarin iOS since the Back button does not exist.
            }
            if (VM != null)
            {
                // Marks the page as closed, which is the flag OnAppearing checks before
                // refreshing.
                VM.IsClosePage = true;
            }
            // Otherwise the platform's default back navigation runs.
            return base.OnBackButtonPressed();
        }
        #endregion

        /// <summary>
        /// 以程式建立畫面：車站選單、兩方向的下一班與下下班車(點選開啟停靠站)、更新倒數、各月台時刻表
        /// </summary>
        private void InitializeComponent()
        {
            SetValue(Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.UseSafeAreaProperty, true);

            var titleLabel = new Label
            {
                Text = "列車到站時間",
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
                Padding = new Thickness(20, 10)
            };
            var picker = new Picker
            {
                Title = "車站",
                HorizontalTextAlignment = TextAlignment.Center,
                TextColor = Color.White,
                TitleColor = Color.White
            };
            picker.SetDynamicResource(Picker.FontSizeProperty, "FS-17");
            picker.SetBinding(Picker.ItemsSourceProperty, "SiteCollection");
            picker.ItemDisplayBinding = new Binding("SiteName");
            picker.SetBinding(Picker.SelectedItemProperty, "SelectedSite");
            header.Children.Add(picker);
            content.Children.Add(header);

            var trainGrid = new Grid { Padding = new Thickness(10, 5), ColumnSpacing = 10 };
            trainGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            trainGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            AddDirection(trainGrid, 0, "ToHSRSiteName", "StationTime.ToHSRNextTime", "ToHSRNextCommand", "StationTime.ToHSRSecondTime", "ToHSRSecondCommand");
            AddDirection(trainGrid, 1, "ToBMSSiteName", "StationTime.ToBMSNextTime", "ToBMSNextCommand", "StationTime.ToBMSSecondTime", "ToBMSSecondCommand");
            content.Children.Add(trainGrid);

            var memoLabel = new Label { TextColor = Color.FromHex("#585858"), HorizontalTextAlignment = TextAlignment.Center };
            memoLabel.SetDynamicResource(Label.FontSizeProperty, "FS-14");
            memoLabel.SetBinding(Label.TextProperty, "StationTime.Memo");
            content.Children.Add(memoLabel);

            var countDownLabel = new Label { TextColor = Color.FromHex("#585858"), HorizontalTextAlignment = TextAlignment.Center };
            countDownLabel.SetDynamicResource(Label.FontSizeProperty, "FS-14");
            countDownLabel.SetBinding(Label.TextProperty, new Binding("ReloadCountDown", stringFormat: "{0}秒後更新"));
            content.Children.Add(countDownLabel);
            var progressBar = new ProgressBar { ProgressColor = Color.FromHex("#80CD29"), Margin = new Thickness(10, 0) };
            progressBar.SetBinding(ProgressBar.ProgressProperty, "Progress");
            content.Children.Add(progressBar);

            var captionGrid = new Grid { Margin = new Thickness(10, 5, 10, 0) };
            captionGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            captionGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            captionGrid.Children.Add(new Label { Text = "到站時間", TextColor = Color.FromHex("#585858"), HorizontalTextAlignment = TextAlignment.Center }, 0, 0);
            captionGrid.Children.Add(new Label { Text = "離站時間", TextColor = Color.FromHex("#585858"), HorizontalTextAlignment = TextAlignment.Center }, 1, 0);
            content.Children.Add(captionGrid);

            var scheduleList = new CustmerListView
            {
                Margin = new Thickness(10, 0),
                HasUnevenRows = true,
                BackgroundColor = Color.Transparent,
                SeparatorVisibility = SeparatorVisibility.None,
                SelectionMode = ListViewSelectionMode.None,
                IsGroupingEnabled = true,
                GroupDisplayBinding = new Binding("Key"),
                VerticalOptions = LayoutOptions.FillAndExpand,
                ItemTemplate = CreateArrivalTimeItemTemplate()
            };
            scheduleList.SetBinding(ListView.ItemsSourceProperty, "StationScheduleCollection");
            content.Children.Add(scheduleList);

            Content = content;
        }

        /// <summary>
        /// 一個方向：終點站名，下一班與下下班車(點選開啟停靠站)
        /// </summary>
        private static void AddDirection(Grid grid, int column, string siteNamePath, string nextPath, string nextCommand, string secondPath, string secondCommand)
        {
            var siteNameLabel = new Label { TextColor = Color.FromHex("#004876"), FontAttributes = FontAttributes.Bold, HorizontalTextAlignment = TextAlignment.Center };
            siteNameLabel.SetDynamicResource(Label.FontSizeProperty, "FS-15");
            // The format puts "往" before the bound site name, so "X" is shown as "往X".
            siteNameLabel.SetBinding(Label.TextProperty, new Binding(siteNamePath, stringFormat: "往{0}"));
            // Stacks the direction heading above the next-train and second-train buttons; the
            // column parameter picks the left (0) or right (1) grid column.
            var direction = new StackLayout { Children = { siteNameLabel, CreateTrainButton("下一班", nextPath, nextCommand), CreateTrainButton("下下班", secondPath, secondCommand) } };
            grid.Children.Add(direction, column, 0);
        }

        /// <summary>
        /// Builds a tappable card with a fixed caption and a bound time. For example, the caption
        /// "下一班" with a time of "08:15" shows "下一班 08:15", with only the time green and bold.
        /// </summary>
        private static Frame CreateTrainButton(string caption, string timePath, string command)
        {
            var label = new Label { HorizontalTextAlignment = TextAlignment.Center };
            label.SetDynamicResource(Label.FontSizeProperty, "FS-15");
            var time = new Span { TextColor = Color.FromHex("#80CD29"), FontAttributes = FontAttributes.Bold };
            time.SetBinding(Span.TextProperty, timePath);
            label.FormattedText = new FormattedString { Spans = { new Span { Text = caption + " " }, time } };
            var frame = new Frame { BackgroundColor = Color.White, Padding = new Thickness(5), HasShadow = false, CornerRadius = 5, Content = label };
            var tap = new TapGestureRecognizer();
            // The command path resolves against the inherited BindingContext, so a tap runs the
            // view model command with that name.
            tap.SetBinding(TapGestureRecognizer.CommandProperty, command);
            frame.GestureRecognizers.Add(tap);
            return frame;
        }

        #region == Station Time Template (方法) ==
        /// <summary>
        /// 建立到站時間/離站時間列表的資料範本
        /// </summary>
        /// <returns>列表項目範本</returns>
        private static DataTemplate CreateStationTimeTemplate()
        {
            // Each realised cell gets its own grid holding two equal star columns: the arrival
            // time on the left and the departure time on the right.
            return new DataTemplate(() =>
            {
                var grid = new Grid
                {
                    BackgroundColor = Color.White,
                    Margin = new Thickness(0, 0, 0, 5)
                };
                grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(30) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

                var arrivalTimeLabel = new Label
                {
                    HorizontalTextAlignment = TextAlignment.Center,
                    VerticalTextAlignment = TextAlignment.Center,
                    VerticalOptions = LayoutOptions.Center
                };
                arrivalTimeLabel.SetBinding(Label.TextProperty, "ArrivalTime");
                arrivalTimeLabel.SetDynamicResource(Label.FontSizeProperty, "FS-15");
                grid.Children.Add(arrivalTimeLabel, 0, 0);

                var leaveTimeLabel = new Label
                {
                    HorizontalTextAlignment = TextAlignment.Center,
                    VerticalTextAlignment = TextAlignment.Center,
                    VerticalOptions = LayoutOptions.Center
                };
                leaveTimeLabel.SetBinding(Label.TextProperty, "LeaveTime");
                leaveTimeLabel.SetDynamicResource(Label.FontSizeProperty, "FS-15");
                grid.Children.Add(leaveTimeLabel, 1, 0);

                return new ViewCell { View = grid };
            });
        }
        #endregion

		private static DataTemplate CreateArrivalTimeItemTemplate()
		{
			// The factory is called once for each cell the list creates, so no views are shared
			// between rows.
			return new DataTemplate(CreateArrivalTimeCell);
		}

		/// <summary>
		/// Returns object to match the factory signature that DataTemplate expects. The ViewCell
		/// wraps the grid so the ListView can host it.
		/// </summary>
		private static object CreateArrivalTimeCell()
		{
			var grid = new Grid
			{
				BackgroundColor = Color.White,
				Margin = new Thickness(0d, 0d, 0d, 5d)
			};
			// The row has a fixed height of 30, so every item is the same height even though the
			// list allows uneven rows.
			grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(30d) });
			grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1d, GridUnitType.Star) });
			grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1d, GridUnitType.Star) });

			var arrivalLabel = CreateTimeLabel("ArrivalTime");
			// Row and column are set as attached properties before the label is added; adding
			// without a position would otherwise put it at cell 0,0.
			Grid.SetRow(arrivalLabel, 0);
			Grid.SetColumn(arrivalLabel, 0);
			grid.Children.Add(arrivalLabel);

			var leaveLabel = CreateTimeLabel("LeaveTime");
			Grid.SetRow(leaveLabel, 0);
			Grid.SetColumn(leaveLabel, 1);
			grid.Children.Add(leaveLabel);

			return new ViewCell { View = grid };
		}

		private static Label CreateTimeLabel(string path)
		{
			var label = new Label
			{
				HorizontalTextAlignment = TextAlignment.Center,
				VerticalTextAlignment = TextAlignment.Center,
				VerticalOptions = LayoutOptions.Center
			};
			// The path is relative to each list item, not to the page's view model, because the
			// ListView gives each cell its item as the binding context.
			label.SetBinding(Label.TextProperty, new Binding(path));
			label.SetDynamicResource(Label.FontSizeProperty, "FS-15");
			return label;
		}
    }
}
