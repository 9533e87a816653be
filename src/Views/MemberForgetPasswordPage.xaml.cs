/*
 * Code-behind for a password-reset page that binds a new MemberForgetViewModel and lets two image
 * buttons show or hide the password and confirmation entries.
 */
using System;
using TorveNex.App.Renderer;
using TorveNex.App.ViewModels.Member;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TorveNex.App.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MemberForgetPasswordPage : ContentPage
    {
        public MemberForgetPasswordPage()
        {
            InitializeComponent();
            // Each page instance gets its own view model, set after InitializeComponent so the
            // XAML elements exist when bindings resolve.
            BindingContext = new MemberForgetViewModel();
        }
        void IbToggleForgetPass(System.Object sender, System.EventArgs e)
        {
            // The masking state is read before it is flipped, so a masked entry gets eye.png as it
            // becomes visible, and a visible one gets eyeclosed.png.
            var status = Password.IsPassword;
            this.ibToggleForgetPass.Source = (status) ? "eye.png" : "eyeclosed.png";
            Password.IsPassword = !status;
        }
        void IbToggleConfirmForgetPass(System.Object sender, System.EventArgs e)
        {
            // Same toggle as above, applied separately to the confirmation entry and its own
            // button.
            var status = ConfirmPassword.IsPassword;
            this.ibToggleConfirmForgetPass.Source = (status) ? "eye.png" : "eyeclosed.png";
            ConfirmPassword.IsPassword = !status;
        }
    }
}
