/*
 * Builds, in code, the row shown for one refund record: a white grid with one 30-unit row and five
 * equal columns, each holding a centred label bound to a property of the row's binding context.
 * LoadDataTemplate creates the grid and its five cells and wraps the grid in a ViewCell.
 * CreateCellLabel gives every cell the same alignment, font resource and row, and places it in the
 * column it is given.
 */
using System;
using TorveNex.App.ViewModels;
using Xamarin.Forms;

namespace TorveNex.App.Views
{
    public partial class MemberTicketCardHistoryPage : ContentPage
    {
        private sealed partial class RefundItemTemplate
        {
            internal object LoadDataTemplate()
            {
                // The 5-unit bottom margin leaves a gap under each row, so consecutive rows stay
                // visually separate.
                Grid grid = new Grid
                {
                    BackgroundColor = Color.White,
                    Margin = new Thickness(0, 0, 0, 5)
                };
                grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(30) });
                // The five star-width columns split the width equally, one for each cell created
                // below, at column indices 0 to 4.
                for (int column = 0; column < 5; column++)
                {
                    grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                }

                Label periodLabel = CreateCellLabel(0);
                // Shows Year, a slash, then Month in one label; each span has its own binding, so
                // either part updates on its own.
                FormattedString period = new FormattedString();
                Span yearSpan = new Span();
                yearSpan.SetBinding(Span.TextProperty, "Year");
                period.Spans.Add(yearSpan);
                period.Spans.Add(new Span { Text = "/" });
                Span monthSpan = new Span();
                monthSpan.SetBinding(Span.TextProperty, "Month");
                period.Spans.Add(monthSpan);
                periodLabel.FormattedText = period;
                grid.Children.Add(periodLabel);

                Label rideLabel = CreateCellLabel(1);
                rideLabel.SetBinding(Label.TextProperty, "AccumRide");
                grid.Children.Add(rideLabel);

                Label rideCostLabel = CreateCellLabel(2);
                rideCostLabel.SetBinding(Label.TextProperty, "AccumRideCost");
                grid.Children.Add(rideCostLabel);

                Label refundLabel = CreateCellLabel(3);
                refundLabel.SetBinding(Label.TextProperty, "ExpectedRefun");
                grid.Children.Add(refundLabel);

                Label receiveDateLabel = CreateCellLabel(4);
                receiveDateLabel.SetBinding(Label.TextProperty, "ReceiveDate");
                grid.Children.Add(receiveDateLabel);

                // Wrapping the grid in a ViewCell makes the result usable as a list cell, even
                // though the method returns it as object.
                return new ViewCell { View = grid };
            }

            private static Label CreateCellLabel(int column)
            {
                Label label = new Label
                {
                    HorizontalTextAlignment = TextAlignment.Center,
                    Padding = new Thickness(0),
                    VerticalTextAlignment = TextAlignment.Center,
                    VerticalOptions = LayoutOptions.Center
                };
                // Every label goes in row 0, which is the grid's only row.
                Grid.SetRow(label, 0);
                Grid.SetColumn(label, column);
                // A dynamic resource is used, so the font size comes from whatever "FS-15"
                // resolves to and follows it if that resource is replaced.
                label.SetDynamicResource(Label.FontSizeProperty, "FS-15");
                return label;
            }
        }
    }
}
