/*
 * Shows a bike view for one site: the constructor creates a BikeViewModel from the site and
 * optional site collection and binds the page to it, and leaving the page sets that view model's
 * IsClosePage flag.
 */
using System.Collections.ObjectModel;
using Xamarin.Forms;
using TorveNex.App.Models;
using TorveNex.App.ViewModels;
using Xamarin.Forms.Xaml;
using TorveNex.App.Renderer;

namespace TorveNex.App.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BikePage : ContentPage
    {
        BikeViewModel vm;

        public BikePage(SiteViewModel site, ObservableCollection<Site> siteCollection = null)
        {
            InitializeComponent();

            vm = new BikeViewModel(site, siteCollection);

            BindingContext = vm;
        }

        protected override void OnDisappearing()
        {
            if (vm != null)
            {
                // Set before base.OnDisappearing runs, so the view model sees the page is closing.
                vm.IsClosePage = true;
            }

            base.OnDisappearing();
        }
    }
}
