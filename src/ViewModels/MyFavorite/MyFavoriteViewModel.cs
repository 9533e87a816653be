/*
 * Keeps up to three BMS and three HSR favourite start/end station pairs, restores them from
 * SystemConfigService, fetches their arrival data through ArrivalTimeService and refreshes it on a
 * 50 ms timer. The constructor runs SetSite, then ReadFavorite while IsFirstInPage is true so
 * end-site setters only store values, then one CallAPIGetData, then starts the timer. Afterwards,
 * picking a start site resets its end site through ResetEndSiteCollection, and picking a different
 * end site fetches and restarts the 15 s countdown. SetSite and CallAPIGetData share IsBusy, so
 * one called while the other runs returns without work.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Xamarin.Forms;
using TorveNex.App.Models;
using TorveNex.App.Services;
using System.Collections.ObjectModel;

namespace TorveNex.App.ViewModels.MyFavorite
{
    /// <summary>
    /// Change notifications are raised by string name through OnPropertyChanged, so each name
    /// passed must match its property exactly or bound views will not update.
    /// </summary>
    public class MyFavoriteViewModel : BaseViewModel, INotifyPropertyChanged
    {
        #region 路線站點資訊
        /// <summary>
        /// 台鐵起站清單
        /// </summary>
        public ObservableCollection<Site> BMS_StartSiteCollection { get; set; } = new ObservableCollection<Site>();

        /// <summary>
        /// 高鐵起站清單
        /// </summary>
        public ObservableCollection<Site> HSR_StartSiteCollection { get; set; } = new ObservableCollection<Site>();

        /// <summary>
        /// Indicate first In Page limit call API
        /// </summary>
        public bool IsFirstInPage { get; set; } = true;

        /// <summary>
        /// Set once the page is no longer on top of the navigation stack; the timer stops on the
        /// tick that sees it true, and nothing in this class sets it back to false, so calling
        /// CountDownTimer again on the same instance stops on its first tick.
        /// </summary>
        public bool IsClosePage { get; set; }

        #endregion

        /// <summary>
        /// 決定是否更新時間  當超過該秒數，即便網路改變事件沒觸發，我也要重抓api
        /// </summary>
        public int ReloadCountDown
        {
            get
            {
                return _ReloadCountDown;
            }
            set
            {
                // Whole seconds left before the timed fetch; the timer derives it from
                // CountDownForMs and fetches when it reaches 0, so resets must keep the two in
                // step (15 with 15000).
                _ReloadCountDown = value;
                OnPropertyChanged("ReloadCountDown");
            }
        }
        /// <summary>
        /// 更新時間
        /// </summary>
        public DateTime UpdateTime
        {
            get
            {
                return _UpdateTime;
            }
            set
            {
                // Time of the last fetch made by the timer, Refresh or an end-site change; while
                // online the timer refetches once it is more than 30 s old. CallAPIGetData does
                // not set it itself, so callers set it after fetching.
                _UpdateTime = value;
                OnPropertyChanged("UpdateTime");
            }
        }
        /// <summary>
        /// 進度條
        /// </summary>
        public float Progress
        {
            get
            {
                return _Progress;
            }
            set
            {
                // Runs from 0 toward about 1 over one 15 s countdown and is put back to 0 with
                // every countdown reset.
                _Progress = value;
                OnPropertyChanged("Progress");
            }
        }
        /// <summary>
        /// timer
        /// </summary>
        private int _CountDownForMs = 15000;
        /// <summary>
        /// Milliseconds left in the current countdown, lowered by 50 each tick; it must stay a
        /// multiple of 50 to land exactly on 0, and its multiples of 1000 feed ReloadCountDown.
        /// </summary>
        public int CountDownForMs
        {
            get
            {
                return _CountDownForMs;
            }
            set
            {
                _CountDownForMs = value;
                OnPropertyChanged("CountDownForMs");
            }
        }


        #region 迄站資料繫結
        /// <summary>
        /// 台鐵迄站清單
        /// </summary>
        public ObservableCollection<Site> BMS_End_Site_Collection_1
        {
            get
            {
                return _BMS_End_Site_Collection_1;
            }
            set
            {
                // Replaced as a whole rather than edited, so this setter's notification is what
                // rebinds the picker. BMS end lists hold stations below the start's SiteSn
                // (ReadFavorite) or at or below it (ResetEndSiteCollection), highest first.
                _BMS_End_Site_Collection_1 = value;
                OnPropertyChanged("BMS_End_Site_Collection_1");
            }
        }
        public ObservableCollection<Site> BMS_End_Site_Collection_2
        {
            get
            {
                return _BMS_End_Site_Collection_2;
            }
            set
            {
                _BMS_End_Site_Collection_2 = value;
                OnPropertyChanged("BMS_End_Site_Collection_2");
            }
        }
        public ObservableCollection<Site> BMS_End_Site_Collection_3
        {
            get
            {
                return _BMS_End_Site_Collection_3;
            }
            set
            {
                _BMS_End_Site_Collection_3 = value;
                OnPropertyChanged("BMS_End_Site_Collection_3");
            }
        }
        /// <summary>
        /// 高鐵迄站清單
        /// </summary>
        public ObservableCollection<Site> HSR_End_Site_Collection_1
        {
            get
            {
                return _HSR_End_Site_Collection_1;
            }
            set
            {
                // HSR end lists mirror the BMS ones in the other direction: stations above the
                // start in ReadFavorite, at or above it in ResetEndSiteCollection, lowest first.
                _HSR_End_Site_Collection_1 = value;
                OnPropertyChanged("HSR_End_Site_Collection_1");
            }
        }
        public ObservableCollection<Site> HSR_End_Site_Collection_2
        {
            get
            {
                return _HSR_End_Site_Collection_2;
            }
            set
            {
                _HSR_End_Site_Collection_2 = value;
                OnPropertyChanged("HSR_End_Site_Collection_2");
            }
        }
        public ObservableCollection<Site> HSR_End_Site_Collection_3
        {
            get
            {
                return _HSR_End_Site_Collection_3;
            }
            set
            {
                _HSR_End_Site_Collection_3 = value;
                OnPropertyChanged("HSR_End_Site_Collection_3");
            }
        }
        #endregion
        #region 站點
        /// <summary>
        /// 我的最愛 (台鐵起站)
        /// </summary>
        public Site MyFav_BMS_Start_Site1 {
            get
            {
                return _MyFav_BMS_Start_Site1;
            }
            set
            {
                // Null or the already-stored site is ignored, so clearing the picker keeps the old
                // start; only a new site rebuilds the end list. The notification is raised either
                // way so the view re-reads the kept value.
                if (value != null && value != _MyFav_BMS_Start_Site1)
                {
                    // The field is stored before ResetEndSiteCollection runs because that method
                    // reads the start back through the getter.
                    _MyFav_BMS_Start_Site1 = value;
                    ResetEndSiteCollection("BMS_End_1");
                }
                OnPropertyChanged("MyFav_BMS_Start_Site1");
            }
        }
        public Site MyFav_BMS_Start_Site2
        {
            get
            {
                return _MyFav_BMS_Start_Site2;
            }
            set
            {
                if (value != null && value != _MyFav_BMS_Start_Site2)
                {
                    _MyFav_BMS_Start_Site2 = value;
                    ResetEndSiteCollection("BMS_End_2");
                }
                OnPropertyChanged("MyFav_BMS_Start_Site2");
            }
        }
        public Site MyFav_BMS_Start_Site3
        {
            get
            {
                return _MyFav_BMS_Start_Site3;
            }
            set
            {
                if (value != null && value != _MyFav_BMS_Start_Site3)
                {
                    _MyFav_BMS_Start_Site3 = value;
                    ResetEndSiteCollection("BMS_End_3");
                }
                OnPropertyChanged("MyFav_BMS_Start_Site3");
            }
        }
        /// <summary>
        /// 我的最愛 (高鐵起站)
        /// </summary>
        public Site MyFav_HSR_Start_Site1
        {
            get
            {
                return _MyFav_HSR_Start_Site1;
            }
            set
            {
                if (value != null && value != _MyFav_HSR_Start_Site1)
                {
                    _MyFav_HSR_Start_Site1 = value;
                    // Same rule as the BMS start setters; this key selects the HSR branch, which
                    // lists end stations at or above this start.
                    ResetEndSiteCollection("HSR_End_1");
                }
                OnPropertyChanged("MyFav_HSR_Start_Site1");
            }
        }
        public Site MyFav_HSR_Start_Site2
        {
            get
            {
                return _MyFav_HSR_Start_Site2;
            }
            set
            {
                if (value != null && value != _MyFav_HSR_Start_Site2)
                {
                    _MyFav_HSR_Start_Site2 = value;
                    ResetEndSiteCollection("HSR_End_2");
                }
                OnPropertyChanged("MyFav_HSR_Start_Site2");
            }
        }
        public Site MyFav_HSR_Start_Site3
        {
            get
            {
                return _MyFav_HSR_Start_Site3;
            }
            set
            {
                if (value != null && value != _MyFav_HSR_Start_Site3)
                {
                    _MyFav_HSR_Start_Site3 = value;
                    ResetEndSiteCollection("HSR_End_3");
                }
                OnPropertyChanged("MyFav_HSR_Start_Site3");
            }
        }
        /// <summary>
        /// 我的最愛 (台鐵終站)
        /// </summary>
        public Site MyFav_BMS_End_Site1
        {
            get
            {
                return _MyFav_BMS_End_Site1;
            }
            set
            {
                // While ReadFavorite restores saved pairs the value is stored without a fetch,
                // null included, so restoring six slots does not fire six API calls; the
                // constructor makes one call afterwards.
                if (IsFirstInPage)
                {
                    _MyFav_BMS_End_Site1 = value;
                }
                else
                {
                    // After the first load only a non-null site that differs from the stored one
                    // fetches. A start-site change reaches here through ResetEndSiteCollection, so
                    // it also fetches with start and end equal unless the end already was that
                    // station.
                    if (value != null && value != _MyFav_BMS_End_Site1)
                    {
                        _MyFav_BMS_End_Site1 = value;
                        // CallAPIGetData returns at once while IsBusy is set, but
                        // ResetCountDownTimer still runs, so the countdown restarts even when no
                        // fetch happened.
                        CallAPIGetData();
                        ResetCountDownTimer();
                    }
                }
                
                OnPropertyChanged("MyFav_BMS_End_Site1");
            }
        }
        public Site MyFav_BMS_End_Site2
        {
            get
            {
                return _MyFav_BMS_End_Site2;
            }
            set
            {
                if (IsFirstInPage)
                {
                    _MyFav_BMS_End_Site2 = value;
                }
                else
                {
                    if (value != null && value != _MyFav_BMS_End_Site2)
                    {
                        _MyFav_BMS_End_Site2 = value;
                        CallAPIGetData();
                        ResetCountDownTimer();
                    }
                }
                
                OnPropertyChanged("MyFav_BMS_End_Site2");
            }
        }
        public Site MyFav_BMS_End_Site3
        {
            get
            {
                return _MyFav_BMS_End_Site3;
            }
            set
            {
                if (IsFirstInPage)
                {
                    _MyFav_BMS_End_Site3 = value;
                }
                else
                {
                    if (value != null && value != _MyFav_BMS_End_Site3)
                    {
                        _MyFav_BMS_End_Site3 = value;
                        CallAPIGetData();
                        ResetCountDownTimer();
                    }
                }                 
                OnPropertyChanged("MyFav_BMS_End_Site3");
            }
        }
        /// <summary>
        /// 我的最愛 (高鐵終站)
        /// </summary>
        public Site MyFav_HSR_End_Site1
        {
            get
            {
                return _MyFav_HSR_End_Site1;
            }
            set
            {
                if (IsFirstInPage)
                {
                    _MyFav_HSR_End_Site1 = value;
                }
                else
                {
                    if (value != null && value != _MyFav_HSR_End_Site1)
                    {
                        _MyFav_HSR_End_Site1 = value;
                        CallAPIGetData();
                        ResetCountDownTimer();
                    }
                }     
                
                OnPropertyChanged("MyFav_HSR_End_Site1");
            }
        }
        public Site MyFav_HSR_End_Site2
        {
            get
            {
                return _MyFav_HSR_End_Site2;
            }
            set
            {
                if (IsFirstInPage)
                {
                    _MyFav_HSR_End_Site2 = value;
                }
                else
                {
                    if (value != null && value != _MyFav_HSR_End_Site2)
                    {
                        _MyFav_HSR_End_Site2 = value;
                        CallAPIGetData();
                        ResetCountDownTimer();
                    }
                }

                OnPropertyChanged("MyFav_HSR_End_Site2");
            }
        }
        public Site MyFav_HSR_End_Site3
        {
            get
            {
                return _MyFav_HSR_End_Site3;
            }
            set
            {
                if (IsFirstInPage)
                {
                    _MyFav_HSR_End_Site3 = value;
                }
                else
                {
                    if (value != null && value != _MyFav_HSR_End_Site3)
                    {
                        _MyFav_HSR_End_Site3 = value;
                        CallAPIGetData();
                        ResetCountDownTimer();
                    }
                }
                
                OnPropertyChanged("MyFav_HSR_End_Site3");
            }
        }
        #endregion

        /// <summary>
        /// 下一班車 Model
        /// </summary>
        public MyFavoriteResultModel MyFavoriteResultModel
        {
            get
            {
                return _MyFavoriteResultModel;
            }
            set
            {
                _MyFavoriteResultModel = value;
                OnPropertyChanged("MyFavoriteResultModel");
            }
        }

        /// <summary>
        /// Runs Refresh, which fetches and restarts the countdown.
        /// </summary>
        public Command RefreshCommand { get; set; }

        /// <summary>
        /// 狀態列是否正在顯示 連線失敗
        /// </summary>
        public bool IsConnected { get; set; }
        #region Field

        private DateTime _UpdateTime;

        Site _MyFav_BMS_Start_Site1;
        Site _MyFav_BMS_Start_Site2;
        Site _MyFav_BMS_Start_Site3;

        Site _MyFav_HSR_Start_Site1;
        Site _MyFav_HSR_Start_Site2;
        Site _MyFav_HSR_Start_Site3;

        /// <summary>
        /// Each end list starts empty, so a slot with no restored pair offers no end stations until
        /// a start site is picked.
        /// </summary>
        private ObservableCollection<Site> _BMS_End_Site_Collection_1 = new ObservableCollection<Site>();
        private ObservableCollection<Site> _BMS_End_Site_Collection_2 = new ObservableCollection<Site>();
        private ObservableCollection<Site> _BMS_End_Site_Collection_3 = new ObservableCollection<Site>();

        private ObservableCollection<Site> _HSR_End_Site_Collection_1 = new ObservableCollection<Site>();
        private ObservableCollection<Site> _HSR_End_Site_Collection_2 = new ObservableCollection<Site>();
        private ObservableCollection<Site> _HSR_End_Site_Collection_3 = new ObservableCollection<Site>();

        /// <summary>
        /// These fields can be written directly (ReadFavorite does so for BMS slot 1), which skips
        /// the setter's notification and fetch logic.
        /// </summary>
        Site _MyFav_BMS_End_Site1;
        Site _MyFav_BMS_End_Site2;
        Site _MyFav_BMS_End_Site3;

        Site _MyFav_HSR_End_Site1;
        Site _MyFav_HSR_End_Site2;
        Site _MyFav_HSR_End_Site3;

        private MyFavoriteResultModel _MyFavoriteResultModel;

        /// <summary>
        /// 進度條
        /// </summary>
        private float _Progress;

        /// <summary>
        /// 決定是否更新時間  當超過該秒數，即便網路改變事件沒觸發，我也要重抓api
        /// </summary>
        private int _ReloadCountDown = 15;


        #endregion

        /// <summary>
        /// The order matters: SetSite fills the SiteCollection that ReadFavorite searches,
        /// IsFirstInPage suppresses fetches while restoring, and the single fetch then sends all
        /// restored pairs before the timer starts.
        /// </summary>
        public MyFavoriteViewModel()
        {

            // Gives the timer's 30-second staleness check a starting point before the first fetch.
            UpdateTime = DateTime.Now;

            RefreshCommand = new Command(() =>
            {
                this.Refresh();
            });

            SetSite();
            IsFirstInPage = true;
            ReadFavorite();
            IsFirstInPage = false;

            // IsConnected starts false, so the first timer tick that sees a network fetches once
            // more and restarts the countdown.
            CallAPIGetData();

            this.CountDownTimer();
        }
        /// <summary>
        /// Fetches, then restarts the countdown and UpdateTime so the next timed fetch is a full 15
        /// s away; the restart happens even when IsBusy causes the fetch to be skipped.
        /// </summary>
        private void Refresh()
        {
             CallAPIGetData();
            ResetCountDownTimer();
        }

        /// <summary>
        /// Builds the two start-station lists from SiteCollection. BMS starts are sorted by SiteSn
        /// descending and HSR starts ascending, each with its last entry dropped: with SiteSn 1 to
        /// 5, BMS gets 5,4,3,2 and HSR gets 1,2,3,4, so the station with no further station in that
        /// direction is never offered as a start.
        /// </summary>
        private void SetSite()
        {
            // If this returns here with SiteCollection still empty, ReadFavorite finds no start
            // sites and clears the saved pairs.
            if (IsBusy)
                return;
            IsBusy = true;
            try
            {
                #region 站點資料準備
                // Only an empty SiteCollection triggers a call to SiteService; otherwise the
                // existing sites are reused.
                if (this.SiteCollection.Count < 1)
                {
                    var siteService = new SiteService();
                    var siteList = siteService.GetSiteForDdl();
                    // A null list shows the error and leaves both start lists empty. An empty list
                    // reaches RemoveAt(-1), which throws; the empty catch swallows it, so the
                    // start lists stay empty with no message.
                    if (siteList != null)
                    {
                        SiteCollection = new ObservableCollection<Site>(siteList);
                        var BMS_StartSiteCollectionTemp = siteList.OrderByDescending(x => x.SiteSn).ToList();
                        BMS_StartSiteCollectionTemp.RemoveAt(BMS_StartSiteCollectionTemp.Count - 1);
                        BMS_StartSiteCollection = new ObservableCollection<Site>(BMS_StartSiteCollectionTemp);

                        var HSR_StartSiteCollectionTemp = siteList.OrderBy(x => x.SiteSn).ToList();
                        HSR_StartSiteCollectionTemp.RemoveAt(HSR_StartSiteCollectionTemp.Count - 1);
                        HSR_StartSiteCollection = new ObservableCollection<Site>(HSR_StartSiteCollectionTemp);
                    }
                    else
                    {
                        PopError("取得車站資訊異常，請檢查網路連線狀況");
                    }

                }
                else
                {
                    var BMS_StartSiteCollectionTemp = SiteCollection.ToList().OrderByDescending(x => x.SiteSn).ToList();
                    BMS_StartSiteCollectionTemp.RemoveAt(BMS_StartSiteCollectionTemp.Count - 1);
                    BMS_StartSiteCollection = new ObservableCollection<Site>(BMS_StartSiteCollectionTemp);

                    var HSR_StartSiteCollectionTemp = SiteCollection.ToList().OrderBy(x => x.SiteSn).ToList();
                    HSR_StartSiteCollectionTemp.RemoveAt(HSR_StartSiteCollectionTemp.Count - 1);
                    HSR_StartSiteCollection = new ObservableCollection<Site>(HSR_StartSiteCollectionTemp);
                }

                #endregion
            }
            catch (Exception)
            {
                //06-11 原本控制 單一功能失敗導致整體無法使用  造成此處設計不理想 先忽略錯誤
            }
            finally
            {
                // Released in finally so a swallowed exception cannot leave IsBusy set, which
                // would block every later CallAPIGetData.
                IsBusy = false;
            }

        }


        /// <summary>
        /// Restores the six saved start/end pairs from configuration and checks each against
        /// SiteCollection. A pair is kept only when both codes are non-empty, the start code
        /// exists, and the end lies strictly on the allowed side: below the start's SiteSn for BMS,
        /// above it for HSR. Any other pair has both its keys cleared. Because the range is strict,
        /// a pair saved with the end equal to the start is cleared on the next load.
        /// </summary>
        private void ReadFavorite()
        {
            var systemConfigService = new SystemConfigService();
            var MyFav_BMS_Start_SiteCode1 = systemConfigService["MyFav_BMS_Start_SiteCode1"];
            var MyFav_BMS_End_SiteCode1 = systemConfigService["MyFav_BMS_End_SiteCode1"];

            if (!string.IsNullOrEmpty(MyFav_BMS_Start_SiteCode1) && !string.IsNullOrEmpty(MyFav_BMS_End_SiteCode1))
            {
                #region 處理1
                // FirstOrDefault takes the first match, so if two sites share a code the earlier
                // one in SiteCollection is used.
                var startSite = SiteCollection.Where(x => x.SiteCode == MyFav_BMS_Start_SiteCode1).FirstOrDefault();
                if (startSite != null)
                {
                    //BMS_Start起終
                    List<Site> BMS_EndSiteTemp = SiteCollection.Where(x => x.SiteSn < startSite.SiteSn).ToList();
                    //BMS_Start_END_站
                    var endSite = BMS_EndSiteTemp.Where(x => x.SiteCode == MyFav_BMS_End_SiteCode1).FirstOrDefault();

                    // Example: a start with SiteSn 5 and a saved end with SiteSn 7 give an end
                    // list of lower SiteSn values only, so endSite is null and both keys are
                    // cleared.
                    if (BMS_EndSiteTemp.Count == 0 || endSite == null)
                    {
                        //重置config all
                        systemConfigService["MyFav_BMS_Start_SiteCode1"] = "";
                        systemConfigService["MyFav_BMS_End_SiteCode1"] = "";
                    }
                    else
                    {
                        //set appconfig
                        MyFav_BMS_Start_Site1 = startSite;
                        // Assigning the start above already ran ResetEndSiteCollection, which
                        // built an inclusive list and set the end to the start; these lines
                        // overwrite both with the strict list and the saved end, so they must
                        // follow the start assignment.
                        BMS_End_Site_Collection_1 = new ObservableCollection<Site>(BMS_EndSiteTemp.OrderByDescending(x => x.SiteSn).ToList());
                        // Written to the field, so no notification is raised for this end site
                        // here; slots 2 and 3 go through the setter, which under IsFirstInPage
                        // only stores and notifies.
                        _MyFav_BMS_End_Site1 = endSite;
                    }
                }
                else
                {
                    //重置config all
                    systemConfigService["MyFav_BMS_Start_SiteCode1"] = "";
                    systemConfigService["MyFav_BMS_End_SiteCode1"] = "";
                }
                #endregion
            }
            else
            {
                // A missing start or end code clears both keys, so a half-saved pair does not
                // survive a load.
                systemConfigService["MyFav_BMS_Start_SiteCode1"] = "";
                systemConfigService["MyFav_BMS_End_SiteCode1"] = "";
            }

            var MyFav_BMS_Start_SiteCode2 = systemConfigService["MyFav_BMS_Start_SiteCode2"];
            var MyFav_BMS_End_SiteCode2 = systemConfigService["MyFav_BMS_End_SiteCode2"];

            if (!string.IsNullOrEmpty(MyFav_BMS_Start_SiteCode2) && !string.IsNullOrEmpty(MyFav_BMS_End_SiteCode2))
            {
                #region 處理2
                var startSite = SiteCollection.Where(x => x.SiteCode == MyFav_BMS_Start_SiteCode2).FirstOrDefault();
                if (startSite != null)
                {
                    //BMS_Start起終
                    List<Site> BMS_EndSiteTemp = SiteCollection.Where(x => x.SiteSn < startSite.SiteSn).ToList();
                    //BMS_Start_END_站
                    var endSite = BMS_EndSiteTemp.Where(x => x.SiteCode == MyFav_BMS_End_SiteCode2).FirstOrDefault();

                    if (BMS_EndSiteTemp.Count == 0 || endSite == null)
                    {
                        //重置config all
                        systemConfigService["MyFav_BMS_Start_SiteCode2"] = "";
                        systemConfigService["MyFav_BMS_End_SiteCode2"] = "";
                    }
                    else
                    {
                        //set appconfig
                        MyFav_BMS_Start_Site2 = startSite;
                        BMS_End_Site_Collection_2 = new ObservableCollection<Site>(BMS_EndSiteTemp.OrderByDescending(x => x.SiteSn).ToList());
                        MyFav_BMS_End_Site2 = endSite;
                    }
                }
                else
                {
                    //重置config all
                    systemConfigService["MyFav_BMS_Start_SiteCode2"] = "";
                    systemConfigService["MyFav_BMS_End_SiteCode2"] = "";
                }
                #endregion
            }
            else
            {
                systemConfigService["MyFav_BMS_Start_SiteCode2"] = "";
                systemConfigService["MyFav_BMS_End_SiteCode2"] = "";
            }

            var MyFav_BMS_Start_SiteCode3 = systemConfigService["MyFav_BMS_Start_SiteCode3"];
            var MyFav_BMS_End_SiteCode3 = systemConfigService["MyFav_BMS_End_SiteCode3"];

            if (!string.IsNullOrEmpty(MyFav_BMS_Start_SiteCode3) && !string.IsNullOrEmpty(MyFav_BMS_End_SiteCode3))
            {
                #region 處理5
                var startSite = SiteCollection.Where(x => x.SiteCode == MyFav_BMS_Start_SiteCode3).FirstOrDefault();
                if (startSite != null)
                {
                    List<Site> BMS_EndSiteTemp = SiteCollection.Where(x => x.SiteSn < startSite.SiteSn).ToList();
                    var endSite = BMS_EndSiteTemp.Where(x => x.SiteCode == MyFav_BMS_End_SiteCode3).FirstOrDefault();

                    if (BMS_EndSiteTemp.Count == 0 || endSite == null)
                    {
                        //重置config all
                        systemConfigService["MyFav_BMS_Start_SiteCode3"] = "";
                        systemConfigService["MyFav_BMS_End_SiteCode3"] = "";
                    }
                    else
                    {
                        //set appconfig
                        MyFav_BMS_Start_Site3 = startSite;
                        BMS_End_Site_Collection_3 = new ObservableCollection<Site>(BMS_EndSiteTemp.OrderByDescending(x => x.SiteSn).ToList());
                        MyFav_BMS_End_Site3 = endSite;
                    }
                }
                else
                {
                    //重置config all
                    systemConfigService["MyFav_BMS_Start_SiteCode3"] = "";
                    systemConfigService["MyFav_BMS_End_SiteCode3"] = "";
                }
                #endregion
            }
            else
            {
                systemConfigService["MyFav_BMS_Start_SiteCode3"] = "";
                systemConfigService["MyFav_BMS_End_SiteCode3"] = "";
            }


            #region 高鐵
            // HSR pairs follow the same steps in the other direction: ends must have a higher
            // SiteSn than the start, and the end list is sorted ascending.
            var MyFav_HSR_Start_SiteCode1 = systemConfigService["MyFav_HSR_Start_SiteCode1"];
            var MyFav_HSR_End_SiteCode1 = systemConfigService["MyFav_HSR_End_SiteCode1"];

            if (!string.IsNullOrEmpty(MyFav_HSR_Start_SiteCode1) && !string.IsNullOrEmpty(MyFav_HSR_End_SiteCode1))
            {
                #region 處理3
                var startSite = SiteCollection.Where(x => x.SiteCode == MyFav_HSR_Start_SiteCode1).FirstOrDefault();
                if (startSite != null)
                {
                    //BMS_Start起終
                    List<Site> HSR_EndSiteTemp = SiteCollection.Where(x => x.SiteSn > startSite.SiteSn).ToList();
                    //BMS_Start_END_站
                    var endSite = HSR_EndSiteTemp.Where(x => x.SiteCode == MyFav_HSR_End_SiteCode1).FirstOrDefault();

                    if (HSR_EndSiteTemp.Count == 0 || endSite == null)
                    {
                        //重置config all
                        systemConfigService["MyFav_HSR_Start_SiteCode1"] = "";
                        systemConfigService["MyFav_HSR_End_SiteCode1"] = "";
                    }
                    else
                    {
                        //set appconfig
                        MyFav_HSR_Start_Site1 = startSite;
                        HSR_End_Site_Collection_1 = new ObservableCollection<Site>(HSR_EndSiteTemp.OrderBy(x => x.SiteSn).ToList());
                        MyFav_HSR_End_Site1 = endSite;
                    }
                }
                else
                {
                    //重置config all
                    systemConfigService["MyFav_HSR_Start_SiteCode1"] = "";
                    systemConfigService["MyFav_HSR_End_SiteCode1"] = "";
                }
                #endregion
            }
            else
            {
                systemConfigService["MyFav_HSR_Start_SiteCode1"] = "";
                systemConfigService["MyFav_HSR_End_SiteCode1"] = "";
            }

            var MyFav_HSR_Start_SiteCode2 = systemConfigService["MyFav_HSR_Start_SiteCode2"];
            var MyFav_HSR_End_SiteCode2 = systemConfigService["MyFav_HSR_End_SiteCode2"];

            if (!string.IsNullOrEmpty(MyFav_HSR_Start_SiteCode2) && !string.IsNullOrEmpty(MyFav_HSR_End_SiteCode2))
            {
                #region 處理4
                var startSite = SiteCollection.Where(x => x.SiteCode == MyFav_HSR_Start_SiteCode2).FirstOrDefault();
                if (startSite != null)
                {
                    //BMS_Start起終
                    List<Site> HSR_EndSiteTemp = SiteCollection.Where(x => x.SiteSn > startSite.SiteSn).ToList();
                    //BMS_Start_END_站
                    var endSite = HSR_EndSiteTemp.Where(x => x.SiteCode == MyFav_HSR_End_SiteCode2).FirstOrDefault();

                    if (HSR_EndSiteTemp.Count == 0 || endSite == null)
                    {
                        //重置config all
                        systemConfigService["MyFav_HSR_Start_SiteCode2"] = "";
                        systemConfigService["MyFav_HSR_End_SiteCode2"] = "";
                    }
                    else
                    {
                        //set appconfig
                        MyFav_HSR_Start_Site2 = startSite;
                        HSR_End_Site_Collection_2 = new ObservableCollection<Site>(HSR_EndSiteTemp.OrderBy(x => x.SiteSn).ToList());
                        MyFav_HSR_End_Site2 = endSite;
                    }
                }
                else
                {
                    //重置config all
                    systemConfigService["MyFav_HSR_Start_SiteCode2"] = "";
                    systemConfigService["MyFav_HSR_End_SiteCode2"] = "";
                }
                #endregion
            }
            else
            {
                systemConfigService["MyFav_HSR_Start_SiteCode2"] = "";
                systemConfigService["MyFav_HSR_End_SiteCode2"] = "";
            }

            var MyFav_HSR_Start_SiteCode3 = systemConfigService["MyFav_HSR_Start_SiteCode3"];
            var MyFav_HSR_End_SiteCode3 = systemConfigService["MyFav_HSR_End_SiteCode3"];

            if (!string.IsNullOrEmpty(MyFav_HSR_Start_SiteCode3) && !string.IsNullOrEmpty(MyFav_HSR_End_SiteCode3))
            {
                #region 處理6
                var startSite = SiteCollection.Where(x => x.SiteCode == MyFav_HSR_Start_SiteCode3).FirstOrDefault();
                if (startSite != null)
                {
                    List<Site> HSR_EndSiteTemp = SiteCollection.Where(x => x.SiteSn > startSite.SiteSn).ToList();
                    var endSite = HSR_EndSiteTemp.Where(x => x.SiteCode == MyFav_HSR_End_SiteCode3).FirstOrDefault();

                    if (HSR_EndSiteTemp.Count == 0 || endSite == null)
                    {
                        //重置config all
                        systemConfigService["MyFav_HSR_Start_SiteCode3"] = "";
                        systemConfigService["MyFav_HSR_End_SiteCode3"] = "";
                    }
                    else
                    {
                        //set appconfig
                        MyFav_HSR_Start_Site3 = startSite;
                        HSR_End_Site_Collection_3 = new ObservableCollection<Site>(HSR_EndSiteTemp.OrderBy(x => x.SiteSn).ToList());
                        MyFav_HSR_End_Site3 = endSite;
                    }
                }
                else
                {
                    //重置config all
                    systemConfigService["MyFav_HSR_Start_SiteCode3"] = "";
                    systemConfigService["MyFav_HSR_End_SiteCode3"] = "";
                }
                #endregion
            }
            else
            {
                systemConfigService["MyFav_HSR_Start_SiteCode3"] = "";
                systemConfigService["MyFav_HSR_End_SiteCode3"] = "";
            }

            #endregion
        }
        /// <summary>
        /// Rebuilds one slot's end list from its current start and sets the end to the start
        /// itself. BMS keys keep stations with SiteSn at or below the start, highest first; HSR
        /// keys keep those at or above, lowest first. Example: SiteSn 1 to 5 and a start of 3 give
        /// BMS 3,2,1 and HSR 3,4,5. The chosen slot's start must be non-null; the start setters
        /// call this only after storing a non-null site.
        /// </summary>
        private void ResetEndSiteCollection(string endSiteKey)
        {
            var endSiteList = new List<Site>();
            switch (endSiteKey)
            {
                case "BMS_End_1":
                    endSiteList = SiteCollection.Where(x => x.SiteSn <= MyFav_BMS_Start_Site1.SiteSn).ToList();
                    BMS_End_Site_Collection_1 = new ObservableCollection<Site>(endSiteList.OrderByDescending(x => x.SiteSn).ToList());
                    // Goes through the end setter: during the first load it only stores,
                    // afterwards it fetches and restarts the countdown when the end actually
                    // changes.
                    MyFav_BMS_End_Site1 = MyFav_BMS_Start_Site1;
                    break;
                case "BMS_End_2":
                    endSiteList = SiteCollection.Where(x => x.SiteSn <= MyFav_BMS_Start_Site2.SiteSn).ToList();
                    BMS_End_Site_Collection_2 = new ObservableCollection<Site>(endSiteList.OrderByDescending(x => x.SiteSn).ToList());
                    MyFav_BMS_End_Site2 = MyFav_BMS_Start_Site2;
                    break;
                case "BMS_End_3":
                    endSiteList = SiteCollection.Where(x => x.SiteSn <= MyFav_BMS_Start_Site3.SiteSn).ToList();
                    BMS_End_Site_Collection_3 = new ObservableCollection<Site>(endSiteList.OrderByDescending(x => x.SiteSn).ToList());
                    MyFav_BMS_End_Site3 = MyFav_BMS_Start_Site3;
                    break;
                case "HSR_End_1":
                    endSiteList = SiteCollection.Where(x => x.SiteSn >= MyFav_HSR_Start_Site1.SiteSn).ToList();
                    HSR_End_Site_Collection_1 = new ObservableCollection<Site>(endSiteList.OrderBy(x => x.SiteSn).ToList());
                    MyFav_HSR_End_Site1 = MyFav_HSR_Start_Site1;
                    break;
                case "HSR_End_2":
                    endSiteList = SiteCollection.Where(x => x.SiteSn >= MyFav_HSR_Start_Site2.SiteSn).ToList();
                    HSR_End_Site_Collection_2 = new ObservableCollection<Site>(endSiteList.OrderBy(x => x.SiteSn).ToList());
                    MyFav_HSR_End_Site2 = MyFav_HSR_Start_Site2;
                    break;
                case "HSR_End_3":
                    endSiteList = SiteCollection.Where(x => x.SiteSn >= MyFav_HSR_Start_Site3.SiteSn).ToList();
                    HSR_End_Site_Collection_3 = new ObservableCollection<Site>(endSiteList.OrderBy(x => x.SiteSn).ToList());
                    MyFav_HSR_End_Site3 = MyFav_HSR_Start_Site3;
                    break;
                // An unknown key changes nothing.
                default:
                    break;
            }
        }

        /// <summary>
        /// api to get data
        /// </summary>
        public void CallAPIGetData()
        {
            // Returns silently while IsBusy is set, so a call made during SetSite or another fetch
            // is dropped rather than queued.
            if (IsBusy)
                return;
            IsBusy = true;
            try
            {
                #region api to get data

                var arrivalTimeService = new ArrivalTimeService();
                var myfavOption = new MyFavoriteParameter();

                // A null start or end becomes an empty code, so every slot is sent on each call,
                // filled or not.
                myfavOption.BMS_Start_SiteCode1 = MyFav_BMS_Start_Site1?.SiteCode ?? "";
                myfavOption.BMS_End_SiteCode1 = MyFav_BMS_End_Site1?.SiteCode ?? "";

                myfavOption.BMS_Start_SiteCode2 = MyFav_BMS_Start_Site2?.SiteCode ?? "";
                myfavOption.BMS_End_SiteCode2 = MyFav_BMS_End_Site2?.SiteCode ?? "";

                myfavOption.BMS_Start_SiteCode3 = MyFav_BMS_Start_Site3?.SiteCode ?? "";
                myfavOption.BMS_End_SiteCode3 = MyFav_BMS_End_Site3?.SiteCode ?? "";

                myfavOption.HSR_Start_SiteCode1 = MyFav_HSR_Start_Site1?.SiteCode ?? "";
                myfavOption.HSR_End_SiteCode1 = MyFav_HSR_End_Site1?.SiteCode ?? "";

                myfavOption.HSR_Start_SiteCode2 = MyFav_HSR_Start_Site2?.SiteCode ?? "";
                myfavOption.HSR_End_SiteCode2 = MyFav_HSR_End_Site2?.SiteCode ?? "";

                myfavOption.HSR_Start_SiteCode3 = MyFav_HSR_Start_Site3?.SiteCode ?? "";
                myfavOption.HSR_End_SiteCode3 = MyFav_HSR_End_Site3?.SiteCode ?? "";

                // The result replaces the whole model. If the call throws, the catch shows a
                // connection error, leaves the previous model on screen and skips the saving below.
                this.MyFavoriteResultModel = arrivalTimeService.GetMyFavoriteArrivalTime(myfavOption);

                #endregion

                // Saving follows a fetch that did not throw, so only pairs sent successfully are
                // written; a slot with an empty code is skipped and its stored keys are left as
                // they were.
                var systemConfigService = new SystemConfigService();
                if (!string.IsNullOrEmpty(myfavOption.BMS_Start_SiteCode1) && !string.IsNullOrEmpty(myfavOption.BMS_End_SiteCode1))
                {
                    systemConfigService["MyFav_BMS_Start_SiteCode1"] = myfavOption.BMS_Start_SiteCode1;
                    systemConfigService["MyFav_BMS_End_SiteCode1"] = myfavOption.BMS_End_SiteCode1;
                }

                if (!string.IsNullOrEmpty(myfavOption.BMS_Start_SiteCode2) && !string.IsNullOrEmpty(myfavOption.BMS_End_SiteCode2))
                {
                    systemConfigService["MyFav_BMS_Start_SiteCode2"] = myfavOption.BMS_Start_SiteCode2;
                    systemConfigService["MyFav_BMS_End_SiteCode2"] = myfavOption.BMS_End_SiteCode2;
                }
                if (!string.IsNullOrEmpty(myfavOption.BMS_Start_SiteCode3) && !string.IsNullOrEmpty(myfavOption.BMS_End_SiteCode3))
                {
                    systemConfigService["MyFav_BMS_Start_SiteCode3"] = myfavOption.BMS_Start_SiteCode3;
                    systemConfigService["MyFav_BMS_End_SiteCode3"] = myfavOption.BMS_End_SiteCode3;
                }

                if (!string.IsNullOrEmpty(myfavOption.HSR_Start_SiteCode1) && !string.IsNullOrEmpty(myfavOption.HSR_End_SiteCode1))
                {
                    systemConfigService["MyFav_HSR_Start_SiteCode1"] = myfavOption.HSR_Start_SiteCode1;
                    systemConfigService["MyFav_HSR_End_SiteCode1"] = myfavOption.HSR_End_SiteCode1;
                }
                if (!string.IsNullOrEmpty(myfavOption.HSR_Start_SiteCode2) && !string.IsNullOrEmpty(myfavOption.HSR_End_SiteCode2))
                {
                    systemConfigService["MyFav_HSR_Start_SiteCode2"] = myfavOption.HSR_Start_SiteCode2;
                    systemConfigService["MyFav_HSR_End_SiteCode2"] = myfavOption.HSR_End_SiteCode2;
                }
                if (!string.IsNullOrEmpty(myfavOption.HSR_Start_SiteCode3) && !string.IsNullOrEmpty(myfavOption.HSR_End_SiteCode3))
                {
                    systemConfigService["MyFav_HSR_Start_SiteCode3"] = myfavOption.HSR_Start_SiteCode3;
                    systemConfigService["MyFav_HSR_End_SiteCode3"] = myfavOption.HSR_End_SiteCode3;
                }

            }
            catch (Exception)
            {
                // Any exception in the request or in saving shows this same connection message.
                PopError("連線異常，請檢查網路連線");
            }
            finally
            {
                IsBusy = false;
            }

        }

        /// <summary>
        /// Runs a repeating 50 ms timer through Device.StartTimer until the callback returns false.
        /// Each tick stops it if the page has gone, reacts to network changes through IsConnected,
        /// refetches data more than 30 s old, advances the 15 s countdown and progress bar, and
        /// fetches when the countdown ends.
        /// </summary>
        public void CountDownTimer()
        {
            Device.StartTimer(TimeSpan.FromMilliseconds(50), () =>
            {
                #region 離開無效
                // An empty stack or any page other than MyFavoritePage on top means the page was
                // left or covered; the flag makes this and every later tick return false, ending
                // the timer.
                if (Xamarin.Forms.Application.Current.MainPage.Navigation.NavigationStack.Count==0 ||
                    Xamarin.Forms.Application.Current.MainPage.Navigation.NavigationStack.Last()
                     .GetType() != typeof(Views.MyFavoritePage))
                {
                    IsClosePage = true;
                }
                if (IsClosePage)
                {
                    return false;
                }
                #endregion

            //外網狀態 斷網掉狀態列
            if (ConnectStatus == Xamarin.Essentials.NetworkAccess.Unknown || ConnectStatus == Xamarin.Essentials.NetworkAccess.None)
            {
                // IsConnected holds the network state seen on an earlier tick, so each branch runs
                // once per change: going offline sets it false and still calls CallAPIGetData,
                // while coming back online sets it true, fetches and restarts the countdown.
                if (IsConnected)
                {
                    //當狀態列顯示狀態且取得斷網狀態
                    IsConnected = false;
                        //取xml
                        CallAPIGetData();
                    }
                  
                }
            else
            {
                //ViewModel  OnAppering 只會取一次連線 
                if (!IsConnected)
                {
                    //當狀態列顯示狀態且取得連線狀態
                    IsConnected = true;

                        //取xml
                        CallAPIGetData();
                        // UpdateTime is set after the call so the 30-second check counts from this
                        // fetch.
                        UpdateTime = DateTime.Now;

                        CountDownForMs = 15000;
                        ReloadCountDown = 15;
                        Progress = 0;
                    }
                   
                }


                #region 外網呼叫 (解決斷網再連線會產生的問題)
                // While online, data whose UpdateTime is more than 30 s old is refetched in case a
                // network change was missed. Example: with UpdateTime at T, the tick at T+31 s has
                // dtLimit at T+1 s, later than UpdateTime, so it fetches; the normal 15 s cycle
                // keeps UpdateTime newer than that when online.
                if (ConnectStatus != Xamarin.Essentials.NetworkAccess.Unknown &&
                    ConnectStatus != Xamarin.Essentials.NetworkAccess.None)
                {
                    //如果時間超過與上次取api 30秒就刷新一次  避免斷網/連線 event 失效  
                    DateTime dtLimit = DateTime.Now.AddSeconds(-30);
                    if (dtLimit > UpdateTime)
                    {
                        //取xml
                        CallAPIGetData();
                        UpdateTime = DateTime.Now;

                        CountDownForMs = 15000;
                        ReloadCountDown = 15;
                        Progress = 0;
                    }
                }
              
                #endregion

                #region 在15秒時要重取 且要執行loading動畫 (Start)
                // Example: from 15000, twenty ticks bring it to 14000 and set ReloadCountDown to
                // 14; after 300 ticks (15 s) it reaches 0 and ReloadCountDown becomes 0. The guard
                // keeps it from going below 0.
                if (CountDownForMs > 0)
                {
                    CountDownForMs = CountDownForMs - 50;
                }
                if (CountDownForMs % 1000 == 0)
                {
                    ReloadCountDown = CountDownForMs / 1000;
                }
                //進度條
                // Each tick adds 50/15000, about 0.0033, so Progress reaches about 1.0 after 300
                // ticks, in step with the countdown.
                Progress += 50f / 15000f;
                #endregion

                #region 倒數完畢 呼叫API
                // When the countdown ends offline, the error is shown and UpdateTime stays old;
                // the countdown restarts either way, so the message repeats every 15 s while the
                // network is down.
                if (ReloadCountDown == 0)
                {
                    if(ConnectStatus == Xamarin.Essentials.NetworkAccess.Unknown || ConnectStatus == Xamarin.Essentials.NetworkAccess.None)
                    {
                        //斷網就不執行
                        PopError("連線異常，請檢查網路連線");
                    }
                    else
                    {
                        //連線的話就執行
                        CallAPIGetData();
                        UpdateTime = DateTime.Now;
                    }    
               
                    //執行後 重置倒數
                    CountDownForMs = 15000;
                    ReloadCountDown = 15;
                    Progress = 0;
                }

                #endregion

                // Returning true keeps the timer running for another 50 ms tick.
                return true;
            });

        }

        /// <summary>
        /// Restarts one full cycle of 15000 ms, 15 s and an empty progress bar, and sets UpdateTime
        /// to now, which also pushes back the 30-second staleness check. It does not fetch; callers
        /// run it right after a fetch.
        /// </summary>
        public void ResetCountDownTimer()
        {
            CountDownForMs = 15000;
            ReloadCountDown = 15;
            Progress = 0;
            UpdateTime = DateTime.Now;
        }


    }
}
