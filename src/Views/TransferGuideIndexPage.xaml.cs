/*
 * Code-behind for a Xamarin.Forms page that loads its compiled XAML, then binds it to a view model
 * built from a site and an optional site list.
 */
using System.Collections.ObjectModel;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using TorveNex.App.Models;
using TorveNex.App.ViewModels;

namespace TorveNex.App.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TransferGuidIndexPage : ContentPage
    {
        public TransferGuidIndexPage(SiteViewModel site, ObservableCollection<Site> siteCollection = null)
        {
            InitializeComponent();
            // siteCollection is null when the caller omits it, and is passed on as given.
            BindingContext = new TransferGuideIndexViewModel(site, siteCollection);
        }
    }
}
