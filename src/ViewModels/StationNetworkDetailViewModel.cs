/*
 * Backs the station detail card. On construction it checks connectivity and, when online, builds
 * the fare and time rows, refreshes the station record from SiteService, derives the timetable
 * strings and list heights, then builds the transfer-guide menu. Store data and the detailed
 * gateway, device, note and locker data load later, on demand, through LoadShopInfo and
 * LoadSiteInfo. The service loaders and tap handlers all share the inherited IsBusy flag: each
 * returns at once if it is set, sets it while working and clears it afterwards, so a second
 * request is ignored while one is running. Most tap handlers skip pushing a page when that page
 * type is already on top of the main navigation stack.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net;
using TorveNex.App.Models;
using TorveNex.App.Services;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace TorveNex.App.ViewModels
{
    /// <summary>
    /// 站點卡控制項-ViewModel
    /// </summary>
    public class StationNetworkDetailViewModel : BaseViewModel
    {
        private string _SiteNote;
        private string _SiteLayoutMapimgActualPath;
        /// <summary>
        /// Filled by the private LoadSiteInfo from the fetched record, with the gateways already
        /// sorted by GatewayNo.
        /// </summary>
        private ObservableCollection<PublicSiteGateway> _SiteGateWayCollection;
        private ObservableCollection<PublicSiteFacility> _SiteDeviceCollection;
        private ObservableCollection<FareTime> _FareTimeCollection;
        private ObservableCollection<SiteStore> _SiteStoreCollection;
        /// <summary>
        /// Starts as the constructor argument. ExecuteLoadSiteInformationCommand replaces it with
        /// the record returned by SiteService, and the later steps of LoadingStationDetailPage read
        /// the replaced value.
        /// </summary>
        private SiteViewModel _SiteViewModel;
        private Locker _SiteLocker;
        /// <summary>
        /// Set to true when the store list is empty after loading, so the view can show a no-data
        /// message in place of the list.
        /// </summary>
        private bool _SiteStoreMessageIsShow;
        private SiteStore _SelectedSiteStore;
        private bool _IsShowLocker;

        /// <summary>
        /// 站點備註
        /// </summary>
        public string SiteNote
        {
            get => _SiteNote;
            set
            {
                _SiteNote = value;
                // Raising change notification here lets bound views refresh whenever a loader
                // replaces the value. The other notifying properties follow the same pattern.
                OnPropertyChanged(nameof(SiteNote));
            }
        }

        /// <summary>
        /// 站點配置圖路徑
        /// </summary>
        public string SiteLayoutMapimgActualPath
        {
            get => _SiteLayoutMapimgActualPath;
            set
            {
                _SiteLayoutMapimgActualPath = value;
                OnPropertyChanged(nameof(SiteLayoutMapimgActualPath));
            }
        }

        /// <summary>
        /// 閘門集合
        /// </summary>
        public ObservableCollection<PublicSiteGateway> SiteGateWayCollection
        {
            get => _SiteGateWayCollection;
            set
            {
                _SiteGateWayCollection = value;
                OnPropertyChanged(nameof(SiteGateWayCollection));
            }
        }

        /// <summary>
        /// 軟硬體設備集合
        /// </summary>
        public ObservableCollection<PublicSiteFacility> SiteDeviceCollection
        {
            get => _SiteDeviceCollection;
            set
            {
                _SiteDeviceCollection = value;
                OnPropertyChanged(nameof(SiteDeviceCollection));
            }
        }

        /// <summary>
        /// 票價與所需時間集合
        /// </summary>
        public ObservableCollection<FareTime> FareTimeCollection
        {
            get => _FareTimeCollection;
            set
            {
                _FareTimeCollection = value;
                OnPropertyChanged(nameof(FareTimeCollection));
            }
        }

        /// <summary>
        /// 特約商家集合
        /// </summary>
        public ObservableCollection<SiteStore> SiteStoreCollection
        {
            get => _SiteStoreCollection;
            set
            {
                _SiteStoreCollection = value;
                OnPropertyChanged(nameof(SiteStoreCollection));
            }
        }

        /// <summary>
        /// 轉乘引導集合
        /// </summary>
        public ObservableCollection<TransferQuideMenu> TransferQuideMenuCollection { get; set; }

        /// <summary>
        /// 站點資訊-ViewModel
        /// </summary>
        public SiteViewModel SiteViewModel
        {
            get => _SiteViewModel;
            set
            {
                _SiteViewModel = value;
                OnPropertyChanged(nameof(SiteViewModel));
            }
        }

        /// <summary>
        /// 置物櫃資訊
        /// </summary>
        public Locker SiteLocker
        {
            get => _SiteLocker;
            set
            {
                _SiteLocker = value;
                OnPropertyChanged(nameof(SiteLocker));
            }
        }

        /// <summary>
        /// 轉乘引導
        /// </summary>
        public Command TransferQuideMenuCommand { get; set; }

        /// <summary>
        /// 重新取得資料命令
        /// </summary>
        public Command ReLoadCommand { get; set; }

        /// <summary>
        /// 重新載儲值商家命令
        /// </summary>
        public Command ReLoadShopCommand { get; set; }

        /// <summary>
        /// 載入特約商家命令
        /// </summary>
        public Command LoadSiteStoreCommand { get; set; }

        /// <summary>
        /// 往高鐵站的首班車時間
        /// </summary>
        public string ToHighSpeedRailStartShiftDistanceTime { get; set; }

        /// <summary>
        /// 往高鐵站的末班車時間
        /// </summary>
        public string ToHighSpeedRailEndShiftDistanceTime { get; set; }

        /// <summary>
        /// 往103A的首班車時間
        /// </summary>
        public string To103aSiteStartShiftDistanceTime { get; set; }

        /// <summary>
        /// 往103A的末班車時間
        /// </summary>
        public string To103aEndShiftDistanceTime { get; set; }

        /// <summary>
        /// 尖峰班次班距-平日
        /// </summary>
        public string WaitingMinutesForPeakShiftsWeekday { get; set; }

        /// <summary>
        /// 離峰班次班距-平日
        /// </summary>
        public string WaitingMinutesForOffPeakDeparturesWeekday { get; set; }

        /// <summary>
        /// 午夜後40分-平日
        /// </summary>
        public string WaitingMinutesForAfter2300Weekday { get; set; }

        /// <summary>
        /// 尖峰班次班距-假日
        /// </summary>
        public string WaitingMinutesForPeakShiftsHoliday { get; set; }

        /// <summary>
        /// 離峰班次班距-假日
        /// </summary>
        public string WaitingMinutesForOffPeakDeparturesHoliday { get; set; }

        /// <summary>
        /// 午夜後40分-假日
        /// </summary>
        public string WaitingMinutesForAfter2300Holiday { get; set; }

        /// <summary>
        /// 營運時段的備註
        /// </summary>
        public string ServiceRemark { get; set; }

        /// <summary>
        /// 班次時間的備註
        /// </summary>
        public string TimeRemark { get; set; }

        /// <summary>
        /// 特約企業
        /// </summary>
        public bool SiteStoreMessageIsShow
        {
            get => _SiteStoreMessageIsShow;
            set
            {
                _SiteStoreMessageIsShow = value;
                OnPropertyChanged(nameof(SiteStoreMessageIsShow));
            }
        }

        /// <summary>
        /// 是否要現實北高鐵站的班次時間
        /// </summary>
        public bool IsShowHighSpeedRailSite { get; set; } = true;

        /// <summary>
        /// 是否要現實本站往最末站(103A)的班次時間
        /// </summary>
        public bool IsShowLastSite { get; set; } = true;

        /// <summary>
        /// StationNetworkDetailViewModel 建構式
        /// </summary>
        /// <param name="site">站點資訊</param>
        public StationNetworkDetailViewModel(SiteViewModel site)
        {
            // Both collections are created before any loading, so the fare and menu loaders and
            // the bindings never start with a null collection. TransferQuideMenuCollection is
            // later filled in place rather than replaced, because its auto-property raises no
            // change notification.
            SiteViewModel = site;
            TransferQuideMenuCollection = new ObservableCollection<TransferQuideMenu>();
            FareTimeCollection = new ObservableCollection<FareTime>();
            ReLoadCommand = new Command(() => LoadingStationDetailPage());

            ReLoadShopCommand = new Command(() => ExecuteLoadSiteStoreCommand());
            // Each transfer command captures the constructor's site argument, not the
            // SiteViewModel that is later replaced by the fetched record, so the pushed pages
            // receive this original object.
            TransferQuideBikeCommand = new Command(() => ExecuteTransferQuideBikeCommand(site));
            TransferQuideBusCommand = new Command(() => ExecuteTransferQuideBusCommand(site));
            TransferQuideParkingCommand = new Command(() => ExecuteTransferQuideParkingCommand(site));
            TransferQuideTaxiCommand = new Command(() => ExecuteTransferQuideTaxiCommand(site));
            TransferQuideTrainCommand = new Command(() => ExecuteTransferQuideTrainCommand(site));
            TransferQuideHighSpeedRailCommand = new Command(() => ExecuteTransferQuideHighSpeedRailCommand(site));
            LoadSiteStoreCommand = new Command(() => ExecuteLoadSiteStoreCommand());

            // This runs only after every transfer command exists, because
            // ExecuteLoadTransferQuideMenuCommand copies these command references into the menu
            // items. If it ran earlier, the items would hold null TapCommands.
            LoadingStationDetailPage();

            // This command is used only once the view sets SelectedSiteStore, so assigning it
            // after the synchronous load is enough.
            SelectedSiteStoreCommand = new Command(e => ExecuteSelectedSiteStoreCommand((SiteStore)e));
        }

        /// <summary>
        /// 讀取站點資料
        /// </summary>
        private void LoadingStationDetailPage()
        {
            // With no or unknown network access, nothing loads and nothing is reported.
            // ReLoadCommand can run this method again later.
            if (ConnectStatus == NetworkAccess.Unknown || ConnectStatus == NetworkAccess.None)
            {
                return;
            }
            // The order matters. Fare rows are built from the SiteViewModel passed to the
            // constructor; then the fetched record replaces it, and the timetable strings, list
            // heights and transfer menu come from that record. Each step sets and clears IsBusy
            // itself, so running them in sequence does not block the next one.
            ExecuteLoadFareTimeCommand();
            ExecuteLoadSiteInformationCommand(SiteViewModel);
            SetShiftDistanceDayOfWeek();
            SetListViewHeight();
            ExecuteLoadTransferQuideMenuCommand();
        }

        /// <summary>
        /// 依據星期幾，顯示該星期的班次期間
        /// </summary>
        private void SetShiftDistanceDayOfWeek()
        {
            // Without a ShiftDistance block, none of the timetable strings are set. They keep
            // their previous values, which are null on the first load.
            if (SiteViewModel.ShiftDistance != null)
            {
                ServiceRemark = SiteViewModel.ShiftDistance.ServiceRemark;
                TimeRemark = SiteViewModel.ShiftDistance.TimeRemark;

                // Both day groups copy the same four first and last train times. The EndStop pair
                // feeds the high-speed-rail direction and the StartStop pair feeds the 103A
                // direction.
                switch (DateTime.Now.DayOfWeek)
                {
                    case DayOfWeek.Sunday:
                    case DayOfWeek.Monday:
                    case DayOfWeek.Tuesday:
                    case DayOfWeek.Thursday:
                    case DayOfWeek.Friday:
                        ToHighSpeedRailStartShiftDistanceTime = SiteViewModel.ShiftDistance.FirstTrainToEndStop;
                        ToHighSpeedRailEndShiftDistanceTime = SiteViewModel.ShiftDistance.LastTrainToEndStop;
                        To103aSiteStartShiftDistanceTime = SiteViewModel.ShiftDistance.FirstTrainToStartStop;
                        To103aEndShiftDistanceTime = SiteViewModel.ShiftDistance.LastTrainToStartStop;
                        break;

                    case DayOfWeek.Wednesday:
                    case DayOfWeek.Saturday:
                        ToHighSpeedRailStartShiftDistanceTime = SiteViewModel.ShiftDistance.FirstTrainToEndStop;
                        ToHighSpeedRailEndShiftDistanceTime = SiteViewModel.ShiftDistance.LastTrainToEndStop;
                        To103aSiteStartShiftDistanceTime = SiteViewModel.ShiftDistance.FirstTrainToStartStop;
                        To103aEndShiftDistanceTime = SiteViewModel.ShiftDistance.LastTrainToStartStop;

                        break;
                }

                // Minutes are formatted with F0, so no decimals are shown. When the seconds value
                // is present and non-zero it is appended as 分…秒; otherwise 分鐘 is appended. For
                // example, minutes 7 and seconds 30 give "7分30秒", while null or 0 seconds give
                // "7分鐘".
                WaitingMinutesForPeakShiftsWeekday = SiteViewModel.ShiftDistance.PeakMinuteWeekday.ToString("F0");
                if (SiteViewModel.ShiftDistance.PeakSecondWeekday != null && SiteViewModel.ShiftDistance.PeakSecondWeekday != 0)
                {
                    WaitingMinutesForPeakShiftsWeekday += "分" + SiteViewModel.ShiftDistance.PeakSecondWeekday + "秒";
                }
                else
                {
                    WaitingMinutesForPeakShiftsWeekday += "分鐘";
                }
                WaitingMinutesForOffPeakDeparturesWeekday = SiteViewModel.ShiftDistance.OffPeakMinuteWeekday.ToString("F0");
                if (SiteViewModel.ShiftDistance.OffPeakSecondWeekday != null && SiteViewModel.ShiftDistance.OffPeakSecondWeekday != 0)
                {
                    WaitingMinutesForOffPeakDeparturesWeekday += "分" + SiteViewModel.ShiftDistance.OffPeakSecondWeekday + "秒";
                }
                else
                {
                    WaitingMinutesForOffPeakDeparturesWeekday += "分鐘";
                }
                // Late-night spacing uses the #.## format and gets no unit suffix here. For
                // example, 12.5 becomes "12.5" and 10 becomes "10".
                WaitingMinutesForAfter2300Weekday = SiteViewModel.ShiftDistance.LateNightMinuteWeekday.ToString("#.##");
                // Holiday spacing follows the same minute and second pattern as the weekday values
                // above.
                WaitingMinutesForPeakShiftsHoliday = SiteViewModel.ShiftDistance.PeakMinuteHoliday.ToString("F0");

                if (SiteViewModel.ShiftDistance.PeakSecondHoliday != null && SiteViewModel.ShiftDistance.PeakSecondHoliday != 0)
                {
                    WaitingMinutesForPeakShiftsHoliday += "分" + SiteViewModel.ShiftDistance.PeakSecondHoliday + "秒";
                }
                else
                {
                    WaitingMinutesForPeakShiftsHoliday += "分鐘";
                }

                WaitingMinutesForOffPeakDeparturesHoliday = SiteViewModel.ShiftDistance.OffPeakMinuteHoliday.ToString("F0");

                if (SiteViewModel.ShiftDistance.OffPeakSecondHoliday != null && SiteViewModel.ShiftDistance.OffPeakSecondHoliday != 0)
                {
                    WaitingMinutesForOffPeakDeparturesHoliday += "分" + SiteViewModel.ShiftDistance.OffPeakSecondHoliday + "秒";
                }
                else
                {
                    WaitingMinutesForOffPeakDeparturesHoliday += "分鐘";
                }

                WaitingMinutesForAfter2300Holiday = SiteViewModel.ShiftDistance.LateNightMinuteHoliday.ToString("#.##");
            }
        }

        /// <summary>
        /// Backing field for the gateway list height, in the same units the view binds it to.
        /// </summary>
        private int _SiteGatewayListHeight;

        /// <summary>
        /// 閘門ListView高度
        /// </summary>
        public int SiteGatewayListHeight
        {
            get => _SiteGatewayListHeight;
            set
            {
                _SiteGatewayListHeight = value;
                OnPropertyChanged(nameof(SiteGatewayListHeight));
            }
        }

        private int _SiteDeviceListHeight;

        /// <summary>
        /// 設備ListView高度
        /// </summary>
        public int SiteDeviceListHeight
        {
            get => _SiteDeviceListHeight;
            set
            {
                _SiteDeviceListHeight = value;
                OnPropertyChanged(nameof(SiteDeviceListHeight));
            }
        }

        /// <summary>
        /// 設定ListView高度
        /// </summary>
        private void SetListViewHeight()
        {
            // Both heights are computed only when gateway data exists, because the device height
            // sits inside the same check.
            if (SiteViewModel.SiteGateway != null)
            {
                // 每筆 ListViewCell 的高度加上 5(BoxView的Padding) 相加後的結果
                SiteGatewayListHeight = 60 * SiteViewModel.SiteGateway.Count + (5 * SiteViewModel.SiteGateway.Count);
                // Each device row counts 54 plus 5 padding, so four devices give 4 × 59 = 236.
                // Gateway rows count 60 + 5 = 65, so three gateways give 195.
                SiteDeviceListHeight = 54 * SiteViewModel.SiteDevice.Count + (5 * SiteViewModel.SiteDevice.Count);
            }
        }

        /// <summary>
        /// 取得特約商家資訊
        /// </summary>
        private void ExecuteLoadSiteStoreCommand()
        {
            // Returns silently while another loader or tap handler holds IsBusy, so a store reload
            // started during a page load does nothing.
            if (IsBusy)
            {
                return;
            }

            IsBusy = true;

            try
            {
                SiteStoreService service = new SiteStoreService();
                // The store lookup uses the Guid of the current SiteViewModel, which after the
                // page load is the fetched record.
                var response = service.GetSiteStore(SiteViewModel.Guid);

                // A null response keeps the previous collection instead of clearing it.
                if (response != null)
                {
                    SiteStoreCollection = new ObservableCollection<SiteStore>(response);
                }

                // 判斷特約商家集合是否有資料
                if (SiteStoreCollection.Count > 0)
                {
                    SiteStoreMessageIsShow = false;
                }
                else
                {
                    SiteStoreMessageIsShow = true;
                }
            }
            catch (Exception)
            {
                // Any exception is reported as a connectivity error, and the finally block still
                // clears IsBusy.
                PopError("請檢查網路連線狀況");
                return;
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// 載入站點配置圖至快取中
        /// </summary>
        /// <param name="SiteModel">站點資料</param>
        private void LoadingSiteIMG(SiteViewModel SiteModel)
        {
            // Downloads the layout image bytes once per URL into the shared ImageToCacheConverter
            // cache. If the URL is already cached, nothing is fetched.
            WebClient client = new WebClient();

            if (SiteModel != null && !string.IsNullOrEmpty(SiteModel.SiteLayoutMapimgActualPath))
            {
                string url = SiteModel.SiteLayoutMapimgActualPath;


                if (!string.IsNullOrEmpty(url) && Converter.ImageToCacheConverter.IMGCache.Get(url) == null)
                {
                    try
                    {
                        // DownloadData is synchronous and blocks the calling thread until it
                        // finishes. A failed download is ignored and leaves the URL out of the
                        // cache, so a later call tries again.
                        byte[] imgData = client.DownloadData(url);
                        Converter.ImageToCacheConverter.IMGCache.Add(url, imgData);
                    }
                    catch
                    {
                    }
                }
            }
        }

        /// <summary>
        /// 載入站點相關資訊
        /// </summary>
        /// <param name="site">站點資訊</param>
        private void ExecuteLoadSiteInformationCommand(SiteViewModel site)
        {
            // Uses the same IsBusy guard as the other loaders, so this step is skipped if another
            // loader is still running.
            if (IsBusy)
            {
                return;
            }

            IsBusy = true;

            try
            {
                SiteService service = new SiteService();
                // After its gateways are sorted by GatewayNo, the returned record replaces
                // SiteViewModel as a whole.
                var response = service.GetSiteInformation(site.Guid);
                if (response != null)
                {
                    // 閘門排序
                    response.SiteGateway = response.SiteGateway.OrderBy(a => a.GatewayNo).ToList();
                    SiteViewModel = response;
                    // Site code "119" hides the times toward the high-speed-rail station, and
                    // "103a" hides the times toward the last stop. Both comparisons are ordinal
                    // and case-sensitive.
                    if (response.SiteCode == "119")
                    {
                        IsShowHighSpeedRailSite = false;
                    }
                    if (response.SiteCode == "103a")
                    {
                        IsShowLastSite = false;
                    }
                }
            }
            catch (Exception)
            {
                // Failures are swallowed without a message. SiteViewModel keeps its previous
                // value, and the following steps of the page load use it.
                return;
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Fetches the same site record as ExecuteLoadSiteInformationCommand, but copies its
        /// devices, gateways, note and locker into the bindable properties instead of replacing
        /// SiteViewModel. It reports both a null response and an exception through PopError.
        /// </summary>
        private void LoadSiteInfo(SiteViewModel site)
        {
            if (IsBusy)
            {
                return;
            }

            IsBusy = true;

            try
            {
                SiteService service = new SiteService();
                var response = service.GetSiteInformation(site.Guid);
                if (response != null)
                {
                    // 閘門排序
                    response.SiteGateway = response.SiteGateway.OrderBy(a => a.GatewayNo).ToList();
                    SiteDeviceCollection = new ObservableCollection<PublicSiteFacility>(response.SiteDevice);
                    SiteGateWayCollection = new ObservableCollection<PublicSiteGateway>(response.SiteGateway);
                    SiteNote = response.SiteNote;
                    SiteLocker = response.Locker;
                    // The locker section is shown only when the record carries a Locker.
                    IsShowLocker = (SiteLocker != null ? true : false);

                    // The layout image path is assigned only when IsLoadedSiteInfo is true. The
                    // public LoadSiteInfo sets that flag before calling this method, so that route
                    // always assigns the path.
                    if (IsLoadedSiteInfo)
                    {
                        SiteLayoutMapimgActualPath = response.SiteLayoutMapimgActualPath;
                    }
                }
                else
                {
                    PopError("請檢查網路連線狀況");
                }
            }
            catch (Exception)
            {
                PopError("請檢查網路連線狀況");
                return;
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// 票價與所需時間
        /// </summary>
        private void ExecuteLoadFareTimeCommand()
        {
            // Uses the same IsBusy guard, so the fare list is skipped if another loader is
            // running.
            if (IsBusy)
            {
                return;
            }

            IsBusy = true;

            try
            {
                FareTimeService FareTimeService = new FareTimeService();
                // A null SiteCode is sent as an empty string.
                var response = FareTimeService.GetFareTime(SiteViewModel.SiteCode ?? "").ToList();

                if (response != null)
                {
                    // Adds a zero-fare, zero-time row whose start and end are both the current
                    // station, so that station appears in the list at its own position.
                    FareTime fareTime = new FareTime()
                    {
                        GeneralFare = "0",
                        ElectronicFare = "0",
                        RespectFare = "0",
                        EndStation = SiteViewModel.SiteName,
                        EndStationSiteCode = SiteViewModel.SiteCode,
                        EndStationProjSiteCode = SiteViewModel.ProjSiteCode,
                        StartStation = SiteViewModel.SiteName,
                        StartStationSiteCode = SiteViewModel.SiteCode,
                        StartStationProjSiteCode = SiteViewModel.ProjSiteCode,
                        SpendTime = "0",
                        SN = SiteViewModel.SiteSn
                    };

                    response.Add(fareTime);

                    // Sorting by SN puts the added row among the returned ones. The first row
                    // hides its upper connector and the last row hides its lower one. For example,
                    // returned SNs 1, 2 and 4 plus this station's SN 3 give rows 1, 2, 3, 4, with
                    // row 1 IsShowUpLine false and row 4 IsShowDownLine false.
                    response = response.OrderBy(a => a.SN).ToList();
                    response[0].IsShowUpLine = false;
                    response[response.Count - 1].IsShowDownLine = false;
                    FareTimeCollection = new ObservableCollection<FareTime>(response);
                }
            }
            catch (Exception)
            {
                // An exception leaves FareTimeCollection unchanged and shows no message.
                return;
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// 轉乘引導選單
        /// </summary>
        private void ExecuteLoadTransferQuideMenuCommand()
        {
            if (IsBusy)
            {
                return;
            }
            IsBusy = true;
            try
            {
                // The menu is cleared and rebuilt in place on each page load, so reloads do not
                // duplicate entries. Bus, bike, parking and taxi entries are added
                // unconditionally. Train is added only when IsShowTRA is true and PtxSiteID is
                // non-empty, and high-speed rail only when IsShowTHSR is true.
                TransferQuideMenuCollection.Clear();
                TransferQuideMenuCollection.Add(new TransferQuideMenu
                {
                    Title = "公車轉乘資訊",
                    IconSource = "stationnetworkdetail_transfer_bus.png",
                    Description = "附近公車路線、到站時間",
                    TapCommand = TransferQuideBusCommand
                });

                TransferQuideMenuCollection.Add(new TransferQuideMenu
                {
                    Title = "公共自行車轉乘資訊",
                    IconSource = "stationnetworkdetail_transfer_bike.png",
                    Description = "附近自行車站點導航、可借車輛、可停空位",
                    TapCommand = TransferQuideBikeCommand
                });

                if (SiteViewModel.IsShowTRA && !String.IsNullOrEmpty(SiteViewModel.PtxSiteID))
                {
                    TransferQuideMenuCollection.Add(new TransferQuideMenu
                    {
                        Title = "台鐵轉乘資訊",
                        IconSource = "stationnetworkdetail_transfer_train.png",
                        Description = "共站台鐵列車班次、到站時間",
                        TapCommand = TransferQuideTrainCommand
                    });
                }

                if (SiteViewModel.IsShowTHSR)
                {
                    TransferQuideMenuCollection.Add(new TransferQuideMenu
                    {
                        Title = "高鐵轉乘資訊",
                        IconSource = "stationnetworkdetail_transfer_highspeedrail.png",
                        Description = "共站高鐵列車班次、到站時間",
                        TapCommand = TransferQuideHighSpeedRailCommand
                    });
                }

                TransferQuideMenuCollection.Add(new TransferQuideMenu
                {
                    Title = "停車場服務資訊",
                    IconSource = "stationnetworkdetail_transfer_parking.png",
                    Description = "附近停車場導航",
                    TapCommand = TransferQuideParkingCommand
                });

                TransferQuideMenuCollection.Add(new TransferQuideMenu
                {
                    Title = "計程車服務資訊",
                    IconSource = "stationnetworkdetail_transfer_taxi.png",
                    Description = "連結計程車APP",
                    TapCommand = TransferQuideTaxiCommand
                });
            }
            catch (Exception)
            {
                return;
            }
            finally
            {
                IsBusy = false;
            }
        }

        #region 點擊處理事件

        /// <summary>
        /// 轉乘引導公車
        /// </summary>
        public Command TransferQuideBusCommand { get; set; }

        /// <summary>
        /// Ignores the tap while busy. It pushes TransferQuideBusPage only when the stack is empty
        /// or its top page is of another type, so a double tap does not stack two copies.
        /// </summary>
        private async void ExecuteTransferQuideBusCommand(SiteViewModel site)
        {
            if (IsBusy)
            {
                return;
            }
            IsBusy = true;

            if (Application.Current.MainPage.Navigation.NavigationStack.Count == 0 ||
                Application.Current.MainPage.Navigation.NavigationStack.Last().GetType() != typeof(Views.TransferQuideBusPage))
            {
                await ShowLoading();
                // PushAsync is started without being awaited, so HideLoading runs as soon as the
                // push has begun.
                Application.Current.MainPage.Navigation.PushAsync(new Views.TransferQuideBusPage(site));
                await HideLoading();
            }
            IsBusy = false;
        }

        /// <summary>
        /// 轉乘引導YouBike
        /// </summary>
        public Command TransferQuideBikeCommand { get; set; }

        /// <summary>
        /// Pushes TransferQuideBikePage without checking the top of the stack. IsBusy is cleared
        /// before HideLoading completes.
        /// </summary>
        private async void ExecuteTransferQuideBikeCommand(SiteViewModel site)
        {
            if (IsBusy)
            {
                return;
            }
            IsBusy = true;
            await ShowLoading();
            Application.Current.MainPage.Navigation.PushAsync(new Views.TransferQuideBikePage(site));
            IsBusy = false;
            await HideLoading();
        }

        /// <summary>
        /// 轉乘引導台鐵
        /// </summary>
        public Command TransferQuideTrainCommand { get; set; }

        /// <summary>
        /// The loading overlay is shown before the top-of-stack check, so it appears briefly even
        /// when the train page is already on top.
        /// </summary>
        private async void ExecuteTransferQuideTrainCommand(SiteViewModel site)
        {
            if (IsBusy)
            {
                return;
            }
            IsBusy = true;

            await ShowLoading();

            if (Application.Current.MainPage.Navigation.NavigationStack.Count == 0 ||
                Application.Current.MainPage.Navigation.NavigationStack.Last().GetType() != typeof(Views.TransferQuideTrainPage))
            {
                Application.Current.MainPage.Navigation.PushAsync(new Views.TransferQuideTrainPage(site));
            }
            IsBusy = false;
            await HideLoading();
        }

        /// <summary>
        /// 轉乘引導高鐵
        /// </summary>
        public Command TransferQuideHighSpeedRailCommand { get; set; }

        /// <summary>
        /// Follows the same pattern as the train handler, but for TransferQuideHighSpeedRailPage.
        /// </summary>
        private async void ExecuteTransferQuideHighSpeedRailCommand(SiteViewModel site)
        {
            if (IsBusy)
            {
                return;
            }
            IsBusy = true;
            await ShowLoading();

            if (Application.Current.MainPage.Navigation.NavigationStack.Count == 0 ||
                Application.Current.MainPage.Navigation.NavigationStack.Last().GetType() != typeof(Views.TransferQuideHighSpeedRailPage))
            {
                Application.Current.MainPage.Navigation.PushAsync(new Views.TransferQuideHighSpeedRailPage(site));
            }
            IsBusy = false;
            await HideLoading();
        }

        /// <summary>
        /// 轉乘引導停車場
        /// </summary>
        public Command TransferQuideParkingCommand { get; set; }

        /// <summary>
        /// This handler awaits HideLoading before clearing IsBusy, so the flag stays set until the
        /// overlay is gone.
        /// </summary>
        private async void ExecuteTransferQuideParkingCommand(SiteViewModel site)
        {
            if (IsBusy)
            {
                return;
            }
            IsBusy = true;

            await ShowLoading();

            if (Application.Current.MainPage.Navigation.NavigationStack.Count == 0 ||
                Application.Current.MainPage.Navigation.NavigationStack.Last().GetType() != typeof(Views.TransferGuideParkingPage))
            {
                Application.Current.MainPage.Navigation.PushAsync(new Views.TransferGuideParkingPage(site));
            }

            await HideLoading();

            IsBusy = false;
        }

        /// <summary>
        /// 轉乘引導計程車
        /// </summary>
        public Command TransferQuideTaxiCommand { get; set; }

        /// <summary>
        /// Runs synchronously and shows no loading overlay. It only guards against pushing a second
        /// TransferQuideTaxiPage on top of the stack.
        /// </summary>
        private void ExecuteTransferQuideTaxiCommand(SiteViewModel site)
        {
            if (IsBusy)
            {
                return;
            }
            IsBusy = true;

            if (Application.Current.MainPage.Navigation.NavigationStack.Count == 0 ||
                Application.Current.MainPage.Navigation.NavigationStack.Last().GetType() != typeof(Views.TransferQuideTaxiPage))
            {
                Application.Current.MainPage.Navigation.PushAsync(new Views.TransferQuideTaxiPage(site));
            }
            IsBusy = false;
        }

        /// <summary>
        /// 特商家命令
        /// </summary>
        public Command SelectedSiteStoreCommand { get; set; }

        /// <summary>
        /// Opens MerchantIntroductionPage for the store handed over by the SelectedSiteStore
        /// setter, unless that page is already on top.
        /// </summary>
        private async void ExecuteSelectedSiteStoreCommand(SiteStore siteStore)
        {
            if (IsBusy)
            {
                return;
            }
            IsBusy = true;
            await ShowLoading();
            if (Application.Current.MainPage.Navigation.NavigationStack.Count == 0 ||
                Application.Current.MainPage.Navigation.NavigationStack.Last().GetType() != typeof(Views.MerchantIntroductionPage))
            {
                Application.Current.MainPage.Navigation.PushAsync(new Views.MerchantIntroductionPage(siteStore));
            }
            await HideLoading();
            IsBusy = false;
        }

        /// <summary>
        /// Selecting a store resets the selection right away. The nested assignment to null stores
        /// null and returns early; then the command runs with the saved store, and the outer call
        /// raises one change notification carrying null. The list item therefore deselects, and the
        /// same store can be tapped again.
        /// </summary>
        public SiteStore SelectedSiteStore
        {
            get => _SelectedSiteStore;
            set
            {
                _SelectedSiteStore = value;
                if (_SelectedSiteStore == null)
                {
                    return;
                }

                SiteStore temp = _SelectedSiteStore;

                SelectedSiteStore = null;

                SelectedSiteStoreCommand.Execute(temp);

                OnPropertyChanged(nameof(SelectedSiteStore));
            }
        }

        /// <summary>
        /// 是否有圖片
        /// </summary>
        public bool IsShowImage { get; set; }

        /// <summary>
        /// 是否顯示儲物櫃服務
        /// </summary>
        public bool IsShowLocker { get => _IsShowLocker; set { _IsShowLocker = value; OnPropertyChanged(nameof(IsShowLocker)); } }

        /// <summary>
        /// 儲值商家資訊站點頁面資訊
        /// </summary>
        public async void LoadShopInfo()
        {
            // Loads stores only when none are held yet, so revisiting the section reuses the list.
            // ReLoadShopCommand calls ExecuteLoadSiteStoreCommand directly and fetches again in
            // every case.
            if (ConnectStatus == NetworkAccess.Unknown || ConnectStatus == NetworkAccess.None)
            {
                return;
            }
            if (SiteStoreCollection == null || SiteStoreCollection.Count == 0)
            {
                await ShowLoading();
                ExecuteLoadSiteStoreCommand();
                await HideLoading();
            }
        }

        /// <summary>
        /// Set by the public LoadSiteInfo and never reset in this class, so the detailed site data
        /// is requested at most once per view model, even if that request failed.
        /// </summary>
        bool IsLoadedSiteInfo;

        public async void LoadSiteInfo()
        {
            if (ConnectStatus == NetworkAccess.Unknown || ConnectStatus == NetworkAccess.None)
            {
                return;
            }
            if (IsLoadedSiteInfo)
            {
                return;
            }
            await ShowLoading();
            // The flag is set before the fetch. This blocks repeat calls and also lets the private
            // overload assign SiteLayoutMapimgActualPath.
            IsLoadedSiteInfo = true;
            LoadSiteInfo(SiteViewModel);
            await HideLoading();
            
        }

        #endregion 點擊處理事件
    }
}
