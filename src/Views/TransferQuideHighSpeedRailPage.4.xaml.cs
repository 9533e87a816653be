using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TorveNex.App.Views
{
    public partial class TransferQuideHighSpeedRailPage : ContentPage
    {
        private const string FontSizeResourceKey = "FS-15";

        /// <summary>
        /// Order matters: entry i binds the stop label in grid column i + 1, so the six stop names
        /// run left to right in list order.
        /// </summary>
        private static readonly string[] StopPaths =
        {
            "FirstStop", "SecondStop", "ThirdStop", "FourthStop", "FifthStop", "SixthStop"
        };

        /// <summary>
        /// Must stay the same length as StopPaths; entry i puts its time directly under the stop of
        /// the same index.
        /// </summary>
        private static readonly string[] TimePaths =
        {
            "FirstTime", "SecondTime", "ThirdTime", "FourthTime", "FifthTime", "SixthTime"
        };

        // Builds one row of the train list: train number, departure time and six stops with their times.
        private static ViewCell CreateTrainScheduleCell()
        {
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
            // Column 0 is sized to its content and holds the train number and departure time; one
            // star column is added per stop.
            for (int i = 0; i < StopPaths.Length; i++)
            {
                // Each stop column gets an equal share of the width left after column 0; the star
                // weight of 25 only counts relative to the other star columns.
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(25, GridUnitType.Star) });
            }

            var trainNoLabel = new Label { TextColor = Color.White };
            // A dynamic resource rather than a fixed size, so the label follows the value of
            // "FS-15" if the resource changes at run time.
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
    }
}
