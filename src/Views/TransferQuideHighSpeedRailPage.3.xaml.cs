using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;

namespace TorveNex.App.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class TransferQuideHighSpeedRailPage : ContentPage
	{
		/// <summary>
		/// All labels share this key, so changing the resource at runtime resizes every card's text
		/// together.
		/// </summary>
		private const string FontSizeResourceKey = "FS-15";

		/// <summary>
		/// Paired with TimePaths by index: the time in column i+1 sits under the stop in the same
		/// column. Both arrays must stay the same length and order.
		/// </summary>
		private static readonly string[] StopPaths =
		{
			"FirstStop", "SecondStop", "ThirdStop", "FourthStop", "FifthStop", "SixthStop"
		};

		private static readonly string[] TimePaths =
		{
			"FirstTime", "SecondTime", "ThirdTime", "FourthTime", "FifthTime", "SixthTime"
		};

		public TransferQuideHighSpeedRailPage()
		{
			InitializeComponent();
		}

		// Card showing one high-speed rail train with its stops and times.
		private static ViewCell CreateTrainCell()
		{
			var grid = new Grid();
			grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
			grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
			grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
			for (int i = 0; i < StopPaths.Length; i++)
			{
				// Equal star weights split the width left after the Auto column evenly. With six
				// columns at 25 each, every stop gets 25/150, or one sixth.
				grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(25, GridUnitType.Star) });
			}

			var trainNoLabel = new Label { TextColor = Color.White };
			// A dynamic resource, not a fixed size, so the text follows later changes to the
			// resource dictionary.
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
			// The train number goes above the departure time in the Auto-width first column.
			grid.Children.Add(trainNoFrame, 0, 0);

			var departureLabel = new Label { HorizontalOptions = LayoutOptions.Center };
			departureLabel.SetDynamicResource(Label.FontSizeProperty, FontSizeResourceKey);
			departureLabel.SetBinding(Label.TextProperty, "DepartureTime");
			grid.Children.Add(departureLabel, 0, 1);

			for (int i = 0; i < StopPaths.Length; i++)
			{
				// Offset by one because column 0 holds the train number and the departure time.
				grid.Children.Add(CreateStopLabel(StopPaths[i]), i + 1, 0);
			}

			for (int i = 0; i < TimePaths.Length; i++)
			{
				// Row 1 puts each time directly beneath the stop of the same index in row 0.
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
	}
}
