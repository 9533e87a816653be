/*
 * Creates a TransferGuideParkingViewModel from the given site and optional collection, makes it
 * the page's binding context, and sets IsClosePage on it when the page leaves the screen.
 */
using System.Collections.ObjectModel;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using TorveNex.App.Models;
using TorveNex.App.ViewModels;

namespace TorveNex.App.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TransferGuideParkingPage : ContentPage
    {
        TransferGuideParkingViewModel vm;

        /// <summary>
        /// siteCollection defaults to null and is handed to the view model as given.
        /// </summary>
        public TransferGuideParkingPage(SiteViewModel site ,ObservableCollection<Site> siteCollection = null)
        {
            this.InitializeComponent();
            vm = new TransferGuideParkingViewModel(site, siteCollection);
            BindingContext = vm;
        }
        protected override void OnDisappearing()
        {
            if (vm != null)
            {
                // Tells the view model the page has left the screen.
                vm.IsClosePage = true;
            }
            base.OnDisappearing();
        }
    }
}
