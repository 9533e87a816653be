using TorveNex.App.Models;
using TorveNex.App.ViewModels;
using System.Collections.ObjectModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TorveNex.App.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TransferGuideHighSpeedRailPage : ContentPage
    {
        TransferGuideHighSpeedRailViewModel vm;

        public TransferGuideHighSpeedRailPage(SiteViewModel site, ObservableCollection<Site> siteCollection = null)
        {
            InitializeComponent();
            // Null leaves the view model to handle a missing station list.
            vm = new TransferGuideHighSpeedRailViewModel(site, siteCollection);
            BindingContext = vm;
        }

        protected override void OnDisappearing()
        {
            if (vm != null)
            {
                // Flags the view model before the base call so it sees the page as closed whenever
                // the page leaves the screen, including when a tab or page is covered rather than
                // popped.
                vm.IsClosePage = true;
            }
            base.OnDisappearing();
        }
    }
}
