/*
 * Code-behind for a member registration page: it binds the page to a view model built from the
 * supplied phone number, and lets the user unmask or remask each password field.
 */
using System;
using TorveNex.App.ViewModels;
using TorveNex.App.ViewModels.Member;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TorveNex.App.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MemberRegisterPage : ContentPage
    {
        public MemberRegisterPage(string phoneNbr)
        {
            InitializeComponent();
            BindingContext = new MemberRegisterViewModel(phoneNbr);
        }

        private void IbToggleResgisterPass(object sender, EventArgs e)
        {
            // If the field is masked (true), the icon becomes "eye.png" and the text is revealed;
            // the next tap reverses both.
            var hide = Password.IsPassword;
            ibToggleResgisterPass.Source = hide ? "eye.png" : "eyeclosed.png";
            Password.IsPassword = !hide;
        }

        void IbToggleConfirmResgisterPass(object sender, EventArgs e)
        {
            // Same toggle as above, applied to the confirmation field and its own icon.
            var hide = ConfirmPassword.IsPassword;
            ibToggleConfirmResgisterPass.Source = hide ? "eye.png" : "eyeclosed.png";
            ConfirmPassword.IsPassword = !hide;
        }
    }
}
