/*
 * Adds a station picker to the station bus view. The base is built for the given station, or for
 * station 103a when its code is blank. Picking another station converts it to a SiteViewModel,
 * reloads the bus info and then raises the change notice.
 */
using System.Collections.ObjectModel;
using System.Linq;
using TorveNex.App.Models;

namespace TorveNex.App.ViewModels
{
    /// <summary>
    /// 轉乘導引 - 公車(由轉乘選單進入)：可選擇車站，所選車站附近經過的公車路線與次班車
    /// </summary>
    public class TransferGuideBusViewModel : TransferQuideBusSiteViewModel
    {
        /// <summary>
        /// 頁面是否已離開
        /// </summary>
        public bool IsClosePage { get; set; } = false;

        private Site _SelectedSite;

        /// <summary>
        /// 選擇的車站 - 控制變數(變更時重新載入)
        /// </summary>
        public Site SelectedSite
        {
            get { return _SelectedSite; }
            set
            {
                // Ignores null and a re-pick of the current value, so one choice never triggers a
                // second reload.
                if (value == null || value == _SelectedSite) return;
                _SelectedSite = value;
                // Site is replaced before the reload, because the load reads the new station.
                Site = ToSiteViewModel(value);
                ExecuteLoadBusInfoCommand();
                OnPropertyChanged("SelectedSite");
            }
        }

        /// <summary>
        /// 沒有站代碼時預設 103a 站；沒有站點清單時以傳入的車站查詢
        /// </summary>
        public TransferGuideBusViewModel(SiteViewModel site, ObservableCollection<Site> siteCollection = null)
            : base(string.IsNullOrWhiteSpace(site.SiteCode) ? new SiteViewModel { SiteCode = "103a" } : site)
        {
            // With no list passed in, SiteCollection is null and the null-conditional lookup
            // leaves _SelectedSite null.
            SiteCollection = siteCollection;
            // 已依同一站代碼載入，只換成清單中的車站(路線動態顯示其資料)
            _SelectedSite = SiteCollection?.FirstOrDefault(x => x.SiteCode == Site.SiteCode);
            // Writing the backing field and Site directly skips the SelectedSite setter, so no
            // extra bus load runs during construction.
            if (_SelectedSite != null) Site = ToSiteViewModel(_SelectedSite);
        }

        /// <summary>
        /// 車站清單項目轉為路線動態使用的車站
        /// </summary>
        private static SiteViewModel ToSiteViewModel(Site site)
        {
            return new SiteViewModel
            {
                SiteCode = site.SiteCode,
                SiteName = site.SiteName,
                SiteLine = site.SiteLine,
                ProjSiteCode = site.ProjSiteCode,
                PositionLat = site.PositionLat,
                PositionLon = site.PositionLon
            };
        }
    }
}
