/*
 * Loads one train's stops once, at construction, and prepares them for display. Each stop is
 * colored, the platform comes from the first stop, and the heading from the last stop.
 * ArrivalTimeViewModel supplies the operating date, trip number, direction and next/second label
 * from its StationTime. Any exception during the load is swallowed, so the collection and labels
 * stay unset.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using TorveNex.App.Models;
using TorveNex.App.Services;
using Xamarin.Forms;

namespace TorveNex.App.ViewModels
{
    /// <summary>
    /// 列車停靠站：該班車自本站起各站的票價與抵達時間，本站以金色圓點、紅字標示
    /// </summary>
    public class ArrivalTimeTrainDetailViewModel : BaseViewModel
    {
        /// <summary>
        /// 本站
        /// </summary>
        public Site ThisSite { get; set; }

        private string _Platform;

        /// <summary>
        /// 月台 - 控制變數
        /// </summary>
        public string Platform
        {
            get { return _Platform; }
            set { _Platform = value; OnPropertyChanged("Platform"); }
        }

        private string _DirectionAndNextOrSecond;

        /// <summary>
        /// 方向與班次(下一班/下下班) - 控制變數
        /// </summary>
        public string DirectionAndNextOrSecond
        {
            get { return _DirectionAndNextOrSecond; }
            set { _DirectionAndNextOrSecond = value; OnPropertyChanged("DirectionAndNextOrSecond"); }
        }

        private ObservableCollection<ArrivalTimeTrainDetail> _ArrivalTimeTrainDetailCollection;

        /// <summary>
        /// 停靠站清單 - 控制變數
        /// </summary>
        public ObservableCollection<ArrivalTimeTrainDetail> ArrivalTimeTrainDetailCollection
        {
            get { return _ArrivalTimeTrainDetailCollection; }
            set { _ArrivalTimeTrainDetailCollection = value; OnPropertyChanged("ArrivalTimeTrainDetailCollection"); }
        }

        /// <param name="thatDate">營運日</param>
        /// <param name="tripNumber">該營運日該方向的車次</param>
        /// <param name="to">方向："HSR"往高鐵、"BMS"往起點</param>
        /// <param name="nextOrSecond">"Next"下一班、"Second"下下班</param>
        public ArrivalTimeTrainDetailViewModel(Site site, string thatDate, int tripNumber, string to, string nextOrSecond)
        {
            ThisSite = site;
            // ThisSite must be set first because the load reads its SiteCode; a null site throws
            // inside the try and is swallowed.
            ExecuteLoadTrainDetailCommand(thatDate, tripNumber, to, nextOrSecond);
        }

        void ExecuteLoadTrainDetailCommand(string thatDate, int tripNumber, string to, string nextOrSecond)
        {
            if (IsBusy) return;
            IsBusy = true;
            try
            {
                var trainDetail = new ArrivalTimeService().GetTrainDetail(ThisSite.SiteCode, thatDate, tripNumber, to);
                if (trainDetail == null)
                {
                    PopError("連線異常，請檢查網路連線");
                    return;
                }
                foreach (var stop in trainDetail)
                {
                    // Stops are matched by SiteCode: the current station gets a gold circle and
                    // red text, and every other stop gets white and black.
                    var isThisSite = stop.StopSiteCode == ThisSite.SiteCode;
                    stop.CircleColor = isThisSite ? Color.Gold : Color.White;
                    stop.TextColor = isThisSite ? Color.Red : Color.Black;
                }
                ArrivalTimeTrainDetailCollection = new ObservableCollection<ArrivalTimeTrainDetail>(trainDetail);
                // An empty list leaves Platform null.
                Platform = trainDetail.FirstOrDefault()?.Platform;
                // The heading is "往", then the last stop's name, then the label, e.g. last stop X
                // with "Next" gives "往X 下一班車". Any value other than "Next" reads as the second
                // train. An empty list gives "往" followed only by the label.
                DirectionAndNextOrSecond = "往" + trainDetail.LastOrDefault()?.StopSiteName + (nextOrSecond == "Next" ? " 下一班車" : " 下下班車");
            }
            catch (Exception)
            {
            }
            finally
            {
                IsBusy = false;
            }
        }
    }
}
