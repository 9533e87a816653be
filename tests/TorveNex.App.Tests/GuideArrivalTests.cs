/*
 * Drives a started app through its side menu to check guide maps, arrival times with one train's
 * stop list, saved favourite trips, and how countdowns behave when a page is left and re-entered.
 * Each test instance starts the fixture and freezes the backend clock at 08:00 on a weekday, so
 * timetable asserts such as the 6-minute gap give the same result on every run. Open pushes a menu
 * entry, waits for the target page with no popup left, and reads its view model through
 * Phone.Invoke. Later steps tap, pick or run commands, then poll with Until before asserting.
 */
using System;
using System.Linq;
using Host;
using Platform;
using Rg.Plugins.Popup.Services;
using TorveNex.App.Models;
using TorveNex.App.Services;
using TorveNex.App.ViewModels;
using TorveNex.App.ViewModels.MyFavorite;
using TorveNex.App.Views;
using Xamarin.Forms;
using Xunit;
using static TorveNex.App.Tests.AppFixture;

namespace TorveNex.App.Tests
{
    /// <summary>Guide maps, arrival times, train detail and favourite trips (issue 8), from the side menu of a started app.</summary>
    public class GuideArrivalTests : IDisposable
    {
        /// <summary>
        /// Field initialisers run before the constructor body, so this captures the clock as it was
        /// before At replaces it, and Dispose can put that clock back.
        /// </summary>
        readonly Func<DateTime> clock = BackendServer.Clock;

        public GuideArrivalTests()
        {
            AppFixture.Start();
            At("2025-05-07 08:00"); // a Wednesday morning
        }

        /// <summary>
        /// xUnit disposes each test class instance after its test, even when an assert fails, so
        /// the shared clock is always restored.
        /// </summary>
        public void Dispose() => BackendServer.Clock = clock;

        /// <summary>
        /// The lambda parses the same text on every call, so the backend sees a frozen moment
        /// rather than a clock that advances during the test.
        /// </summary>
        static void At(string time) => BackendServer.Clock = () => DateTime.Parse(time);

        /// <summary>A started app on its loaded home page (GPS by 市政中心), the entry opened from the side menu (of the stations page if asked).</summary>
        static (App app, TViewModel vm) Open<TPage, TViewModel>(string entry, bool fromStations = false)
        {
            var app = Home();
            if (fromStations) Stations(app);
            Menu(entry);
            // Also waiting for an empty popup list lets the menu or loading popup close first, so
            // the binding context read next belongs to the settled page.
            Until(() => Top(app) is TPage && Popups().Count == 0);
            // The cast throws if the page is bound to another view model type, so a wrong page
            // fails the test here rather than later.
            return (app, Phone.Invoke(() => (TViewModel)Top(app).BindingContext));
        }

        /// <summary>
        /// Turns "hh:mm" text into a TimeSpan so the times can be compared and subtracted, e.g.
        /// T("08:09") - T("08:03") is 6 minutes.
        /// </summary>
        static TimeSpan T(string hhmm) => TimeSpan.Parse(hhmm);

        [Fact]
        public void GuideMapOpensAStationsMapWithItsShopsAndAShopsPage()
        {
            var (app, map) = Open<GuideMapPage, GuideMapViewModel>("捷伴台中遊");
            Assert.EndsWith("img/guide-map.png", map.AccompanyMelletoConfigViewModel.FileActualPath);

            Tap("Select110");
            // The site page fills AccompanyMelletoConfigViewModel after it appears, so the wait
            // also requires it to be non-null before it is read.
            Until(() => Top(app) is GuideMapSitePage p && ((GuideMapSiteViewModel)p.BindingContext).AccompanyMelletoConfigViewModel != null && Popups().Count == 0);
            var site = Phone.Invoke(() => (GuideMapSiteViewModel)Top(app).BindingContext).AccompanyMelletoConfigViewModel;
            Assert.EndsWith("img/guide-110.png", site.FileActualPath);
            // Assert.Equal on two sequences compares them element by element, so the order of the
            // two stores is checked too.
            Assert.Equal(new[] { "市政中心便利商店", "晴川麵包坊" }, site.SiteStoreList.Select(s => s.StoreName));

            Tap("晴川麵包坊");
            Until(() => Top(app) is MerchantIntroductionPage);
            Assert.Contains("手作麵包與咖啡", Screen.Render());
        }

