using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using Host;
using Platform;
using Rg.Plugins.Popup.Services;
using TorveNex.App.Common;
using TorveNex.App.Models.SQLite.DataBase;
using TorveNex.App.Services;
using TorveNex.App.Services.Member;
using TorveNex.App.ViewModels;
using TorveNex.App.Views;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace TorveNex.App.Tests
{
    /// <summary>
    /// One phone and one Backend for every test: the platform stand-in on a fresh data folder,
    /// the Backend in-process on a free loopback port.
    /// </summary>
    public static class AppFixture
    {
        private static readonly object Gate = new object();
        private static bool started;
        public static DateTime lastStart;
        public const double Lat = 24.1760, Lon = 120.6290; // 62 m from 市政中心 (110)
        private static readonly ConcurrentDictionary<string, string> sms = new ConcurrentDictionary<string, string>();

        public static void Start()
        {
            lock (Gate)
            {
                if (started) return;
                var dataDir = Path.Combine(Path.GetTempPath(), "torvenex-tests-" + Guid.NewGuid().ToString("N"));
                Phone.Init(dataDir);
                BackendServer.Sms = (phone, text) => sms[phone] = text;
                var backend = BackendServer.Start("http://127.0.0.1:0");
                AppConfig.ApiUrl = backend.Urls.First() + "/";
                started = true;
            }
        }

        /// <summary>A fresh app as on a new process: device row, new App, start; notices shown are recorded.</summary>
        public static App StartApp(string click = "", string eventId = "", string token = "token-test", List<string> notices = null, bool online = true)
        {
            // the earlier apps of this process stop hearing the network, as if their process had ended
            typeof(Connectivity).GetField("ConnectivityChanged", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
            Phone.EndTimers();
            foreach (var a in Phone.PendingAlerts) a.Answer(a.Buttons.Last());
            Phone.SetOnline(online);
            Phone.SetGps(Lat, Lon);
            lastStart = DateTime.UtcNow;
            return Phone.Invoke(() =>
            {
                PopupNavigation.Instance.PopAllAsync();
                new DeviceDataBaseService().SaveDevice(new DeviceDataBase { UUID = "test-device", Token = token });
                var app = new App("test-device", click, eventId);
                Application.Current = app;
                if (notices != null)
                    app.PageAppearing += (s, p) => { if (p is InternetTipsPage t) notices.Add(t.FindByName<Label>("TipsLabel").Text); };
                app.SendStart();
                return app;
            });
        }

        public static NavigationPage Nav(App app) => (NavigationPage)app.MainPage;
        public static MainViewModel Vm(App app) => (MainViewModel)Nav(app).RootPage.BindingContext;
        public static Page Top(App app) => Phone.Invoke(() => Nav(app).CurrentPage);
        public static void Until(Func<bool> condition, int seconds = 5) => Assert.True(Phone.RunUntil(condition, TimeSpan.FromSeconds(seconds)));
        public static void Loaded(App app) => Until(() => Vm(app).EventCollection.Count > 1 && Vm(app).AdjacentStationName != "定位中" && !Vm(app).IsBusy);
        public static List<Rg.Plugins.Popup.Pages.PopupPage> Popups() => Phone.Invoke(() => PopupNavigation.PopupStack.ToList());
        public static Alert LastAlert() => Phone.PendingAlerts.LastOrDefault();

        /// <summary>A member registered at the Backend; logged in on the phone as the login job stores it, unless not asked.</summary>
        public static string Member(bool loggedIn = true)
        {
            var phone = "09" + Random.Shared.Next(10000000, 99999999);
            var service = new MemberService();
            Assert.Equal("0000", service.GetVerifyCode(phone).Code);
            Assert.Equal("0000", service.Register(phone, "abc123", SmsCode(phone), "").Code);
            var members = new MemberDataBaseService();
            members.DeleteAll();
            if (loggedIn)
                members.SaveMemberLoginInfoAsync(new MemberDataBase { Id = phone, CreateTime = DateTime.Now, LoginPhoneNumber = phone,
                    MemberId = service.Login(phone, "abc123", "").Data.MemberPassword.MemberId }).Wait();
            return phone;
        }

        /// <summary>The verify code in the last SMS the Backend sent to phone.</summary>
        public static string SmsCode(string phone) => Regex.Match(sms[phone], "驗證碼為([0-9]{6})").Groups[1].Value;

        /// <summary>A started app on its loaded home page, the advert (if any, it comes a second after the start) closed,
        /// after the 1 s timer of a member page built by an earlier test (it drops login pages) is done.</summary>
        public static App Home()
        {
            Phone.Run(TimeSpan.FromSeconds(1.1));
            var app = StartApp();
            Loaded(app);
            Phone.RunUntil(() => Popups().Any(p => p is AdvertisePage), TimeSpan.FromSeconds(2));
            Phone.Invoke(() => PopupNavigation.Instance.PopAllAsync());
            Until(() => Popups().Count == 0);
            return app;
        }

        /// <summary>Opens an entry of the side menu.</summary>
        public static void Menu(string entry)
        {
            Tap("OpenMenu");
            Until(() => Popups().LastOrDefault() is MenuPopupPage);
            Tap(entry);
        }

        /// <summary>The side menu's 捷運車站: a page other than home, whose view model loaded no stations or position.</summary>
        public static void Stations(App app)
        {
            Menu("捷運車站");
            Until(() => Top(app) is StationNetworkPage p && ((StationNetworkViewModel)p.BindingContext).SiteCollection.Count > 0 && Popups().Count == 0);
        }

        /// <summary>The side menu's 轉乘導引, then its card showing card; returns the page that card opened.</summary>
        public static Page TransferCard(App app, string card)
        {
            Menu("轉乘導引");
            Until(() => Top(app) is TransferGuidIndexPage && Popups().Count == 0);
            Tap(card);
            Until(() => !(Top(app) is TransferGuidIndexPage) && Popups().Count == 0);
            return Top(app);
        }

        /// <summary>The side menu's 捷運車站, the station showing station, its 轉乘導引 tab, then the card showing card; returns the page that card opened.</summary>
        public static Page StationTransferCard(App app, string station, string card)
        {
            Stations(app);
            Tap(station);
            Until(() => Top(app) is StationNetworkDetailPage && Popups().Count == 0);
            Tap("轉乘導引");
            Until(() => Popups().Count == 0);
            Tap(card);
            Until(() => !(Top(app) is StationNetworkDetailPage) && Popups().Count == 0);
            return Top(app);
        }

        /// <summary>Pushes the page make gives, and waits until it is on top.</summary>
        public static T Open<T>(App app, Func<T> make) where T : Page
        {
            var page = Phone.Invoke(make);
            Phone.Invoke(() => Nav(app).PushAsync(page));
            Until(() => Top(app) == page);
            return page;
        }

        public static App MemberPage(string phone)
        {
            var app = Home();
            Until(() => Vm(app).IsLoginedSource == "logined.png");
            Tap("logined");
            Until(() => Top(app) is MemberPage);
            return app;
        }

        public static void Tap(string text) => Assert.True(Screen.Tap(text), "no " + text + "\n" + Screen.Render());
        public static void Type(string field, string text) => Assert.True(Screen.Type(field, text), "no " + field);
        public static void Alert(string message)
        {
            Until(() => LastAlert()?.Message == message);
            Tap("關閉");
        }
        public static T Ctx<T>(App app) => (T)Phone.Invoke(() => Top(app).BindingContext);
        public static bool Stacked<T>(App app) => Phone.Invoke(() => Nav(app).Navigation.NavigationStack.Any(p => p is T && p != Nav(app).CurrentPage));
    }
}
