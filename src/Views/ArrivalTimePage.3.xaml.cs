using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using TorveNex.App.Services;
using TorveNex.App.Models;
using Rg.Plugins.Popup.Services;
using TorveNex.App.ViewModels;

namespace TorveNex.App.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ArrivalTimePage : ContentPage
    {
		private static DataTemplate CreateArrivalTimeItemTemplate()
		{
			// DataTemplate takes the factory rather than one built cell, so each row the list
			// realises gets its own fresh grid and labels.
			return new DataTemplate(CreateArrivalTimeCell);
		}

		private static object CreateArrivalTimeCell()
		{
			var grid = new Grid
			{
				BackgroundColor = new Color(1d, 1d, 1d, 1d),
				Margin = new Thickness(0d, 0d, 0d, 5d)
			};
			// Fixed 30-unit row height; the bottom margin of 5 leaves a gap between white rows.
			grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(30d) });
			// Two equal star columns split the row width in half, arrival left, departure right.
			grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1d, GridUnitType.Star) });
			grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1d, GridUnitType.Star) });

			var arrivalLabel = CreateTimeLabel("ArrivalTime");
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
			label.SetBinding(Label.TextProperty, new Binding(path));
			// A dynamic resource, not a fixed size: the text follows the shared "FS-15" style
			// entry and updates if that entry is replaced at runtime.
			label.SetDynamicResource(Label.FontSizeProperty, "FS-15");
			return label;
		}
	}
}
