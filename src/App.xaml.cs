/*
 * Sets up the application: it stores launch parameters, seeds UUID and font-size settings through
 * SystemConfigService, and picks the root page. It also shows InternetTipsPage popups when
 * connectivity changes. The constructor records the current network state in the static
 * GlobalConnectStatus, which OnStart then reads to decide whether to show an offline notice. That
 * notice stays open and sets IsFirstOpen, so the first later reconnect can close it. On reconnect,
 * a main page whose data still looks unloaded gets a reload timer.
 */
using System;
using System.CodeDom.Compiler;
using System.Linq;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Services;
using TorveNex.App.Services;
using TorveNex.App.ViewModels;
using TorveNex.App.Views;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace TorveNex.App
{
    public partial class App : Application
    {
        /// <summary>
        /// Static and shared across the app; the connectivity handler overwrites it on every change
        /// event.
        /// </summary>
        public static NetworkAccess GlobalConnectStatus;
        public bool IsReload;
        private bool IsFirstOpen;
        /// <summary>
        /// Defaults to empty, so a launch without these values makes OnStart open IndexPage with
        /// empty arguments.
        /// </summary>
        public string ClickAction = "";
        public string EventId = "";

        public App(string uuid, string clickAction = "", string eventId = "")
        {
            // Stored before InitializeComponent because OnStart reads them later to choose the
            // IndexPage arguments.
            ClickAction = clickAction;
            EventId = eventId;

            InitializeComponent();

            //註冊網路監聽
            Connectivity.ConnectivityChanged += Connectivity_ConnectivityChanged;
            //網路狀態初期值
            GlobalConnectStatus = Connectivity.NetworkAccess;

            // 客戶設定初期值
            CustomerInitialize(uuid);

            FontSizeInitialize();
        }

        /// <summary>
        /// 客戶設定初期值
        /// </summary>
        private void CustomerInitialize(string uuid)
        {
            var systemConfigService = new SystemConfigService();

            try
            {
                // An empty or null uuid leaves any stored UUID untouched; any exception from the
                // config service is swallowed.
                if (!string.IsNullOrEmpty(uuid))
                {
                    systemConfigService["UUID"] = uuid;
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// 設定一般字體大小初期值
        /// </summary>
        private void FontSizeInitialize()
        {
            var systemConfigService = new SystemConfigService();

            try
            {
                var systemConfigValue = systemConfigService["FontSizeSetting"];

                // A blank setting is replaced with "1" and persisted, so index 1 is the default
                // size step.
                if (string.IsNullOrWhiteSpace(systemConfigValue))
                {
                    systemConfigValue = "1";
                    systemConfigService["FontSizeSetting"] = systemConfigValue;
                }

                // Unparseable text falls back to index 1 for this run only; the stored value is
                // not rewritten.
                if (!int.TryParse(systemConfigValue, out int index))
                    index = 1;

                // Each resource gets its base size plus 2 per index step, e.g. index 1 gives FS-14
                // = 16 and index 2 gives 18. Every line reads the same "FontSize" preference, so
                // if that key is stored, all ten resources receive that single value instead.
                Application.Current.Resources["FS-11"] = Preferences.Get("FontSize", 11 + 2 * index);
                Application.Current.Resources["FS-12"] = Preferences.Get("FontSize", 12 + 2 * index);
                Application.Current.Resources["FS-14"] = Preferences.Get("FontSize", 14 + 2 * index);
                Application.Current.Resources["FS-15"] = Preferences.Get("FontSize", 15 + 2 * index);
                Application.Current.Resources["FS-16"] = Preferences.Get("FontSize", 16 + 2 * index);
                Application.Current.Resources["FS-17"] = Preferences.Get("FontSize", 17 + 2 * index);

                Application.Current.Resources["FS-20"] = Preferences.Get("FontSize", 20 + 2 * index);
                Application.Current.Resources["FS-21"] = Preferences.Get("FontSize", 21 + 2 * index);
                Application.Current.Resources["FS-25"] = Preferences.Get("FontSize", 25 + 2 * index);
                Application.Current.Resources["FS-28"] = Preferences.Get("FontSize", 28 + 2 * index);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// 網路監聽事件
        /// </summary>
        private async void Connectivity_ConnectivityChanged(object sender, ConnectivityChangedEventArgs e)
        {
            GlobalConnectStatus = e.NetworkAccess;

            // Any access other than None and Unknown counts as restored, including Local and
            // ConstrainedInternet.
            if (GlobalConnectStatus != NetworkAccess.None && GlobalConnectStatus != NetworkAccess.Unknown)
            {
                // The 12-second reload timer started below repeats only while this flag stays
                // true.
                IsReload = true;

                // Only the page on top of the navigation stack has its busy state cleared and
                // decides which tip to show.
                var lastPageIndex = Current.MainPage.Navigation.NavigationStack.Count - 1;

                if (Current.MainPage.Navigation.NavigationStack[lastPageIndex].BindingContext is BaseViewModel baseVm)
                {
                    baseVm.IsBusy = false;
                }
                // Set by OnStart when the app started offline. That startup notice is never
                // dismissed automatically, so the first restore closes it here, but only if it is
                // still the top popup.
                if (IsFirstOpen)
                {
                    if (PopupNavigation.PopupStack.Count != 0)
                    {
                        if (PopupNavigation.PopupStack.Last().GetType() == typeof(InternetTipsPage))
                        {
                            await Current.MainPage.Navigation.PopAllPopupAsync(true);
                        }
                    }
                    IsFirstOpen = false;
                }
                // Skipped when an InternetTipsPage is already on top, so notices do not stack.
                if (PopupNavigation.PopupStack.Count == 0 || PopupNavigation.PopupStack.Last().GetType() != typeof(InternetTipsPage))
                {
                    Xamarin.Forms.Page tipsPage = null;
                    MainViewModel mainVm = Current.MainPage.Navigation.NavigationStack[lastPageIndex].BindingContext as MainViewModel;
                    bool isMainPage = false;
                    // On the root MainViewModel page, a tip appears only when the data looks
                    // unloaded: a default carousel image, or placeholder status or station text.
                    // Any other page, including a root page bound to another view model, gets the
                    // plain restored-connection tip.
                    if (lastPageIndex == 0 && Current.MainPage.Navigation.NavigationStack[lastPageIndex].BindingContext is MainViewModel)
                    {
                        if ((mainVm.EventCollection != null && mainVm.EventCollection.Count > 0 && mainVm.EventCollection[0].File1ActualPath == "carouselview_default_image.png")
                            || mainVm.OperatingStatusContent == "取得營運狀態中"
                            || mainVm.AdjacentStationName == "定位中"
                            )
                        {
                            tipsPage = new InternetTipsPage("網路恢復連線，稍後自動重新讀取資訊");
                            isMainPage = true;
                        }
                    }
                    else
                    {
                        tipsPage = new InternetTipsPage("網路恢復連線");
                    }
                    if (tipsPage != null)
                    {
                        await Current.MainPage.Navigation.PushPopupAsync(tipsPage, true);
                        await System.Threading.Tasks.Task.Delay(500);
                        // This removes every popup, not just the tip that was pushed.
                        await Current.MainPage.Navigation.PopAllPopupAsync(true);
                    }
                    if (isMainPage)
                    {
                        // Returning IsReload both triggers the reload and keeps the timer running;
                        // once the flag is false, the timer stops.
                        Device.StartTimer(TimeSpan.FromSeconds(12), () =>
                        {
                            if (IsReload)
                            {
                                mainVm.ReloadMainPage();
                            }
                            else
                            {
                                IsReload = false;
                            }
                            return IsReload;
                        });
                    }
                }
            }
            else if (GlobalConnectStatus == NetworkAccess.None || GlobalConnectStatus == NetworkAccess.Unknown)
            {
                if (PopupNavigation.PopupStack.Count == 0 || PopupNavigation.PopupStack.Last().GetType() != typeof(InternetTipsPage))
                {
                    InternetTipsPage tipsPage = new InternetTipsPage("目前網路連線異常，請檢查網路連線");
                    await Current.MainPage.Navigation.PushPopupAsync(tipsPage, true);
                    await System.Threading.Tasks.Task.Delay(1000);
                    await Current.MainPage.Navigation.PopAllPopupAsync(true);
                }
            }
        }

        protected override void OnStart()
        {
            // Both branches build the same styled NavigationPage and differ only in the IndexPage
            // arguments.
            if (string.IsNullOrEmpty(ClickAction))
            {
                MainPage = new NavigationPage(new IndexPage("", ""))
                {
                    BarBackgroundColor = Color.FromHex("#FFFFFF"),
                    BarTextColor = Color.FromHex("#004876"),
                };
            }
            else
            {
                MainPage = new NavigationPage(new IndexPage(ClickAction, EventId))
                {
                    BarBackgroundColor = Color.FromHex("#FFFFFF"),
                    BarTextColor = Color.FromHex("#004876"),
                };
            }

            // 設備未連線網路時，跳出網路狀態警示
            if (GlobalConnectStatus == NetworkAccess.None || GlobalConnectStatus == NetworkAccess.Unknown)
            {
                // GlobalConnectStatus is taken from Connectivity.NetworkAccess in the constructor,
                // so this notice shows at start only when the device is offline at that time.
                InternetTipsPage tipsPage = new InternetTipsPage("目前網路連線異常，請檢查網路連線");
                // Not awaited, so OnStart returns while the popup is still being pushed; this
                // notice stays until a reconnect closes it.
                Current.MainPage.Navigation.PushPopupAsync(tipsPage, true);
                IsFirstOpen = true;
            }
        }

        protected override void OnSleep()
        {
        }

        protected override void OnResume()
        {
        }
    }
}
