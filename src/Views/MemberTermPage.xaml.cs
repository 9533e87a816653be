/*
 * Builds the member term page from its compiled XAML and binds it to a new MemberTermViewModel.
 */
using TorveNex.App.ViewModels.Member;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
namespace TorveNex.App.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MemberTermPage : ContentPage
    {
        public MemberTermPage()
        {
            this.InitializeComponent();
            // Each page instance gets its own view model, which the XAML bindings resolve against.
            BindingContext = new MemberTermViewModel();
        }
    }
}
