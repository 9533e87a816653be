/*
 * Builds the page from its XAML, binds it to a TransferQuideTrainViewModel made from the given
 * site, and clears both timetable lists' selections each time it appears.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;


namespace TorveNex.App.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TransferQuideTrainPage : ContentPage
    {
        public TransferQuideTrainPage(Models.SiteViewModel site)
		{
            
            InitializeComponent();
            BindingContext = new ViewModels.TransferQuideTrainViewModel(site);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Resetting here means a row picked before leaving the page is not still selected on
            // return.
            PtxTRADailyTimetableGoNorthList.SelectedItem = null;
            PtxTRADailyTimetableGoSouthList.SelectedItem = null;
        }
    }
}
