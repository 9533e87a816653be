using System;
using System.Collections.ObjectModel;
using System.Linq;
using Platform;
using TorveNex.App.Common;
using TorveNex.App.Cores;
using TorveNex.App.Models;
using TorveNex.App.Services;
using TorveNex.App.ViewModels;
using TorveNex.App.Views;
using Xamarin.Forms;
using Xunit;

namespace TorveNex.App.Tests
{
    public class BikeParkingTaxiTests
    {
        public BikeParkingTaxiTests()
        {
            AppFixture.Start();
            Phone.Invoke(() =>
            {
                if (Application.Current == null) Application.Current = new Application { MainPage = new NavigationPage(new ContentPage()) };
                new SystemConfigService().LoadBackendData();
            });
        }

        static ObservableCollection<Site> Sites() => new ObservableCollection<Site>(new SiteService().GetSites());

        /// <summary>The station as the transfer menu and the station page hand it over.</summary>
        static SiteViewModel Station(string code)
        {
            var s = Sites().First(x => x.SiteCode == code);
            return new SiteViewModel { SiteCode = s.SiteCode, SiteName = s.SiteName, SiteLine = s.SiteLine, ProjSiteCode = s.ProjSiteCode, PositionLat = s.PositionLat, PositionLon = s.PositionLon };
        }

        static T Show<T>(Func<T> make) where T : Page => Phone.Invoke(() =>
        {
            var page = make();
            Application.Current.MainPage.Navigation.PushAsync(page);
            return page;
        });

        static string Alert()
        {
            Assert.True(Phone.RunUntil(() => Phone.PendingAlerts.Count > 0, TimeSpan.FromSeconds(5)));
            var alert = Phone.PendingAlerts.Last();
            alert.Answer("關閉");
            return alert.Message;
        }

        [Fact]
        public void BikePageListsDocksNearTheStationAndFollowsThePicker()
        {
            var page = Show(() => new BikePage(Station("103"), Sites()));
            var vm = (BikeViewModel)page.BindingContext;
            Assert.Equal(new[] { "嵐山機廠站", "松濤站" }, vm.PtxBikeSiteCollection.Select(b => b.StationNameTW));

            Phone.Invoke(() => page.FindByName<Picker>("picker").SelectedIndex = vm.SiteCollection.IndexOf(vm.SiteCollection.First(s => s.SiteCode == "110")));
            Assert.Equal("市政中心站", vm.PtxBikeSiteCollection[0].StationNameTW);
            Phone.Invoke(() => vm.MapCommand.Execute(vm.PtxBikeSiteCollection[0]));
            Assert.StartsWith("geo:24.1763,120.628?q=", Phone.Opened.Last());
            Phone.Invoke(() => vm.OpenBikeUrlCommand.Execute(null));
            Assert.EndsWith("/web/bike1", Phone.Opened.Last());
        }

        [Fact]
        public void StationPageBikeListsDocksNearThatStation()
        {
            var vm = (TransferQuideBikeViewModel)Show(() => new TransferQuideBikePage(Station("117"))).BindingContext;
            var dock = Assert.Single(vm.PtxBikeSiteCollection);
            Assert.Equal("晴川車站前", dock.StationNameTW);
            Assert.Equal(dock.AvailableRentBikes, dock.GeneralBikes + dock.ElectricBikes);
            Phone.Invoke(() => vm.MapCommand.Execute(dock));
            Assert.StartsWith("geo:24.122,120.6053?q=", Phone.Opened.Last());
        }

        [Fact]
        public void ParkingListsLotsNearThePickedStationOrTheStationPagesOne()
        {
            var page = Show(() => new TransferGuideParkingPage(Station("119"), Sites()));
            var vm = (TransferGuideParkingViewModel)page.BindingContext;
            var lot = Assert.Single(vm.ParkingModelCollection);
            Assert.Equal("高鐵晴川停車場", lot.Name);
            Assert.InRange(int.Parse(lot.emptyCarGrid), 0, int.Parse(lot.CarGrid));
            Phone.Invoke(() => page.FindByName<Picker>("picker").SelectedIndex = vm.SiteCollection.IndexOf(vm.SiteCollection.First(s => s.SiteCode == "110")));
            Assert.Equal("市府大道地下停車場", vm.ParkingModelCollection[0].Name);
            Phone.Invoke(() => vm.MapCommand.Execute(vm.ParkingModelCollection[0]));
            Assert.StartsWith("geo:24.1755,120.6275?q=", Phone.Opened.Last());
            Phone.Invoke(() => vm.OpenParkingUrlCommand.Execute(null));
            Assert.EndsWith("/web/parking", Phone.Opened.Last());

            var fromStation = (TransferGuideParkingViewModel)Show(() => new TransferGuideParkingPage(Station("112"))).BindingContext;
            Assert.Equal("南湖", Assert.Single(fromStation.SiteCollection).SiteName);
            Assert.Equal("南湖路平面停車場", fromStation.ParkingModelCollection[0].Name);
        }

