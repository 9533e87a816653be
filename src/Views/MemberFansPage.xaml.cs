/*
 * Code-behind for a Xamarin.Forms page that builds its compiled XAML layout and binds it to a new
 * MemberFansViewModel.
 */
using TorveNex.App.ViewModels;
using TorveNex.App.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using FFImageLoading.Forms;

namespace TorveNex.App.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MemberFansPage : ContentPage
    {
        public MemberFansPage()
        {
            InitializeComponent();
            // Set after InitializeComponent so the XAML-declared bindings have elements to resolve
            // against this view model.
            BindingContext = new MemberFansViewModel();

        }
    }
}
