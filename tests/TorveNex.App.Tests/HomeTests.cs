/*
 * Starts the app in many states (offline, with a frozen backend clock, in emergency mode, through
 * deep links, with a newer server version or a device token) and checks what the home page and its
 * view model show. Each test instance starts the fixture. StartApp then builds the app, and
 * Loaded, Until and Phone.Invoke wait on it or act on it. Helpers reach the backend directly over
 * HTTP, switch its emergency setting, and call MainViewModel's private unread-count methods by
 * reflection. Tests that change shared state (the network, the clock, the emergency flag, the
 * server config, stored members) put it back in finally blocks, so later tests start from the
 * defaults.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Platform;
using Rg.Plugins.Popup.Services;
using TorveNex.App.Common;
using TorveNex.App.Cores;
using TorveNex.App.Models;
using TorveNex.App.Models.SQLite.DataBase;
using TorveNex.App.Services;
using TorveNex.App.ViewModels;
using TorveNex.App.ViewModels.Member;
using TorveNex.App.Views;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xunit;
using static TorveNex.App.Tests.AppFixture;

namespace TorveNex.App.Tests
{
    /// <summary>The home page's jobs (issue 3), each started as the Host starts the app.</summary>
    public class HomeTests
    {
        /// <summary>
        /// One static HttpClient serves every helper below instead of creating one per request.
        /// </summary>
        static readonly HttpClient Http = new HttpClient();

        public HomeTests() => AppFixture.Start();

        /// <summary>
        /// Blocks on the request and returns the body only for a success status, otherwise null;
        /// the token test relies on that null when no registration exists.
        /// </summary>
        static string Get(string path) => Http.GetAsync(AppConfig.ApiUrl + path).Result is var r && r.IsSuccessStatusCode ? r.Content.ReadAsStringAsync().Result : null;
        /// <summary>
        /// The status is placed in a JSON body such as {"Status":"on"}, and EnsureSuccessStatusCode
        /// throws if the server refuses, so a failed switch fails the test at once.
        /// </summary>
        static void Emergency(string status) => Http.PostAsync(AppConfig.ApiUrl + "api/MainPage/SetEmergencyWebsitSetting",
            new StringContent("{\"Status\":\"" + status + "\"}", Encoding.UTF8, "application/json")).Result.EnsureSuccessStatusCode();
        /// <summary>
        /// Finds a non-public instance method by name and invokes it with no arguments on the
        /// phone's side; a wrong name leaves GetMethod null and the call throws, and the cast
        /// requires an int result.
        /// </summary>
        static int Count(MainViewModel vm, string name) => Phone.Invoke(() =>
            (int)typeof(MainViewModel).GetMethod(name, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(vm, null));

        /// <summary>Waits until the advert popups of earlier starts have closed themselves (5 s after showing).</summary>
        static void AdvertTimersDone() => Thread.Sleep(Math.Max(0, (int)(lastStart.AddSeconds(7) - DateTime.UtcNow).TotalMilliseconds));

        [Fact]
        public void StartStoresTheUuidAppliesTheFontSizeAndOpensHomeWithoutNotice()
        {
            var settings = new SystemConfigService();
            // Clearing the stored font size lets the test see that start writes the default "1".
            settings["FontSizeSetting"] = "";
            var notices = new List<string>();

            var app = StartApp(notices: notices);

            Assert.Equal("test-device", settings["UUID"]);
            Assert.Equal("1", settings["FontSizeSetting"]);
            // With setting "1" both checked sizes come out two above their names: FS-11 is 13 and
            // FS-28 is 30.
            Assert.Equal(13, Convert.ToDouble(app.Resources["FS-11"]));
            Assert.Equal(30, Convert.ToDouble(app.Resources["FS-28"]));
            Assert.IsType<IndexPage>(Nav(app).RootPage);
            Assert.Equal(Color.FromHex("#004876"), Nav(app).BarTextColor);
            Loaded(app);
            Assert.Empty(notices);
            // The server version has not been raised here, so no update prompt may be waiting.
            Assert.DoesNotContain(Phone.PendingAlerts, a => a.Title == "版本更新");
        }

        [Fact]
        public void OfflineStartShowsTheNoticeAndTheReturningNetworkReloadsHome()
        {
            var notices = new List<string>();
            var app = StartApp(notices: notices, online: false);
            try
            {
                Assert.Equal(new[] { "目前網路連線異常，請檢查網路連線" }, notices);
                // Offline, the first popup must be the network tips page, and the notice list
                // holds exactly one message.
                Assert.IsType<InternetTipsPage>(Popups().First());
                Until(() => LastAlert()?.Message == "連線異常，請檢查網路連線");
                // With no network the nearest station is never found, so the name stays at its
                // locating text.
                Assert.Equal("定位中", Vm(app).AdjacentStationName);

                Phone.SetOnline(true);

                Until(() => !Popups().Any(p => p is InternetTipsPage));
                Assert.Equal("網路恢復連線，稍後自動重新讀取資訊", notices.Last());
                // IsReload is set as soon as the network returns. The next wait allows 15 for the
                // reload to clear it and find the station.
                Assert.True(app.IsReload);
                Until(() => !app.IsReload && Vm(app).AdjacentStationName == "市政中心", 15);
                Until(() => !Popups().Any(p => p is LoadingScreenPage));
            }
            finally { Phone.SetOnline(true); }
        }

        [Fact]
        public void OfflineStartShowsTheBackgroundCachedOnline()
        {
            StartApp();
            // The first, online start must cache the default carousel image, so the offline start
            // has a local file to show.
            Until(() => ImageService.CheckImage(Strings.CarouselDefaultImage) != null, 10);
            var app = StartApp(online: false);
            try
            {
                var source = Phone.Invoke(() =>
                {
                    // Builds one slide by hand from the carousel's item template and binds it to
                    // the first event, as the carousel would, to read which source it gets.
                    var slide = (Image)((IndexPage)Nav(app).RootPage).FindByName<CarouselView>("TheCarousel").ItemTemplate.CreateContent();
                    slide.BindingContext = Vm(app).EventCollection[0];
                    return (FileImageSource)slide.Source;
                });
                // Offline, the slide must point at the cached file that ImageService reports
                // rather than a remote address.
                Assert.Equal(ImageService.CheckImage(Strings.CarouselDefaultImage), source.File);
            }
            finally { Phone.SetOnline(true); }
        }

        [Fact]
        public void LostNetworkShowsANoticeAndItsReturnOnADeeperPageAnother()
        {
            var notices = new List<string>();
            var app = StartApp(notices: notices);
            Loaded(app);
            try
            {
                Phone.SetOnline(false);
                Assert.Equal("目前網路連線異常，請檢查網路連線", notices.Single());
                // The notice is shown as a popup and must close on its own while the network is
                // still off.
                Until(() => !Popups().Any(p => p is InternetTipsPage));

                Phone.SetOnline(true); // home is loaded: no notice, no reload
                Assert.Single(notices);

                // Event 0 opens a detail page over home, so the network returns while a deeper
                // page is on top.
                Phone.Invoke(() => Vm(app).CarouselViewEventCommand.Execute(0));
                Until(() => Top(app) is NewsDetailPage);
                Phone.SetOnline(false);
                Until(() => !Popups().Any(p => p is InternetTipsPage));
                Phone.SetOnline(true);
                // This notice differs from the one shown on home, where the data also had to be
                // reloaded.
                Assert.Equal("網路恢復連線", notices.Last());
            }
            finally { Phone.SetOnline(true); }
        }

        [Fact]
        public void OperatingStatusShowsTheLinesStateInColour()
        {
            var clock = BackendServer.Clock;
            try
            {
                // 10:00 is inside service hours, so the status reads normal in green once loaded.
                BackendServer.Clock = () => new DateTime(2025, 5, 1, 10, 0, 0);
                var app = StartApp();
                // Before loading finishes, the status shows its fetching text.
                Assert.Equal("取得營運狀態中", Vm(app).OperatingStatusContent);
                Loaded(app);
                Assert.Equal("全線營運正常", Vm(app).OperatingStatusContent);
                Assert.Equal("#0FBE00", Vm(app).OperatingStatusColor);
            }
            finally { BackendServer.Clock = clock; }
        }

        [Fact]
        public void ReloadButtonFetchesAgainAndRefusesOffline()
        {
            var clock = BackendServer.Clock;
            try
            {
                BackendServer.Clock = () => new DateTime(2025, 5, 1, 10, 0, 0);
                var app = StartApp();
                Loaded(app);
                // The clock moves to 04:00 only after loading, so only the reload can produce the
                // off-hours status with the 06:00 first train in grey.
                BackendServer.Clock = () => new DateTime(2025, 5, 1, 4, 0, 0);

                Phone.Invoke(() => Vm(app).ReloadMainPageCommand.Execute(null));

                Until(() => Vm(app).OperatingStatusContent == "非營運時段，首班車 06:00");
                Assert.Equal("#C3C3C3", Vm(app).OperatingStatusColor);
                Assert.False(app.IsReload);
                Until(() => !Popups().Any(p => p is LoadingScreenPage));

                Phone.SetOnline(false);
                // Offline the reload must refuse with the connection alert and still close its
                // loading popup.
                Phone.Invoke(() => Vm(app).ReloadMainPageCommand.Execute(null));
                Until(() => LastAlert()?.Message == "連線異常，請檢查網路連線");
                Until(() => !Popups().Any(p => p is LoadingScreenPage));
            }
            finally { BackendServer.Clock = clock; Phone.SetOnline(true); }
        }

        [Fact]
        public void CarouselShowsTheBannersAndATapOpensTheEventOnceOrItsLink()
        {
            var app = StartApp();
            // Before loading the carousel holds one placeholder entry; after it, it holds the
            // server's three events.
            Assert.Single(Vm(app).EventCollection);
            Loaded(app);

            var events = Vm(app).EventCollection;
            Assert.Equal(new[] { 1, 2, 3 }, events.Select(e => e.ID));
            Assert.All(events, e => Assert.EndsWith($"img/ev{e.ID}-1.png", e.File1ActualPath));
            var background = new SystemConfigService()[Strings.CarouselDefaultImage];
            Assert.EndsWith("img/home-bg.png", background);
            Assert.NotNull(ImageService.CheckImage(Strings.CarouselDefaultImage));

            Phone.Invoke(() => Vm(app).CarouselViewEventCommand.Execute(0));
            // A second execute right after the first must not push another page: the stack then
            // holds just home and one detail page.
            Phone.Invoke(() => Vm(app).CarouselViewEventCommand.Execute(0));
            Until(() => Top(app) is NewsDetailPage);
            Assert.Equal(2, Phone.Invoke(() => Nav(app).Navigation.NavigationStack.Count));
            Assert.Equal("青嵐線通車五週年 站站有驚喜", ((Event)Top(app).BindingContext).Title);

            Phone.Invoke(() => Nav(app).PopAsync());
            // Event index 1 carries a link, so the tap opens it outside the app and home stays on
            // top.
            Phone.Invoke(() => Vm(app).CarouselViewEventCommand.Execute(1));
            Until(() => Phone.Opened.LastOrDefault()?.EndsWith("web/transfer-discount") == true);
            Assert.IsType<IndexPage>(Top(app));
        }

        [Fact]
        public void EmergencyModeShowsTheEmergencyPageInsteadOfHome()
        {
            try
            {
                Emergency("on");
                var app = StartApp();
                Until(() => Vm(app).IsEmergency);
                Assert.EndsWith("web/emergency", Vm(app).EmergencyWebsitUrl.Url);
                // In emergency mode the events are not loaded, so only the placeholder slide
                // remains.
                Assert.Single(Vm(app).EventCollection);

                Emergency("off");
                // After the flag is cleared a reload must leave emergency mode and load all three
                // events.
                Phone.Invoke(() => Vm(app).ReloadMainPageCommand.Execute(null));
                Until(() => !Vm(app).IsEmergency && Vm(app).EventCollection.Count == 3);
            }
            finally { Emergency("off"); }
        }

        [Fact]
        public void NearestStationShowsNameDistanceAndOpensTheMap()
        {
            var app = StartApp();
            Loaded(app);
            var vm = Vm(app);
            var settings = new SystemConfigService();

            Assert.Equal("市政中心", vm.AdjacentStationName);
            // The expected text is built by the same test helpers from the fixed position and the
            // station's coordinates, so the check does not depend on rounding chosen here.
            Assert.Equal(LineData.DisView(LineData.Meters(Lat, Lon, 24.1759, 120.6284)), vm.DisToStation);
            Assert.Equal("晴川市中庭區市府大道1號", vm.LocationInformation.AdjacentStationAddress);
            Assert.Equal("110", settings[Strings.AdjacentSiteCode]);
            Assert.Equal(Lat.ToString(), settings[Strings.CurrentLocationLatitude]);

            Phone.Invoke(() => vm.LocationInformationCommand.Execute(null));
            // Tapping the location opens a geo: address with the station's coordinates followed by
            // a query.
            Until(() => Phone.Opened.LastOrDefault()?.StartsWith("geo:24.1759,120.6284?q=") == true);

            Phone.SetGps(25.9, 121.9); // farther than any station: none found
            Phone.Invoke(() => vm.ReloadLocationCommand.Execute(null));
            Until(() => vm.AdjacentStationName == "定位中");
            Assert.Equal("定位中", vm.DisToStation);
            Assert.False(vm.LocationVisibleBool);
            // Finding no station also clears the stored nearest site code to an empty string.
            Assert.Equal("", settings[Strings.AdjacentSiteCode]);
        }

        [Fact]
        public void WithoutAPositionTheStationStaysLocating()
        {
            var app = StartApp();
            Loaded(app);
            // Sets the non-public static Fix on Geolocation to null by reflection so no position
            // is available; finally restores one through SetGps.
            typeof(Geolocation).GetField("Fix", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
            try
            {
                Phone.Invoke(() => Vm(app).ReloadLocationCommand.Execute(null));
                // IsBusy is read straight after Execute returns, while the lookup is still
                // running; the wait below allows 12 for it to give up.
                Assert.True(Vm(app).IsBusy);
                Until(() => Vm(app).AdjacentStationName == "定位中", 12);
                Assert.False(Vm(app).LocationVisibleBool);
                Assert.Null(Vm(app).CurrentLocation);
            }
            finally { Phone.SetGps(Lat, Lon); }
        }

        [Fact]
        public void EventDeepLinkOpensTheEventInsteadOfTheAdvert()
        {
            // The extra arguments form a deep link of kind and value; event 3 must open its detail
            // page and keep the advert popup away.
            var app = StartApp("event", "3");
            Until(() => Top(app) is NewsDetailPage);
            Assert.Equal("櫻町櫻花季", ((Event)Top(app).BindingContext).Title);
            Assert.DoesNotContain(Popups(), p => p is AdvertisePage);
        }

        [Fact]
        public void MemberDeepLinkOpensTheMemberNews()
        {
            var app = StartApp("member", "1");
            Until(() => Top(app) is MemberNewsDetailPage);
            var vm = (MemberNewsDetailViewModel)Top(app).BindingContext;
            Assert.Equal("捷粉會員日", vm.MemberPushDetail.Title);
            Assert.Contains("點數加倍回饋", vm.HtmlWebViewSource.Html);
        }

        [Fact]
        public void UrlDeepLinkOpensTheWebPage()
        {
            var url = AppConfig.ApiUrl + "web/fans";
            var app = StartApp("url", url);
            Until(() => Top(app) is WebViewPage);
            Assert.Equal(url, ((WebViewPage)Top(app)).vm.WebViewUrl);
        }

        [Fact]
        public void DeepLinkToAnUnknownEventStaysHome()
        {
            // Event 999 does not exist, so the link is ignored and home stays on top.
            var app = StartApp("event", "999");
            Loaded(app);
            Assert.IsType<IndexPage>(Top(app));
        }

        [Fact]
        public void AdvertOpensItsLinkAndNeverShowsAgainOnceTicked()
        {
            // AdvertTimersDone sleeps until seven seconds after lastStart, e.g. 4 s when the last
            // start was 3 s ago, and not at all once that moment has passed. This way an advert
            // from an earlier start has closed and cannot be mistaken for this one.
            AdvertTimersDone();
            var app = StartApp();
            Until(() => Popups().LastOrDefault() is AdvertisePage);
            var ad = (AdvertiseViewModel)Popups().Last().BindingContext;
            Assert.Equal(1, ad.EventView.ID);
            Phone.Invoke(() => ad.ToUrlCommand.Execute(null));
            Until(() => Top(app) is WebViewPage);
            Assert.EndsWith("web/anniversary", ((WebViewPage)Top(app)).vm.WebViewUrl);
            Assert.DoesNotContain(Popups(), p => p is AdvertisePage);

            AdvertTimersDone();
            app = StartApp();
            Until(() => Popups().LastOrDefault() is AdvertisePage);
            ad = (AdvertiseViewModel)Popups().Last().BindingContext;
            // Ticking the box closes the advert at once and records its Guid in the never-display
            // table, so the third start must show no advert.
            Phone.Invoke(() => ad.IsChecked = true);
            Assert.DoesNotContain(Popups(), p => p is AdvertisePage);
            Assert.Contains(new IndexAdvertiseNeverDisplayDataBaseService().All(), x => x.Guid == ad.EventView.Guid.ToString());

            app = StartApp();
            Loaded(app);
            // The extra 300 ms gives a late advert time to appear before the test asserts that
            // none did.
            Phone.Run(TimeSpan.FromMilliseconds(300));
            Assert.DoesNotContain(Popups(), p => p is AdvertisePage);
        }

        [Fact]
        public void NewerServerVersionPromptsAndOpensTheStore()
        {
            // This is the backend's loaded config, so raising the server version changes what the
            // next start sees; finally sets it back to "1".
            var config = LineData.Load().Config;
            try
            {
                config["CheckVersionCustomServerVersion"] = "2";
                var app = StartApp();
                Until(() => LastAlert()?.Title == "版本更新");
                // The prompt offers exactly these two answers, and choosing the first must open
                // the configured store address.
                Assert.Equal(new[] { "前往更新", "暫時不要" }, LastAlert().Buttons);
                LastAlert().Answer("前往更新");
                Until(() => Phone.Opened.LastOrDefault() == config["CheckVersionGooglePlayUrl"]);
            }
            finally { config["CheckVersionCustomServerVersion"] = "1"; }
        }

        [Fact]
        public void StartRegistersTheDeviceTokenOnlyWithOne()
        {
            // A fresh random token cannot match a registration left by an earlier run.
            var token = "token-" + Guid.NewGuid().ToString("N");
            var app = StartApp(token: token);
            Until(() => Get("api/UserToken/GetUserToken?token=" + token)?.Contains("test-device") == true);
            // Start also stores a non-empty version-check title from the server.
            Assert.NotEqual("", new SystemConfigService()["CheckVersionTitle"]);

            // With an empty token start registers nothing, so looking up an empty token gets no
            // success and Get returns null.
            app = StartApp(token: "");
            Loaded(app);
            Assert.Null(Get("api/UserToken/GetUserToken?token="));
        }

        [Fact]
        public async Task UnreadCountsDropWhenAnEventOrMemberNewsIsRead()
        {
            var app = StartApp();
            Loaded(app);
            var vm = Vm(app);
            int events = Count(vm, "GetInformationNotReadCount");
            Assert.True(events > 0);
            // Opening event index 2 marks it read, so the unread count drops by exactly one.
            Phone.Invoke(() => vm.CarouselViewEventCommand.Execute(2));
            Until(() => Top(app) is NewsDetailPage);
            Assert.Equal(events - 1, Count(vm, "GetInformationNotReadCount"));

            var members = new MemberDataBaseService();
            members.DeleteAll();
            // With every stored member deleted, no one is logged in and the member count is 0.
            Assert.Equal(0, Count(vm, "GetMemberPushNotReadCount")); // nobody logged in
            // Ticks modulo 100000000 leave at most eight digits after "09", e.g. ticks ending in
            // 12345678 give 0912345678.
            var phone = "09" + DateTime.UtcNow.Ticks % 100000000;
            await members.SaveMemberLoginInfoAsync(new MemberDataBase { Id = phone, LoginPhoneNumber = phone, CreateTime = DateTime.Now });
            try
            {
                // Once this member is stored, the backend reports two unread member news.
                Assert.Equal(2, Count(vm, "GetMemberPushNotReadCount"));
                // Only constructing the detail page for news 2 marks it read; nothing is pushed
                // onto the stack.
                Phone.Invoke(() => new MemberNewsDetailPage("2"));
                Assert.Equal(1, Count(vm, "GetMemberPushNotReadCount"));
            }
            finally { members.DeleteAll(); }
        }
    }
}
