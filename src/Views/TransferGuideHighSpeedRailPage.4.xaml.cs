using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using FFImageLoading.Forms;
using Xamarin.Essentials;
using RestSharp;
using Newtonsoft.Json;
using Rg.Plugins.Popup.Extensions;

namespace TorveNex.App.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TransferGuideHighSpeedRailPage : ContentPage
    {
        /// <summary>
        /// Page content is defined in the companion XAML, compiled at build time; the constructor
        /// only builds that layout.
        /// </summary>
        public TransferGuideHighSpeedRailPage()
        {
            // Loads the compiled XAML and creates its named elements; touching those elements
            // before this call finds them null.
            InitializeComponent();
        }
    }
}
