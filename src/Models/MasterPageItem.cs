using TorveNex.App.Models;
using Xamarin.Forms;

namespace TorveNex.App.Models
{
    /// <summary>
    /// A side-menu entry. Selecting it runs TargetCommand to switch to the target page, so an entry
    /// with no command goes nowhere. Desc holds the message text shown under the title.
    /// </summary>
    public class MasterPageItem
    {
        /// <summary>
        /// 標題
        /// </summary>
        public string Title { get; set; }

        /// <summary>
        /// 圖
        /// </summary>
        public string IconSource { get; set; }

        /// <summary>
        /// 副標(訊息內容)
        /// </summary>
        public string Desc { get; set; }

        /// <summary>
        /// 指令，用來切換到指定的頁面
        /// </summary>
        public Command TargetCommand { get; set; }
    }
}
