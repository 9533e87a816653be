using System;
using System.Collections.Generic;
using TorveNex.App.Models.Member;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TorveNex.App.Views
{
    public partial class MemberTicketCardPage : ContentPage
    {
        /// <summary>
        /// 我的票卡(票卡清單與搭乘紀錄由票卡功能補上)
        /// </summary>
        public MemberTicketCardPage(string phoneNbr, List<MemberCard> memberCards, string selectedCardNumber)
        {
            Title = "我的票卡";
        }

        private sealed partial class ap
        {
            /// <summary>
            /// Builds one list row per item; every binding path resolves against the row's binding
            /// context, so the item type must expose RideTime, RideStartSiteName, RideEndSiteName,
            /// RideCost and CarbonReduction.
            /// </summary>
            internal object LoadDataTemplate()
            {
                var cell = new ViewCell();

                var grid = new Grid
                {
                    BackgroundColor = new Color(1d, 1d, 1d, 1d),
                    Margin = new Thickness(0, 0, 0, 5)
                };
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(2, GridUnitType.Star) });
                // Star widths share the row as 2 : 3.5 : 1 : 1.3, out of 7.8 in all; on a
                // 390-unit-wide row the route column gets 175 units and the fare column 50.
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(3.5, GridUnitType.Star) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1.3, GridUnitType.Star) });

                var rideTimeLabel = new Label();
                Grid.SetRow(rideTimeLabel, 0);
                Grid.SetColumn(rideTimeLabel, 0);
                // A dynamic resource follows changes to "FS-15" at runtime; if the key is missing,
                // the label keeps its default size.
                rideTimeLabel.SetDynamicResource(Label.FontSizeProperty, "FS-15");
                rideTimeLabel.SetBinding(Label.TextProperty, new Binding("RideTime", stringFormat: "{0:yyyy/MM/dd}"));
                rideTimeLabel.HorizontalTextAlignment = TextAlignment.Center;
                grid.Children.Add(rideTimeLabel);

                var routeLabel = new Label();
                Grid.SetRow(routeLabel, 0);
                Grid.SetColumn(routeLabel, 1);
                routeLabel.HorizontalTextAlignment = TextAlignment.Center;

                // The spans share one label so both station names and the separator wrap and
                // centre as a single line of text.
                var route = new FormattedString();

                var startSpan = new Span();
                startSpan.SetDynamicResource(Span.FontSizeProperty, "FS-15");
                startSpan.SetBinding(Span.TextProperty, new Binding("RideStartSiteName"));
                route.Spans.Add(startSpan);

                var separatorSpan = new Span();
                separatorSpan.SetDynamicResource(Span.FontSizeProperty, "FS-15");
                // Fixed separator text between the two bound station names; the spaces keep it
                // apart from them.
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
