/*
 * Loads one train's stops and colours each one, so that the queried station and stops already left
 * stand out. It also flags whether the train has left the queried station. The constructor keeps
 * the timetable row it is given, wires the website and reload commands, and loads once.
 */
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
    /// 台鐵列車停靠站：標示查詢的車站與已駛離的停靠站
    /// </summary>
    public class TransferQuideTrainStopModel : BaseViewModel
    {
        /// <summary>
        /// 列車(在查詢車站的班次)
        /// </summary>
        public PtxTRADailyTimetable TrainInfo { get; set; }

        private bool _TrainLeaving;

        /// <summary>
        /// 列車已駛離查詢的車站 - 控制變數
        /// </summary>
        public bool TrainLeaving
        {
            get { return _TrainLeaving; }
            set { _TrainLeaving = value; OnPropertyChanged("TrainLeaving"); }
        }

        private ObservableCollection<PtxTRAStopTime> _StopTimesCollection;

        /// <summary>
        /// 停靠站 - 控制變數
        /// </summary>
        public ObservableCollection<PtxTRAStopTime> StopTimesCollection
        {
            get { return _StopTimesCollection; }
            set { _StopTimesCollection = value; OnPropertyChanged("StopTimesCollection"); }
        }

        /// <summary>
        /// 開啟台鐵官網CommandInterface
        /// </summary>
        public ICommand OpenUrlCommand { get; set; }

        /// <summary>
        /// 重新整理CommandInterface
        /// </summary>
        public ICommand ReloadTrainStopPageCommand { get; set; }

        public TransferQuideTrainStopModel(PtxTRADailyTimetable trainNo)
        {
            TrainInfo = trainNo;
            OpenUrlCommand = new Command(() => Launcher.OpenAsync(SystemConfigService[Strings.TRAUrl]));
            ReloadTrainStopPageCommand = new Command(() => ExecuteLoadTrainStopCommand());
            ExecuteLoadTrainStopCommand();
        }

        /// <summary>
        /// 載入列車停靠站：查詢的車站以黃點藍字、已駛離的停靠站以藍點灰字標示
        /// </summary>
        private void ExecuteLoadTrainStopCommand()
        {
            if (IsBusy) return;
            IsBusy = true;
            try
            {
                // Queried by the row's train number and date; the row's StationID is used only for
                // the highlighting below.
                var stopTimes = new PtxTRAService().GetTRATrainStopTimes(TrainInfo.TrainNo, TrainInfo.TrainDate);
                // A failed fetch shows the popup and leaves the previous stops and TrainLeaving
                // unchanged; on a first load the collection stays null.
                if (stopTimes == null)
                {
                    PopError("連線異常，請檢查網路連線");
                    return;
                }
                foreach (var stop in stopTimes)
                {
                    // The queried station takes precedence over the left state.
                    bool isStation = stop.StationID == TrainInfo.StationID;
                    // Example: a train has left the queried station and the stop before it. The
                    // queried stop gets the highlight pair, the earlier stop gets the left pair,
                    // and the later stops get a white box with black text.
                    stop.BoxColor = isStation ? Color.FromHex("#FFCD69") : stop.IsLeft ? Color.FromHex("#309CDB") : Color.White;
                    stop.LabelColor = isStation ? Color.FromHex("#309CDB") : stop.IsLeft ? Color.Gray : Color.Black;
                }
                // True only when the queried station's own stop is marked as left; if that station
                // is not in the list, the result is false.
                TrainLeaving = stopTimes.Any(x => x.StationID == TrainInfo.StationID && x.IsLeft);
                // Colours are set before the collection is built, so bound rows appear already
                // coloured.
                StopTimesCollection = new ObservableCollection<PtxTRAStopTime>(stopTimes);
            }
            finally
            {
                IsBusy = false;
            }
        }
    }
}
