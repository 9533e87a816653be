/*
 * Builds a TransferGuideBusViewModel from the given site and optional site collection, binds the
 * page to it, and sets the view model's IsClosePage flag when the page leaves the screen.
 */
using TorveNex.App.ViewModels;
using System.Collections.ObjectModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using TorveNex.App.Models;

namespace TorveNex.App.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TransferGuideBusPage : ContentPage
    {
        TransferGuideBusViewModel vm;
        public TransferGuideBusPage(SiteViewModel site, ObservableCollection<Site> siteCollection = null)
        {
            InitializeComponent();
            // siteCollection defaults to null and is passed to the view model unchanged.
            vm = new TransferGuideBusViewModel(site, siteCollection);
            BindingContext = vm;
        }

        protected override void OnDisappearing()
        {
            if (vm != null)
            {
                // Set before base.OnDisappearing runs.
                vm.IsClosePage = true;
            }
            base.OnDisappearing();
        }
    }
}
