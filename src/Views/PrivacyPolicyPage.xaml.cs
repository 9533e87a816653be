/*
 * Displays the privacy policy page, whose XAML bindings read from a new view model created per
 * page instance.
 */
using TorveNex.App.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TorveNex.App.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PrivacyPolicyPage : ContentPage
    {
        public PrivacyPolicyPage()
        {
            InitializeComponent();
            // Set after InitializeComponent so the XAML-declared bindings resolve against this
            // view model.
            this.BindingContext = new PrivacyPolicyViewModel();
        }
    }
}
