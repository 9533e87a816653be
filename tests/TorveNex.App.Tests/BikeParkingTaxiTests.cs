/*
 * Drives the bike, parking and taxi transfer pages on the shared test phone and Backend, and
 * checks the text the screen renders. The pages are reached either through the side menu's
 * transfer guide (TransferCard) or through a station page's transfer tab (StationTransferCard).
 * Navigation and website buttons are checked through Phone.Opened, the URIs the launcher recorded.
 * Each test starts from Home, so from a freshly started app with its advert closed. The last test
 * turns the network off and points AppConfig.ApiUrl at loopback port 1 so that calls fail, and it
 * restores both in finally blocks so later tests keep a working connection.
 */
using System;
using System.Linq;
using Host;
using Platform;
using TorveNex.App.Common;
using TorveNex.App.Cores;
using TorveNex.App.Models;
using TorveNex.App.Services;
using TorveNex.App.ViewModels;
using TorveNex.App.Views;
using Xamarin.Forms;
using Xunit;
using static TorveNex.App.Tests.AppFixture;

namespace TorveNex.App.Tests
{
    /// <summary>Bikes, parking and taxis (issue 10): the pages opened as the transfer menu and the station page open them.</summary>
    public class BikeParkingTaxiTests
    {
        /// <summary>
        /// xUnit builds a new instance for every test, so this runs before each one. Start returns
        /// at once after its first call, so every test shares the same phone and Backend.
        /// </summary>
        public BikeParkingTaxiTests() => AppFixture.Start();

        /// <summary>A station as the station page hands it over.</summary>
        static SiteViewModel Station(string code)
        {
            // First throws when SiteService has no site with this code. The found site's code,
            // name, line, project code and string coordinates are copied into the view model that
            // page constructors take.
            var s = new SiteService().GetSites().First(x => x.SiteCode == code);
            return new SiteViewModel { SiteCode = s.SiteCode, SiteName = s.SiteName, SiteLine = s.SiteLine, ProjSiteCode = s.ProjSiteCode, PositionLat = s.PositionLat, PositionLon = s.PositionLon };
        }

        /// <summary>
        /// Asserts two things: something showing this text was tapped, and the newest URI the
        /// launcher recorded equals opened. The Map stub records geo:lat,lon?q=name, so map buttons
        /// are compared against that form.
        /// </summary>
        static void Tapped(string text, string opened)
        {
            Assert.True(Screen.Tap(text));
            Assert.Equal(opened, Phone.Opened.Last());
        }

        [Fact]
        public void BikePageListsDocksNearTheNearestStationAndFollowsThePicker()
        {
            var app = Home();
            // Entering through the side menu means no station is given. The page therefore picks
            // the station nearest the GPS fix that StartApp set (AppFixture.Lat and Lon), and the
            // screen shows it in angle brackets.
            TransferCard(app, "公共自行車轉乘資訊");
            Assert.Contains("<市政中心>", Screen.Render());
            Assert.Contains("市政中心站  距捷運: 60公尺", Screen.Render());

            // Pick switches the station picker from the value it shows to another one. The dock
            // list below must then be measured from the newly picked station.
            Assert.True(Screen.Pick("市政中心", "青苑"));
            Assert.Contains("嵐山機廠站  距捷運: 843公尺", Screen.Render());
            Assert.Contains("松濤站  距捷運: 867公尺", Screen.Render());
            // Worked example: Map.OpenAsync formats the coordinates invariantly, so 24.1978 and
            // 120.698 become geo:24.1978,120.698. The dock name is then percent-escaped after q=.
            Tapped("導航", "geo:24.1978,120.698?q=" + Uri.EscapeDataString("嵐山機廠站"));
        }

        [Fact]
        public void StationPageBikeListsDocksNearThatStation()
        {
            var app = Home();
            // Coming from a station page, the list is built around that station rather than the
            // phone's position.
            Assert.IsType<TransferQuideBikePage>(StationTransferCard(app, "晴川車站", "公共自行車轉乘資訊"));
            var screen = Screen.Render();
            Assert.Contains("L15晴川車站", screen);
            Assert.Contains("晴川車站前  距捷運: 61公尺", screen);
            Tapped("導航", "geo:24.122,120.6053?q=" + Uri.EscapeDataString("晴川車站前"));
            // The expected website URI is built from AppConfig.ApiUrl, because the fixture's
            // Backend listens on a port chosen at start.
            Tapped("官網", AppConfig.ApiUrl + "web/bike1");
        }

