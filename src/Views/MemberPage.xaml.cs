/*
 * Builds a MemberPageViewModel from the given phone number and binds the page to it, reloads its
 * news red-point state each time the page appears, and pushes MemberTermPage when the bound tap
 * gesture fires.
 */
using System;
using TorveNex.App.ViewModels.Member;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TorveNex.App.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MemberPage : ContentPage
    {
        MemberPageViewModel vm;
        public MemberPage(string phoneNum)
        {
            InitializeComponent();
            vm = new MemberPageViewModel(phoneNum);
            BindingContext = vm;
        }

        protected override void OnAppearing()
        {
            // Runs on every appearance, including returning from a pushed page, so the red-point
            // state is reloaded each time.
            vm?.LoadMemberNewsIsRedPoint();
            base.OnAppearing();
        }

        async void TapGestureRecognizer_GoMemberTermPage(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new MemberTermPage());
        }
    }
}
