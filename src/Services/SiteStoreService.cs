/*
 * Two lookups chained by id: one finds the partner stores for a station Guid, the other finds the
 * promotions for a store Guid.
 */
using System;
using System.Collections.Generic;
using TorveNex.App.Models;

namespace TorveNex.App.Services
{
    /// <summary>
    /// 特約商家服務
    /// </summary>
    public class SiteStoreService
    {
        /// <summary>
        /// 取得車站的特約商家
        /// </summary>
        public List<SiteStore> GetSiteStore(Guid siteGuid)
        {
            // Keyed by the station's Guid, the same key SiteService.GetSiteInformation uses.
            return ApiClient.Get<List<SiteStore>>("SiteStore", "GetSiteStore", new { siteGuid });
        }

        /// <summary>
        /// 取得商家進行中的優惠活動
        /// </summary>
        public List<SiteStoreActivity> GetSiteStoreActivity(Guid storeId)
        {
            return ApiClient.Get<List<SiteStoreActivity>>("SiteStore", "GetSiteStoreActivity", new { storeId });
        }
    }
}
