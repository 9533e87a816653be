/*
 * Xamarin.Forms page that builds its compiled XAML layout and binds it to a new
 * SystemSettingViewModel.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using TorveNex.App.ViewModels;
using TorveNex.App.Renderer;

namespace TorveNex.App.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SystemSettingPage : ContentPage
    {
        public SystemSettingPage()
        {
            InitializeComponent();

            // Each page instance gets its own view model for its XAML bindings.
            BindingContext = new SystemSettingViewModel();
        }
    }
}
