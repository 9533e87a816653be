/*
 * Drives a started app through the AppFixture screen helpers. Each test starts from Home(),
 * reaches a page by tapping a home tile label or a side-menu entry, then waits with Until for the
 * expected top page or popup state before asserting. The tests for the hidden tile and the font
 * size change a stored SystemConfigService value and put it back in a finally block. The push test
 * asks the backend directly over HTTP to see what the app sent. The web-page test raises
 * navigation events on the page's web view and checks which URLs reach Phone.Opened.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using Host;
using Platform;
using Rg.Plugins.Popup.Services;
using TorveNex.App.Common;
using TorveNex.App.Models;
using TorveNex.App.Renderer;
using TorveNex.App.Services;
using TorveNex.App.ViewModels;
using TorveNex.App.Views;
using Xamarin.Forms;
using Xunit;
using static TorveNex.App.Tests.AppFixture;

namespace TorveNex.App.Tests
{
    /// <summary>The side menu, home tiles, settings, bulletin, events and in-app browser (issue 4), driven on the screen of a started app.</summary>
    public class MenuSettingsTests
    {
        /// <summary>
        /// One client shared by all tests in the class; only the push test uses it, to read the
        /// token record straight from the backend.
        /// </summary>
        static readonly HttpClient Http = new HttpClient();

        /// <summary>
        /// xUnit builds a new instance for each test, so the fixture's Start runs before every
        /// test.
        /// </summary>
        public MenuSettingsTests() => AppFixture.Start();

        /// <summary>A started app on its loaded home page, the advert closed.</summary>
        static int Depth(App app) => Phone.Invoke(() => Nav(app).Navigation.NavigationStack.Count);

        /// <summary>
        /// Opens settings from the side menu, then opens the menu again over that page and taps the
        /// same entry. The menu must close, and no second settings page may be pushed, so the stack
        /// holds home plus settings: depth 2.
        /// </summary>
        [Fact]
        public void SideMenuListsEveryEntryAndATapClosesItAndOpensThePageOnce()
        {
            var app = Home();
            Menu("設定");
            Until(() => Top(app) is SystemSettingPage);
            // Opening a page from the menu must leave no popup on screen.
            Assert.Empty(Popups());

            Tap("OpenMenu");
            Assert.Contains("公告訊息", Screen.Render());
            Assert.Contains("活動訊息", Screen.Render());
            Tap("設定");
            Until(() => Popups().Count == 0);
            // Gives any late navigation from the tap time to run before counting, so a duplicate
            // push would show as depth 3.
            Phone.Run(TimeSpan.FromMilliseconds(300));
            Assert.Equal(2, Depth(app));
        }

        /// <summary>
        /// Each settings entry must push its own page type. After each one, going back must land on
        /// settings again before the next entry is tapped: four round trips.
        /// </summary>
        [Fact]
        public void SettingsEntriesOpenTheirPages()
        {
            var app = Home();
            // Here settings is reached through its home tile label, not through the side menu.
            Tap("設定");
            Until(() => Top(app) is SystemSettingPage);
            foreach (var (entry, page) in new[] { ("選單設定", typeof(ShortcutButtonPage)), ("推播通知", typeof(BroadcastPage)), ("字型大小設定", typeof(FontSettingPage)), ("版權宣告", typeof(PtxApiUseAnnouncementPage)) })
            {
                Tap(entry);
                Until(() => Top(app).GetType() == page);
                Screen.Back();
                Until(() => Top(app) is SystemSettingPage);
            }
        }

        [Fact]
        public void HiddenTileLeavesHomeButStaysInTheSideMenu()
        {
            var app = Home();
            var settings = new SystemConfigService();
            // The finally block resets the Bulletin value to an empty string whether or not the
            // asserts pass.
            try
            {
                Tap("設定");
                Tap("選單設定");
                Until(() => Top(app) is ShortcutButtonPage);
                Tap("公告訊息");
                // The tap writes the value synchronously enough to read it at once, as the string
                // "False".
                Assert.Equal("False", settings["Bulletin"]);

                Screen.Back();
                Screen.Back();
                Until(() => Top(app) is IndexPage);
                // The home tiles must equal the full function list minus the Bulletin code, in the
                // same order; the side menu still opens that page below.
                Assert.Equal(Vm(app).FunctionMenuCollection.Where(m => m.FunctionCode != "Bulletin"), Vm(app).MainPageFunctionMenuCollection);
                Menu("公告訊息");
                Until(() => Top(app) is BulletinPage);
            }
            finally { settings["Bulletin"] = ""; }
        }

        [Fact]
        public void PushSwitchIsKeptAndSentWithTheDeviceToken()
        {
            var app = Home();
            var settings = new SystemConfigService();
            // Reads the record the backend keeps for the test device token; Result blocks the test
            // thread until the reply arrives.
            string Push() => Http.GetStringAsync(AppConfig.ApiUrl + "api/UserToken/GetUserToken?token=token-test").Result;
            // Waits until registration has reached the backend with push on, so the first toggle
            // is a true-to-false change.
            Until(() => Push().Contains("\"IsPush\":true"));
            Tap("設定");
            Tap("推播通知");
            Until(() => Top(app) is BroadcastPage);

            Tap("推播通知");
            Assert.Equal("False", settings["IsFcmPush"]);
            // Checked without Until, so the update must already be on the backend when the tap
            // returns; the second toggle must restore both values.
            Assert.Contains("\"IsPush\":false", Push());
            Tap("推播通知");
            Assert.Equal("True", settings["IsFcmPush"]);
            Assert.Contains("\"IsPush\":true", Push());
        }

        [Fact]
        public void FontSizeChangesAtOnceAndIsKept()
        {
            var app = Home();
            try
            {
                Tap("設定");
                Tap("字型大小設定");
                Until(() => Top(app) is FontSettingPage);
                // Moving from the default to the large option changes app resources at once: FS-14
                // becomes 18 and FS-28 becomes 32, four points over each, and the stored
                // FontSizeSetting becomes "2".
                Assert.True(Screen.Pick("字型中(預設)", "字型大"));
                Assert.Equal(18, Convert.ToDouble(app.Resources["FS-14"]));
                Assert.Equal(32, Convert.ToDouble(app.Resources["FS-28"]));
                Assert.Equal("2", new SystemConfigService()["FontSizeSetting"]);

                Screen.Back();
                Tap("字型大小設定");
                Until(() => Top(app) is FontSettingPage);
                // After reopening, the page must render the large option in angle brackets, as the
                // picker's current choice; the finally block stores "1" again.
                Assert.Contains("<字型大>", Screen.Render());
            }
            finally { new SystemConfigService()["FontSizeSetting"] = "1"; }
        }

        [Fact]
        public void CopyrightShowsTheNoticeAndVersionAndOpensTheDataSite()
        {
            var app = Home();
            Tap("設定");
            Tap("版權宣告");
            Until(() => Top(app) is PtxApiUseAnnouncementPage);
            Assert.Contains("交通部TDX運輸資料流通服務平臺", Screen.Render());
            Assert.Contains("版本 1", Screen.Render());
            Tap("https://tdx.transportdata.tw/");
            // Phone.Opened records the URLs handed to the launcher, and the last one must be the
            // tapped link.
            Until(() => Phone.Opened.LastOrDefault() == "https://tdx.transportdata.tw/");
        }

        [Fact]
        public void BulletinListsThePublishedNewestFirstAndATapOpensItsPage()
        {
            var app = Home();
            Menu("公告訊息");
            Until(() => Top(app) is BulletinPage);
            var vm = (NewViewModel)Top(app).BindingContext;
            // The list must be ordered by CreateTime, newest first.
            Assert.Equal(new[] { "2024/06/01", "2024/04/15", "2024/02/20" }, vm.NewsCollection.Select(n => n.CreateTime));

            // Running the load command again must replace the list, not append to it, so the count
            // stays at 3.
            Phone.Invoke(() => vm.LoadNewsCommand.Execute(null));
            Assert.Equal(3, vm.NewsCollection.Count);
            Tap("端午連假疏運措施");
            Until(() => Top(app) is WebViewPage);
            // An item opens a web view whose URL is its page under the API base address.
            Assert.Equal(AppConfig.ApiUrl + "web/notice-holiday", ((WebViewPage)Top(app)).vm.WebViewUrl);
        }

        [Fact]
        public void OpeningAnEventDropsItsDotAndTheHomeBadge()
        {
            var app = Home();
            var tile = Vm(app).MainPageFunctionMenuCollection.Single(m => m.FunctionCode == "Information");
            // Unread count on the home events tile before anything is opened. The events page must
            // show exactly that many red dots among its four events.
            int unread = tile.NotReadCount;
            Menu("活動訊息");
            Until(() => Top(app) is InformationPage);
            var vm = (InformationViewModel)Top(app).BindingContext;
            Until(() => vm.EventCollection.Count == 4);
            Assert.Equal(unread, vm.EventCollection.Count(e => e.RedPointShow));
            var ev = vm.EventCollection.First(e => e.RedPointShow);

            Tap(ev.Title);
            Until(() => Top(app) is NewsDetailPage);
            Screen.Back();
            // Waits for the page to finish its refresh on return, so the dot read next is the
            // reloaded state.
            Until(() => Top(app) is InformationPage && !vm.IsBusy);
            Assert.False(vm.EventCollection.Single(e => e.ID == ev.ID).RedPointShow);
            Phone.Invoke(() => Nav(app).PopToRootAsync());
            // On home, the tile's count must fall by one; for example, 2 unread becomes 1.
            Until(() => Vm(app).MainPageFunctionMenuCollection.Single(m => m.FunctionCode == "Information").NotReadCount == unread - 1);
        }

        [Fact]
        public void WebPageHandsMailAndPdfLinksToTheLauncherOnceAndBackLeavesOnlyIt()
        {
            var app = Home();
            Menu("公告訊息");
            Until(() => Top(app) is BulletinPage);
            Tap("電子票證乘車優惠調整說明");
            Until(() => Top(app) is WebViewPage);
            var web = Phone.Invoke(() => Top(app).FindByName<CustomWebView>("customWebView"));
            // Raises the web view's navigating event as the platform would, and returns whether
            // the page cancelled it. Here a cancelled URL is one the page handed on instead of
            // loading.
            bool Navigate(string url)
            {
                var args = new WebNavigatingEventArgs(WebNavigationEvent.NewPage, null, url);
                Phone.Invoke(() => ((IWebViewController)web).SendNavigating(args));
                return args.Cancel;
            }
            int opened = Phone.Opened.Count;
            Assert.True(Navigate("mailto:service@example.invalid"));
            Assert.True(Navigate(AppConfig.ApiUrl + "files/fare.pdf"));
            // An ordinary page under the API stays in the web view and is not cancelled.
            Assert.False(Navigate(AppConfig.ApiUrl + "web/fans"));
            // Exactly the two cancelled URLs are new in Phone.Opened, each once and in order.
            Assert.Equal(new[] { "mailto:service@example.invalid", AppConfig.ApiUrl + "files/fare.pdf" }, Phone.Opened.Skip(opened));

            // Pushes a second web page on top. Its back button must return to the page below, and
            // the next back must leave for the bulletin list, so each tap pops one page.
            var below = Top(app);
            Open(app, () => new WebViewPage(AppConfig.ApiUrl + "web/fans"));
            Tap("返回");
            Until(() => Top(app) == below);
            Tap("返回");
            Until(() => Top(app) is BulletinPage);
        }

        [Fact]
        public void ListsOfflineShowTheirErrors()
        {
            var app = Home();
            Phone.SetOnline(false);
            try
            {
                // The pages are pushed directly with empty lists, so their own loads run while
                // offline and raise the connection alerts.
                Phone.Invoke(() => Nav(app).PushAsync(new BulletinPage(new List<Event>())));
                Until(() => LastAlert()?.Message == "取得公告訊息異常，請檢查網路連線狀況");
                // Closes the first alert so it no longer sits over the next page; the finally
                // block puts the phone back online.
                LastAlert().Answer("關閉");
                Phone.Invoke(() => Nav(app).PushAsync(new InformationPage(new List<Event>())));
                Until(() => LastAlert()?.Message == "取得活動訊息異常，請檢查網路連線狀況");
                LastAlert().Answer("關閉");
            }
            finally { Phone.SetOnline(true); }
        }
    }
}
