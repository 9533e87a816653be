/*
 * Code-behind for a train transfer page: the constructor builds a TransferGuideTrainViewModel from
 * the site and optional site collection and binds it, each appearance clears both timetable list
 * selections, and disappearing sets IsClosePage on that view model.
 */
using System.Collections.ObjectModel;
using System.Runtime.CompilerServices;
using TorveNex.App.Models;
using TorveNex.App.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TorveNex.App.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TransferGuideTrainPage : ContentPage
    {
        TransferGuideTrainViewModel vm;
        public TransferGuideTrainPage(SiteViewModel site, ObservableCollection<Site> siteCollection = null) 
        {
            InitializeComponent();

            vm = new TransferGuideTrainViewModel(site, siteCollection);
            this.BindingContext = vm;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Resetting both selections on every appearance means no timetable row stays selected
            // when the user returns to this page.
            PtxTRADailyTimetableGoNorthList.SelectedItem = null;
            PtxTRADailyTimetableGoSouthList.SelectedItem = null;
        }

        protected override void OnDisappearing()
        {
            if (vm != null)
            {
                // The flag is raised before the base handler runs.
                vm.IsClosePage = true;
            }
            base.OnDisappearing();
        }
    }
}
