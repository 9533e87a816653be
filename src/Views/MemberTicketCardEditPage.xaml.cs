using System.Collections.Generic;
using TorveNex.App.Models.Member;
using TorveNex.App.ViewModels.Member;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TorveNex.App.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MemberTicketCardEditPage : ContentPage
    {
        public MemberTicketCardEditPage(List<MemberCard> memberCards, MemberCard memberCard)
        {
            InitializeComponent();
            // The XAML binds the new name and the save tap to this view model.
            BindingContext = new MemberTicketCardEditViewModel(memberCards, memberCard);
        }
    }
}
