/*
 * Builds a compiled-XAML page whose binding context is a TransferQuideBusSiteViewModel made from a
 * site, with or without a bus stop.
 */
using TorveNex.App.Models;
using TorveNex.App.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TorveNex.App.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TransferQuideBusSitePage
    {
        public TransferQuideBusSitePage(SiteViewModel site, PtxBusStopOfRouteStop stop)
        {
            InitializeComponent();
            // Set after InitializeComponent, so the controls built from XAML inherit this context.
            this.BindingContext = new TransferQuideBusSiteViewModel(site,stop);
        }
        
        public TransferQuideBusSitePage(SiteViewModel site)
        {
            InitializeComponent();
            // Without a stop, the view model's one-argument constructor decides what is shown.
            this.BindingContext = new TransferQuideBusSiteViewModel(site);
        }
    }
}