        [Fact]
        public void ArrivalTimesShowTheNearestStationAndATrainShowsItsStopsFaresAndTimes()
        {
            var (app, vm) = Open<ArrivalTimePage, ArrivalTimeViewModel>("列車到站", fromStations: true);
            // Opened from the stations page, the selected site must still be the one nearest the
            // fixture's position, code 110.
            Assert.Equal("110", vm.SelectedSite.SiteCode);
            var st = vm.StationTime;
            Assert.Equal("2025-05-07", st.ThatDate);
            // With the clock frozen at 08:00 the next train must leave within five minutes, e.g.
            // 08:03, which puts the second one at 08:09.
            Assert.InRange(T(st.ToHSRNextTime), T("08:00"), T("08:05"));
            Assert.Equal(6, (T(st.ToHSRSecondTime) - T(st.ToHSRNextTime)).TotalMinutes); // weekdays 07:00-09:00 every 6 minutes
            Assert.Equal(new[] { "第1月台 往高鐵晴川", "第2月台 往嵐山機廠" }, vm.StationScheduleCollection.Select(g => g.Key));
            // Group 1 is the second platform, so its first row must show the same time as the next
            // train in that direction.
            Assert.Equal(st.ToBMSNextTime, vm.StationScheduleCollection[1].First().ArrivalTime);

            // The label is built from the next time, so the tap only matches the row that shows
            // exactly that value.
            Tap("下一班 " + st.ToHSRNextTime);
            Until(() => Top(app) is ArrivalTimeTrainDetailPage p && ((ArrivalTimeTrainDetailViewModel)p.BindingContext).ArrivalTimeTrainDetailCollection != null);
            var detail = Phone.Invoke(() => (ArrivalTimeTrainDetailViewModel)Top(app).BindingContext);
            var stops = detail.ArrivalTimeTrainDetailCollection;
            Assert.Equal(new[] { "110", "111", "112", "113", "114", "115", "116", "117", "118", "119" }, stops.Select(s => s.StopSiteCode));
            Assert.Equal("第1月台", detail.Platform);
            Assert.Equal("往高鐵晴川 下一班車", detail.DirectionAndNextOrSecond);
            // Only the boarding stop is highlighted, in gold and red, and it costs 0.
            Assert.Equal((st.ToHSRNextTime, "0", Color.Gold, Color.Red), (stops[0].ArrivalTime, stops[0].GeneralFare, stops[0].CircleColor, stops[0].TextColor));
            Assert.All(stops.Skip(1), s => Assert.Equal((Color.White, Color.Black), (s.CircleColor, s.TextColor)));
            // Comparing the stop times with a sorted copy of them checks that the times never go
            // backwards along the ten stops.
            Assert.Equal(stops.Select(s => T(s.ArrivalTime)).OrderBy(t => t), stops.Select(s => T(s.ArrivalTime)));
            // the fares are those of the station's fare tab
            var fare = new FareTimeService().GetFareTime("110").First(f => f.EndStationSiteCode == "119");
            // Stop 9 is 119, the last in the list, so its three fares must equal the fare
            // service's entry from 110 to 119.
            Assert.Equal((fare.GeneralFare, fare.ElectronicFare, fare.RespectFare), (stops[9].GeneralFare, stops[9].ElectronicFare, stops[9].RespectFare));
        }

