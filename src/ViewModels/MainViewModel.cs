/*
 * Drives the home screen: carousel events, the nearest-station panel, the operating-status
 * indicator, the emergency web page and the function menu. The constructor wires the commands and
 * starts two timers. A one-shot timer loads page data and location, then either follows the
 * pending click action or shows an advertisement, and checks the version. A repeating one-minute
 * timer refreshes the operating status while the network is up. The loaders share the base IsBusy
 * flag, so one that starts while another holds it returns without doing any work.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using TorveNex.App.Models;
using TorveNex.App.Views;
using TorveNex.App.Cores;
using TorveNex.App.Services;
using System.Timers;
using System.Threading.Tasks;
using Xamarin.Essentials;
using System.Collections.ObjectModel;
using Rg.Plugins.Popup.Services;
using System.Security.Cryptography.X509Certificates;
using TorveNex.App.Models.SQLite.DataBase;
using TorveNex.App.Services.Member;

namespace TorveNex.App.ViewModels
{
    /// <summary>
    /// 首頁ViewModel
    /// </summary>
    public class MainViewModel : BaseViewModel
    {
        /// <summary>
        /// 距離附近站點 - 控制變數
        /// </summary>
        public string DisToStation
        {
            get
            {
                return _DisToStation;
            }
            set
            {
                _DisToStation = value;
                OnPropertyChanged("DisToStation");
            }
        }
        /// <summary>
        /// Placeholder distance text shown until a nearest station is found; the page and location
        /// loaders put the same text back whenever the lookup is reset.
        /// </summary>
        private string _DisToStation = "定位中";

        /// <summary>
        /// 距離附近站點 - 控制變數
        /// </summary>
        public string AdjacentStationName
        {
            get
            {
                return _AdjacentStationName;
            }
            set
            {
                _AdjacentStationName = value;
                OnPropertyChanged("AdjacentStationName");
            }
        }
        /// <summary>
        /// Starts with the same placeholder as DisToStation and is reset together with it in every
        /// loader that clears the panel.
        /// </summary>
        private string _AdjacentStationName = "定位中";

        /// <summary>
        /// 位置資訊是否可見 - 控制變數
        /// </summary>
        private bool _LocationVisibleBool = false;

        /// <summary>
        /// 位置資訊是否可見 - 控制變數
        /// </summary>
        public bool LocationVisibleBool
        {
            get
            {
                return _LocationVisibleBool;
            }
            set
            {
                _LocationVisibleBool = value;
                OnPropertyChanged("LocationVisibleBool");
            }
        }

        /// <summary>
        /// 營運狀態色碼 - 控制變數
        /// </summary>
        public string OperatingStatusColor
        {
            get
            {
                return _OperatingStatusColor;
            }
            set
            {
                _OperatingStatusColor = value;
                OnPropertyChanged("OperatingStatusColor");
            }
        }
        /// <summary>
        /// A color the view binds to; LoadOperatingStatus replaces it with a hex code, and "Gray"
        /// stays until the first status arrives.
        /// </summary>
        private string _OperatingStatusColor = "Gray";

        /// <summary>
        /// 營運狀態文字 - 控制變數
        /// </summary>
        public string OperatingStatusContent
        {
            get
            {
                return _OperatingStatusContent;
            }
            set
            {
                _OperatingStatusContent = value;
                OnPropertyChanged("OperatingStatusContent");
            }
        }
        /// <summary>
        /// Placeholder status text; the one-minute timer writes this text back into the field when
        /// the network is unavailable.
        /// </summary>
        private string _OperatingStatusContent = "取得營運狀態中";

        /// <summary>
        /// 首頁選單(可自行調整) - 控制變數
        /// </summary>
        private ObservableCollection<FunctionMenu> _MainPageFunctionMenuCollection;

        /// <summary>
        /// 首頁選單(可自行調整) - 控制變數
        /// </summary>
        public ObservableCollection<FunctionMenu> MainPageFunctionMenuCollection
        {
            get
            {
                return _MainPageFunctionMenuCollection;
            }
            set
            {
                _MainPageFunctionMenuCollection = value;
                OnPropertyChanged("MainPageFunctionMenuCollection");
            }
        }

        /// <summary>
        /// 附近站點資訊CommandInterface
        /// </summary>
        public Command LocationInformationCommand { get; set; }

        /// <summary>
        /// 輪播區塊事件CommandInterface
        /// </summary>
        public Command CarouselViewEventCommand { get; set; }

        /// <summary>
        /// 輪播圖預設圖片
        /// </summary>
        private string ImagPath { get; set; } = "carouselview_default_image.png";

        /// <summary>
        /// 位置資訊 - 控制變數
        /// </summary>
        private TorveNex.App.Models.LocationInformation _LocationInformation { get; set; }

        /// <summary>
        /// 位置資訊 - 控制變數
        /// </summary>
        public TorveNex.App.Models.LocationInformation LocationInformation
        {
            get
            {
                return _LocationInformation;
            }
            set
            {
                _LocationInformation = value;
                OnPropertyChanged("LocationInformation");
            }
        }

        /// <summary>
        /// 下方選單高度 - 控制變數
        /// </summary>
        private int _FunctionMenuHeight;

        /// <summary>
        /// 下方選單高度 - 控制變數
        /// </summary>
        public int FunctionMenuHeight
        {
            get
            {
                return _FunctionMenuHeight;
            }
            set
            {
                _FunctionMenuHeight = value;
                OnPropertyChanged("FunctionMenuHeight");
            }
        }

        /// <summary>
        /// 收合選單CommandInterface
        /// </summary>
        public Command FunctionMenuCommand { get; set; }

        /// <summary>
        /// 重新讀取主畫面CommandInterface
        /// </summary>
        public Command ReloadMainPageCommand { get; set; }

        /// <summary>
        /// 點擊Action
        /// </summary>
        public string ClickAction { get; set; }

        /// <summary>
        /// 點擊Action對應的Id
        /// </summary>
        public string EventId { get; set; }

        /// <summary>
        /// 點擊Action CommandInterface
        /// </summary>
        public Command ClickActionCommand { get; set; }

        /// <summary>
        /// 重新讀取位置CommandInterface
        /// </summary>
        public Command ReloadLocationCommand { get; set; }

        /// <summary>
        /// 第一次初始化主畫面CommandInterface
        /// </summary>
        public Command FirstLoadMainPageCommand { get; set; }

        /// <summary>
        /// 會員CommandInterface
        /// </summary>
        public Command MemberCommand { get; set; }

        /// <summary>
        /// 是否為緊急狀態 - 控制變數
        /// </summary>
        private bool _IsEmergency;

        /// <summary>
        /// 是否為緊急狀態 - 控制變數
        /// </summary>
        public bool IsEmergency
        {
            get
            {
                return _IsEmergency;
            }
            set
            {
                _IsEmergency = value;
                OnPropertyChanged("IsEmergency");
            }
        }

        /// <summary>
        /// 緊急網站網址 - 控制變數
        /// </summary>
        private UrlWebViewSource _EmergencyWebsitUrl;

        /// <summary>
        /// 緊急網站網址 - 控制變數
        /// </summary>
        public UrlWebViewSource EmergencyWebsitUrl
        {
            get
            {
                return _EmergencyWebsitUrl;
            }
            set
            {
                _EmergencyWebsitUrl = value;
                OnPropertyChanged("EmergencyWebsitUrl");
            }
        }

        /// <summary> 
        /// 建構式
        /// </summary>
        public MainViewModel(string clickAction, string eventId)
        {
            // Click action and id come from the caller; the one-shot timer reads them after the
            // first load to choose between opening the target page and showing an advertisement.
            ClickAction = clickAction;
            EventId = eventId;
            // The cached image path is resolved before the placeholder event is built, so the
            // placeholder shows a downloaded image when one exists.
            LoadCarouselDefaultImage();
            // Seeds the carousel with one placeholder event so it is not empty before data
            // arrives; LoadingMainPage treats fewer than two events as not yet loaded and fetches
            // again.
            if (EventCollection == null || EventCollection.Count == 0)
            {
                EventCollection = new ObservableCollection<Models.Event>
                {
                    new Models.Event{ File1ActualPath = ImagPath }
                };
            }

            // Starts with an empty object so bindings and ExecuteLocationInformationCommandAsync
            // can read it before the first lookup; empty coordinates make the map command do
            // nothing.
            LocationInformation = new LocationInformation();

            // Stays empty until the function-menu refresh fills it with checked items, so
            // SetFunctionMenuHeight yields 0 before that.
            MainPageFunctionMenuCollection = new ObservableCollection<FunctionMenu>();


            //收合選單Command
            FunctionMenuCommand = new Command(() => ExecuteRefreshFunctionMenuCommand());

            //點擊Action Command
            ClickActionCommand = new Command(() => ExecuteClickActionCommand());
            //重新讀取主畫面Command
            ReloadMainPageCommand = new Command(async () => await ReloadMainPage());
            //第一次初始化主畫面Command
            FirstLoadMainPageCommand = new Command(() => LoadingMainPage(false));

            //附近站點資訊Command
            LocationInformationCommand = new Command(async () => await ExecuteLocationInformationCommandAsync());

            //輪播區塊事件Command
            CarouselViewEventCommand = new Command<int>(x => ExecuteCarouselViewEventAsync(x));

            //重新讀取位置Command
            ReloadLocationCommand = new Command(async () => await ExecuteReloadLocationCommand());

            // Reuses the MemberFunctionCommand instance instead of creating a new command here.
            MemberCommand = MemberFunctionCommand;

            // An empty URL keeps the emergency web view bound to a non-null source until
            // LoadMainPageInfoAsync finds the emergency setting turned on.
            EmergencyWebsitUrl = new UrlWebViewSource() { Url = "" };

            //開始時間Timer每秒檢查
            Device.StartTimer(TimeSpan.FromSeconds(1), () =>
            {
                //截取主畫面資料
                FirstLoadMainPageCommand.Execute(false);
                //截取位置資料
                ReloadLocationCommand.Execute(null);
                //checkAction
                if (!string.IsNullOrEmpty(ClickAction))
                {
                    // A pending click action takes precedence; the advertisement popup is shown
                    // only when no action was passed in, so the two never both open from this
                    // timer.
                    ExecuteClickActionCommand();
                }
                else
                {
                    ShowAdvertisePage();
                }

                //CheckVersion
                CheckVersion();
                // Returning false makes this timer fire once.
                return false;
            });

            //開始時間Timer每一分鐘定時檢查營運狀態
            Device.StartTimer(TimeSpan.FromMinutes(1), () =>
            {
                // Unknown access is treated like no access, so the status is fetched only when
                // connectivity is reported.
                if (ConnectStatus == NetworkAccess.None || ConnectStatus == NetworkAccess.Unknown)
                {
                    _OperatingStatusContent = "取得營運狀態中";
                }
                else
                {
                    GetOperatingStatusByMinute();
                }
                // Returning true keeps this timer repeating every minute.
                return true;
            });
        }

        /// <summary>
        /// 點擊Action Command - 執行
        /// </summary>
        private void ExecuteClickActionCommand()
        {
            // Each branch compares the top page on the navigation stack with the target page type
            // and pushes only when they differ, so a repeated action does not stack duplicate
            // pages. "event" fetches the event by EventId and opens its news page; "member" passes
            // EventId to the member news page; "url" opens EventId as an address in WebViewPage.
            // Any other value does nothing.
            if (!string.IsNullOrEmpty(ClickAction))
            {
                if (ClickAction == "event")
                {
                    TorveNex.App.Services.EventService eventServices = new TorveNex.App.Services.EventService();
                    try
                    {
                        // The event is fetched before the navigation check, so a fetch failure
                        // shows the network error instead of opening a page.
                        TorveNex.App.Models.Event tempEvent = eventServices.GetEvent(EventId);

                        if (Application.Current.MainPage.Navigation.NavigationStack.Count == 0 || Application.Current.MainPage.Navigation.NavigationStack.Last().GetType() != typeof(NewsDetailPage))
                        {
                            Application.Current.MainPage.Navigation.PushAsync(new NewsDetailPage(tempEvent));
                        }
                    }
                    catch (Exception e)
                    {
                        // Only the event branch reports an error; exceptions in the member and url
                        // branches are caught without any message.
                        PopError("取得活動訊息異常，請檢查網路連線狀況");
                    }

                }
                else if (ClickAction == "member")
                {
                   

                    try
                    {
                        if (Application.Current.MainPage.Navigation.NavigationStack.Count == 0 || Application.Current.MainPage.Navigation.NavigationStack.Last().GetType() != typeof(MemberNewsDetailPage))
                        {
                            Application.Current.MainPage.Navigation.PushAsync(new MemberNewsDetailPage(EventId));
                        }
                    }
                    catch (Exception e)
                    {


                    }

                }
                else if (ClickAction == "url")
                {
                    try
                    {
                        if (Application.Current.MainPage.Navigation.NavigationStack.Count == 0 || Application.Current.MainPage.Navigation.NavigationStack.Last().GetType() != typeof(WebViewPage))
                        {
                            Application.Current.MainPage.Navigation.PushAsync(new WebViewPage(EventId, false));
                        }
                    }
                    catch (Exception e)
                    {


                    }
                }
            }
        }

        /// <summary>
        /// 顯示首頁廣告訊息
        /// </summary>
        private void ShowAdvertisePage()
        {
            // Picks at most one advertisement: events the user marked never-display are removed by
            // Guid, the rest are ordered by StartDate then ShowDate, and the earliest is pushed as
            // a popup. A null list, or a list that is empty after filtering, shows nothing.
            EventService eventService = new EventService();
            List<Event> indexAdvertiseList = eventService.GetEventsIndexAdvertise();
            if (indexAdvertiseList != null)
            {
                IndexAdvertiseNeverDisplayDataBaseService indexAdvertiseNeverDisplayDataBaseService = new IndexAdvertiseNeverDisplayDataBaseService();
                // The never-display table stores Guids as strings, so each event Guid is compared
                // through ToString and matching depends on the stored text having that same
                // format.
                var neverDisplayList = indexAdvertiseNeverDisplayDataBaseService.All().Select((x) => x.Guid).ToList<string>();
                indexAdvertiseList = indexAdvertiseList.Where(x => !neverDisplayList.Contains(x.Guid.ToString())).ToList<Event>();
                //取得優先順序
                Event tempEvent = indexAdvertiseList.OrderBy(x => x.StartDate).ThenBy(x => x.ShowDate).FirstOrDefault<Event>() ;
                if (tempEvent != null)
                {
                 
                    // The popup is pushed with animation and not awaited, so the timer callback
                    // goes on to CheckVersion right away.
                    PopupNavigation.Instance.PushAsync(new AdvertisePage(tempEvent), true);
                }
            }
        }

        /// <summary>
        /// 開啟App預設背景圖片
        /// </summary>
        private void LoadCarouselDefaultImage()
        {
            // An empty result keeps the bundled default file name in ImagPath; a non-empty path
            // replaces it.
            string filePath = ImageService.CheckImage(Strings.CarouselDefaultImage);
            if (!String.IsNullOrEmpty(filePath))
            {
                ImagPath = filePath;
            }
        }

        /// <summary>
        /// 刷取營運狀態
        /// </summary>
        private void GetOperatingStatusByMinute()
        {
            // Delegates to LoadOperatingStatus, which skips the refresh when another loader holds
            // IsBusy.
            LoadOperatingStatus();
        }

        /// <summary>
        /// 判作是否開啟Home
        /// </summary>
        public async Task ReloadMainPage()
        {
            // Offline or unknown network returns before the loading indicator appears, so there is
            // nothing to hide on this path.
            if (ConnectStatus == NetworkAccess.None || ConnectStatus == NetworkAccess.Unknown)
            {
                await PopError("連線異常，請檢查網路連線");
                return;
            }
            // Passing true makes LoadingMainPage refetch events and sites even when the carousel
            // already has data; the location reload follows, and the app's IsReload flag is
            // cleared before the indicator is hidden.
            await ShowLoading();

            //Home

            LoadingMainPage(true);
            //定位位置
            ReloadLocationCommand.Execute(null);

            //Set IsReload
            (Application.Current as App).IsReload = false;
            await HideLoading();
        }

        /// <summary>
        /// 載入主頁面
        /// </summary>
        private void LoadingMainPage(bool isReloadCommand)
        {
            // IsBusy is reset first so the loaders below are not skipped because of an earlier
            // flag. Operating status loads on every call. Events and sites are fetched only when
            // forced or when the carousel holds fewer than two entries, such as the single
            // placeholder from the constructor.
            IsBusy = false;
            SetFunctionMenuHeight();
            LoadOperatingStatus();
            if (EventCollection == null || EventCollection.Count < 2 || isReloadCommand)
            {

                // Started without awaiting; it runs synchronously until it awaits an error popup,
                // and then LoadSite is called.
                LoadMainPageInfoAsync();
                LoadSite();
            }
        }

        /// <summary>
        /// 重新整理位置資訊
        /// </summary>
        public async Task ExecuteReloadLocationCommand()
        {
            if (ConnectStatus == NetworkAccess.None || ConnectStatus == NetworkAccess.Unknown)
            {
                // The error popup is not awaited, so the method returns while the popup is still
                // showing.
                PopError("連線異常，請檢查網路連線");
                return;
            }
            // Called without awaiting, so the returned task does not wait for the location lookup
            // to finish.
            LoadLocationInformationAsync();
        }

        /// <summary>
        /// 載入首頁資訊
        /// </summary>
        private async Task LoadMainPageInfoAsync()
        {
            // A call while another loader holds IsBusy returns immediately, and nothing is
            // refreshed.
            if (IsBusy)
                return;

            IsBusy = true;
            try
            {
                MainPageService mainPageServices = new MainPageService();

                //EmergencyWebsitSetting
                EmergencyWebsitSetting emergencyWebsitSetting = mainPageServices.GetEmergencyWebsitSetting();
                // Only the exact status "on" switches to the emergency web view; in that case page
                // info, events and the background image are not fetched.
                if (emergencyWebsitSetting != null && emergencyWebsitSetting.Status == "on")
                {
                    IsEmergency = true;
                    EmergencyWebsitUrl = new UrlWebViewSource() { Url = emergencyWebsitSetting.Url };

                }
                else
                {
                    IsEmergency = false;
                    //客戶端 - 產品定義文件 ver101 10.13 首頁 WS
                    MainPageInfo mainPageInfo = new MainPageInfo();

                    //點擊事件
                    mainPageInfo = mainPageServices.GetMainPageInfo(null, null);

                    //初始化位置資訊
                
                    ClearSystemConfigAdjacent();
                    // The stored adjacent-station entries are cleared before the result is
                    // checked, so they stay empty after a null result until the next location
                    // load. When info does arrive, the visible panel is also reset, ready for
                    // LoadLocationInformationAsync to fill it.
                    if (mainPageInfo != null)
                    {
                        LocationVisibleBool = false;
                        AdjacentStationName = "定位中";
                        DisToStation = "定位中";
                        //事件資訊
                        if (mainPageInfo.EventList != null && mainPageInfo.EventList.Count != 0)
                        {
                           
                            // Replaces the collection only when the new list differs in length or
                            // in any image path at the same position. For example, three current
                            // and three new events with one changed path cause a refresh; three
                            // and four refresh on count alone; identical lists leave the carousel
                            // as it is.
                            var refresh = false;
                            if (EventCollection.Count() != mainPageInfo.EventList.Count())
                            {
                                refresh = true;
                            }
                            else
                            {
                                for (int i = 0; i < EventCollection.Count(); i++)
                                {
                                    if (mainPageInfo.EventList.Count() >= i)
                                    {
                                        if (EventCollection[i].File1ActualPath != mainPageInfo.EventList[i].File1ActualPath)
                                        {
                                            refresh = true;
                                        }
                                    }
                                }
                            }

                            if (refresh)
                            {
                                //判斷新舊資料是否相同，相同就不需要更新
                                EventCollection.Clear();
                                // The old instance is cleared, then a new instance built from the
                                // fetched list replaces it as the carousel source.
                                EventCollection = new ObservableCollection<Models.Event>(mainPageInfo.EventList);

                            }

                        }
                        else
                        {
                           // After the awaited error popup, the background image check below still
                           // runs.
                           await PopError("取得活動訊息異常，請檢查網路連線狀況");
                        }
                        //背景圖片
                        if (mainPageInfo.AccompanyMelletoConfigViewModel != null)
                        {

                            string picUrl = mainPageInfo.AccompanyMelletoConfigViewModel.FileActualPath;
                            // The stored URL acts as a cache key: the image is downloaded and
                            // saved only when the server URL differs from the recorded one. The
                            // URL is recorded only after saving, so a failed download is tried
                            // again on the next load.
                            if (SystemConfigService[Strings.CarouselDefaultImage] != picUrl)
                            {
                                byte[] picByte = ImageService.DownloadImage(picUrl);
                                ImageService.SaveToDisk(Strings.CarouselDefaultImage, picByte);
                                SystemConfigService[Strings.CarouselDefaultImage] = picUrl;
                            }
                        }

                    }
                    else
                    {
                        await PopError("連線異常，請檢查網路連線");
                    }
                }
            }
            catch (Exception e)
            {
                // Any exception in the load, including an image download or save failure, ends in
                // this generic network message.
                await PopError("連線異常，請檢查網路連線");
            }
            finally
            {
                // Released in finally so an exception does not leave the shared flag set.
                IsBusy = false;
            }
        }

        /// <summary>
        /// 初始化SystemConfigAdjacent
        /// </summary>
        private void ClearSystemConfigAdjacent()
        {
            // Empties all five stored nearest-station entries (code, name, latitude, longitude and
            // line), so no station from an earlier lookup remains after a reset.
            SystemConfigService[Strings.AdjacentSiteCode] = string.Empty;
            SystemConfigService[Strings.AdjacentSiteName] = string.Empty;
            SystemConfigService[Strings.AdjacentLatitude] = string.Empty;
            SystemConfigService[Strings.AdjacentLongitude] = string.Empty;
            SystemConfigService[Strings.AdjacentStationLine] = string.Empty;
        }

        /// <summary>
        /// 取得SystemConfigAdjacent
        /// </summary>
        private void SetSystemConfigAdjacent(LocationInformation locationInformation)
        {
            // Values are read from the LocationInformation property, which
            // LoadLocationInformationAsync assigns just before calling; code and name are
            // converted with ToString.
            SystemConfigService[Strings.AdjacentSiteCode] = LocationInformation.AdjacentStationCode.ToString();
            SystemConfigService[Strings.AdjacentSiteName] = LocationInformation.AdjacentStationName.ToString();
            SystemConfigService[Strings.AdjacentLatitude] = LocationInformation.PositionLat;
            SystemConfigService[Strings.AdjacentLongitude] = LocationInformation.PositionLon;
            SystemConfigService[Strings.AdjacentStationLine] = LocationInformation.AdjacentStationLine;
        }

        /// <summary>
        /// 刷取輪撥圖預設圖片
        /// </summary>
        private void GetCarouselDefaultImage()
        {
            // Downloads the carousel index picture and saves it under the carousel default image
            // key. Unlike LoadMainPageInfoAsync, it does not record the URL in
            // SystemConfigService. A null result saves nothing.
            AccompanyMelletoConfigService accompanyMelletoConfigServices = new AccompanyMelletoConfigService();

            AccompanyMelletoConfigViewModel pictureInfo = accompanyMelletoConfigServices.GetCarouselIndexPicture();
            if (pictureInfo != null)
            {
                byte[] picByte = ImageService.DownloadImage(pictureInfo.FileActualPath);
                ImageService.SaveToDisk(Strings.CarouselDefaultImage, picByte);
            }
        }

        /// <summary>
        /// 輪播區塊事件
        /// </summary>
        private async void ExecuteCarouselViewEventAsync(int EventPageIndex)
        {
            // Shares IsBusy with the loaders, so a tap during a load is ignored.
            if (IsBusy)
                return;

            IsBusy = true;

            // The command parameter is the carousel position and indexes EventCollection directly.
            Models.Event carouselEvent = EventCollection[EventPageIndex];
            if (carouselEvent != null)
            {
                // Events with no banner URL and a non-zero ID open their news page; events with a
                // banner URL open it outside the app; events with neither do nothing.
                if (String.IsNullOrEmpty(carouselEvent.BannerUrl) && carouselEvent.ID != 0)
                {
                    if (Application.Current.MainPage.Navigation.NavigationStack.Count == 0 || Application.Current.MainPage.Navigation.NavigationStack.Last().GetType() != typeof(NewsDetailPage))
                    {
                        await Application.Current.MainPage.Navigation.PushAsync(new NewsDetailPage(carouselEvent));
                    }
                }
                else if (!String.IsNullOrEmpty(carouselEvent.BannerUrl))
                {
                    string url = carouselEvent.BannerUrl;
                    // UrlCheck receives the URL by reference and may rewrite it; the link opens
                    // only when the check passes, and the launch is not awaited.
                    bool checkUrl = ConvertService.UrlCheck(ref url);
                    if (checkUrl)
                    {
                        Launcher.OpenAsync(url);
                    }
                }

            }

            // The navigation push above is awaited, so further taps stay ignored until it
            // completes.
            IsBusy = false;
        }

        /// <summary>
        /// 設定下方選單的高度(根據有幾項來推算)(調整ListView高度)
        /// </summary>
        public void SetFunctionMenuHeight()
        {
            if (MainPageFunctionMenuCollection != null)
            {
                // The height grows by 67 + 10 = 77 for each item: four items give 308, and an
                // empty collection gives 0.
                FunctionMenuHeight = 67 * MainPageFunctionMenuCollection.Count + 10 * MainPageFunctionMenuCollection.Count;
            }
        }

        /// <summary>
        /// 刷新FunctionMenu
        /// </summary>
        public void ExecuteRefreshFunctionMenuCommand()
        {
            // The base menu command runs first; then badge counts are refreshed and the visible
            // menu is rebuilt from the checked items.
            ExecuteFunctionMenuCommand();
            //參考BaseMenu，有HasBadge = true的項目，更新角標
            UseBaseMenuToUpdateMainMenu();
        }

        /// <summary>
        /// 參考BaseMenu，有HasBadge = true的項目，更新角標
        /// </summary>
        private void UseBaseMenuToUpdateMainMenu()
        {
            //更新角標數量
            foreach (FunctionMenu item in FunctionMenuCollection.ToList().Where(x => x.IsCheck).ToList())
            {
                // Only the Information and Member items get fresh badge counts, and each refresh
                // queries the services again. Afterwards a new collection of the checked items
                // replaces MainPageFunctionMenuCollection, which raises its change notification.
                if (item.FunctionCode == "Information")
                {
                    item.NotReadCount = GetInformationNotReadCount();
                }
                if (item.FunctionCode == "Member")
                {
                    item.NotReadCount = GetMemberPushNotReadCount();
                }
            }
            //剔除沒有打勾的項目
            MainPageFunctionMenuCollection = new ObservableCollection<FunctionMenu>(FunctionMenuCollection.ToList().Where(x => x.IsCheck).ToList());
        }

        /// <summary>
        /// 取得未讀公告訊息
        /// </summary>
        /// <returns></returns>
        private int GetInformationNotReadCount()
        {
            // Counts events whose Guid is not in the local read table; five event Guids with two
            // marked read give 3. A null Guid list gives 0.
            int notReadCount = 0;
            EventService eventService = new EventService();

            //取得所有活動訊息
            List<Guid> tempEventList = eventService.GetEventsGuidList();
            if (tempEventList != null)
            {
                EventIsReadDataBaseService eventIsReadDataBaseService = new EventIsReadDataBaseService();
                // Read entries are stored as strings, so each event Guid is matched through
                // ToString.
                var eventHasReadList = eventIsReadDataBaseService.All().Select((x) => x.Guid).ToList<string>();

                notReadCount = tempEventList.Where(x => !eventHasReadList.Contains(x.ToString())).Count();
            }
            return notReadCount;
        }



        /// <summary>
        /// 取得會員Push尚未閱讀的數量(cache)
        /// </summary>
        /// <returns></returns>
        private int GetMemberPushNotReadCount()
        {
            // Blocks on the stored login lookup. Without a stored login the count is 0; otherwise
            // the unread member news count is fetched by the login phone number.
            int notReadCount = 0;
            MemberDataBaseService memberDataBaseService = new MemberDataBaseService();
            var memberInfo = memberDataBaseService.GetMemberLoginInfoAsync().Result;
            if (memberInfo != null)
            {
                MemberService memberService = new MemberService();
                notReadCount = memberService.GetMemberNewsNotReadCount(memberInfo.LoginPhoneNumber);
            }
            return notReadCount;
        }

        /// <summary>
        /// 載入位置資訊
        /// </summary>
        private async void LoadLocationInformationAsync()
        {
            // When another loader holds IsBusy, the location is not refreshed on this call.
            if (IsBusy)
                return;

            IsBusy = true;

            try
            {
                // The timeout is 10 seconds; a failure sets location to null, and the
                // outer catch then resets the nearest-station display.
                Xamarin.Essentials.Location location = new Xamarin.Essentials.Location();
                // Requests best accuracy; on success the raw coordinates are saved as
                // current-location entries before the station lookup.
                try
                {
                    //取得位置資訊
                    location = await Geolocation.GetLocationAsync(new GeolocationRequest
                    {
                        DesiredAccuracy = GeolocationAccuracy.Best,
                        Timeout = TimeSpan.FromSeconds(10)
                    });//GeolocationRequest
                      //請求位置資訊
                      //如果location為空的要Catch
                    SystemConfigService[Strings.CurrentLocationLatitude] = location.Latitude.ToString();
                    SystemConfigService[Strings.CurrentLocationLongitude] = location.Longitude.ToString();
                }
                catch
                {
                    location = null;
                }

                // CurrentLocation is set before the station lookup, including to null after a
                // failed request.
                CurrentLocation = location;

                SiteService siteService = new SiteService();
                // SiteService returns station info for these coordinates. A result fills the panel
                // and the stored entries; null resets both to the placeholder state.
                TorveNex.App.Models.LocationInformation tempLocationInformation = siteService.GetLocationInformation(location.Latitude, location.Longitude);
                if (tempLocationInformation != null)
                {
                    LocationInformation = tempLocationInformation;
                    // The panel text comes from the returned station name and its DisView text,
                    // and the panel becomes visible only here.
                    AdjacentStationName = LocationInformation.AdjacentStationName;
                    DisToStation = LocationInformation.DisView;
                    LocationVisibleBool = true;

                    SetSystemConfigAdjacent(LocationInformation);
                }
                else
                {
                    LocationVisibleBool = false;
                    AdjacentStationName = "定位中";
                    DisToStation = "定位中";
                    ClearSystemConfigAdjacent();

                }
            }
            catch (Exception ex)
            {
                LocationVisibleBool = false;
                AdjacentStationName = "定位中";
                DisToStation = "定位中";

                ClearSystemConfigAdjacent();

            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// 點擊位置資訊Command - 執行
        /// </summary>
        /// <returns></returns>
        private async Task ExecuteLocationInformationCommandAsync()
        {
            if (!String.IsNullOrEmpty(LocationInformation.PositionLat) && !String.IsNullOrEmpty(LocationInformation.PositionLon))
            {
                Location location = new Location(Convert.ToDouble(LocationInformation.PositionLat), Convert.ToDouble(LocationInformation.PositionLon));
                var options = new MapLaunchOptions { Name = LocationInformation.AdjacentStationName};
                try
                {
                    await Map.OpenAsync(location, options);
                }
                catch (Exception e)
                {

                }
            }
        }

        /// <summary>
        /// 載入營運狀態
        /// </summary>
        private async void LoadOperatingStatus()
        {
            // A call during another load skips the refresh, so the minute timer can leave the
            // status unchanged until its next tick.
            if (IsBusy)
                return;

            IsBusy = true;

            try
            {
                OperatingStatusService operatingStatusServices = new OperatingStatusService();

                Models.OperatingStatus operatingStatus = operatingStatusServices.GetOperatingStatusBySite();

                if (operatingStatus != null)
                {
                    //顏色判斷
                    switch (operatingStatus.RunColor.ToUpper())
                    {
                        // RunColor is upper-cased first, so "green", "Green" and "G" all match. A
                        // value outside these cases keeps the previous color while the status text
                        // still updates.
                        case "GREEN": //正常
                        case "G":
                            OperatingStatusColor = "#0FBE00";
                            break;
                        case "RED": //異常
                        case "R":
                            OperatingStatusColor = "#D60000";
                            break;
                        case "YELLOW": //慢車
                        case "Y":
                            OperatingStatusColor = "#FFBA00";
                            break;
                        case "GRAY": //尚未營運
                            OperatingStatusColor = "#C3C3C3";
                            break;
                    }
                    OperatingStatusContent = operatingStatus.RunStatus;
                }
                else
                {
                    // A null result shows an error popup; exceptions are caught without a message
                    // and leave the previous color and text.
                    await PopError("營運狀態異常，請檢查網路連線狀況");
                }

            }
            catch (Exception e)
            {

            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// 接口取得Version並做更新提示
        /// </summary>
        //接口取得客戶端版本 -> Strings.CustomAppVersion
        //伺服器版本 -> CheckVersionCustomServerVersion
        //比對如果 CustomAppVersion < CustomAppVersionServer 則提示更新
        //提示點「更新」後，導入到系統設定的下載連結內，等待使用者更新
        public async void CheckVersion()
        {
            // Both the app version string and the stored server value must parse as integers,
            // otherwise no prompt appears; with app 12 and server 13 the prompt is shown. Choosing
            // update opens the platform's store link in an external browser; platforms other than
            // Android and iOS open nothing.
            SystemConfigService systemConfigService = new SystemConfigService();
          
            var configList = systemConfigService.All().ToList();
            if (Int32.TryParse(Strings.CustomAppVersion, out int CustomAppVersion) && Int32.TryParse(systemConfigService["CheckVersionCustomServerVersion"], out int CustomAppVersionServer))
            {
                if (CustomAppVersionServer > CustomAppVersion)
                {
                    // Title and message come from SystemConfigService; the awaited result is true
                    // only when the update button is pressed.
                    bool result = await Xamarin.Forms.Application.Current.MainPage.DisplayAlert(systemConfigService["CheckVersionTitle"], systemConfigService["CheckVersionContext"], "前往更新", "暫時不要");
                    if (result)
                    {
                        if (Xamarin.Forms.Device.RuntimePlatform == "Android")
                        {
                            await Browser.OpenAsync(systemConfigService["CheckVersionGooglePlayUrl"], BrowserLaunchMode.External);
                        }
                        else if (Xamarin.Forms.Device.RuntimePlatform == "iOS")
                        {
                            await Browser.OpenAsync(systemConfigService["CheckVersionAppStoreUrl"], BrowserLaunchMode.External);
                        }
                    }
                }
            }
        }
    }
}
