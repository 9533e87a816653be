using System.Collections.ObjectModel;
using System.Linq;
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
    /// 轉乘導引 - 公車：所選車站附近經過的公車路線與次班車
    /// </summary>
    public class TransferGuideBusViewModel : BaseViewModel
    {
        /// <summary>
        /// 頁面是否已離開
        /// </summary>
        public bool IsClosePage { get; set; } = false;

        /// <summary>
        /// 此站點
        /// </summary>
        public SiteViewModel Site { get; set; }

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
                ExecuteLoadBusInfoCommand();
                OnPropertyChanged("SelectedSite");
            }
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
        /// 沒有站代碼時預設 103a 站；沒有站點清單時以傳入的車站查詢
        /// </summary>
        public TransferGuideBusViewModel(SiteViewModel site, ObservableCollection<Site> siteCollection = null)
        {
            Site = site;
            SiteCollection = siteCollection;
            OpenBusUrlCommand = new Command(() => Launcher.OpenAsync(SystemConfigService[Strings.BusUrl]));
            ReloadBusSitePageCommand = new Command(() => ExecuteLoadBusInfoCommand());
            BusSiteCommand = new Command<PublicSiteTransfer>(async (bus) => await ExecuteBusSiteCommand(bus));
            if (string.IsNullOrWhiteSpace(Site.SiteCode)) Site.SiteCode = "103a";
            SelectedSite = SiteCollection?.FirstOrDefault(x => x.SiteCode == Site.SiteCode);
            if (SelectedSite == null)
                ExecuteLoadBusInfoCommand();
        }

        /// <summary>
        /// 載入所選車站附近的公車路線
        /// </summary>
        private void ExecuteLoadBusInfoCommand()
        {
            if (IsBusy) return;
            IsBusy = true;
            try
            {
                var busList = new BusService().GetPublicSiteTransfer(SelectedSite?.SiteCode ?? Site.SiteCode);
                if (busList == null)
                {
                    PopError("連線異常，請檢查網路連線");
                    return;
                }
                PtxBusInfoCollection = new ObservableCollection<PublicSiteTransfer>(busList);
                PtxBusInfoIsShow = PtxBusInfoCollection.Count == 0;
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// 開啟路線動態，車站為目前所選的車站
        /// </summary>
        private async Task ExecuteBusSiteCommand(PublicSiteTransfer bus)
        {
            if (IsBusy) return;
            IsBusy = true;
            try
            {
                var site = SelectedSite == null ? Site : new SiteViewModel
                {
                    SiteCode = SelectedSite.SiteCode,
                    SiteName = SelectedSite.SiteName,
                    SiteLine = SelectedSite.SiteLine,
                    ProjSiteCode = SelectedSite.ProjSiteCode,
                    PositionLat = SelectedSite.PositionLat,
                    PositionLon = SelectedSite.PositionLon
                };
                await Application.Current.MainPage.Navigation.PushAsync(new TransferQuideBusFlowPage(site, bus));
            }
            finally
            {
                IsBusy = false;
            }
        }
    }
}
