/*
 * Code-behind that gives the page a new view model and, on an event, pushes a
 * PersonalInformationUsePage that shares it, unless that page already tops the navigation stack.
 */
using System;
using System.Linq;
using TorveNex.App.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TorveNex.App.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AppointmentAssistancePage : ContentPage
    {
        public AppointmentAssistancePage()
        {
            InitializeComponent();
            BindingContext = new AppointmentAssistanceViewModel();
        }

        /// <summary>
        /// The check stops repeated taps from stacking duplicate copies of the page.
        /// </summary>
        async void OnOpenPupup(object sender, EventArgs e)
        {
            // 判斷是否已經開啟
            var isOpenedPopup = Application.Current.MainPage.Navigation.NavigationStack.Count > 0 && Application.Current.MainPage.Navigation.NavigationStack.Last().GetType() == typeof(PersonalInformationUsePage);
            if (!isOpenedPopup)
            {
                // Passing BindingContext means both pages bind to one view model instance.
                await Application.Current.MainPage.Navigation.PushAsync(new PersonalInformationUsePage { BindingContext = BindingContext });
            }
        }
    }
}
