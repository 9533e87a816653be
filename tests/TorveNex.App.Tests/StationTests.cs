/*
 * Opens the station list from the side menu and walks into a station page, its tabs and a shop
 * page. It checks both the rendered screen and the view models. The helpers build on each other:
 * OpenStations waits for the list to be filled, OpenStation taps a name and waits for the detail
 * page with no popup left, and TapTab waits for popups to clear after each switch. One test points
 * AppConfig.ApiUrl at an unreachable address before the tap and restores it in finally.
 */
using System;
using System.Linq;
using Host;
using Platform;
using Rg.Plugins.Popup.Services;
using TorveNex.App.Common;
using TorveNex.App.ViewModels;
using TorveNex.App.Views;
using Xunit;
using static TorveNex.App.Tests.AppFixture;

namespace TorveNex.App.Tests
{
    /// <summary>The station list, the station page's four tabs and the shop page (issue 7), from the app's start.</summary>
    public class StationTests
    {
        public StationTests() => AppFixture.Start();

        /// <summary>Starts the app and taps 捷運車站 in the side menu (with the web API at api from then on, if given).</summary>
        static App StartAndTapStations(string api = null)
        {
            var app = Home();
            Tap("OpenMenu");
            Until(() => Popups().LastOrDefault() is MenuPopupPage);
            // Set after the menu is open and before the entry is tapped, so the station list's
            // load uses that address.
            AppConfig.ApiUrl = api ?? AppConfig.ApiUrl;
            Tap("捷運車站");
            return app;
        }

        static App OpenStations()
        {
            var app = StartAndTapStations();
            // Waits for both the page and a non-empty site list, so callers can tap station names
            // at once.
            Until(() => Top(app) is StationNetworkPage p && ((StationNetworkViewModel)p.BindingContext).SiteCollection.Count > 0);
            return app;
        }

        /// <summary>Opens the station page of the station showing name.</summary>
        static StationNetworkDetailViewModel OpenStation(App app, string name)
        {
            Assert.True(Screen.Tap(name));
            Until(() => Top(app) is StationNetworkDetailPage && Popups().Count == 0);
            return Phone.Invoke(() => (StationNetworkDetailViewModel)Top(app).BindingContext);
        }

        static void TapTab(string tab)
        {
            Assert.True(Screen.Tap(tab));
            Until(() => Popups().Count == 0);
        }

        [Fact]
        public void StationListIsInLineOrderAndATapOpensTheStation()
        {
            var app = OpenStations();
            var sites = ((StationNetworkViewModel)Top(app).BindingContext).SiteCollection;
            // 18 stations in line order. The first has no line drawn above it and the last none
            // below.
            Assert.Equal(new[] { "103a", "103", "104", "105", "106", "107", "108", "109", "110", "111", "112", "113", "114", "115", "116", "117", "118", "119" },
                sites.Select(s => s.SiteCode));
            Assert.False(sites[0].IsShowUpLine);
            Assert.False(sites[17].IsShowDownLine);

            var station = OpenStation(app, "市政中心");
            Assert.Equal("110", station.SiteViewModel.SiteCode);
            Assert.Contains("市政中心", Screen.Render());
        }

        [Fact]
        public void FareTabListsEveryStationWithItsFareAndRideTime()
        {
            var station = OpenStation(OpenStations(), "市政中心");
            var rows = station.FareTimeCollection;
            Assert.Equal(18, rows.Count);
            // One row per station, numbered 1 to 18. Index 8 is station 110 itself with fare 0,
            // which must not render as $0.
            Assert.Equal(Enumerable.Range(1, 18), rows.Select(r => r.SN.Value));
            Assert.Equal("0", rows[8].GeneralFare);
            var screen = Screen.Render();
            Assert.Contains("$" + rows[0].GeneralFare, screen);
            Assert.Contains("乘車時間" + rows[17].SpendTime + "分", screen);
            Assert.DoesNotContain("$0", screen);
        }