        [Fact]
        public void TaxiPageListsAppsAndOpensTheTappedOne()
        {
            var vm = (TransferQuideTaxiViewModel)Show(() => new TransferQuideTaxiPage(null)).BindingContext;
            Assert.Equal(new[] { "晴川叫車", "雲台Taxi", "青嵐Go" }, vm.TaxiCollection.Select(t => t.TAXIAppName));
            Assert.False(vm.TaxiMessageIsShow);
            Phone.Invoke(() => vm.SelectedTaxiCommand.Execute(vm.TaxiCollection[1]));
            Assert.Equal("https://taxi2.example.invalid/app", Phone.Opened.Last());
        }

        [Fact]
        public void MendsPullToRefreshEndsAndTaxiIconsLoad()
        {
            var bike = Show(() => new BikePage(Station("110"), Sites()));
            var vm = (BikeViewModel)bike.BindingContext;
            var list = bike.FindByName<ListView>("PtxBikeSiteList");
            vm.UpdateTime = default;
            Phone.Invoke(() => list.BeginRefresh());
            Assert.NotEqual(default, vm.UpdateTime);
            Assert.False(vm.IsBusy);
            Assert.False(list.IsRefreshing);

            var taxi = Show(() => new TransferQuideTaxiPage(Station("110")));
            var row = (ViewCell)Phone.Invoke(() => ((ITemplatedItemsView<Cell>)taxi.FindByName<ListView>("TaxiList")).TemplatedItems[0]);
            var icon = ((Grid)((Frame)row.View).Content).Children.OfType<Image>().Single();
            Assert.EndsWith("/img/taxi1.png", ((UriImageSource)icon.Source).Uri.AbsoluteUri);
        }

        [Fact]
        public void PlacesFollowTheClockAndOnlyDocksWithinOneKilometreShow()
        {
            var saved = BackendServer.Clock;
            try
            {
                BackendServer.Clock = () => new DateTime(2025, 5, 6, 8, 0, 0);
                var morning = new PtxBikeSiteService().GetBikeSite("24.1759", "120.6284")[0];
                BackendServer.Clock = () => new DateTime(2025, 5, 6, 20, 30, 0);
                var evening = new PtxBikeSiteService().GetBikeSite("24.1759", "120.6284")[0];
                Assert.NotEqual(morning.AvailableRentBikes, evening.AvailableRentBikes);
                Assert.All(new[] { morning, evening }, b => Assert.Equal(50, b.AvailableRentBikes + b.AvailableReturnBikes));
            }
            finally
            {
                BackendServer.Clock = saved;
            }

            var none = (TransferQuideBikeViewModel)Show(() => new TransferQuideBikePage(Station("114"))).BindingContext;
            Assert.Empty(none.PtxBikeSiteCollection);
            Assert.True(none.NoBike);
        }

        [Fact]
        public void WithoutStationCoordinatesTheLastLocationIsUsed()
        {
            var settings = new SystemConfigService();
            settings[Strings.CurrentLocationLatitude] = "24.1217";
            settings[Strings.CurrentLocationLongitude] = "120.6048";
            var vm = (TransferQuideBikeViewModel)Show(() => new TransferQuideBikePage(new SiteViewModel { SiteName = "晴川車站" })).BindingContext;
            Assert.Equal("晴川車站前", vm.PtxBikeSiteCollection.Single().StationNameTW);
        }

        [Fact]
        public void OfflineOrAFailedCallShowsTheConnectionError()
        {
            Phone.SetOnline(false);
            try
            {
                var vm = (TransferQuideTaxiViewModel)Show(() => new TransferQuideTaxiPage(null)).BindingContext;
                Assert.Equal("連線異常，請檢查網路連線", Alert());
                Assert.Null(vm.TaxiCollection);
            }
            finally
            {
                Phone.SetOnline(true);
            }

            var (url, station) = (AppConfig.ApiUrl, Station("110"));
            AppConfig.ApiUrl = "http://127.0.0.1:1/";
            try
            {
                var vm = (TransferGuideParkingViewModel)Show(() => new TransferGuideParkingPage(station)).BindingContext;
                Assert.Equal("連線異常，請檢查網路連線", Alert());
                Assert.True(vm.NoParking);
            }
            finally
            {
                AppConfig.ApiUrl = url;
            }
        }
    }
}