        [Fact]
        public void ParkingListsLotsNearThePickedStationOrTheStationPagesOne()
        {
            var app = Home();
            TransferCard(app, "停車場服務資訊");
            Assert.Contains("市府大道地下停車場", Screen.Render());
            Assert.True(Screen.Pick("市政中心", "高鐵晴川"));
            Assert.Contains("高鐵晴川停車場", Screen.Render());
            // Single fails unless exactly one lot is listed for the picked station.
            var lot = ((TransferGuideParkingViewModel)Top(app).BindingContext).ParkingModelCollection.Single();
            // Both counts arrive as strings; int.Parse throws on non-numeric text. The free count
            // must lie between 0 and the lot's capacity.
            Assert.InRange(int.Parse(lot.emptyCarGrid), 0, int.Parse(lot.CarGrid));
            Tapped("導航", "geo:24.1025,120.6048?q=" + Uri.EscapeDataString("高鐵晴川停車場"));
            Tapped("停車場官網", AppConfig.ApiUrl + "web/parking");

            // After Back, the same parking page is reached the other way, from a station page, and
            // must list lots near that station.
            Screen.Back();
            Assert.IsType<TransferGuideParkingPage>(StationTransferCard(app, "南湖", "停車場服務資訊"));
            Assert.Contains("<南湖>", Screen.Render());
            Assert.Contains("南湖路平面停車場", Screen.Render());
        }

        [Fact]
        public void TaxiPageListsAppsAndOpensTheTappedOne()
        {
            var app = Home();
            Assert.IsType<TransferQuideTaxiPage>(StationTransferCard(app, "市政中心", "計程車服務資訊"));
            Assert.Contains("- 青嵐Go", Screen.Render());
            Tapped("雲台Taxi", "https://taxi2.example.invalid/app");
        }

        [Fact]
        public void MendsPullToRefreshEndsAndTaxiIconsLoad()
        {
            var app = Home();
            var bike = TransferCard(app, "公共自行車轉乘資訊");
            var vm = (BikeViewModel)bike.BindingContext;
            var list = bike.FindByName<ListView>("PtxBikeSiteList");
            // UpdateTime is reset to default, so the assertion below passes only if the refresh
            // sets it again.
            vm.UpdateTime = default;
            // BeginRefresh runs on the UI thread. IsBusy and IsRefreshing are checked right
            // afterwards with no wait, so the refresh must have ended by the time Invoke returns.
            Phone.Invoke(() => list.BeginRefresh());
            Assert.NotEqual(default, vm.UpdateTime);
            Assert.False(vm.IsBusy);
            Assert.False(list.IsRefreshing);

            // The taxi page is pushed directly, with no station.
            var taxi = Open(app, () => new TransferQuideTaxiPage(null));
            // TemplatedItems[0] is the cell built for the first taxi app. Its view is a Frame
            // around a Grid, and that Grid must hold exactly one Image.
            var row = (ViewCell)Phone.Invoke(() => ((ITemplatedItemsView<Cell>)taxi.FindByName<ListView>("TaxiList")).TemplatedItems[0]);
            var icon = ((Grid)((Frame)row.View).Content).Children.OfType<Image>().Single();
            // The icon must be a UriImageSource whose absolute URI is the Backend address followed
            // by img/taxi1.png.
            Assert.Equal(AppConfig.ApiUrl + "img/taxi1.png", ((UriImageSource)icon.Source).Uri.AbsoluteUri);
        }

        [Fact]
        public void OnlyDocksWithinOneKilometreShow()
        {
            var app = Home();
            StationTransferCard(app, "蘭亭", "公共自行車轉乘資訊");
            // With no dock within a kilometre of this station, the empty-list text shows and no
            // navigation button is rendered.
            Assert.Contains("附近無自行車站點", Screen.Render());
            Assert.DoesNotContain("導航", Screen.Render());
        }

        [Fact]
        public void WithoutStationCoordinatesThePhonesLastLocationIsUsed()
        {
            var app = Home();
            // This SiteViewModel has a name but no coordinates, so distances are measured from the
            // phone's last location, the fixture's GPS fix. That is why the same dock reads 107 m
            // here but 60 m when measured from the station.
            Open(app, () => new TransferQuideBikePage(new SiteViewModel { SiteName = "青苑" }));
            Assert.Contains("市政中心站  距捷運: 107公尺", Screen.Render());
        }

        [Fact]
        public void OfflineOrAFailedCallShowsTheConnectionError()
        {
            var app = Home();
            try
            {
                // The network is turned off before the page opens, so its first load fails. The
                // finally block turns it back on even when an assertion throws.
                Phone.SetOnline(false);
                Open(app, () => new TransferQuideTaxiPage(null));
                Until(() => LastAlert()?.Message == "連線異常，請檢查網路連線");
                // A failed load leaves the collection null rather than empty.
                Assert.Null(((TransferQuideTaxiViewModel)Top(app).BindingContext).TaxiCollection);
            }
            finally
            {
                Phone.SetOnline(true);
            }

            // The URL and the station are captured before ApiUrl changes, so neither depends on
            // the failing address.
            var (url, station) = (AppConfig.ApiUrl, Station("110"));
            AppConfig.ApiUrl = "http://127.0.0.1:1/";
            try
            {
                // The taxi page's alert is answered first, so the wait below matches the parking
                // page's own alert.
                LastAlert().Answer("關閉");
                Open(app, () => new TransferGuideParkingPage(station));
                Until(() => LastAlert()?.Message == "連線異常，請檢查網路連線");
                LastAlert().Answer("關閉");
                // Waits up to 10 seconds for every popup to close before reading the empty-list
                // text.
                Until(() => Popups().Count == 0, 10);
                Assert.Contains("附近無停車場", Screen.Render());
            }
            finally
            {
                AppConfig.ApiUrl = url;
            }
        }
    }
}
