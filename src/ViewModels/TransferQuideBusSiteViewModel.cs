/*
 * Loads the bus routes passing every stop near a station, or one chosen stop, and opens a route's
 * live page on tap. The constructor wires the commands and runs the first load, and reload repeats
 * it. Loading and navigation share the base IsBusy flag, so while either runs the other is
 * refused.
 */
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows.Input;
using TorveNex.App.Cores;
using TorveNex.App.Models;
using TorveNex.App.Services;
using TorveNex.App.Views;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace TorveNex.App.ViewModels
{
    /// <summary>
    /// 轉乘引導 - 公車路線：車站附近或單一站牌經過的公車路線與次班車
    /// </summary>
    public class TransferQuideBusSiteViewModel : BaseViewModel
    {
        /// <summary>
        /// 此站點
        /// </summary>
        public SiteViewModel Site { get; set; }

        /// <summary>
        /// 選擇的站牌(null 為車站附近全部站牌)
        /// </summary>
        public PtxBusStopOfRouteStop Stop { get; set; }

        private bool _PtxBusInfoIsShow;

        /// <summary>
        /// 查無資料 - 控制變數
        /// </summary>
        public bool PtxBusInfoIsShow
        {
            get { return _PtxBusInfoIsShow; }
            set { _PtxBusInfoIsShow = value; OnPropertyChanged("PtxBusInfoIsShow"); }
        }

        private ObservableCollection<PublicSiteTransfer> _PtxBusInfoCollection;

        /// <summary>
        /// 公車路線清單 - 控制變數
        /// </summary>
        public ObservableCollection<PublicSiteTransfer> PtxBusInfoCollection
        {
            get { return _PtxBusInfoCollection; }
            set { _PtxBusInfoCollection = value; OnPropertyChanged("PtxBusInfoCollection"); }
        }

        private PublicSiteTransfer _SelectedBus;

        /// <summary>
        /// 選擇的路線 - 控制變數(開啟路線由BusSiteCommand處理)
        /// </summary>
        public PublicSiteTransfer SelectedBus
        {
            get { return _SelectedBus; }
            set { _SelectedBus = value; OnPropertyChanged("SelectedBus"); }
        }

        /// <summary>
        /// 開啟公車官網CommandInterface
        /// </summary>
        public ICommand OpenBusUrlCommand { get; set; }

        /// <summary>
        /// 重新整理CommandInterface
        /// </summary>
        public ICommand ReloadBusSitePageCommand { get; set; }

        /// <summary>
        /// 開啟路線動態CommandInterface(參數為路線)
        /// </summary>
        public ICommand BusSiteCommand { get; set; }

        /// <summary>
        /// 車站附近站牌經過的路線
        /// </summary>
        public TransferQuideBusSiteViewModel(SiteViewModel site) : this(site, null)
        {
        }

        /// <summary>
        /// 單一站牌經過的路線(stop 為 null 時為車站附近站牌)
        /// </summary>
        public TransferQuideBusSiteViewModel(SiteViewModel site, PtxBusStopOfRouteStop stop)
        {
            Site = site;
            Stop = stop;
            // The URL is looked up in the system config each time the command runs, not at
            // construction, and the launch task is not awaited.
            OpenBusUrlCommand = new Command(() => Launcher.OpenAsync(SystemConfigService[Strings.BusUrl]));
            ReloadBusSitePageCommand = new Command(() => ExecuteLoadBusInfoCommand());
            BusSiteCommand = new Command<PublicSiteTransfer>(async (bus) => await ExecuteBusSiteCommand(bus));
            // Runs synchronously, so constructing this view model blocks until the service call
            // returns or fails.
            ExecuteLoadBusInfoCommand();
        }

        /// <summary>
        /// 載入經過的公車路線
        /// </summary>
        protected void ExecuteLoadBusInfoCommand()
        {
            if (IsBusy) return;
            IsBusy = true;
            try
            {
                // A null Stop queries by the station's SiteCode for all nearby stops; otherwise
                // only the chosen stop's StopUID is queried.
                var busList = Stop == null ? new BusService().GetPublicSiteTransfer(Site.SiteCode) : new BusService().GetStopTransfer(Stop.StopUID);
                // Null counts as a failed request: the error popup shows and the list and no-data
                // flag keep their values, so on a first load the list stays null.
                if (busList == null)
                {
                    PopError("連線異常，請檢查網路連線");
                    return;
                }
                PtxBusInfoCollection = new ObservableCollection<PublicSiteTransfer>(busList);
                // Recomputed on each success: zero routes shows the no-data message, and any route
                // hides it.
                PtxBusInfoIsShow = PtxBusInfoCollection.Count == 0;
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// 開啟路線動態
        /// </summary>
        private async Task ExecuteBusSiteCommand(PublicSiteTransfer bus)
        {
            // A tap during a load, or a second tap before the push completes, is ignored because
            // IsBusy is already set.
            if (IsBusy) return;
            IsBusy = true;
            try
            {
                await Application.Current.MainPage.Navigation.PushAsync(new TransferQuideBusFlowPage(Site, bus));
            }
            finally
            {
                IsBusy = false;
            }
        }
    }
}
