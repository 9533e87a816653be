/*
 * Shows one bus route's stops in both directions with arrival estimates, refreshed every 15
 * seconds. The constructor loads once and starts a one-second timer. Each tick counts
 * ReloadCountDown down and reloads at zero, and each load resets the count to 15. The timer keeps
 * running until IsClosePage becomes true; nothing else stops it. A load asks the bus service by
 * the route name of the given transfer and fills the direction labels, stop lists, empty flags and
 * update time.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows.Input;
using TorveNex.App.Models;
using TorveNex.App.Services;
using Xamarin.Forms;

namespace TorveNex.App.ViewModels
{
    /// <summary>
    /// 公車路線資訊：去返程各站的預估到站時間與車牌，每15秒自動更新
    /// </summary>
    public class TransferQuideBusFlowViewModel : BaseViewModel
    {
        /// <summary>
        /// 頁面是否已離開(離開時停止倒數)
        /// </summary>
        public bool IsClosePage { get; set; } = false;

        /// <summary>
        /// Matches the value each load resets to, so a new page starts with a full 15-second count.
        /// </summary>
        private int _ReloadCountDown = 15;

        /// <summary>
        /// 自動更新倒數秒數 - 控制變數
        /// </summary>
        public int ReloadCountDown
        {
            get { return _ReloadCountDown; }
            set { _ReloadCountDown = value; OnPropertyChanged("ReloadCountDown"); }
        }

        /// <summary>
        /// Holds default(DateTime) until the first successful load.
        /// </summary>
        private DateTime _UpdateTime;

        /// <summary>
        /// 最後更新時間 - 控制變數
        /// </summary>
        public DateTime UpdateTime
        {
            get { return _UpdateTime; }
            set { _UpdateTime = value; OnPropertyChanged("UpdateTime"); }
        }

        /// <summary>
        /// 此站點
        /// </summary>
        public SiteViewModel Site { get; set; }

        /// <summary>
        /// 次班公車到站時間(路線)
        /// </summary>
        public PublicSiteTransfer BusStopEstimatedInfo { get; set; }

        /// <summary>
        /// 0 shows the inbound tab and 1 the outbound tab; loads never change it.
        /// </summary>
        private int _Index;

        /// <summary>
        /// 頁籤(0 去程，1 返程) - 控制變數
        /// </summary>
        public int Index
        {
            get { return _Index; }
            set { _Index = value; OnPropertyChanged("Index"); }
        }

        private string _InboundBusSite;

        /// <summary>
        /// 去程頁籤文字 - 控制變數
        /// </summary>
        public string InboundBusSite
        {
            get { return _InboundBusSite; }
            set { _InboundBusSite = value; OnPropertyChanged("InboundBusSite"); }
        }

        private string _OutboundBusSite;

        /// <summary>
        /// 返程頁籤文字 - 控制變數
        /// </summary>
        public string OutboundBusSite
        {
            get { return _OutboundBusSite; }
            set { _OutboundBusSite = value; OnPropertyChanged("OutboundBusSite"); }
        }

        private bool _InboundMessageIsShow;

        /// <summary>
        /// 去程查無資料 - 控制變數
        /// </summary>
        public bool InboundMessageIsShow
        {
            get { return _InboundMessageIsShow; }
            set { _InboundMessageIsShow = value; OnPropertyChanged("InboundMessageIsShow"); }
        }

        private bool _OutboundIsShow;

        /// <summary>
        /// 返程查無資料 - 控制變數
        /// </summary>
        public bool OutboundIsShow
        {
            get { return _OutboundIsShow; }
            set { _OutboundIsShow = value; OnPropertyChanged("OutboundIsShow"); }
        }

        private ObservableCollection<PtxBusEstimatedTimeOfArrivalDetail> _InboundCollection;

        /// <summary>
        /// 去程各站 - 控制變數
        /// </summary>
        public ObservableCollection<PtxBusEstimatedTimeOfArrivalDetail> InboundCollection
        {
            get { return _InboundCollection; }
            set { _InboundCollection = value; OnPropertyChanged("InboundCollection"); }
        }

        private ObservableCollection<PtxBusEstimatedTimeOfArrivalDetail> _OutboundCollection;

        /// <summary>
        /// 返程各站 - 控制變數
        /// </summary>
        public ObservableCollection<PtxBusEstimatedTimeOfArrivalDetail> OutboundCollection
        {
            get { return _OutboundCollection; }
            set { _OutboundCollection = value; OnPropertyChanged("OutboundCollection"); }
        }

        /// <summary>
        /// 重新整理CommandInterface
        /// </summary>
        public ICommand ReloadBusFlowPageCommand { get; set; }

        /// <summary>
        /// stopEstimated must be non-null, because every load reads its SubRouteNameTW.
        /// </summary>
        public TransferQuideBusFlowViewModel(SiteViewModel site, PublicSiteTransfer stopEstimated)
        {
            Site = site;
            BusStopEstimatedInfo = stopEstimated;
            ReloadBusFlowPageCommand = new Command(() => ExecuteLoadBusFlowCommand());
            ExecuteLoadBusFlowCommand();
            // Started after the first load, so the first tick already sees the count reset to 15.
            CountDownTimer();
        }

        /// <summary>
        /// 每秒倒數，歸零時重新載入；頁面離開後停止
        /// </summary>
        public void CountDownTimer()
        {
            Device.StartTimer(TimeSpan.FromSeconds(1), () =>
            {
                // Returning false ends Device.StartTimer's repeat, so the timer stops on the first
                // tick after the page closes.
                if (IsClosePage) return false;
                ReloadCountDown--;
                // Example: 15 ticks take the count from 15 to 0 and the reload sets it back to 15.
                // If a load is still busy, it returns before resetting, so the count drops below
                // zero and each following tick retries.
                if (ReloadCountDown <= 0)
                {
                    ExecuteLoadBusFlowCommand();
                }
                return true;
            });
        }

        /// <summary>
        /// 載入路線去返程各站，並重設倒數
        /// </summary>
        private void ExecuteLoadBusFlowCommand()
        {
            // Keeps a manual reload and a timer reload from overlapping.
            if (IsBusy) return;
            IsBusy = true;
            try
            {
                // Reset before the request, so even a failed reply restarts the 15-second wait
                // instead of retrying every second.
                ReloadCountDown = 15;
                // Fetches the whole route by BusStopEstimatedInfo.SubRouteNameTW; Site plays no
                // part in the query.
                var busSite = new BusService().GetBusRouteEstimated(BusStopEstimatedInfo.SubRouteNameTW);
                if (busSite == null)
                {
                    // A null reply keeps the previous lists and labels and leaves UpdateTime
                    // unchanged.
                    PopError("連線異常，請檢查網路連線");
                    return;
                }
                InboundBusSite = busSite.InboundDisplayEndStopText;
                OutboundBusSite = busSite.OutboundDisplayEndStopText;
                InboundCollection = new ObservableCollection<PtxBusEstimatedTimeOfArrivalDetail>(busSite.Inbound);
                OutboundCollection = new ObservableCollection<PtxBusEstimatedTimeOfArrivalDetail>(busSite.Outbound);
                // Each direction's empty flag comes from its own list, so a route can show inbound
                // stops alongside the no-data message for outbound.
                InboundMessageIsShow = InboundCollection.Count == 0;
                OutboundIsShow = OutboundCollection.Count == 0;
                UpdateTime = DateTime.Now;
            }
            finally
            {
                IsBusy = false;
            }
        }
    }
}
