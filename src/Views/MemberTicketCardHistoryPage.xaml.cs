/*
 * Builds a member's ticket-card history page from a card list and a selected card. The constructor
 * sets the view model first, then replaces the ride and refund list templates with ones made in
 * code. The ride template lays out each row as date, route and cost. The two tap handlers show
 * fixed explanatory alerts.
 */
using System;
using System.Collections.Generic;
using Rg.Plugins.Popup.Services;
using TorveNex.App.Models.Member;
using TorveNex.App.ViewModels.Member;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;

namespace TorveNex.App.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MemberTicketCardHistoryPage : ContentPage
    {
        public MemberTicketCardHistoryPage(List<MemberCard> memberCards, MemberCard memberCard)
        {
            InitializeComponent();
            // Set before the templates are assigned. Rows bind to their own items, so the
            // templates' binding paths refer to item properties, not to the view model.
            BindingContext = new MemberTicketCardHistoryViewModel(memberCards, memberCard);
            // XAML 的兩個列範本只重複表頭，改用程式建立的列範本
            MemberRidePathList.ItemTemplate = CreateRideRecordTemplate();
            // The factory runs once per row, making a new RefundItemTemplate each time and using
            // what LoadDataTemplate returns for that row.
            MemberRefunList.ItemTemplate = new DataTemplate(() => new RefundItemTemplate().LoadDataTemplate());
        }

        private async void TapGestureRecognizer_ShowCo2Alert(object sender, EventArgs e)
        {
            // The alert is shown on the application's main page, not on this page. The handler is
            // async void because event handlers must return void.
            await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("減碳量", "減碳量為搭乘捷運取代自行開車所減少的二氧化碳排放量(KgCO2e)，依每趟搭乘里程計算。", "關閉");
        }

        private async void TapGestureRecognizer_ShowAlert(object sender, EventArgs e)
        {
            await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("搭乘紀錄", "搭乘紀錄非即時資料，約於搭乘後1至3日更新。", "關閉");
        }

        private DataTemplate CreateRideRecordTemplate()
        {
            // The lambda runs once per created row, so each row gets its own grid, labels and
            // bindings.
            return new DataTemplate(() =>
            {
                var grid = new Grid
                {
                    BackgroundColor = Color.White,
                    Margin = new Thickness(0, 0, 0, 5)
                };
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                // Star widths split the row 2 : 3.5 : 1 of 6.5 units, which gives the date about
                // 31%, the route about 54% and the cost about 15%.
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(2, GridUnitType.Star) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(3.5, GridUnitType.Star) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

                var rideTimeLabel = new Label();
                // A dynamic resource lets the font size follow the "FS-15" resource if it changes
                // at runtime.
                rideTimeLabel.SetDynamicResource(Label.FontSizeProperty, "FS-15");
                // The format shows only the date part of RideTime, so the time of day is dropped.
                rideTimeLabel.SetBinding(Label.TextProperty, new Binding("RideTime", stringFormat: "{0:yyyy/MM/dd}"));
                rideTimeLabel.HorizontalTextAlignment = TextAlignment.Center;
                grid.Children.Add(rideTimeLabel, 0, 0);

                var routeLabel = new Label { HorizontalTextAlignment = TextAlignment.Center };
                // Start, separator and end sit in one label, so they wrap and center as one line
                // of text.
                var route = new FormattedString();

                var startSpan = new Span { FontAttributes = FontAttributes.Bold };
                startSpan.SetDynamicResource(Span.FontSizeProperty, "FS-15");
                startSpan.SetBinding(Span.TextProperty, new Binding("RideStartSiteName"));
                route.Spans.Add(startSpan);

                var toSpan = new Span { FontAttributes = FontAttributes.Bold };
                toSpan.SetDynamicResource(Span.FontSizeProperty, "FS-15");
                toSpan.Text = " 至 ";
                route.Spans.Add(toSpan);

                var endSpan = new Span { FontAttributes = FontAttributes.Bold };
                endSpan.SetDynamicResource(Span.FontSizeProperty, "FS-15");
                endSpan.SetBinding(Span.TextProperty, new Binding("RideEndSiteName"));
                route.Spans.Add(endSpan);

                routeLabel.FormattedText = route;
                grid.Children.Add(routeLabel, 1, 0);

                var costLabel = new Label();
                costLabel.SetDynamicResource(Label.FontSizeProperty, "FS-15");
                costLabel.HorizontalTextAlignment = TextAlignment.Center;
                // No format is given, so the cost appears as its default text.
                costLabel.SetBinding(Label.TextProperty, new Binding("RideCost"));
                costLabel.FontAttributes = FontAttributes.Bold;
                grid.Children.Add(costLabel, 2, 0);

                return new ViewCell { View = grid };
            });
        }
    }
}
