using Newtonsoft.Json;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;
using Xamarin.Forms.Shapes;
using Xam.TabView;
using Rg.Plugins.Popup.Extensions;

using TorveNex.App.ViewModels;
using TorveNex.App.Models;
using TorveNex.App.Renderer;

namespace TorveNex.App.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TransferQuideHighSpeedRailPage : ContentPage
    {
        public TransferQuideHighSpeedRailPage(SiteViewModel site)
        {
            // This must run first so that the named XAML elements exist before anything reads
            // them.
            InitializeComponent();

            // The page builds its own view model from the given station, so every binding in the
            // XAML resolves against TransferQuideHighSpeedRailModel.
            BindingContext = new TransferQuideHighSpeedRailModel(site);
        }
    }
}
