using System.Collections.Generic;

namespace TorveNex.App.Models
{
    /// <summary>
    /// 主頁資訊
    /// </summary>
    public class MainPageInfo
    {
        /// <summary>
        /// 營運狀態列
        /// </summary>
        public OperatingStatus OperatingStatus { get; set; }

        /// <summary>
        /// 位置資訊
        /// </summary>
        public LocationInformation LocationInformation { get; set; }

        /// <summary>
        /// 主廣告輪播圖/消息列表
        /// </summary>
        public List<Event> EventList { get; set; }

        /// <summary>
        /// Carried with the status, location and events so the home page gets all its data from one
        /// object; this property's type is defined outside this file.
        /// </summary>
        public AccompanyMelletoConfigViewModel AccompanyMelletoConfigViewModel { get; set; }
    }
}
