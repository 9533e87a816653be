/*
 * Builds a XAML-compiled page and binds it to a new view model created from the given member id
 * and phone number.
 */
using TorveNex.App.ViewModels.Member;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TorveNex.App.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MemberLostPage : ContentPage
    {
        public MemberLostPage(int memberId, string phoneNbr)
        {
            InitializeComponent();
            BindingContext = new MemberLostViewModel(memberId,phoneNbr);
        }
    }
}
