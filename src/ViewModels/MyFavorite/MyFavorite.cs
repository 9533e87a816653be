/*
 * Plain data holders with no behaviour: MyFavoriteParameter carries three start/end site-code
 * pairs for each of two groups (BMS and HSR), and MyFavoriteResultModel carries one ArrivalModel
 * per numbered zone in the same two groups. Every value is a string, so no time or code format is
 * checked here.
 */
namespace TorveNex.App.ViewModels.MyFavorite
{
    public class ArrivalModel
    {
        /// <summary>
        /// Next and second arrival are each kept as a start/end string pair, for example a time
        /// range.
        /// </summary>
        public string NextArrivalTimeStart { get; set; }
        public string NextArrivalTimeEnd { get; set; }
        public string SecondArrivalTimeStart { get; set; }
        public string SecondArrivalTimeEnd { get; set; }
    }
    public class MyFavoriteParameter
    {
        #region 綠捷區間
        /// <summary>
        /// Site codes have no defaults, so any unset code stays null.
        /// </summary>
        public string BMS_Start_SiteCode1 { get; set; }
        public string BMS_End_SiteCode1 { get; set; }
        public string BMS_Start_SiteCode2 { get; set; }
        public string BMS_End_SiteCode2 { get; set; }
        public string BMS_Start_SiteCode3 { get; set; }
        public string BMS_End_SiteCode3 { get; set; }
        #endregion
        #region 高捷區間
        public string HSR_Start_SiteCode1 { get; set; }
        public string HSR_End_SiteCode1 { get; set; }
        public string HSR_Start_SiteCode2 { get; set; }
        public string HSR_End_SiteCode2 { get; set; }
        public string HSR_Start_SiteCode3 { get; set; }
        public string HSR_End_SiteCode3 { get; set; }
        #endregion
    }

    public class MyFavoriteResultModel
    {
        #region 綠捷區間
        /// <summary>
        /// The initializers make each zone model non-null on construction, though the public
        /// setters can still assign null.
        /// </summary>
        public ArrivalModel BMS_ZoneModel_1 { get; set; } = new ArrivalModel();
        public ArrivalModel BMS_ZoneModel_2 { get; set; } = new ArrivalModel();
        public ArrivalModel BMS_ZoneModel_3 { get; set; } = new ArrivalModel();
        #endregion
        #region 高捷區間
        public ArrivalModel HSR_ZoneModel_1 { get; set; } = new ArrivalModel();
        public ArrivalModel HSR_ZoneModel_2 { get; set; } = new ArrivalModel();
        public ArrivalModel HSR_ZoneModel_3 { get; set; } = new ArrivalModel();
        #endregion
    }

}