        [Fact]
        public void InfoTabShowsScheduleNoteFacilitiesExitsAndLockers()
        {
            var station = OpenStation(OpenStations(), "市政中心");
            TapTab("車站介紹");
            var screen = Screen.Render();
            // The rendered info tab must include the note from the view model, along with
            // schedule, facility, exit and locker text.
            foreach (var text in new[] { "首班車", "往高鐵站", "往103A", "尖峰", "電梯", "市府大道東側", "大型置物櫃", "中型置物櫃", station.SiteNote })
                Assert.Contains(text, screen);
            Assert.StartsWith("本站位於", station.SiteNote);
            Assert.Equal(4, station.SiteGateWayCollection.Count);
        }

        [Fact]
        public void TransferTabListsTheEntriesTheStationHas()
        {
            var app = OpenStations();
            // The high-speed-rail station offers all six transfer entries, while the city-centre
            // station has bus transfer but no rail entries.
            OpenStation(app, "高鐵晴川");
            TapTab("轉乘導引");
            var screen = Screen.Render();
            foreach (var text in new[] { "公車轉乘資訊", "公共自行車轉乘資訊", "台鐵轉乘資訊", "高鐵轉乘資訊", "停車場服務資訊", "計程車服務資訊" })
                Assert.Contains(text, screen);

            Screen.Back();
            Until(() => Top(app) is StationNetworkPage);
            OpenStation(app, "市政中心");
            TapTab("轉乘導引");
            screen = Screen.Render();
            Assert.Contains("公車轉乘資訊", screen);
            Assert.DoesNotContain("台鐵轉乘資訊", screen);
            Assert.DoesNotContain("高鐵轉乘資訊", screen);
        }

        [Fact]
        public void ShopTapOpensTheShopWithItsCurrentActivities()
        {
            var app = OpenStations();
            OpenStation(app, "市政中心");
            TapTab("景點商家");
            Assert.True(Screen.Tap("晴川麵包坊"));
            Until(() => Top(app) is MerchantIntroductionPage);
            var screen = Screen.Render();
            Assert.Contains("營業時間：07:00-21:00", screen);
            Assert.Contains("憑晴川通卡購買咖啡折10元", screen);
            // A shop with current activities shows its hours and active offers only.
            Assert.DoesNotContain("開幕慶", screen); // ended
        }

        [Fact]
        public void StationPageStillWorksAfterAShopAndShowsWhatAStationLacks()
        {
            var app = OpenStations();
            var station = OpenStation(app, "市政中心");
            TapTab("景點商家");
            Assert.True(Screen.Tap("晴川麵包坊"));
            Until(() => Top(app) is MerchantIntroductionPage);
            Screen.Back();
            Until(() => Top(app) is StationNetworkDetailPage);
            // Returning from a shop must leave the station page idle, so a second shop can be
            // opened.
            Assert.False(station.IsBusy);
            Assert.True(Screen.Tap("市政中心便利商店"));
            Until(() => Top(app) is MerchantIntroductionPage);
            Assert.Contains("目前無優惠活動", Screen.Render());

            Screen.Back();
            Screen.Back();
            Until(() => Top(app) is StationNetworkPage);
            OpenStation(app, "青苑");
            TapTab("景點商家");
            // A station without shops shows the no-data text, and its info tab has no lockers.
            Assert.Contains("查無資料", Screen.Render());
            TapTab("車站介紹");
            Assert.DoesNotContain("置物櫃", Screen.Render());

            Screen.Back();
            Until(() => Top(app) is StationNetworkPage);
            OpenStation(app, "高鐵晴川");
            TapTab("車站介紹");
            // At the high-speed-rail station, the info tab omits the toward-HSR direction but
            // keeps the other one.
            Assert.DoesNotContain("往高鐵站", Screen.Render());
            Assert.Contains("往103A", Screen.Render());
        }

        [Fact]
        public void StationListWithoutTheBackendSaysTheConnectionFailed()
        {
            var url = AppConfig.ApiUrl;
            try
            {
                // Nothing listens at port 9 on loopback, so the list load fails and raises the
                // connection alert.
                var app = StartAndTapStations("http://127.0.0.1:9/");
                Until(() => LastAlert()?.Message == "連線異常，請檢查網路連線");
                Assert.Empty(((StationNetworkViewModel)Top(app).BindingContext).SiteCollection);
            }
            finally
            {
                AppConfig.ApiUrl = url;
            }
            // The alert is closed only after the URL has been restored.
            LastAlert().Answer("關閉");
        }
    }
}
