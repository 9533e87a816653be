/*
 * Builds a view model from the given site, binds the page to it, and sets the view model's close
 * flag whenever the page leaves the screen.
 */
using TorveNex.App.Models;
using TorveNex.App.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TorveNex.App.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TransferQuideBikePage : ContentPage
    {
        TransferQuideBikeViewModel vm;
        public TransferQuideBikePage(SiteViewModel site)
        {
            InitializeComponent();
            vm = new TransferQuideBikeViewModel(site);
            this.BindingContext = vm;
        }

        protected override void OnDisappearing()
        {
            if (vm != null)
            {
                // The flag is set before the base handler runs.
                vm.IsClosePage = true;
            }
            base.OnDisappearing();
        }
    }
}
