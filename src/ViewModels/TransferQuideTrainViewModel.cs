/*
 * Loads the conventional-rail trains at the station in both directions and opens a train's stop
 * page when one is selected. The constructor wires the website and reload commands and runs the
 * first load. Each successful load replaces both collections with new instances and recomputes the
 * no-data flags. Navigation happens in the SelectedDailyTimetable setter rather than in a command,
 * so binding the list's selection is what opens pages.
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
    /// 轉乘引導 - 台鐵：共站台鐵站今日尚未開出的北上、南下列車
    /// </summary>
    public class TransferQuideTrainViewModel : BaseViewModel
    {
        /// <summary>
        /// 車站(依PtxSiteID查詢，沒有時依SiteCode查共站台鐵站)
        /// </summary>
        public SiteViewModel Site { get; set; }

        /// <summary>
        /// 頁籤(0 北上、1 南下)
        /// </summary>
        public int Index { get; set; }

        private bool _PtxTRADailyTimetableGoNorthMessageIsShow;

        /// <summary>
        /// 北上查無資料 - 控制變數
        /// </summary>
        public bool PtxTRADailyTimetableGoNorthMessageIsShow
        {
            get { return _PtxTRADailyTimetableGoNorthMessageIsShow; }
            set { _PtxTRADailyTimetableGoNorthMessageIsShow = value; OnPropertyChanged("PtxTRADailyTimetableGoNorthMessageIsShow"); }
        }

        private bool _PtxTRADailyTimetableGoSouthMessageIsShow;

        /// <summary>
        /// 南下查無資料 - 控制變數
        /// </summary>
        public bool PtxTRADailyTimetableGoSouthMessageIsShow
        {
            get { return _PtxTRADailyTimetableGoSouthMessageIsShow; }
            set { _PtxTRADailyTimetableGoSouthMessageIsShow = value; OnPropertyChanged("PtxTRADailyTimetableGoSouthMessageIsShow"); }
        }

        private ObservableCollection<PtxTRADailyTimetable> _PtxTRADailyTimetableGoNorthCollection;

        /// <summary>
        /// 北上列車 - 控制變數
        /// </summary>
        public ObservableCollection<PtxTRADailyTimetable> PtxTRADailyTimetableGoNorthCollection
        {
            get { return _PtxTRADailyTimetableGoNorthCollection; }
            set { _PtxTRADailyTimetableGoNorthCollection = value; OnPropertyChanged("PtxTRADailyTimetableGoNorthCollection"); }
        }

        private ObservableCollection<PtxTRADailyTimetable> _PtxTRADailyTimetableGoSouthCollection;

        /// <summary>
        /// 南下列車 - 控制變數
        /// </summary>
        public ObservableCollection<PtxTRADailyTimetable> PtxTRADailyTimetableGoSouthCollection
        {
            get { return _PtxTRADailyTimetableGoSouthCollection; }
            set { _PtxTRADailyTimetableGoSouthCollection = value; OnPropertyChanged("PtxTRADailyTimetableGoSouthCollection"); }
        }

        private PtxTRADailyTimetable _SelectedDailyTimetable;

        /// <summary>
        /// 選擇的列車：開啟其停靠站頁；返回時頁面清除選取寫回的null不開啟
        /// </summary>
        public PtxTRADailyTimetable SelectedDailyTimetable
        {
            get { return _SelectedDailyTimetable; }
            set
            {
                // Setting the same train again does nothing, so a repeated binding update cannot
                // push a second page. Trace: selecting A stores A and pushes; the reset stores
                // null; selecting A again differs from null and pushes again.
                if (value == _SelectedDailyTimetable) return;
                _SelectedDailyTimetable = value;
                if (value == null) return;
                // The push task is not awaited, so the setter returns before the stop page is
                // shown.
                Application.Current.MainPage.Navigation.PushAsync(new Views.TransferQuideTrainStopPage(value));
            }
        }

        /// <summary>
        /// 開啟台鐵官網CommandInterface
        /// </summary>
        public ICommand OpenUrlCommand { get; set; }

        /// <summary>
        /// 重新整理CommandInterface
        /// </summary>
        public ICommand ReloadTrainPageCommand { get; set; }

        /// <summary>
        /// Wires the commands before the first load, which runs synchronously during construction.
        /// </summary>
        public TransferQuideTrainViewModel(SiteViewModel site)
        {
            Site = site;
            OpenUrlCommand = new Command(() => Launcher.OpenAsync(SystemConfigService[Strings.TRAUrl]));
            ReloadTrainPageCommand = new Command(() => ExecuteLoadTrainCommand());
            ExecuteLoadTrainCommand();
        }

        /// <summary>
        /// 載入車站的北上、南下列車
        /// </summary>
        protected void ExecuteLoadTrainCommand()
        {
            // Returns at once if a load is already running; the finally clause clears IsBusy on
            // every path.
            if (IsBusy) return;
            IsBusy = true;
            try
            {
                // One call returns both directions, so a single null response fails the whole
                // load.
                var response = new PtxTRAService().GetTRADailyTimetable(Site.PtxSiteID, Site.SiteCode);
                // On failure the popup shows, and both collections and flags keep their previous
                // values; on the first load the collections stay null.
                if (response == null)
                {
                    PopError("連線異常，請檢查網路連線");
                    return;
                }
                // New instances replace the old ones through the setters, and each setter raises
                // PropertyChanged. Anything still holding a previous collection keeps the old
                // trains.
                PtxTRADailyTimetableGoNorthCollection = new ObservableCollection<PtxTRADailyTimetable>(response.TrainToNorth);
                PtxTRADailyTimetableGoSouthCollection = new ObservableCollection<PtxTRADailyTimetable>(response.TrainToSouth);
                // Each flag depends only on its own direction: zero northbound and five southbound
                // trains shows only the northbound message.
                PtxTRADailyTimetableGoNorthMessageIsShow = PtxTRADailyTimetableGoNorthCollection.Count == 0;
                PtxTRADailyTimetableGoSouthMessageIsShow = PtxTRADailyTimetableGoSouthCollection.Count == 0;
            }
            finally
            {
                IsBusy = false;
            }
        }
    }
}
