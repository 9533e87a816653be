/*
 * Builds the page from its XAML and gives it a fresh view model as binding context.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using TorveNex.App.ViewModels;

namespace TorveNex.App.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ShortcutButtonPage : ContentPage
    {
        public ShortcutButtonPage()
        {
            InitializeComponent();
            // Each page instance gets its own view model.
            BindingContext = new ShortcutButtonViewModel();
        }
    }
}
