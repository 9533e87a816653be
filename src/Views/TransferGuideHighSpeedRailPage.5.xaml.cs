using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using static TorveNex.App.Common.AppConfig;

namespace TorveNex.App.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TransferGuideHighSpeedRailPage : ContentPage
    {
        /// <summary>
        /// Binding paths for the stop names, in column order; index i lands in column i + 1, and
        /// its length must match TimePaths.
        /// </summary>
        private static readonly string[] StopPaths =
        {
            "FirstStop", "SecondStop", "ThirdStop", "FourthStop", "FifthStop", "SixthStop"
        };

        /// <summary>
        /// Binding paths for arrival times, paired by index with StopPaths so each time sits under
        /// its stop.
        /// </summary>
        private static readonly string[] TimePaths =
        {
            "FirstTime", "SecondTime", "ThirdTime", "FourthTime", "FifthTime", "SixthTime"
        };

        public TransferGuideHighSpeedRailPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Builds one row template: stop names on row 0, arrival times on row 1, wrapped in a card
        /// inside a sideways ScrollView so six stops fit on narrow screens.
        /// </summary>
        private static ViewCell CreateTrainTimeCell()
        {
            var grid = new Grid();
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            // Seven equal star columns: column 0 holds the train number and departure time,
            // columns 1 to 6 hold one stop each, so the count must stay one more than
            // StopPaths.Length.
            for (int column = 0; column < 7; column++)
            {
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            }

            var trainNoLabel = new Label { TextColor = Color.White };
            // Font sizes come from dynamic resources, so changing "FS-14" or "FS-15" in resources
            // restyles every row without rebuilding cells.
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
    }
}
