/*
 * Code-behind for the page showing one site's details. It binds the page to a view model built
 * from the site code and keeps the store list from holding a selection.
 */
using TorveNex.App.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TorveNex.App.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class GuideMapSitePage : ContentPage
    {
        public GuideMapSitePage(string siteCode)
        {
            InitializeComponent();
            BindingContext = new GuideMapSiteViewModel(siteCode);
            // The handler must be attached after InitializeComponent, which creates SiteStoreList.
            SiteStoreList.ItemSelected += CancelSelected;
        }

        void CancelSelected(object sender, SelectedItemChangedEventArgs e)
        {
            ListView storeList = sender as ListView;
            if (storeList != null)
            {
                // Clearing the selection fires ItemSelected again with a null item, which this
                // handler just clears again.
                storeList.SelectedItem = null;
            }
        }
    }
}
