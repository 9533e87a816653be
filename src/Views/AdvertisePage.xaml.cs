/*
 * Shows a popup whose XAML bindings resolve against an AdvertiseViewModel built from the event
 * passed in.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Rg.Plugins.Popup.Pages;

using TorveNex.App.ViewModels;
using TorveNex.App.Models;

namespace TorveNex.App.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AdvertisePage : PopupPage
    {
        public AdvertisePage(Event inputEvent)
        {
            InitializeComponent();

            // Set after InitializeComponent, once the XAML-declared elements exist.
            BindingContext = new AdvertiseViewModel(inputEvent);
        }
    }
}
