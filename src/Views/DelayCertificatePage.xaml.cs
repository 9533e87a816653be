/*
 * Code-behind for a XAML content page that builds its compiled layout, then binds it to a new
 * BaseViewModel.
 */
using TorveNex.App.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TorveNex.App.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DelayCertificatePage : ContentPage
    {
        public DelayCertificatePage()
        {
            InitializeComponent();
            BindingContext = new BaseViewModel();
        }
    }
}
