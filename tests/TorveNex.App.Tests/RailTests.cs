/*
 * Checks the conventional-rail and high-speed-rail transfer pages against the backend timetables.
 * The pages are reached from a transfer card on home or on a station page. Most tests run inside
 * AtNoon, which pins the backend clock to 12:05 today so the expected departures are fixed, and
 * then restores it. Field reads page fields by reflection to check what a tap selected and what a
 * list is bound to. The last test builds a page directly while offline to reach its error alert.
 */
using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Reflection;
using Host;
using Platform;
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
    /// <summary>Rail transfers (issue 11): conventional rail departures and a train's stops, high-speed rail departures.</summary>
    public class RailTests
    {
        public RailTests() => AppFixture.Start();

        /// <summary>The backend's clock at 12:05 today while f runs.</summary>
        static void AtNoon(Action f)
        {
            var clock = BackendServer.Clock;
            // Builds on the outer clock so its date is kept; any time today becomes today at
            // 12:05.
            BackendServer.Clock = () => clock().Date.AddHours(12).AddMinutes(5);
            try { f(); } finally { BackendServer.Clock = clock; }
        }

        /// <summary>
        /// Reads an instance field, public or not, by name and casts it to T.
        /// </summary>
        static T Field<T>(object page, string name) => (T)page.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(page);
        /// <summary>
        /// A station view model whose code and name are the same string, on the line named here.
        /// </summary>
        static SiteViewModel Station(string code) => new SiteViewModel { SiteCode = code, SiteName = code, SiteLine = "青嵐線" };

        [Fact]
        public void GuideTrainPageShowsTheDeparturesOfThePickedStation() => AtNoon(() =>
        {
            var app = Home();
            Stations(app);
            var page = TransferCard(app, "台鐵轉乘資訊");
            var vm = (TransferGuideTrainViewModel)page.BindingContext;
            Assert.Contains("<市政中心>", Screen.Render());
            // Before a station is picked, both direction messages show.
            Assert.True(vm.PtxTRADailyTimetableGoNorthMessageIsShow && vm.PtxTRADailyTimetableGoSouthMessageIsShow);

            Assert.True(Screen.Pick("市政中心", "晴川車站"));

            // Picking a station hides the northbound message and fills both direction lists.
            Assert.False(vm.PtxTRADailyTimetableGoNorthMessageIsShow);
            var north = vm.PtxTRADailyTimetableGoNorthCollection;
            // After 12:05 the first two northbound departures are 12:19 and 12:49. The whole list
            // must be in time order, which plain string order checks because the times are HH:mm.
            Assert.Equal(new[] { "12:19", "12:49" }, north.Take(2).Select(t => t.DepartureTime));
            Assert.Equal(north.Select(t => t.DepartureTime).OrderBy(t => t), north.Select(t => t.DepartureTime));
            Assert.All(north, t => Assert.Equal("北湖", t.EndingStationName.Zh_tw));
            Assert.All(vm.PtxTRADailyTimetableGoSouthCollection, t => Assert.Equal("南港口", t.EndingStationName.Zh_tw));
            Assert.Contains("2008(海線)", Screen.Render());
        });

        [Fact]
        public void StationTrainPageShowsTheDeparturesAndARowOpensTheTrainsStops() => AtNoon(() =>
        {
            var app = Home();
            var page = StationTransferCard(app, "高鐵晴川", "台鐵轉乘資訊");
            var vm = (TransferQuideTrainViewModel)page.BindingContext;
            Assert.Equal("T2", vm.Site.PtxSiteID);
            // The first northbound row is at station T2, train 1026, leaving 12:25.
            Assert.Equal(("T2", "1026", "12:25"), vm.PtxTRADailyTimetableGoNorthCollection.Select(t => (t.StationID, t.TrainNo, t.DepartureTime)).First());

            Tap("南下");
            Tap("1025");
            Until(() => Top(app) is TransferQuideTrainStopPage);
            var stops = (TransferQuideTrainStopModel)Top(app).BindingContext;
            // The southbound train's stop page lists its five stops from start to end.
            Assert.Equal(new[] { "北湖", "新晴川", "晴川", "雲溪", "南港口" }, stops.StopTimesCollection.Select(s => s.StationName.Zh_tw));
            Assert.Contains("1025(山線)", Screen.Render());

            // back: the page clears the selection (the null is not opened); the same row opens again
            Screen.Back();
            Until(() => Top(app) == page);
            Assert.Null(vm.SelectedDailyTimetable);
            Tap("1025");
            Until(() => Top(app) is TransferQuideTrainStopPage);
        });

        /// <summary>
        /// Builds the stop model directly for a southbound train at station 117 and for train 1001,
        /// checking how stops are coloured at 12:05.
        /// </summary>
        [Fact]
        public void TrainStopsMarkTheQueriedStationAndTheStopsTheTrainHasLeft() => AtNoon(() =>
        {
            StartApp();
            var train = new PtxTRAService().GetTRADailyTimetable(null, "117").TrainToSouth.First();
            var vm = Phone.Invoke(() => new TransferQuideTrainStopModel(new PtxTRADailyTimetable
            {
                TrainNo = train.TrainNo, StationID = "T2", TrainDate = train.TrainDate
            }));
            // 12:00 from 北湖 leaves 新晴川 at 12:10: not yet left at 12:05
            Assert.False(vm.TrainLeaving);
            // Stop index 1 has not yet been left, so it gets the colours checked here rather than
            // grey.
            Assert.Equal(Color.FromHex("#FFCD69"), vm.StopTimesCollection[1].BoxColor);
            Assert.Equal(Color.FromHex("#309CDB"), vm.StopTimesCollection[1].LabelColor);

            var early = Phone.Invoke(() => new TransferQuideTrainStopModel(new PtxTRADailyTimetable { TrainNo = "1001", StationID = "T2", TrainDate = train.TrainDate }));
            // Train 1001 counts as having left by 12:05, so every stop other than T2 is grey.
            Assert.True(early.TrainLeaving);
            Assert.All(early.StopTimesCollection.Where(s => s.StationID != "T2"), s => Assert.Equal(Color.Gray, s.LabelColor));
        });

        [Fact]
        public void GuideHighSpeedRailPageShowsTheNextStopsOfThePickedStation() => AtNoon(() =>
        {
            var app = Home();
            var page = TransferCard(app, "高鐵轉乘資訊");
            var vm = (TransferGuideHighSpeedRailViewModel)page.BindingContext;
            Assert.True(vm.PtxThsrDailyTimetableGoNorthMessageIsShow && vm.PtxThsrDailyTimetableGoSouthMessageIsShow);

            Assert.True(Screen.Pick("市政中心", "高鐵晴川"));

            var north = vm.PtxThsrDailyTimetableGoNorthCollection.First();
            // The first northbound train shows its next two stops with their times and no third
            // stop.
            Assert.Equal(("12:08", "中嶺", "12:17", "北城", "12:26", null), (north.DepartureTime, north.FirstStop, north.FirstTime, north.SecondStop, north.SecondTime, north.ThirdStop));
            var south = vm.PtxThsrDailyTimetableGoSouthCollection.First();
            Assert.Equal(("12:08", "南原", "海灣"), (south.DepartureTime, south.FirstStop, south.SecondStop));
            // SouthStopsSort numbers the southbound rows 0, 1, 2 and so on, in list order.
            Assert.Equal(Enumerable.Range(0, vm.PtxThsrDailyTimetableGoSouthCollection.Count), vm.PtxThsrDailyTimetableGoSouthCollection.Select(t => t.SouthStopsSort));
        });

        [Fact]
        public void StationHighSpeedRailPageHighlightsTheTappedTrain() => AtNoon(() =>
        {
            var app = Home();
            var page = StationTransferCard(app, "高鐵晴川", "高鐵轉乘資訊");
            Assert.Contains("高鐵轉乘資訊", Screen.Render());
            var vm = (TransferQuideHighSpeedRailViewModel)page.BindingContext;
            var rows = vm.PtxThsrDailyTimetableGoNorthCollection;
            // 23 northbound trains remain after 12:05.
            Assert.Equal(23, rows.Count);

            Tap(rows[1].TrainNo);

            // Tapping a row stores that very row as the page's current item.
            Assert.Same(rows[1], Field<PtxThsrDailyTimetable>(page, "ptxThsrDailyTimetableCurrentItem"));
            // Only the tapped row's flag is set, and rows 1 to 3 take the three colours in that
            // order.
            Assert.Equal(new[] { false, true, false }, rows.Take(3).Select(t => t.IsPtxThsrDailyTimetabletNth));
            Assert.Equal(new[] { "52c8f2", "222f3e", "304860" }.Select(c => Color.FromHex(c)), new[] { rows[1], rows[2], rows[3] }.Select(t => t.ColorSanme));

            // the tap points the list at the collection itself: a reload still reaches it
            BackendServer.Clock = () => DateTime.Today.AddHours(20).AddMinutes(5);
            Phone.Invoke(() => vm.ReloadHighSpeedRailPageCommand.Execute(null));
            // At 20:05 the reload leaves 7 northbound trains, and the list's ItemsSource must show
            // exactly those 7.
            Assert.Equal(7, Phone.Invoke(() => ((IEnumerable)Field<ListView>(page, "PtxThsrDailyTimetableGoNorthList").ItemsSource).Cast<object>().Count()));
        });

        [Fact]
        public void StationHighSpeedRailPageTakesAClearedSelectionInEitherTab() => AtNoon(() =>
        {
            var app = Home();
            var page = StationTransferCard(app, "高鐵晴川", "高鐵轉乘資訊");
            var vm = (TransferQuideHighSpeedRailViewModel)page.BindingContext;
            var errors = new StringWriter();
            var stderr = Console.Error;
            Console.SetError(errors); // the main thread reports what would end the app here
            try
            {
                // For each tab, the row at index 1 of that direction is tapped and its selection
                // is then cleared.
                foreach (var (tab, list, train) in new[] { ("北上", "PtxThsrDailyTimetableGoNorthList", vm.PtxThsrDailyTimetableGoNorthCollection[1].TrainNo),
                                                           ("南下", "PtxThsrDailyTimetableGoSouthList", vm.PtxThsrDailyTimetableGoSouthCollection[1].TrainNo) })
                {
                    Tap(tab);
                    Tap(train);
                    var tapped = Field<PtxThsrDailyTimetable>(page, "ptxThsrDailyTimetableCurrentItem");
                    Assert.Equal(train, tapped.TrainNo);
                    // Clears the selection on the phone thread. The empty Invoke that follows lets
                    // work queued by that change run before the check.
                    Phone.Invoke(() => Field<ListView>(page, list).SelectedItem = null);
                    Phone.Invoke(() => { });
                    // Clearing must not replace or null the stored current item.
                    Assert.Same(tapped, Field<PtxThsrDailyTimetable>(page, "ptxThsrDailyTimetableCurrentItem"));
                }
            }
            finally
            {
                Console.SetError(stderr);
            }
            // Nothing written to the error stream may name an exception.
            Assert.DoesNotContain("Exception", errors.ToString());
        });

        [Fact]
        public void AFailedCallShowsTheConnectionError()
        {
            var app = StartApp();
            Phone.SetOnline(false);
            try
            {
                // The page is opened on a station built by Station while offline, so its timetable
                // call fails and the connection alert shows.
                Open(app, () => new TransferQuideHighSpeedRailPage(Station("119")));
                Until(() => LastAlert()?.Message == "連線異常，請檢查網路連線");
            }
            finally
            {
                Phone.SetOnline(true);
            }
        }
    }
}
