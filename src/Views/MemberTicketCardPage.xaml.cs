/*
 * Builds a member's ticket-card screen entirely in code: a title bar with a tappable menu icon, a
 * card picker, the selected card's number, three command buttons, and a table of ride records.
 * Every control binds by property name to a MemberTicketCardViewModel made from the constructor
 * arguments. The constructor must build the views before it assigns the ride list's item template.
 * Each ride row comes from the nested template, whose four star-width columns repeat the header's
 * widths so row cells line up under their headings.
 */
using System;
using System.Collections.Generic;
using TorveNex.App.Models.Member;
using TorveNex.App.ViewModels.Member;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TorveNex.App.Views
{
    public partial class MemberTicketCardPage : ContentPage
    {
        /// <summary>
        /// Created inside InitializeComponent, so it stays null until that method has run.
        /// </summary>
        private Renderer.CustmerListView MemberRidePathList;

        /// <summary>
        /// 我的票卡：選取的票卡(依內碼或外碼)與其本月搭乘紀錄
        /// </summary>
        public MemberTicketCardPage(string phoneNbr, List<MemberCard> memberCards, string selectedCardNumber)
        {
            // Must run first: it creates MemberRidePathList, and the template assignment below
            // would throw on a null list otherwise.
            InitializeComponent();
            BindingContext = new MemberTicketCardViewModel(phoneNbr, memberCards, selectedCardNumber);
            // The factory runs once per cell the list creates, so no two rows share a view
            // instance.
            MemberRidePathList.ItemTemplate = new DataTemplate(() => new RideRecordItemTemplate().LoadDataTemplate());
        }

        /// <summary>
        /// 建立畫面：標題列、票卡選擇、功能按鈕、搭乘紀錄表頭與清單
        /// </summary>
        private void InitializeComponent()
        {
            Title = "我的票卡";
            Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.SetUseSafeArea(this, true);

            var titleView = new FlexLayout { AlignItems = FlexAlignItems.Center };
            var titleLabel = new Label { Text = "我的票卡", TextColor = Color.FromHex("#004876"), HorizontalTextAlignment = TextAlignment.Center };
            titleLabel.SetDynamicResource(Label.FontSizeProperty, "FS-16");
            FlexLayout.SetGrow(titleLabel, 1);
            titleView.Children.Add(titleLabel);
            var menuBars = new StackLayout();
            for (int i = 0; i < 3; i++)
            {
                menuBars.Children.Add(new BoxView { HeightRequest = 2, WidthRequest = 25, BackgroundColor = Color.FromHex("#309CDB") });
            }
            var menu = new Frame { Padding = new Thickness(15, 0), HasShadow = false, BackgroundColor = Color.Transparent, Content = menuBars };
            var openMenu = new TapGestureRecognizer();
            openMenu.SetBinding(TapGestureRecognizer.CommandProperty, "OpenMenuCommand");
            menu.GestureRecognizers.Add(openMenu);
            titleView.Children.Add(menu);
            NavigationPage.SetTitleView(this, titleView);

            var cardPicker = new Picker { Title = "選擇票卡", BackgroundColor = Color.White, HorizontalTextAlignment = TextAlignment.Center, ItemDisplayBinding = new Binding("CardName") };
            cardPicker.SetDynamicResource(Picker.FontSizeProperty, "FS-15");
            cardPicker.SetBinding(Picker.ItemsSourceProperty, "MemberCardCollection");
            cardPicker.SetBinding(Picker.SelectedItemProperty, "SelectedMemberCard");

            var cardNumberLabel = new Label { TextColor = Color.White, HorizontalTextAlignment = TextAlignment.Center };
            cardNumberLabel.SetBinding(Label.TextProperty, "SelectedMemberCard.CardNvm");

            var buttons = new StackLayout { Orientation = StackOrientation.Horizontal, HorizontalOptions = LayoutOptions.Center };
            foreach (var (text, command) in new[] { ("新增票卡", "AddCardCommand"), ("搭乘紀錄", "HistoryCommand"), ("編輯票卡", "EditCommand") })
            {
                var button = new Button { Text = text, TextColor = Color.FromHex("#309CDB"), BackgroundColor = Color.White, CornerRadius = 20 };
                button.SetBinding(Button.CommandProperty, command);
                buttons.Children.Add(button);
            }

            var header = new Grid { Margin = new Thickness(0, 10, 0, 5) };
            foreach (var (text, width) in new[] { ("日期", 2d), ("起訖車站", 3.5d), ("金額", 1d), ("減碳量", 1.3d) })
            {
                header.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(width, GridUnitType.Star) });
                var headerLabel = new Label { Text = text, FontAttributes = FontAttributes.Bold, BackgroundColor = Color.FromHex("#FECD71"), HorizontalTextAlignment = TextAlignment.Center, Padding = new Thickness(0, 5) };
                headerLabel.SetDynamicResource(Label.FontSizeProperty, "FS-15");
                header.Children.Add(headerLabel, header.ColumnDefinitions.Count - 1, 0);
            }

            MemberRidePathList = new Renderer.CustmerListView
            {
                HasUnevenRows = true,
                BackgroundColor = Color.Transparent,
                SeparatorVisibility = SeparatorVisibility.None,
                SelectionMode = ListViewSelectionMode.None,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            MemberRidePathList.SetBinding(ListView.ItemsSourceProperty, "MemberRidePathCollection");

            Content = new StackLayout
            {
                Spacing = 0,
                Children =
                {
                    new StackLayout { BackgroundColor = Color.FromHex("#309CDB"), Padding = new Thickness(10), Children = { cardPicker, cardNumberLabel, buttons } },
                    new StackLayout { BackgroundColor = Color.FromHex("#EDEBE9"), Padding = new Thickness(10), Spacing = 0, VerticalOptions = LayoutOptions.FillAndExpand, Children = { header, MemberRidePathList } }
                }
            };
        }

        private sealed partial class RideRecordItemTemplate
        {
            /// <summary>
            /// Returns a ViewCell typed as object. Its widths of 2, 3.5, 1 and 1.3 stars add up to
            /// 7.8, so the date column takes about 2/7.8, or roughly 26% of the row, exactly as in
            /// the header.
            /// </summary>
            internal object LoadDataTemplate()
            {
                var cell = new ViewCell();

                // The 5-unit bottom margin shows the grey background between rows, which stands in
                // for the hidden separators.
                var grid = new Grid
                {
                    BackgroundColor = Color.White,
                    Margin = new Thickness(0, 0, 0, 5)
                };
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(2, GridUnitType.Star) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(3.5, GridUnitType.Star) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1.3, GridUnitType.Star) });

                var rideTimeLabel = new Label();
                Grid.SetRow(rideTimeLabel, 0);
                Grid.SetColumn(rideTimeLabel, 0);
                rideTimeLabel.SetDynamicResource(Label.FontSizeProperty, "FS-15");
                // The format keeps only the date part, so two rides on the same day show the same
                // text.
                rideTimeLabel.SetBinding(Label.TextProperty, new Binding("RideTime", stringFormat: "{0:yyyy/MM/dd}"));
                rideTimeLabel.HorizontalTextAlignment = TextAlignment.Center;
                grid.Children.Add(rideTimeLabel);

                var routeLabel = new Label();
                Grid.SetRow(routeLabel, 0);
                Grid.SetColumn(routeLabel, 1);
                routeLabel.HorizontalTextAlignment = TextAlignment.Center;

                // The start name, a fixed " 至 " and the end name are joined in one label, so a
                // long route wraps as a single text inside its column.
                var route = new FormattedString();

                var startSpan = new Span();
                startSpan.SetDynamicResource(Span.FontSizeProperty, "FS-15");
                startSpan.SetBinding(Span.TextProperty, new Binding("RideStartSiteName"));
                route.Spans.Add(startSpan);

                var separatorSpan = new Span();
                separatorSpan.SetDynamicResource(Span.FontSizeProperty, "FS-15");
                separatorSpan.Text = " 至 ";
                route.Spans.Add(separatorSpan);

                var endSpan = new Span();
                endSpan.SetDynamicResource(Span.FontSizeProperty, "FS-15");
                endSpan.SetBinding(Span.TextProperty, new Binding("RideEndSiteName"));
                route.Spans.Add(endSpan);

                routeLabel.FormattedText = route;
                grid.Children.Add(routeLabel);

                var rideCostLabel = new Label();
                Grid.SetRow(rideCostLabel, 0);
                Grid.SetColumn(rideCostLabel, 2);
                rideCostLabel.SetDynamicResource(Label.FontSizeProperty, "FS-15");
                rideCostLabel.HorizontalTextAlignment = TextAlignment.Center;
                // Bound with no string format, so the value's default text form is shown.
                rideCostLabel.SetBinding(Label.TextProperty, new Binding("RideCost"));
                grid.Children.Add(rideCostLabel);

                var carbonReductionLabel = new Label();
                Grid.SetRow(carbonReductionLabel, 0);
                Grid.SetColumn(carbonReductionLabel, 3);
                carbonReductionLabel.SetDynamicResource(Label.FontSizeProperty, "FS-15");
                carbonReductionLabel.HorizontalTextAlignment = TextAlignment.Center;
                carbonReductionLabel.SetBinding(Label.TextProperty, new Binding("CarbonReduction"));
                grid.Children.Add(carbonReductionLabel);

                cell.View = grid;
                return cell;
            }
        }
    }
}
