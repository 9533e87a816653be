/*
 * Finds parking lots near a chosen station. The constructor sets up the commands and builds the
 * station list, or a one-entry list from the given station, then selects station 103a when no code
 * is given. Selecting goes through the setter, which runs the load; when no station matches, the
 * constructor loads once with no selection. Each load checks the network, asks the parking service
 * using the station's coordinates or the last saved current location, and refills the list and the
 * no-parking flag.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using TorveNex.App.Cores;
using TorveNex.App.Models;
using TorveNex.App.Services;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace TorveNex.App.ViewModels
{
    /// <summary>
    /// 轉乘引導 - 停車場：所選車站附近的停車場與剩餘車位
    /// </summary>
    public class TransferGuideParkingViewModel : BaseViewModel
    {
        /// <summary>
        /// 頁面是否已離開
        /// </summary>
        public bool IsClosePage { get; set; } = false;

        /// <summary>
        /// Starts true, so a first load that fails leaves the no-parking state showing.
        /// </summary>
        private bool _NoParking = true;

        /// <summary>
        /// 附近無停車場 - 控制變數
        /// </summary>
        public bool NoParking
        {
            get { return _NoParking; }
            set { _NoParking = value; OnPropertyChanged("NoParking"); }
        }

        private ObservableCollection<ParkingModel> _ParkingModelCollection;

        /// <summary>
        /// 停車場清單 - 控制變數
        /// </summary>
        public ObservableCollection<ParkingModel> ParkingModelCollection
        {
            get { return _ParkingModelCollection; }
            set { _ParkingModelCollection = value; OnPropertyChanged("ParkingModelCollection"); }
        }

        private Site _SelectedSite;

        /// <summary>
        /// 選擇的車站 - 控制變數(變更時重新載入)
        /// </summary>
        public Site SelectedSite
        {
            get { return _SelectedSite; }
            set
            {
                if (value == null || value == _SelectedSite) return;
                _SelectedSite = value;
                ExecuteLoadParkingCommand();
                OnPropertyChanged("SelectedSite");
            }
        }

        /// <summary>
        /// 開啟停車場官網CommandInterface
        /// </summary>
        public ICommand OpenParkingUrlCommand { get; set; }

        /// <summary>
        /// 重新整理CommandInterface
        /// </summary>
        public ICommand ReloadParkingCommand { get; set; }

        /// <summary>
        /// 導航CommandInterface(參數為停車場)
        /// </summary>
        public ICommand MapCommand { get; set; }

        /// <summary>
        /// 由車站頁進入時沒有站點清單，清單只列該站；沒有站代碼時預設 103a 站，清單中沒有時以目前位置查詢
        /// </summary>
        public TransferGuideParkingViewModel(SiteViewModel site, ObservableCollection<Site> siteCollection = null)
        {
            // Opens the URL stored under the config key named by Strings.ParkingUrl.
            OpenParkingUrlCommand = new Command(() => Launcher.OpenAsync(SystemConfigService[Strings.ParkingUrl]));
            ReloadParkingCommand = new Command(() => ExecuteLoadParkingCommand());
            MapCommand = new Command<ParkingModel>(async (parking) =>
            {
                try
                {
                    await Map.OpenAsync(new Location(Convert.ToDouble(parking.Lat), Convert.ToDouble(parking.Lon)), new MapLaunchOptions { Name = parking.Name });
                }
                catch (Exception)
                {
                    // 沒有可開啟的地圖
                }
            });
            // A list built here holds the given station's coordinates, so a load for it can still
            // query by position.
            SiteCollection = siteCollection ?? new ObservableCollection<Site>
            {
                new Site { SiteCode = site.SiteCode, SiteName = site.SiteName, PositionLat = site.PositionLat, PositionLon = site.PositionLon }
            };
            // Example: a blank code becomes 103a, but a one-entry list built from that same site
            // holds the blank code, so nothing matches and SelectedSite stays null.
            var siteCode = string.IsNullOrWhiteSpace(site.SiteCode) ? "103a" : site.SiteCode;
            SelectedSite = SiteCollection.FirstOrDefault(x => x.SiteCode == siteCode);
            // The setter ignores null, so the load has to run here; with no SelectedSite it
            // queries by the current location.
            if (SelectedSite == null)
                ExecuteLoadParkingCommand();
        }

        /// <summary>
        /// 載入所選車站附近的停車場；車站沒有座標時以最後的目前位置查詢
        /// </summary>
        private void ExecuteLoadParkingCommand()
        {
            // A reentrant call, such as Reload tapped during a load, returns without doing any
            // work.
            if (IsBusy) return;
            IsBusy = true;
            try
            {
                // A missing or unknown network keeps the old list and flag, and finally still
                // clears IsBusy.
                if (ConnectStatus == NetworkAccess.None || ConnectStatus == NetworkAccess.Unknown)
                {
                    PopError("連線異常，請檢查網路連線");
                    return;
                }
                List<ParkingModel> parkingList;
                // When there is no station, or either coordinate is empty, the query uses the
                // saved current-location values read from system config.
                if (string.IsNullOrEmpty(SelectedSite?.PositionLat) || string.IsNullOrEmpty(SelectedSite?.PositionLon))
                    parkingList = new ParkingService().GetParking(SystemConfigService[Strings.CurrentLocationLatitude], SystemConfigService[Strings.CurrentLocationLongitude]);
                else
                    parkingList = new ParkingService().GetParking(SelectedSite.PositionLat, SelectedSite.PositionLon);
                if (parkingList == null)
                {
                    PopError("連線異常，請檢查網路連線");
                    return;
                }
                ParkingModelCollection = new ObservableCollection<ParkingModel>(parkingList);
                // Example: two lots give NoParking false, and an empty reply gives an empty list
                // with NoParking true.
                NoParking = ParkingModelCollection.Count == 0;
            }
            finally
            {
                IsBusy = false;
            }
        }
    }
}