        [Fact]
        public void FavouriteTripsShowTheirNextTrainsAndAllThreeSlotsComeBackAtTheNextStart()
        {
            var (_, vm) = Open<MyFavoritePage, MyFavoriteViewModel>("我的最愛");
            // The failure message includes the rendered screen, which shows what the picker held
            // when Pick returned false.
            foreach (var (picker, item) in new[] { ("往高鐵起站3", "松濤"), ("往高鐵迄站3", "南湖"), ("往機廠起站3", "雲台"), ("往機廠迄站3", "書院") })
                Assert.True(Screen.Pick(picker, item), picker + "\n" + Screen.Render());
            // The property pattern is false for both null and empty strings, so the wait ends only
            // once this last slot has a real time.
            Until(() => vm.MyFavoriteResultModel?.BMS_ZoneModel_3.NextArrivalTimeEnd is { Length: > 0 });
            var trip = vm.MyFavoriteResultModel.HSR_ZoneModel_3;
            Assert.InRange(T(trip.NextArrivalTimeStart), T("08:00"), T("08:05"));
            Assert.True(T(trip.NextArrivalTimeEnd) > T(trip.NextArrivalTimeStart));
            Assert.Equal(6, (T(trip.SecondArrivalTimeEnd) - T(trip.NextArrivalTimeEnd)).TotalMinutes);
            // Slot 1 was never picked, so its next time stays an empty string.
            Assert.Equal("", vm.MyFavoriteResultModel.HSR_ZoneModel_1.NextArrivalTimeStart);

            // slot 3 was saved but never read back (the mend)
            var (_, again) = Open<MyFavoritePage, MyFavoriteViewModel>("我的最愛");
            // The four picked station names come back as these codes, e.g. the start 104 and the
            // end 112 of the first trip.
            Assert.Equal(("104", "112"), (again.MyFav_HSR_Start_Site3?.SiteCode, again.MyFav_HSR_End_Site3?.SiteCode));
            Assert.Equal(("115", "108"), (again.MyFav_BMS_Start_Site3?.SiteCode, again.MyFav_BMS_End_Site3?.SiteCode));
            // Because the clock is frozen, the reopened page must compute the same end time as the
            // first visit.
            Assert.Equal(trip.NextArrivalTimeEnd, again.MyFavoriteResultModel.HSR_ZoneModel_3.NextArrivalTimeEnd);
        }

        [Fact]
        public void CountdownsStopWhenLeftAndRestartOnReturnAndBackFirstClosesAPopup()
        {
            var (app, vm) = Open<ArrivalTimePage, ArrivalTimeViewModel>("列車到站");
            // A countdown below 15 shows the page's reload timer is running before the network is
            // cut.
            Until(() => vm.ReloadCountDown < 15);

            // offline (the app's notice covers the screen), a train's stops cannot load
            Phone.SetOnline(false);
            Phone.Invoke(() => vm.ToBMSSecondCommand.Execute(null));
            Until(() => LastAlert() != null);
            Assert.Equal("連線異常，請檢查網路連線", LastAlert().Message);
            Tap("關閉");
            // IsClosePage turns true once the alert is closed and the page is left, which is when
            // its countdown should stop.
            Until(() => vm.IsClosePage);
            Phone.SetOnline(true);
            Phone.Run(TimeSpan.FromMilliseconds(300));
            Until(() => Popups().Count == 0); // the app's notice
            Screen.Back();
            // On return IsClosePage must go false and the countdown must tick again.
            Until(() => Top(app) is ArrivalTimePage && !vm.IsClosePage);
            Until(() => vm.ReloadCountDown < 15);

            // the hardware back key closes an open popup first, then leaves the page
            Tap("OpenMenu");
            Until(() => Popups().LastOrDefault() is MenuPopupPage);
            // The first back press goes to the open popup, so the arrival page stays on top.
            Phone.Invoke(() => Nav(app).SendBackButtonPressed());
            Until(() => Popups().Count == 0);
            Assert.IsType<ArrivalTimePage>(Top(app));
            Phone.Invoke(() => Nav(app).SendBackButtonPressed());
            // With no popup left, the second press leaves the page and goes back home.
            Until(() => Top(app) is IndexPage);

            // the favourites' countdown comes back with its page too
            Tap("OpenMenu");
            Until(() => Popups().LastOrDefault() is MenuPopupPage);
            Tap("我的最愛");
            Until(() => Top(app) is MyFavoritePage);
            var favourites = Phone.Invoke(() => (MyFavoriteViewModel)Top(app).BindingContext);
            Tap("OpenMenu");
            Until(() => Popups().LastOrDefault() is MenuPopupPage);
            Tap("設定");
            // Opening settings from the favourites page must mark it closed, and going back must
            // restore its countdown just like the arrival page's.
            Until(() => favourites.IsClosePage);
            Screen.Back();
            Until(() => Top(app) is MyFavoritePage && !favourites.IsClosePage);
            Until(() => favourites.ReloadCountDown < 15);
        }
    }
}
