/*
 * Displays one daily timetable entry by wrapping it in a view model that serves as the page's
 * binding context.
 */
using TorveNex.App.Models;
using TorveNex.App.Services;
using TorveNex.App.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TorveNex.App.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TransferQuideTrainStopPage : ContentPage
    {
        public TransferQuideTrainStopPage(PtxTRADailyTimetable trainNo)
        {
            // Builds the XAML controls first, so their bindings exist before the binding context
            // is assigned.
            InitializeComponent();
            BindingContext = new TransferQuideTrainStopModel(trainNo);
        }
    }
}
