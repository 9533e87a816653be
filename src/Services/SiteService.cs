using System.Collections.Generic;
using TorveNex.App.Models;

namespace TorveNex.App.Services
{
    /// <summary>
    /// 車站服務
    /// </summary>
    public class SiteService
    {
        /// <summary>
        /// 取得距離座標最近的車站
        /// </summary>
        public LocationInformation GetLocationInformation(double lat, double lon)
        {
            return ApiClient.Get<LocationInformation>("Site", "GetLocationInformation", new { lat, lon });
        }

        /// <summary>
        /// 取得全線車站(依路線順序)
        /// </summary>
        public List<Site> GetSites()
        {
            return ApiClient.Get<List<Site>>("Site", "GetSites") ?? new List<Site>();
        }

        /// <summary>
        /// 取得下拉選單用的車站清單(失敗時為null)
        /// </summary>
        public List<Site> GetSiteForDdl()
        {
            return ApiClient.Get<List<Site>>("Site", "GetSiteForDdl");
        }
    }
}
