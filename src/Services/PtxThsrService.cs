/*
 * Fetches high-speed rail departures for the station shared with a metro site. The generic T lets
 * callers deserialize the list into any subclass of PtxThsrDailyTimetableModel.
 */
using System.Collections.Generic;
using TorveNex.App.Models;

namespace TorveNex.App.Services
{
    /// <summary>
    /// 高鐵服務
    /// </summary>
    public class PtxThsrService
    {
        /// <summary>
        /// 取得與捷運站siteCode共站的高鐵站今日尚未開出的列車(direction 0 南下、1 北上，依開車時間)，含其後六個停靠站
        /// </summary>
        public List<T> GetThsrDailyTimetable<T>(string siteCode, int direction) where T : PtxThsrDailyTimetableModel
        {
            return ApiClient.Get<List<T>>("PtxThsr", "GetThsrDailyTimetable", new { siteCode, direction });
        }
    }
}
