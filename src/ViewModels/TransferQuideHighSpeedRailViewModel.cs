/*
 * Fetches the high-speed trains at the station that shares this site, one list per direction, and
 * keeps them in two collection instances that live as long as the view model. The constructor
 * wires the website and reload commands and runs the first load. A load changes nothing unless
 * both directions succeed, and each train is stamped with its list position as it is added.
 */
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
    /// 轉乘引導 - 高鐵：共站高鐵站今日尚未開出的北上、南下列車與其後六個停靠站
    /// </summary>
    public class TransferQuideHighSpeedRailViewModel : BaseViewModel
    {
        /// <summary>
        /// 車站(依SiteCode查共站高鐵站)
        /// </summary>
        public SiteViewModel Site { get; set; }

        /// <summary>
        /// 頁籤(0 北上、1 南下)
        /// </summary>
        public int Index { get; set; }

        private bool _PtxThsrDailyTimetableGoNorthMessageIsShow;

        /// <summary>
        /// 北上查無資料 - 控制變數
        /// </summary>
        public bool PtxThsrDailyTimetableGoNorthMessageIsShow
        {
            get { return _PtxThsrDailyTimetableGoNorthMessageIsShow; }
            set { _PtxThsrDailyTimetableGoNorthMessageIsShow = value; OnPropertyChanged("PtxThsrDailyTimetableGoNorthMessageIsShow"); }
        }

        private bool _PtxThsrDailyTimetableGoSouthMessageIsShow;

        /// <summary>
        /// 南下查無資料 - 控制變數
        /// </summary>
        public bool PtxThsrDailyTimetableGoSouthMessageIsShow
        {
            get { return _PtxThsrDailyTimetableGoSouthMessageIsShow; }
            set { _PtxThsrDailyTimetableGoSouthMessageIsShow = value; OnPropertyChanged("PtxThsrDailyTimetableGoSouthMessageIsShow"); }
        }

        /// <summary>
        /// Created here; the loader clears and refills it rather than reassigning it, so anything
        /// holding this instance sees every reload. The southbound collection below works the same
        /// way.
        /// </summary>
        private ObservableCollection<PtxThsrDailyTimetableGoNorthItem> _PtxThsrDailyTimetableGoNorthCollection = new ObservableCollection<PtxThsrDailyTimetableGoNorthItem>();

        /// <summary>
        /// 北上列車 - 控制變數
        /// </summary>
        public ObservableCollection<PtxThsrDailyTimetableGoNorthItem> PtxThsrDailyTimetableGoNorthCollection
        {
            get { return _PtxThsrDailyTimetableGoNorthCollection; }
            set { _PtxThsrDailyTimetableGoNorthCollection = value; OnPropertyChanged("PtxThsrDailyTimetableGoNorthCollection"); }
        }

        private ObservableCollection<PtxThsrDailyTimetableGoSouthItem> _PtxThsrDailyTimetableGoSouthCollection = new ObservableCollection<PtxThsrDailyTimetableGoSouthItem>();

        /// <summary>
        /// 南下列車 - 控制變數
        /// </summary>
        public ObservableCollection<PtxThsrDailyTimetableGoSouthItem> PtxThsrDailyTimetableGoSouthCollection
        {
            get { return _PtxThsrDailyTimetableGoSouthCollection; }
            set { _PtxThsrDailyTimetableGoSouthCollection = value; OnPropertyChanged("PtxThsrDailyTimetableGoSouthCollection"); }
        }

        /// <summary>
        /// 開啟高鐵官網CommandInterface
        /// </summary>
        public ICommand OpenUrlCommand { get; set; }

        /// <summary>
        /// 重新整理CommandInterface
        /// </summary>
        public ICommand ReloadHighSpeedRailPageCommand { get; set; }

        public TransferQuideHighSpeedRailViewModel(SiteViewModel site)
        {
            Site = site;
            // The URL is read from the system config when the command runs, and the launch task is
            // not awaited.
            OpenUrlCommand = new Command(() => Launcher.OpenAsync(SystemConfigService[Strings.THSRUrl]));
            ReloadHighSpeedRailPageCommand = new Command(() => ExecuteLoadHighSpeedRailCommand());
            ExecuteLoadHighSpeedRailCommand();
        }

        /// <summary>
        /// 載入車站的北上、南下列車；清單順序存入NorthStopsSort/SouthStopsSort
        /// </summary>
        protected void ExecuteLoadHighSpeedRailCommand()
        {
            // Returns at once if a load is already running; IsBusy is cleared in finally on every
            // path, including the failure return.
            if (IsBusy) return;
            IsBusy = true;
            try
            {
                var service = new PtxThsrService();
                // The service's direction argument is 1 for northbound and 0 for southbound, the
                // reverse of the tab Index numbering, where 0 is northbound.
                var north = service.GetThsrDailyTimetable<PtxThsrDailyTimetableGoNorthItem>(Site.SiteCode, 1);
                var south = service.GetThsrDailyTimetable<PtxThsrDailyTimetableGoSouthItem>(Site.SiteCode, 0);
                // Both lists are fetched before either collection is touched. If either call
                // fails, the popup shows and both collections keep their previous trains, instead
                // of a fresh direction showing beside a stale one.
                if (north == null || south == null)
                {
                    PopError("連線異常，請檢查網路連線");
                    return;
                }
                // 車站頁點選列車後清單直接指向這兩個集合，所以重新整理時沿用同一集合
                PtxThsrDailyTimetableGoNorthCollection.Clear();
                PtxThsrDailyTimetableGoSouthCollection.Clear();
                // Each sort value is the collection's count just before the add, so it equals the
                // train's zero-based position: three trains get 0, 1 and 2. This depends on the
                // Clear calls above running first.
                north.ForEach(x => { x.NorthStopsSort = PtxThsrDailyTimetableGoNorthCollection.Count; PtxThsrDailyTimetableGoNorthCollection.Add(x); });
                south.ForEach(x => { x.SouthStopsSort = PtxThsrDailyTimetableGoSouthCollection.Count; PtxThsrDailyTimetableGoSouthCollection.Add(x); });
                // Taken from the fetched lists, which hold the same items as the refilled
                // collections.
                PtxThsrDailyTimetableGoNorthMessageIsShow = north.Count == 0;
                PtxThsrDailyTimetableGoSouthMessageIsShow = south.Count == 0;
            }
            finally
            {
                IsBusy = false;
            }
        }
    }
}
