/*
 * Builds its compiled XAML layout, then binds it to a terms view model made from the two strings
 * the caller passes in.
 */
using TorveNex.App.ViewModels.Member;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TorveNex.App.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MemberTicketCardTermsPage : ContentPage
    {
        public MemberTicketCardTermsPage(string phoneNbr,string nextNumber)
        {
            InitializeComponent();
            // Both arguments go straight to the view model in the same order; the page keeps no
            // field for either.
            BindingContext = new MemberTicketCardTermsViewModel(phoneNbr,nextNumber);
        }

    }
}
