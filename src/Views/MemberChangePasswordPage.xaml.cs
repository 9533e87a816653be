/*
 * Code-behind for a password-change page: it binds the page to a view model built from a phone
 * number, and three handlers each flip one password field between masked and visible, swapping the
 * field's toggle icon to match.
 */
using System;
using TorveNex.App.ViewModels.Member;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;

namespace TorveNex.App.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MemberChangePasswordPage : ContentPage
    {
        public MemberChangePasswordPage(string phoneNbr)
        {
            InitializeComponent();

            this.BindingContext = new MemberChangePasswordViewModel(phoneNbr);
        }

        private void ibPasswordToggle_Clicked(object sender, EventArgs e)
        {
            // showPassword is true while the field is still masked, so revealing the text sets
            // eye.png and masking it again sets eyeclosed.png; the other two handlers follow the
            // same pattern.
            bool showPassword = Password.IsPassword;
            ibPasswordToggle.Source = showPassword ? "eye.png" : "eyeclosed.png";
            Password.IsPassword = !showPassword;
        }

        private void ibCheckPasswordToggle_Clicked(object sender, EventArgs e)
        {
            bool showPassword = CheckPassword.IsPassword;
            ibCheckPasswordToggle.Source = showPassword ? "eye.png" : "eyeclosed.png";
            CheckPassword.IsPassword = !showPassword;
        }

        private void ibOldPasswordToggle_Clicked(object sender, EventArgs e)
        {
            bool showPassword = OldPassword.IsPassword;
            ibOldPasswordToggle.Source = showPassword ? "eye.png" : "eyeclosed.png";
            OldPassword.IsPassword = !showPassword;
        }
    }
}
