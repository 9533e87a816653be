/*
 * Drives the arrival-time screen. It picks a station (the nearest one when located, otherwise the
 * first), fetches its next trains and a timetable grouped by platform, and refreshes on a
 * 15-second cycle. One 50 ms timer, started by the constructor, counts CountDownForMs down and
 * steps ReloadCountDown and Progress. It refetches when the count hits zero, when the network
 * comes back, or when UpdateTime is over 30 seconds old. Picking a new SelectedSite refetches at
 * once and restarts the count. The four trip commands open the stop list for one train.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using TorveNex.App.Models;
using TorveNex.App.Services;
using TorveNex.App.Views;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace TorveNex.App.ViewModels
{
    /// <summary>
    /// 列車到站時間：所選車站兩方向的下一班、下下班車與各月台時刻表，每15秒更新
    /// </summary>
    public class ArrivalTimeViewModel : BaseViewModel
    {
        private Site _SelectedSite;

        /// <summary>
        /// 所選車站 - 控制變數(變更時重取到站時間並重新倒數)
        /// </summary>
        public Site SelectedSite
        {
            get { return _SelectedSite; }
            set
            {
                // Null and the current site are ignored, so reselecting the same station neither
                // refetches nor restarts the count; the change notice is still raised every time.
                if (value != null && value != _SelectedSite)
                {
                    _SelectedSite = value;
                    // The fetch runs before the reset so UpdateTime marks when data arrived; if a
                    // fetch is already running, this one is skipped but the count still restarts.
                    UpdateArrivalTime();
                    ResetCountDownTimer();
                }
                OnPropertyChanged("SelectedSite");
            }
        }

        private StationTime _StationTime;

        /// <summary>
        /// 下一班、下下班車 - 控制變數
        /// </summary>
        public StationTime StationTime
        {
            get { return _StationTime; }
            set { _StationTime = value; OnPropertyChanged("StationTime"); }
        }

        private List<IGrouping<string, StationSchedule>> _StationScheduleCollection;

        /// <summary>
        /// 時刻表(依月台分組) - 控制變數
        /// </summary>
        public List<IGrouping<string, StationSchedule>> StationScheduleCollection
        {
            get { return _StationScheduleCollection; }
            set { _StationScheduleCollection = value; OnPropertyChanged("StationScheduleCollection"); }
        }

        /// <summary>
        /// 往高鐵方向終點站名
        /// </summary>
        public string ToHSRSiteName { get; set; }

        /// <summary>
        /// 往起點方向終點站名
        /// </summary>
        public string ToBMSSiteName { get; set; }

        /// <summary>
        /// Whole seconds shown to the user, from 15 down to 0; the timer loop refetches when it
        /// reaches 0.
        /// </summary>
        private int _ReloadCountDown = 15;

        /// <summary>
        /// 距下次更新秒數
        /// </summary>
        public int ReloadCountDown
        {
            get { return _ReloadCountDown; }
            set { _ReloadCountDown = value; OnPropertyChanged("ReloadCountDown"); }
        }

        private float _Progress;

        /// <summary>
        /// 進度條
        /// </summary>
        public float Progress
        {
            get { return _Progress; }
            set { _Progress = value; OnPropertyChanged("Progress"); }
        }

        /// <summary>
        /// 更新時間
        /// </summary>
        public DateTime UpdateTime { get; set; }

        /// <summary>
        /// timer
        /// </summary>
        public int CountDownForMs { get; set; } = 15000;

        /// <summary>
        /// 狀態列是否正在顯示 連線失敗
        /// </summary>
        public bool IsConnected { get; set; }

        /// <summary>
        /// 頁面已離開(倒數停止)，回到頁面時由頁面重新更新並倒數
        /// </summary>
        public bool IsClosePage { get; set; }

        /// <summary>
        /// 開啟列車停靠站CommandInterface
        /// </summary>
        public Command ToHSRNextCommand { get; set; }
        /// <summary>
        /// Same as ToHSRNextCommand but for the second train toward the HSR end; the two BMS
        /// commands below do the same toward the other end.
        /// </summary>
        public Command ToHSRSecondCommand { get; set; }
        public Command ToBMSNextCommand { get; set; }
        public Command ToBMSSecondCommand { get; set; }

        /// <summary>
        /// 有定位時為最近的車站，否則為路線第一站；建構後即載入並開始倒數
        /// </summary>
        public ArrivalTimeViewModel(Location currentLocation, ObservableCollection<Site> siteCollection)
        {
            UpdateTime = DateTime.Now;
            ToHSRNextCommand = new Command(() => ExecuteTrainDetailCommand("HSR", "Next"));
            ToHSRSecondCommand = new Command(() => ExecuteTrainDetailCommand("HSR", "Second"));
            ToBMSNextCommand = new Command(() => ExecuteTrainDetailCommand("BMS", "Next"));
            ToBMSSecondCommand = new Command(() => ExecuteTrainDetailCommand("BMS", "Second"));

            // Uses the caller's stations if there are any, otherwise fetches them. A failed fetch
            // gives an empty collection rather than null, so the lookups below yield nulls instead
            // of throwing.
            SiteCollection = siteCollection != null && siteCollection.Count > 0
                ? siteCollection
                : new ObservableCollection<Site>(new SiteService().GetSiteForDdl() ?? new List<Site>());
            // The line's ends are found by SiteSn: the highest-numbered station names the HSR
            // direction and the lowest names the BMS direction.
            ToHSRSiteName = SiteCollection.OrderBy(x => x.SiteSn).LastOrDefault()?.SiteName;
            ToBMSSiteName = SiteCollection.OrderBy(x => x.SiteSn).FirstOrDefault()?.SiteName;

            Site site = null;
            if (currentLocation != null)
            {
                var locationInformation = new SiteService().GetLocationInformation(currentLocation.Latitude, currentLocation.Longitude);
                // If no station's SiteCode equals AdjacentStationCode, site stays null and the
                // first station is used below.
                site = SiteCollection.FirstOrDefault(x => x.SiteCode == locationInformation?.AdjacentStationCode);
            }
            // Assigning the property rather than the field triggers the first fetch and the
            // countdown reset.
            SelectedSite = site ?? SiteCollection.FirstOrDefault();
            // 首次載入失敗時，第一次倒數即視為重新連線而重取
            IsConnected = StationTime != null;
            if (SelectedSite == null)
            {
                PopError("取得車站資訊異常，請檢查網路連線狀況");
            }
            // Starts the refresh loop; each extra call would start another timer ticking the same
            // counters.
            CountDownTimer();
        }

        /// <summary>
        /// 進站剩餘時間更新
        /// </summary>
        public void UpdateArrivalTime()
        {
            // Skips while another fetch runs or no station is chosen. If the service throws, the
            // previous StationTime is kept because the assignment never happens; a null return
            // does replace it.
            if (IsBusy || SelectedSite == null) return;
            IsBusy = true;
            try
            {
                var arrivalTimeService = new ArrivalTimeService();
                StationTime = arrivalTimeService.GetStationTime(SelectedSite.SiteCode);
                // Groups the schedule rows by PlatForm for a grouped list; a null schedule sets
                // the collection to null.
                StationScheduleCollection = arrivalTimeService.GetStationSchedule(SelectedSite.SiteCode)?.GroupBy(x => x.PlatForm).ToList();
            }
            catch (Exception)
            {
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// 開啟列車停靠站(沒有該班車時不開啟；已在最上層時不重複開啟)
        /// </summary>
        void ExecuteTrainDetailCommand(string to, string nextOrSecond)
        {
            if (StationTime == null) return;
            // Chooses one of four trip numbers: "HSR" or any other value (BMS), crossed with
            // "Next" or any other value (second), e.g. "BMS" with "Second" gives
            // ToBMSSecondTripNumber.
            int tripNumber = to == "HSR"
                ? (nextOrSecond == "Next" ? StationTime.ToHSRNextTripNumber : StationTime.ToHSRSecondTripNumber)
                : (nextOrSecond == "Next" ? StationTime.ToBMSNextTripNumber : StationTime.ToBMSSecondTripNumber);
            // Zero means there is no such train, so nothing opens.
            if (tripNumber == 0) return;
            // Checks the top page's type so a quick second tap cannot push a second detail page;
            // PushAsync is not awaited.
            if (Application.Current.MainPage.Navigation.NavigationStack.Last().GetType() != typeof(ArrivalTimeTrainDetailPage))
            {
                Application.Current.MainPage.Navigation.PushAsync(new ArrivalTimeTrainDetailPage(SelectedSite, StationTime.ThatDate, tripNumber, to, nextOrSecond));
            }
        }

        /// <summary>
        /// 單站預估進站剩餘時間倒數：每50ms一次，離開頁面即停止；斷線後重新連線、超過30秒未更新或倒數至0時重取
        /// </summary>
        public void CountDownTimer()
        {
            // Device.StartTimer calls the callback on the main thread every 50 ms until the
            // callback returns false.
            Device.StartTimer(TimeSpan.FromMilliseconds(50), () =>
            {
                #region 離開無效
                // An empty stack or any other page on top sets IsClosePage. Nothing here clears
                // it, so once set this loop ends for good.
                if (Application.Current.MainPage.Navigation.NavigationStack.Count == 0 ||
                    Application.Current.MainPage.Navigation.NavigationStack.Last().GetType() != typeof(ArrivalTimePage))
                {
                    IsClosePage = true;
                }
                if (IsClosePage)
                {
                    return false;
                }
                #endregion

                // Unknown network access counts as offline too. Clearing IsConnected while offline
                // makes the first online tick refetch at once.
                bool isOffline = ConnectStatus == NetworkAccess.Unknown || ConnectStatus == NetworkAccess.None;
                if (isOffline)
                {
                    IsConnected = false;
                }
                else if (!IsConnected || DateTime.Now.AddSeconds(-30) > UpdateTime)
                {
                    // 重新連線或超過30秒未更新：重取並重新倒數
                    IsConnected = true;
                    UpdateArrivalTime();
                    ResetCountDownTimer();
                }

                #region 在15秒時要重取 且要執行loading動畫
                // Stops at 0 instead of going negative; the count stays there until
                // ResetCountDownTimer.
                if (CountDownForMs > 0)
                {
                    CountDownForMs = CountDownForMs - 50;
                }
                // The displayed seconds change only on whole-second ticks: starting from 15000,
                // the first tick gives 14950, and ReloadCountDown becomes 14 at 14000, twenty
                // ticks in.
                if (CountDownForMs % 1000 == 0)
                {
                    ReloadCountDown = CountDownForMs / 1000;
                }
                // Each tick adds 50/15000, so the 300 ticks of a 15-second cycle take the bar from
                // 0 to 1.
                Progress += 50f / 15000f;
                #endregion

                #region 倒數完畢 呼叫API
                // ReloadCountDown reaches 0 when CountDownForMs hits 0. While offline the error
                // pops and the count restarts without a fetch, so the popup repeats every 15
                // seconds until the network returns.
                if (ReloadCountDown == 0)
                {
                    if (isOffline)
                    {
                        PopError("連線異常，請檢查網路連線");
                    }
                    else
                    {
                        UpdateArrivalTime();
                    }
                    ResetCountDownTimer();
                }
                #endregion

                // Returning true keeps the timer running for the next 50 ms tick.
                return true;
            });
        }

        /// <summary>
        /// 單站預估進站剩餘時間更新(重新倒數)
        /// </summary>
        public void ResetCountDownTimer()
        {
            // Also restarts the 30-second staleness check, even when the fetch before it was
            // skipped or failed.
            CountDownForMs = 15000;
            ReloadCountDown = 15;
            Progress = 0;
            UpdateTime = DateTime.Now;
        }
    }
}
