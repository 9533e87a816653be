using System.Windows.Input;
using TorveNex.App.Cores;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace TorveNex.App.ViewModels
{
    /// <summary>
    /// 版權宣告
    /// </summary>
    public class PtxApiUseAnnouncementViewModel : BaseViewModel
    {
        /// <summary>
        /// 版權宣告內容(HTML)
        /// </summary>
        public string Content { get; set; }

        /// <summary>
        /// 版本說明
        /// </summary>
        public string AppVersionName { get; set; }

        /// <summary>
        /// 開啟資料來源網站CommandInterface
        /// </summary>
        public ICommand PtxCommand { get; set; }

        /// <summary>
        /// 建構式
        /// </summary>
        public PtxApiUseAnnouncementViewModel()
        {
            // The HTML is read under the PtxApiUseAnnouncement key only once, and Content raises
            // no change notice, so later config changes are not shown.
            Content = SystemConfigService["PtxApiUseAnnouncement"];
            AppVersionName = "版本 " + Strings.CustomAppVersion;
            // The bound command parameter is the URL to open.
            PtxCommand = new Command<string>(async url => await Browser.OpenAsync(url, BrowserLaunchMode.External));
        }
    }
}
