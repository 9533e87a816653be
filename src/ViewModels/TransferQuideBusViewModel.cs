/*
 * Lists the bus stops near a station's coordinates and, when one is tapped, opens the routes page
 * for that stop. The load runs once in the constructor and this view model has no reload command;
 * loading and navigation share the IsBusy flag.
 */
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows.Input;
using TorveNex.App.Models;
using TorveNex.App.Services;
using TorveNex.App.Views;
using Xamarin.Forms;

namespace TorveNex.App.ViewModels
{
    /// <summary>
    /// 轉乘引導 - 公車站牌：車站附近的公車站牌與距離
    /// </summary>
    public class TransferQuideBusViewModel : BaseViewModel
    {
        /// <summary>
        /// 此站點
        /// </summary>
        public SiteViewModel Site { get; set; }

        private bool _PtxBusStopOfRouteStopIsShow;

        /// <summary>
        /// 查無資料 - 控制變數
        /// </summary>
        public bool PtxBusStopOfRouteStopIsShow
        {
            get { return _PtxBusStopOfRouteStopIsShow; }
            set { _PtxBusStopOfRouteStopIsShow = value; OnPropertyChanged("PtxBusStopOfRouteStopIsShow"); }
        }

        private ObservableCollection<PtxBusStopOfRouteStop> _PtxBusStopOfRouteStopCollection;

        /// <summary>
        /// 站牌清單 - 控制變數
        /// </summary>
        public ObservableCollection<PtxBusStopOfRouteStop> PtxBusStopOfRouteStopCollection
        {
            get { return _PtxBusStopOfRouteStopCollection; }
            set { _PtxBusStopOfRouteStopCollection = value; OnPropertyChanged("PtxBusStopOfRouteStopCollection"); }
        }

        /// <summary>
        /// 開啟站牌公車資訊CommandInterface(參數為站牌)
        /// </summary>
        public ICommand BusSiteCommand { get; set; }

        /// <summary>
        /// Wires the tap command before loading, and the load runs synchronously inside the
        /// constructor.
        /// </summary>
        public TransferQuideBusViewModel(SiteViewModel site)
        {
            Site = site;
            BusSiteCommand = new Command<PtxBusStopOfRouteStop>(async (stop) => await ExecuteBusSiteCommand(stop));
            ExecuteLoadBusStopCommand();
        }

        /// <summary>
        /// 載入車站附近的站牌
        /// </summary>
        private void ExecuteLoadBusStopCommand()
        {
            if (IsBusy) return;
            IsBusy = true;
            try
            {
                // Searches by the station's latitude and longitude rather than by its site code.
                var stopList = new BusService().GetBusStop(Site.PositionLat, Site.PositionLon);
                // Null means the fetch failed: the error popup shows and the collection and
                // no-data flag keep their previous values.
                if (stopList == null)
                {
                    PopError("連線異常，請檢查網路連線");
                    return;
                }
                PtxBusStopOfRouteStopCollection = new ObservableCollection<PtxBusStopOfRouteStop>(stopList);
                // Zero stops shows the no-data message; one or more hides it.
                PtxBusStopOfRouteStopIsShow = PtxBusStopOfRouteStopCollection.Count == 0;
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// 開啟站牌經過的路線
        /// </summary>
        private async Task ExecuteBusSiteCommand(PtxBusStopOfRouteStop stop)
        {
            // Taps during a load or during an unfinished push are ignored because IsBusy is
            // already set.
            if (IsBusy) return;
            IsBusy = true;
            try
            {
                await Application.Current.MainPage.Navigation.PushAsync(new TransferQuideBusSitePage(Site, stop));
            }
            finally
            {
                IsBusy = false;
            }
        }
    }
}
