/*
 * Code-behind for a compiled XAML page that builds its layout, then binds it to its own view
 * model.
 */
using TorveNex.App.ViewModels.Member;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TorveNex.App.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MemberLostDirectionsPage : ContentPage
    {
        public MemberLostDirectionsPage()
        {
            InitializeComponent();
            // Each page instance creates a new view model, so no state is shared between
            // instances.
            BindingContext = new MemberLostDirectionsViewModel();
        }
    }
}
