/*
 * Shows public bike stations near one station. The constructor keeps the station and sets up
 * commands for the operator site, a manual reload and map navigation, then loads at once. Each
 * load checks the network, queries by the station's coordinates or the saved current location, and
 * refreshes the list, the no-bike flag and the update time. IsBusy keeps a reload from overlapping
 * a running load.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Input;
using TorveNex.App.Cores;
using TorveNex.App.Models;
using TorveNex.App.Services;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace TorveNex.App.ViewModels
{
    /// <summary>
    /// 車站轉乘引導 - 公共自行車：車站附近的自行車站點
    /// </summary>
    public class TransferQuideBikeViewModel : BaseViewModel
    {
        /// <summary>
        /// 頁面是否已離開
        /// </summary>
        public bool IsClosePage { get; set; } = false;

        /// <summary>
        /// new DateTime() equals DateTime.MinValue and stays that way until the first successful
        /// load.
        /// </summary>
        private DateTime _UpdateTime = new DateTime();

        /// <summary>
        /// 更新時間 - 控制變數
        /// </summary>
        public DateTime UpdateTime
        {
            get { return _UpdateTime; }
            set { _UpdateTime = value; OnPropertyChanged("UpdateTime"); }
        }

        /// <summary>
        /// Starts true, so the empty-state message shows unless a load returns stations.
        /// </summary>
        private bool _NoBike = true;

        /// <summary>
        /// 附近無自行車站點 - 控制變數
        /// </summary>
        public bool NoBike
        {
            get { return _NoBike; }
            set { _NoBike = value; OnPropertyChanged("NoBike"); }
        }

        private ObservableCollection<PtxBikeSite> _PtxBikeSiteCollection;

        /// <summary>
        /// 自行車站點清單 - 控制變數
        /// </summary>
        public ObservableCollection<PtxBikeSite> PtxBikeSiteCollection
        {
            get { return _PtxBikeSiteCollection; }
            set { _PtxBikeSiteCollection = value; OnPropertyChanged("PtxBikeSiteCollection"); }
        }

        /// <summary>
        /// 車站
        /// </summary>
        public SiteViewModel Site { get; set; }

        /// <summary>
        /// 開啟自行車官網CommandInterface
        /// </summary>
        public ICommand OpenBikeUrlCommand { get; set; }

        /// <summary>
        /// 重新整理CommandInterface
        /// </summary>
        public ICommand ReloadBikePageCommand { get; set; }

        /// <summary>
        /// 導航CommandInterface(參數為自行車站點)
        /// </summary>
        public ICommand MapCommand { get; set; }

        public TransferQuideBikeViewModel(SiteViewModel site)
        {
            Site = site;
            // Opens the URL stored under the config key named by Strings.Youbike1.
            OpenBikeUrlCommand = new Command(() => Launcher.OpenAsync(SystemConfigService[Strings.Youbike1]));
            ReloadBikePageCommand = new Command(() => ExecuteLoadPtxBikeSiteCommand());
            MapCommand = new Command<PtxBikeSite>(async (bikeSite) =>
            {
                try
                {
                    await Map.OpenAsync(new Location(Convert.ToDouble(bikeSite.PositionLat), Convert.ToDouble(bikeSite.PositionLon)), new MapLaunchOptions { Name = bikeSite.StationNameTW });
                }
                catch (Exception)
                {
                    // 沒有可開啟的地圖
                }
            });
            // Runs after Site is assigned, because the query reads Site's coordinates.
            ExecuteLoadPtxBikeSiteCommand();
        }

        /// <summary>
        /// 載入車站附近的自行車站點；車站沒有座標時以最後的目前位置查詢
        /// </summary>
        private void ExecuteLoadPtxBikeSiteCommand()
        {
            // A call made during a running load, for example a quick second reload, returns at
            // once.
            if (IsBusy) return;
            IsBusy = true;
            try
            {
                // With no network or an unknown network, the earlier list, flag and time are kept.
                if (ConnectStatus == NetworkAccess.None || ConnectStatus == NetworkAccess.Unknown)
                {
                    PopError("連線異常，請檢查網路連線");
                    return;
                }
                List<PtxBikeSite> bikeList;
                // A null Site, or either coordinate empty, falls back to the last saved
                // current-location latitude and longitude from system config.
                if (string.IsNullOrEmpty(Site?.PositionLat) || string.IsNullOrEmpty(Site?.PositionLon))
                    bikeList = new PtxBikeSiteService().GetBikeSite(SystemConfigService[Strings.CurrentLocationLatitude], SystemConfigService[Strings.CurrentLocationLongitude]);
                else
                    bikeList = new PtxBikeSiteService().GetBikeSite(Site.PositionLat, Site.PositionLon);
                // A null reply means the request failed, and it is reported as a connection error,
                // unlike an empty list.
                if (bikeList == null)
                {
                    PopError("連線異常，請檢查網路連線");
                    return;
                }
                PtxBikeSiteCollection = new ObservableCollection<PtxBikeSite>(bikeList);
                NoBike = PtxBikeSiteCollection.Count == 0;
                // Set only after a successful reply, so the shown time marks the last data
                // actually received.
                UpdateTime = DateTime.Now;
            }
            finally
            {
                IsBusy = false;
            }
        }
    }
}
