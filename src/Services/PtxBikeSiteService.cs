/*
 * Asks the PtxBikeSite controller for bike stations near a coordinate, passing latitude and
 * longitude unchanged as string query values lat and lon.
 */
using System.Collections.Generic;
using TorveNex.App.Models;

namespace TorveNex.App.Services
{
    /// <summary>
    /// 公共自行車站點服務
    /// </summary>
    public class PtxBikeSiteService
    {
        /// <summary>
        /// 取得座標附近的自行車站點(含可借、可停數量，依距離排序)，失敗回傳 null
        /// </summary>
        public List<PtxBikeSite> GetBikeSite(string lat, string lon)
        {
            return ApiClient.Get<List<PtxBikeSite>>("PtxBikeSite", "GetBikeSite", new { lat, lon });
        }
    }
}
