/*
 * Code-behind for a Xamarin.Forms page that loads its compiled XAML layout and binds it to a new
 * view model created from the given site.
 */
using TorveNex.App.Models;
using TorveNex.App.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TorveNex.App.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TransferQuideBusPage : ContentPage
    {
        public TransferQuideBusPage(SiteViewModel site)
        {
            InitializeComponent();
            BindingContext = new TransferQuideBusViewModel(site);
        }
    }
}
