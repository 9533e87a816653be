using System;
using TorveNex.App.Services;
using TorveNex.App.ViewModels.Member;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;

namespace TorveNex.App.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MemberLoginPage : ContentPage
    {
        /// <summary>
        /// Starts with an empty phone number so the field is non-null before the constructor runs.
        /// </summary>
        private MemberLoginViewModel vm = new MemberLoginViewModel("");

        public MemberLoginPage(string phoneNbr = "")
        {
            InitializeComponent();
            // Replaces it with a view model holding the caller's phone number, which the bindings
            // then use.
            vm = new MemberLoginViewModel(phoneNbr);
            BindingContext = vm;
        }
        private void IbToggleLoginPass(object sender, EventArgs e)
        {
            // The icon follows the state before the flip: hidden text shows eye.png and is
            // revealed, visible text shows eyeclosed.png and is masked.
            var isPassword = Password.IsPassword;
            this.ibToggleLoginPass.Source = isPassword ? "eye.png" : "eyeclosed.png";
            Password.IsPassword = !isPassword;
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
        }


        protected override void OnAppearing()
        {


            if (vm != null)
            {
                var mdbService = new MemberDataBaseService();

                // When stored login info exists, the page moves straight on to the menu.
                if (mdbService.GetMemberLoginInfo() != null)
                {
                    vm.GoMenuPageAsync();
                }


            }

            base.OnAppearing();
        }



    }
}
