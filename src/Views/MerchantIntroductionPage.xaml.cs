/*
 * Shows a station store's introduction by binding the page to a view model built from the given
 * store.
 */
using TorveNex.App.Models;
using TorveNex.App.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TorveNex.App.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MerchantIntroductionPage : ContentPage
    {
        public MerchantIntroductionPage(SiteStore siteStore)
        {
            InitializeComponent();
            BindingContext = new MerchantIntroductionViewModel(siteStore);
        }
    }
}
