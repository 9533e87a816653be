using TorveNex.App.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TorveNex.App.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TransferGuideHighSpeedRailPage : ContentPage
    {
        public TransferGuideHighSpeedRailPage()
        {
            InitializeComponent();
        }
        #region 離開
        protected override void OnDisappearing()
        {
            base.OnDisappearing();
        }
        #endregion 離開

        #region 列車時刻樣板
        private static readonly Color StopTextColor = Color.FromHex("#585858");

        /// <summary>
        /// Builds one list entry: column 0 holds the train number over its departure time, and
        /// columns 1 to 6 each hold a stop name over the time the train reaches it. Nothing here
        /// hides a column whose bindings are empty, so a train with fewer stops still takes all
        /// seven columns.
        /// </summary>
        private static ViewCell CreateTrainScheduleCell()
        {
            var grid = new Grid();
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            // Seven star columns, one for the train plus six stops; the stop helpers use columns 1
            // to 6, so adding a stop means adding a column here too.
            for (int column = 0; column < 7; column++)
            {
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            }

            var trainNoLabel = new Label { TextColor = Color.White };
            // A dynamic resource follows later changes to the "FS-14" entry, so the font size can
            // change without rebuilding the cell.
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

            // Each stop name sits in row 0 above its time in row 1 of the same column, so the
            // column numbers and the paired paths such as "FirstStop" and "FirstTime" must move
            // together.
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

            var cardFrame = new Frame
            {
                CornerRadius = 5,
                BackgroundColor = Color.White,
                Padding = new Thickness(2),
                HasShadow = false,
                Margin = new Thickness(0, 0, 0, 5),
                Content = grid
            };

            // The horizontal scroll lets the seven columns go wider than the screen instead of
            // being squeezed.
            var scrollView = new ScrollView
            {
                Orientation = ScrollOrientation.Horizontal,
                Content = cardFrame
            };

            return new ViewCell { View = scrollView };
        }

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
    }
}
