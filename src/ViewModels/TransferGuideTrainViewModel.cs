/*
 * Adds a station picker to the Taiwan Railway transfer view. Picking a station rebuilds Site from
 * that station's code and name and reruns the inherited train load.
 */
using System.Collections.ObjectModel;
using System.Linq;
using TorveNex.App.Models;

namespace TorveNex.App.ViewModels
{
    /// <summary>
    /// 轉乘引導 - 台鐵(由轉乘選單進入)：可選擇車站，依共站台鐵站查詢
    /// </summary>
    public class TransferGuideTrainViewModel : TransferQuideTrainViewModel
    {
        /// <summary>
        /// 頁面是否已離開
        /// </summary>
        public bool IsClosePage { get; set; } = false;

        /// <summary>
        /// 車站選單(未給站點清單時只有該站)
        /// </summary>
        public ObservableCollection<Site> SiteList { get; set; }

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
                // Only the code and name are carried over, so the load sees no coordinates from
                // the pick.
                Site = new SiteViewModel { SiteCode = value.SiteCode, SiteName = value.SiteName };
                ExecuteLoadTrainCommand();
                OnPropertyChanged("SelectedSite");
            }
        }

        public TransferGuideTrainViewModel(SiteViewModel site, ObservableCollection<Site> siteCollection = null) : base(site)
        {
            // When no list is given, the menu holds just the incoming station, which guarantees
            // the match below.
            SiteList = siteCollection ?? new ObservableCollection<Site>
            {
                new Site { SiteCode = site.SiteCode, SiteName = site.SiteName }
            };
            // The backing field is assigned directly so construction triggers no reload; it stays
            // null if a supplied list has no entry with this code.
            _SelectedSite = SiteList.FirstOrDefault(x => x.SiteCode == site.SiteCode);
        }
    }
}
