using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using TorveNex.App.Models;
using TorveNex.App.ViewModels;
using Xam.TabView;

namespace TorveNex.App.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class StationNetworkDetailPage : ContentPage
    {
        public StationNetworkDetailPage(SiteViewModel site)
        {
            InitializeComponent();

            BindingContext = new StationNetworkDetailViewModel(site);

            Tabcomponent.TabClicked += ChangeTabPage;


        }
        /// <summary>
        /// Loads happen on tab click, not in the constructor; index 1 loads site info and 3 loads
        /// shops. Other tabs load nothing here.
        /// </summary>
        private void ChangeTabPage(object sender, OnTabClickedEventArgs args)
        {
            // The as cast yields null if BindingContext was replaced by another type, so no load
            // runs then.
            var viewModel = BindingContext as StationNetworkDetailViewModel;

            if (viewModel != null)
            {
                if (args.SelectedIndex == 1)
                {
                    viewModel.LoadSiteInfo();
                }
                else if (args.SelectedIndex == 3)
                {
                    viewModel.LoadShopInfo();
                }
            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Clearing selections lets tapping the same item again raise a selection change after
            // returning to the page.
            SiteStoreList.SelectedItem = null;
            FareTimeList.SelectedItem = null;
            SetListViewHeightBasedOnChildren(SiteFunctionList);
        }
        private void SetListViewHeightBasedOnChildren(ListView listView)
        {
        }
    }
}
