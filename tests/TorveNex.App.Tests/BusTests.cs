/*
 * Tests the transfer guide and the bus pages against the Backend's bus timetables, with the
 * Backend clock held at 10:03. This keeps arrival estimates the same from run to run. Dispose puts
 * back the clock saved by the field initializer and turns the network on again, so every test ends
 * with the shared fixture in a known state. Pages are opened through the menus or pushed directly
 * with Push, their lists are read back as row text by Rows, and commands run on the phone's UI
 * thread through Run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Host;
using Platform;
using TorveNex.App.Models;
using TorveNex.App.Renderer;
using TorveNex.App.ViewModels;
using TorveNex.App.Views;
using Xamarin.Forms;
using Xunit;
using static TorveNex.App.Tests.AppFixture;

namespace TorveNex.App.Tests
{
    /// <summary>The transfer menu and the bus pages (issue 9), against the Backend's timetables at a set clock.</summary>
    public class BusTests : IDisposable
    {
        /// <summary>
        /// Field initializers run before the constructor body, so this captures the Backend clock
        /// before the constructor replaces it.
        /// </summary>
        readonly Func<DateTime> clock = BackendServer.Clock;

        public BusTests()
        {
            AppFixture.Start();
            // Later tests move this clock to 10:08 (a forced reload) and to 05:00 (before the
            // first bus).
            BackendServer.Clock = () => new DateTime(2025, 5, 1, 10, 3, 0);
        }

        public void Dispose()
        {
            BackendServer.Clock = clock;
            // The network is turned back on here too, since a failing offline test can leave the
            // phone without one.
            Phone.SetOnline(true);
        }

        /// <summary>
        /// The civic-centre station as a station page would hand it over, with its coordinates as
        /// strings. Tests that push bus pages directly use it.
        /// </summary>
        static SiteViewModel CivicCenter() => new SiteViewModel { SiteCode = "110", SiteName = "市政中心", SiteLine = "青嵐線", ProjSiteCode = "L8", PositionLat = "24.1759", PositionLon = "120.6284" };

        static T Push<T>(App app, Func<Page> page) where T : BaseViewModel
        {
            // The page is built inside Invoke, so its views are created on the UI thread.
            Phone.Invoke(() => Nav(app).PushAsync(page()));
            // Waits for the top page's view model to stop being busy. The cast throws if that
            // BindingContext is not a T.
            Until(() => !Phone.Invoke(() => ((T)Top(app).BindingContext).IsBusy));
            return (T)Top(app).BindingContext;
        }

        /// <summary>
        /// Commands run on the UI thread, the same thread page code uses.
        /// </summary>
        static void Run(System.Windows.Input.ICommand command, object parameter) => Phone.Invoke(() => command.Execute(parameter));

        /// <summary>The text of each row of a page's lists, as its cells show it (labels and spans joined).</summary>
        static List<string> Rows(Page page) => Phone.Invoke(() =>
        {
            // Below walks the logical tree depth first, yielding each child before its
            // descendants, so labels come out in tree order.
            IEnumerable<Element> Below(Element e) => ((IElementController)e).LogicalChildren.SelectMany(k => new[] { k }.Concat(Below(k)));
            // Only visible labels whose direct parent is also visible are used; further ancestors
            // are not checked. A label with FormattedText contributes its span texts joined with
            // no separator. For example, spans "約", "6" and "分" give 約6分, while separate labels
            // are joined with a space.
            string Text(Element e) => string.Join(" ", new[] { e }.Concat(Below(e)).OfType<Label>().Where(l => l.IsVisible && ((VisualElement)l.Parent).IsVisible)
                .Select(l => l.FormattedText != null ? string.Concat(l.FormattedText.Spans.Select(s => s.Text)) : l.Text));
            // Only CustmerListView lists whose parent is visible are read, so a list in a hidden
            // container is skipped. Each templated cell becomes one string.
            return Below(page).OfType<CustmerListView>().Where(l => ((VisualElement)l.Parent).IsVisible)
                .SelectMany(l => ((ITemplatedItemsView<Cell>)l).TemplatedItems.Select(c => Text(((ViewCell)c).View))).ToList();
        });

        [Fact]
        public void TransferMenuOpensTheGuideWhoseMainLineBusAndBikeCardsOpenTheirGuides()
        {
            var app = Home();
            // The main-line card opens the same TransferGuideBusPage, listing the routes at the
            // station nearest the phone.
            Assert.IsType<TransferGuideBusPage>(TransferCard(app, "幹線公車轉乘資訊"));
            var vm = (TransferGuideBusViewModel)Top(app).BindingContext;
            Assert.Equal("市政中心", vm.SelectedSite.SiteName);
            Assert.Equal(new[] { "35", "300" }, vm.PtxBusInfoCollection.Select(b => b.SubRouteNameTW));

            // Back returns to the transfer index. Its bike card must then open BikePage with the
            // same nearest station selected.
            Screen.Back();
            Until(() => Top(app) is TransferGuidIndexPage);
            Tap("公共自行車轉乘資訊");
            Until(() => Top(app) is BikePage && !Popups().Any());
            Assert.Equal("市政中心", ((BikeViewModel)Top(app).BindingContext).SelectedSite.SiteName);
        }

        [Fact]
        public void GuideBusListsTheRoutesAtTheNearestStationAndFollowsThePicker()
        {
            var app = Home();
            Assert.IsType<TransferGuideBusPage>(TransferCard(app, "公車轉乘資訊"));
            var vm = (TransferGuideBusViewModel)Top(app).BindingContext;

            // Each row joins route, stop, direction and the estimate as of 10:03.
            Assert.Equal(new[] { "35 市府大道 往市政中心轉運站 約6分", "300 市府大道 往書院 約3分" }, Rows(Top(app)));
            Assert.True(vm.PtxBusInfoCollection[1].IsShowMetorBus);

            // A station with no bus data shows the empty-result text.
            Assert.True(Screen.Pick("市政中心", "松濤"));
            Assert.Contains("查無資料", Screen.Render());
            Assert.True(Screen.Pick("松濤", "高鐵晴川"));
            Assert.Equal(new[] { "81", "300" }, vm.PtxBusInfoCollection.Select(b => b.SubRouteNameTW));
            Assert.False(vm.PtxBusInfoIsShow);

            // The route's flow page opens for the picked station, not the nearest one.
            Tap("300");
            Until(() => Top(app) is TransferQuideBusFlowPage);
            Assert.Equal("高鐵晴川", ((TransferQuideBusFlowViewModel)Top(app).BindingContext).Site.SiteName);
            Screen.Back();
            Until(() => Top(app) is TransferGuideBusPage);
            Tap("公車官網");
            // Only the path suffix is compared, because the Backend's address depends on the port
            // it got.
            Until(() => Phone.Opened.LastOrDefault()?.EndsWith("web/bus") == true);
        }

        [Fact]
        public void StationBusStopsShowTheirDistanceAndOpenTheRoutesAtOneStop()
        {
            var app = Home();
            Assert.IsType<TransferQuideBusPage>(StationTransferCard(app, "市政中心", "公車轉乘資訊"));
            var vm = (TransferQuideBusViewModel)Top(app).BindingContext;

            // Stops are listed with their distance from the station. Index 1 below is the second
            // row, 市政中心轉運站.
            Assert.Equal(new[] { "市府大道 距離約61公尺", "市政中心轉運站 距離約82公尺" }, Rows(Top(app)));

            Run(vm.BusSiteCommand, vm.PtxBusStopOfRouteStopCollection[1]);
            Until(() => Top(app) is TransferQuideBusSitePage);
            var routes = (TransferQuideBusSiteViewModel)Top(app).BindingContext;
            Assert.Equal("S6", routes.Stop.StopUID);
            // At 10:03, route 35 has not left from this stop yet, while route 300 has a minute
            // estimate.
            Assert.Equal(new[] { "35 市政中心轉運站 往晴川車站 尚未發車", "300 市政中心轉運站 往書院 約2分" }, Rows(Top(app)));
        }

        [Fact]
        public void StationBusRoutesOpenTheRoutesStops()
        {
            // StartApp without Home: the page is pushed directly, so neither home loading nor the
            // advert is waited for.
            var app = StartApp();
            var vm = Push<TransferQuideBusSiteViewModel>(app, () => new TransferQuideBusSitePage(CivicCenter()));

            Assert.Equal(new[] { "35 市府大道 往市政中心轉運站 約6分", "300 市府大道 往書院 約3分" }, Rows(Top(app)));

            Run(vm.BusSiteCommand, vm.PtxBusInfoCollection[0]);
            Until(() => Top(app) is TransferQuideBusFlowPage);
            Assert.Equal("35", ((TransferQuideBusFlowViewModel)Top(app).BindingContext).BusStopEstimatedInfo.SubRouteNameTW);
        }

        [Fact]
        public void RouteShowsEachStopsArrivalAndPlateBothWaysAndRefreshesOnItsCountdown()
        {
            var app = StartApp();
            // A route with only its name set is enough to open the flow page.
            var route = new PublicSiteTransfer { SubRouteNameTW = "300" };
            var vm = Push<TransferQuideBusFlowViewModel>(app, () => new TransferQuideBusFlowPage(CivicCenter(), route));
            var page = Top(app);

            Assert.Equal(("往高鐵晴川", "往書院"), (vm.InboundBusSite, vm.OutboundBusSite));
            Assert.Equal(new[] { "書院", "市府大道", "市政中心轉運站", "晴川公園", "南湖路口", "晴川車站", "高鐵晴川" }, vm.InboundCollection.Select(s => s.StopName.Zh_tw));
            var rows = Rows(page);
            // A row shows the stop name, then either a clock time or minutes to arrival, then the
            // plate when a bus is on the way.
            Assert.Equal("書院 10:10", rows[0]);
            Assert.Equal("市府大道 5分 KKA-7313", rows[1]);

            // Index 1 makes the outbound list the visible one, so Rows reads it, since Rows skips
            // lists in hidden containers. The outbound list starts at the inbound list's last
            // stop.
            Phone.Invoke(() => vm.Index = 1);
            Assert.Equal("高鐵晴川 10:10", Rows(page)[0]);
            // Switched back to inbound, so the rows below come from the same list as before.
            Phone.Invoke(() => vm.Index = 0);

            // A countdown below its starting value of 15 proves it is ticking before the reload is
            // forced.
            Until(() => vm.ReloadCountDown < 15);
            var updated = vm.UpdateTime;
            // The next reload is answered as of 10:08.
            BackendServer.Clock = () => new DateTime(2025, 5, 1, 10, 8, 0);
            // A countdown of 1 makes the next tick reload the page instead of waiting the full 15
            // seconds.
            Phone.Invoke(() => vm.ReloadCountDown = 1);
            Until(() => vm.UpdateTime > updated);
            Assert.Equal(15, vm.ReloadCountDown);
            // Worked example: the bus that was 5 minutes away at 10:03 is arriving at 10:08, with
            // the same plate.
            Assert.Equal("市府大道 進站中 KKA-7313", Rows(page)[1]);

            Phone.Invoke(() => Nav(app).PopAsync());
            // Once the page is popped, its view model marks itself closed. After two more seconds
            // of phone time the countdown must not have moved.
            Until(() => vm.IsClosePage);
            var left = vm.ReloadCountDown;
            Phone.Run(TimeSpan.FromSeconds(2));
            Assert.Equal(left, vm.ReloadCountDown);
        }

        [Fact]
        public void BeforeTheFirstBusTheRouteShowsItsFirstDepartureWithoutAPlate()
        {
            var app = StartApp();
            var vm = Push<TransferQuideBusSiteViewModel>(app, () => new TransferQuideBusSitePage(CivicCenter()));

            // At 05:00 no bus has left yet. The reload command fetches the routes again as of that
            // time.
            BackendServer.Clock = () => new DateTime(2025, 5, 1, 5, 0, 0);
            Run(vm.ReloadBusSitePageCommand, null);

            // Index 1 is route 300, in the row order asserted earlier for this page.
            var flow = Push<TransferQuideBusFlowViewModel>(app, () => new TransferQuideBusFlowPage(CivicCenter(), vm.PtxBusInfoCollection[1]));
            var first = flow.InboundCollection[0];
            // Before service starts, the estimate shows the first departure as a local HH:mm time,
            // matching NextBusTime converted to local time.
            Assert.Equal("05:30", first.DisplayEstimateText);
            Assert.Equal("05:30", first.NextBusTime.ToLocalTime().ToString("HH:mm"));
            Assert.False(first.IsShowPlateNumb);
            // With no bus assigned, the plate is hidden and PlateNumb is empty, not null.
            Assert.Equal("", first.PlateNumb);
        }

        [Fact]
        public void OfflineTheBusPagesSayTheConnectionFailed()
        {
            var app = StartApp();
            // Offline from here on, so each page's first load fails. Dispose turns the network
            // back on.
            Phone.SetOnline(false);
            var vm = Push<TransferQuideBusViewModel>(app, () => new TransferQuideBusPage(CivicCenter()));
            Until(() => LastAlert()?.Message == "連線異常，請檢查網路連線");
            // The failed load leaves the stop collection null rather than empty.
            Assert.Null(vm.PtxBusStopOfRouteStopCollection);
            // Answering this alert lets the flow page's alert be matched as the last one.
            LastAlert().Answer("關閉");

            var flow = Push<TransferQuideBusFlowViewModel>(app, () => new TransferQuideBusFlowPage(CivicCenter(), new PublicSiteTransfer { SubRouteNameTW = "300" }));
            Until(() => LastAlert()?.Message == "連線異常，請檢查網路連線");
            Assert.Null(flow.InboundCollection);
        }
    }
}
