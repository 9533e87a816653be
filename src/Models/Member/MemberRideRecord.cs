/*
 * Groups one month's trips with the month and year carbon totals, which are held separately rather
 * than summed from RidePaths.
 */
using System.Collections.Generic;

namespace TorveNex.App.Models.Member
{
    /// <summary>
    /// 票卡一個月的搭乘紀錄與本月、年度減碳量
    /// </summary>
    public class MemberRideRecord
    {
        public List<MemberRidePath> RidePaths { get; set; }
        public double MonthCarbonReduction { get; set; }
        public double YearCarbonReduction { get; set; }
    }
}
