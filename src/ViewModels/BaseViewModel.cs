/*
 * Serves as the shared base for the app's view models. It raises property-change notifications and
 * holds the IsBusy flag, which derived classes check, set and clear in finally around their work.
 * Services and commands are created on first access, so no constructor work is needed. It builds
 * the function menu, whose items read their home-page visibility from system settings and, when
 * tapped, push their page unless that page type is already on top. Loading and error popups run on
 * the main thread, and the side menu receives the same FunctionMenuCollection this page exposes,
 * built on first need.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows.Input;
using Rg.Plugins.Popup.Services;
using TorveNex.App.Models;
using TorveNex.App.Services;
using TorveNex.App.Views;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace TorveNex.App.ViewModels
{
    /// <summary>
    /// ViewModel基底：建構式不做任何事，服務與Command在第一次使用時才建立
    /// </summary>
    public class BaseViewModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// 通知畫面屬性已變更
        /// </summary>
        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            // Listeners are read once through ?., so nothing is raised when no view is bound. The
            // setters below pass names as strings, and these must match the property names exactly
            // or bindings will not update.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// 是否處理中 - 控制變數
        /// </summary>
        private bool _IsBusy;

        /// <summary>
        /// 是否處理中 - 控制變數
        /// </summary>
        public bool IsBusy
        {
            get { return _IsBusy; }
            // IsBusy is a plain flag with no locking. Derived classes test it, set it true and
            // reset it in finally, so a second guarded command that arrives while one runs simply
            // returns.
            set { _IsBusy = value; OnPropertyChanged("IsBusy"); }
        }

        /// <summary>
        /// 目前網路狀態
        /// </summary>
        public NetworkAccess ConnectStatus => Connectivity.NetworkAccess;

        /// <summary>
        /// The service is created on first read and reused for the life of this view model. Menu
        /// items and the menu lambdas below all read settings through this one instance.
        /// </summary>
        private SystemConfigService _SystemConfigService;

        /// <summary>
        /// 系統設定
        /// </summary>
        protected SystemConfigService SystemConfigService => _SystemConfigService ??= new SystemConfigService();

        private ObservableCollection<Event> _EventCollection;

        /// <summary>
        /// 活動訊息(輪播) - 控制變數
        /// </summary>
        public ObservableCollection<Event> EventCollection
        {
            get { return _EventCollection; }
            set { _EventCollection = value; OnPropertyChanged("EventCollection"); }
        }

        /// <summary>
        /// 站點清單
        /// </summary>
        public ObservableCollection<Site> SiteCollection { get; set; } = new ObservableCollection<Site>();

        private ObservableCollection<FunctionMenu> _FunctionMenuCollection;

        /// <summary>
        /// 全部功能選單 - 控制變數
        /// </summary>
        public ObservableCollection<FunctionMenu> FunctionMenuCollection
        {
            get { return _FunctionMenuCollection; }
            set { _FunctionMenuCollection = value; OnPropertyChanged("FunctionMenuCollection"); }
        }

        /// <summary>
        /// 目前位置
        /// </summary>
        public Location CurrentLocation { get; set; }

        private string _IsLoginedSource;

        /// <summary>
        /// 會員登入狀態圖示 - 控制變數
        /// </summary>
        public string IsLoginedSource
        {
            get { return _IsLoginedSource; }
            set { _IsLoginedSource = value; OnPropertyChanged("IsLoginedSource"); }
        }

        /// <summary>
        /// The command is built on first read of OpenMenuCommand and then cached, so every binding
        /// gets the same instance.
        /// </summary>
        private ICommand _OpenMenuCommand;

        /// <summary>
        /// 開啟側邊選單CommandInterface
        /// </summary>
        public ICommand OpenMenuCommand => _OpenMenuCommand ??= new Command(async () =>
        {
            // 側邊選單與本頁共用同一份功能選單，尚未建立時先建立
            if (FunctionMenuCollection == null)
            {
                // Building the menu here means the popup is handed this view model's own
                // collection, not a separate copy.
                ExecuteFunctionMenuCommand();
            }
            // The menu goes onto the popup stack, not the page navigation stack, so the
            // NavigationStack type checks elsewhere never see it.
            await PopupNavigation.Instance.PushAsync(new MenuPopupPage(FunctionMenuCollection));
        });

        private Command _MemberFunctionCommand;

        /// <summary>
        /// 會員CommandInterface
        /// </summary>
        public Command MemberFunctionCommand => _MemberFunctionCommand ??= new Command(async () =>
        {
            // 不看IsBusy，首頁定位中也能開啟
            await Application.Current.MainPage.Navigation.PushAsync(MemberFunctionPage());
        });

        /// <summary>
        /// 捷粉專區：已登入為捷粉專區頁，未登入為捷粉登入頁
        /// </summary>
        protected Page MemberFunctionPage()
        {
            // Whether a stored login record exists decides which page is built. MemberPage is
            // given the stored phone number as its account; otherwise the login page is built.
            var memberDataBase = new MemberDataBaseService().GetMemberLoginInfo();
            return memberDataBase != null ? (Page)new MemberPage(memberDataBase.LoginPhoneNumber) : new MemberLoginPage("");
        }

        /// <summary>
        /// 顯示錯誤訊息
        /// </summary>
        public Task PopError(string message)
        {
            // Running on the main thread lets background callers use this. The returned task
            // completes after the user closes the alert.
            return Device.InvokeOnMainThreadAsync(() => Application.Current.MainPage.DisplayAlert("錯誤", message, "關閉"));
        }

        /// <summary>
        /// 顯示讀取中
        /// </summary>
        public Task ShowLoading()
        {
            // Each call pushes a new LoadingScreenPage and calls are not counted, so two
            // ShowLoading calls need two HideLoading calls.
            return Device.InvokeOnMainThreadAsync(() => PopupNavigation.Instance.PushAsync(new LoadingScreenPage()));
        }

        /// <summary>
        /// 關閉讀取中(在最上層時)
        /// </summary>
        public Task HideLoading()
        {
            return Device.InvokeOnMainThreadAsync(async () =>
            {
                // A loading page is popped only when it is on top. If another popup, such as the
                // side menu, was shown after ShowLoading, nothing is popped and the loading page
                // beneath it stays.
                if (PopupNavigation.PopupStack.LastOrDefault() is LoadingScreenPage)
                {
                    await PopupNavigation.Instance.PopAsync();
                }
            });
        }

        /// <summary>
        /// 建立功能選單：只由選單開啟的頁面各一個項目，依序顯示
        /// </summary>
        public void ExecuteFunctionMenuCommand()
        {
            // Each call replaces any earlier collection, and every item's IsCheck is read again
            // from settings at that moment. Calling it again therefore picks up changes saved by
            // the menu settings page.
            FunctionMenuCollection = new ObservableCollection<FunctionMenu>
            {
                NewFunctionMenu("Bulletin", "公告訊息", "最新公告", "H_ICON2.png", () => new BulletinPage(new List<Event>())),
                NewFunctionMenu("Information", "活動訊息", "優惠好康、宣傳活動", "H_ICON2.png", () => new InformationPage(new List<Event>())),
                NewFunctionMenu("StationNetwork", "捷運車站", "票價車程、車站介紹、轉乘導引、景點商家", "H_ICON3.png", () => new StationNetworkPage()),
                NewFunctionMenu("TransferGuide", "轉乘導引", "公車、自行車、台鐵、高鐵、停車場", "H_ICON3.png", () =>
                {
                    // 轉乘導引以最近車站開啟，站點清單尚未載入時先載入
                    if (SiteCollection == null || SiteCollection.Count == 0) LoadSite();
                    // The nearest station's code and name are read from system settings when the
                    // item is tapped, not when the menu is built.
                    return new TransferGuidIndexPage(new SiteViewModel { SiteCode = SystemConfigService[Cores.Strings.AdjacentSiteCode], SiteName = SystemConfigService[Cores.Strings.AdjacentSiteName] }, SiteCollection);
                }),
                NewFunctionMenu("AppointmentAssistance", "預約協助", "無障礙服務預約", "H_ICON4.png", () => new AppointmentAssistancePage()),
                NewFunctionMenu("AppointmentInquiry", "預約查詢", "預約紀錄、取消預約", "H_ICON4.png", () => new AppointmentInquiryPage()),
                NewFunctionMenu("DelayCertificate", "誤點證明", "列車延誤證明", "H_ICON4.png", () => new DelayCertificatePage()),
                NewFunctionMenu("AccompanyMelleto", "捷伴台中遊", "綠線吃喝玩樂攻略、特色商家介紹", "H_ICON5.png", () => new GuideMapPage()),
                NewFunctionMenu("ArrivalTime", "列車到站", "各站下一班車、時刻表", "H_ICON3.png", () =>
                {
                    // 首頁找到的位置存於系統設定，由其他頁開啟時也以最近車站開啟
                    var stored = double.TryParse(SystemConfigService[Cores.Strings.CurrentLocationLatitude], out var latitude) && double.TryParse(SystemConfigService[Cores.Strings.CurrentLocationLongitude], out var longitude) ? new Location(latitude, longitude) : null;
                    // The in-memory CurrentLocation takes priority. The stored coordinates are
                    // used only when it is null and both settings parse as doubles; otherwise the
                    // page gets null.
                    return new ArrivalTimePage(CurrentLocation ?? stored, SiteCollection);
                }),
                NewFunctionMenu("MyFavorite", "我的最愛", "常用起訖站的下一班車", "H_ICON3.png", () => new MyFavoritePage()),
                NewFunctionMenu("Member", "捷粉專區", "票卡登錄、捷粉消息、遺失物協尋", "login.png", MemberFunctionPage),
                NewFunctionMenu("SystemSetting", "設定", "選單推播、字型大小、版權宣告", "H_ICON6.png", () => new SystemSettingPage()),
            };
        }

        /// <summary>
        /// 功能選單項目：是否顯示於首頁(IsCheck)讀自系統設定的FunctionCode項目(選單設定頁寫入)，
        /// 點擊時開啟頁面，該頁已在最上層時不重複開啟
        /// </summary>
        protected FunctionMenu NewFunctionMenu<TPage>(string functionCode, string title, string description, string iconSource, Func<TPage> createPage) where TPage : Page
        {
            // IsCheck reads the setting keyed by the function code; for example, the Bulletin item
            // reads setting "Bulletin". TPage is the declared return type of createPage. For
            // MemberFunctionPage it is Page itself, which never equals a concrete page type, so
            // that item always builds its page and relies on the second comparison.
            return new FunctionMenu
            {
                FunctionCode = functionCode,
                Title = title,
                Description = description,
                IconSource = iconSource,
                IsCheck = GetMenuSystemSettingBool(SystemConfigService[functionCode]),
                TapCommand = new Command(async () =>
                {
                    var navigation = Application.Current.MainPage.Navigation;
                    // LastOrDefault gives null on an empty stack. The null-conditional comparisons
                    // then let the page be built and pushed.
                    var top = navigation.NavigationStack.LastOrDefault();
                    // 頁型別只在建立後才知道(捷粉專區)時，以建立的頁比對
                    var page = top?.GetType() == typeof(TPage) ? null : createPage();
                    // Example: with BulletinPage on top, tapping Bulletin finds top equal to
                    // TPage, so no page is built. Tapping Member while MemberPage is on top builds
                    // a MemberPage whose type matches top, so it is dropped and nothing is pushed.
                    if (page != null && page.GetType() != top?.GetType())
                    {
                        await navigation.PushAsync(page);
                    }
                })
            };
        }

        /// <summary>
        /// 依本機會員資料設定登入狀態圖示
        /// </summary>
        public void CheckAppMemberDataBase()
        {
            // Only the presence of a login record matters. The two file names are the values the
            // bound image shows.
            IsLoginedSource = new MemberDataBaseService().GetMemberLoginInfo() == null ? "login.png" : "logined.png";
        }

        /// <summary>
        /// 載入站點清單
        /// </summary>
        public void LoadSite()
        {
            // A null result from the service becomes an empty collection, so this method never
            // leaves SiteCollection null.
            SiteCollection = new ObservableCollection<Site>(new SiteService().GetSiteForDdl() ?? new List<Site>());
        }

        /// <summary>
        /// 取得裝置推播Token
        /// </summary>
        protected string GetToken()
        {
            // Returns an empty string when no device record or token is stored, never null.
            return new DeviceDataBaseService().GetDevice()?.Token ?? "";
        }

        /// <summary>
        /// 讀取選單設定值("True"/"False")，未設定時為true
        /// </summary>
        protected bool GetMenuSystemSettingBool(string value)
        {
            // Example: "False" parses to false and returns false, and "True" returns true. Null or
            // any text that does not parse makes TryParse fail and returns true, so unconfigured
            // items are shown.
            return !bool.TryParse(value, out bool result) || result;
        }
    }
}
