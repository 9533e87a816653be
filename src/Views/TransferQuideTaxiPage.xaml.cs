/*
 * Shows a page whose bindings come from a view model built from the passed site, and clears the
 * list's selection whenever the page appears.
 */
using TorveNex.App.Models;
using TorveNex.App.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TorveNex.App.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TransferQuideTaxiPage : ContentPage
    {
        public TransferQuideTaxiPage(SiteViewModel site)
        {
            InitializeComponent();

            BindingContext = new TransferQuideTaxiViewModel(site);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Resetting the selection each time lets the previously chosen row be selected again
            // after returning to this page.
            TaxiList.SelectedItem = null;
        }
    }
}
