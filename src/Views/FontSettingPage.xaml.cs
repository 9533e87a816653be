/*
 * Builds the font settings page from its compiled XAML and binds it to a new FontSettingViewModel
 * it keeps in a field.
 */
using TorveNex.App.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TorveNex.App.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FontSettingPage : ContentPage
    {
        FontSettingViewModel vm;
        public FontSettingPage()
        {
            InitializeComponent();
            // Each page instance creates its own view model.
            vm = new FontSettingViewModel();
            BindingContext = vm;
        }
    }
}
