/*
 * Hosts the ticket-card add form for a phone number and next card number, stops NFC reading when
 * the page is left, and shows the card-number example as a popup.
 */
using System;
using Rg.Plugins.Popup.Services;
using TorveNex.App.ViewModels.Member;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TorveNex.App.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MemberTicketCardAddPage : ContentPage
    {
        MemberTicketCardAddViewModel vm;

        public MemberTicketCardAddPage(string phoneNbr, string nextNumber)
        {
            InitializeComponent();
            vm = new MemberTicketCardAddViewModel(phoneNbr, nextNumber);
            BindingContext = vm;
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // 離開頁面時停止NFC感應
            vm.StopReadNFCCommand.Execute(null);
        }

        private async void TapGestureRecognizer_ShowCardNumberExample(object sender, EventArgs e)
        {
            // Pushes a new popup instance on each tap, onto Rg.Plugins.Popup's own stack rather
            // than the page navigation stack.
            await PopupNavigation.Instance.PushAsync(new MemberTicketCardAddPopPage());
        }
    }
}
