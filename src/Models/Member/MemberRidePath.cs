/*
 * One tap-in/tap-out trip with its time, start and end station names, integer cost and carbon
 * reduction.
 */
using System;

namespace TorveNex.App.Models.Member
{
    /// <summary>
    /// 票卡的一筆搭乘紀錄
    /// </summary>
    public class MemberRidePath
    {
        public DateTime RideTime { get; set; }
        public string RideStartSiteName { get; set; }
        public string RideEndSiteName { get; set; }
        public int RideCost { get; set; }
        /// <summary>
        /// 減碳量(KgCO2e)
        /// </summary>
        public double CarbonReduction { get; set; }
    }
}
