/*
 * Popup that shows the card-number example from its view model; tapping close removes it.
 */
using System;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using TorveNex.App.ViewModels.Member;
using Xamarin.Forms.Xaml;

namespace TorveNex.App.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MemberTicketCardAddPopPage : PopupPage
    {
        public MemberTicketCardAddPopPage()
        {
            InitializeComponent();
            // The XAML shows the card-number example page of this view model's URL.
            BindingContext = new MemberTicketCardAddPopViewModel();
        }

        private async void TapGestureRecognizer_Close(object sender, EventArgs e)
        {
            // Pops the topmost popup on the popup stack, which is this page while it is the last
            // one pushed.
            await PopupNavigation.Instance.PopAsync();
        }
    }
}
