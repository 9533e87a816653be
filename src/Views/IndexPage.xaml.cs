/*
 * Home page that loads backend configuration and builds its view model from the optional click
 * action and event id. It then turns an event carousel forward on a timer. Each time the page
 * appears, it asks the view model to check member data and refresh the function menu. Construction
 * also starts token registration and a maintenance status fetch without waiting for either.
 */
using System;
using System.Threading.Tasks;
using TorveNex.App.Models.SQLite.DataBase;
using TorveNex.App.Renderer;
using TorveNex.App.Services;
using TorveNex.App.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TorveNex.App.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class IndexPage : ContentPage
    {
        MainViewModel vm;

        public IndexPage(string clickAction = "", string eventId = "")
        {
            (new SystemConfigService()).LoadBackendData();

            // The XAML elements, including TheCarousel used by the timer tick, exist only after
            // this call.
            InitializeComponent();

            vm = new MainViewModel(clickAction,eventId);

            BindingContext = vm;

            Device.StartTimer(TimeSpan.FromSeconds(10), () => // interval of 10 seconds
            {
                if (vm.EventCollection != null && vm.EventCollection.Count > 1)
                {
                    // The position wraps with modulo: with 3 events, position 2 goes back to 0.
                    TheCarousel.Position = (TheCarousel.Position + 1) % vm.EventCollection.Count;
                }

                return Parent != null; // repeats while the page is on the navigation stack; a popped page stops its timer
            });

            SaveToken();//註冊會員(Token)

            SaveSystemMaintenance();
        }

        protected override void OnAppearing()
        {
            vm?.CheckAppMemberDataBase();
            vm?.ExecuteRefreshFunctionMenuCommand();
            vm?.SetFunctionMenuHeight();
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);
            TheCarousel.WidthRequest = (width - 20);
            // Height is half the width after a 20-unit margin, so a 400-wide page gives a 380 by
            // 190 carousel.
            TheCarousel.HeightRequest = ((width - 20) / 2);
        }
        public async void SaveToken()
        {
            var deviceDataBaseService = new DeviceDataBaseService();
            UserTokenService userTokenService = new UserTokenService();

            DeviceDataBase deviceData = await deviceDataBaseService.GetDeviceAsync();

            // Registration is skipped when there is no device record or its token or UUID is
            // empty.
            if (deviceData != null && !string.IsNullOrEmpty(deviceData.Token) && !string.IsNullOrEmpty(deviceData.UUID))
            {
                //註冊Token，傳入'Token'與'UUID'
                Task.Run(() =>
                {
                    // The task is not awaited, so SaveToken returns before registration finishes
                    // and never observes its result or exceptions.
                    return userTokenService.SaveUserToken(deviceData.Token, deviceData.UUID);
                });
            }
        }

        private async void SaveSystemMaintenance()
        {
            var systemMaintenanceService = new SystemMaintenanceService();

            await Task.Run(async () => {
                return await systemMaintenanceService.GetSystemMaintenance();
            });
        }
    }
}
