/*
 * Code-behind for a Xamarin.Forms page that loads its XAML layout, binds a new station network
 * view model, and clears the list selection whenever it reappears.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using TorveNex.App.ViewModels;
using TorveNex.App.Models;

namespace TorveNex.App.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class StationNetworkPage : ContentPage
    {
        public StationNetworkPage()
        {
            InitializeComponent();

            BindingContext = new StationNetworkViewModel();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Resetting the selection each time the page shows lets the previously chosen row be
            // picked again as a new selection.
            SiteList.SelectedItem = null;
        }
    }
}
