namespace TorveNex.App.Models
{
    /// <summary>
    /// Fares and travel time between two stations. Fares and time are strings, so they are shown as
    /// given and not computed. Both line flags start true, so a row shows its upper and lower
    /// divider unless told otherwise. The ProjSiteCode pair is kept apart from the SiteCode pair,
    /// and SN may be null.
    /// </summary>
    public class FareTime
    {
        /// <summary>
        /// 出發站
        /// </summary>
        public string StartStation { get; set; }

        /// <summary>
        /// 出發站代碼
        /// </summary>
        public string StartStationSiteCode { get; set; }

        /// <summary>
        /// 目的站
        /// </summary>
        public string EndStation { get; set; }

        /// <summary>
        /// 目的站代碼
        /// </summary>
        public string EndStationSiteCode { get; set; }

        /// <summary>
        /// 一般票
        /// </summary>
        public string GeneralFare { get; set; }

        /// <summary>
        /// 電子票證
        /// </summary>
        public string ElectronicFare { get; set; }

        /// <summary>
        /// 敬老愛心月票
        /// </summary>
        public string RespectFare { get; set; }

        /// <summary>
        /// 花費時間
        /// </summary>
        public string SpendTime { get; set; }

        public bool IsShowUpLine { get; set; } = true;

        public bool IsShowDownLine { get; set; } = true;

        public int? SN { get; set; }

        public string StartStationProjSiteCode { get; set; }

        public string EndStationProjSiteCode { get; set; }
    }
}
