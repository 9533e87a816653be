/*
 * Builds a compiled-XAML Xamarin.Forms page and binds its markup to a view model.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using TorveNex.App.ViewModels;

namespace TorveNex.App.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PtxApiUseAnnouncementPage : ContentPage
    {
        public PtxApiUseAnnouncementPage()
        {
            InitializeComponent();
            // Each page instance creates its own view model.
            BindingContext = new PtxApiUseAnnouncementViewModel();
        }
    }
}
