/*
 * Sends bus transfer and route queries to the Bus API area; each method is one GET with its
 * arguments as query pairs.
 */
using System.Collections.Generic;
using TorveNex.App.Models;

namespace TorveNex.App.Services
{
    /// <summary>
    /// 公車轉乘服務
    /// </summary>
    public class BusService
    {
        /// <summary>
        /// 取得車站附近站牌經過的公車路線(含次班車文字)，失敗回傳 null
        /// </summary>
        public List<PublicSiteTransfer> GetPublicSiteTransfer(string siteCode)
        {
            return ApiClient.Get<List<PublicSiteTransfer>>("Bus", "GetPublicSiteTransfer", new { siteCode });
        }

        /// <summary>
        /// 取得經過單一站牌的公車路線(含次班車文字)，失敗回傳 null
        /// </summary>
        public List<PublicSiteTransfer> GetStopTransfer(string stopUID)
        {
            // The query key is stopUID, taken from the parameter name.
            return ApiClient.Get<List<PublicSiteTransfer>>("Bus", "GetStopTransfer", new { stopUID });
        }

        /// <summary>
        /// 取得座標附近的公車站牌(依距離排序)，失敗回傳 null
        /// </summary>
        public List<PtxBusStopOfRouteStop> GetBusStop(string lat, string lon)
        {
            // Latitude and longitude are strings, so they go out exactly as given with no number
            // formatting.
            return ApiClient.Get<List<PtxBusStopOfRouteStop>>("Bus", "GetBusStop", new { lat, lon });
        }

        /// <summary>
        /// 取得路線去返程各站的預估到站時間與車牌，失敗回傳 null
        /// </summary>
        public PublicBusSiteViewModel GetBusRouteEstimated(string subRouteName)
        {
            // A sub-route name selects the route whose stops and estimates come back in one view
            // model.
            return ApiClient.Get<PublicBusSiteViewModel>("Bus", "GetBusRouteEstimated", new { subRouteName });
        }
    }
}
