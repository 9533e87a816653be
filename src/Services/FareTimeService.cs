/*
 * Gets fare and travel-time rows for one station, or null on failure.
 */
using System.Collections.Generic;
using TorveNex.App.Models;

namespace TorveNex.App.Services
{
    /// <summary>
    /// 票價與乘車時間服務
    /// </summary>
    public class FareTimeService
    {
        /// <summary>
        /// 取得本站到其他各站的票價與乘車時間
        /// </summary>
        public List<FareTime> GetFareTime(string siteCode)
        {
            return ApiClient.Get<List<FareTime>>("FareTime", "GetFareTime", new { siteCode });
        }
    }
}
