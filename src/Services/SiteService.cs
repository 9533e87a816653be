/*
 * Reads station data from the Site controller: the station nearest a coordinate, the full line,
 * one station's details by Guid, and a lighter list for pickers. Each call returns the
 * deserialized value directly, without an ApiResult wrapper.
 */
using System;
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
            // The coordinates are doubles here, while the parking and bike services pass theirs as
            // strings.
            return ApiClient.Get<LocationInformation>("Site", "GetLocationInformation", new { lat, lon });
        }

        /// <summary>
        /// 取得全線車站(依路線順序)
        /// </summary>
        public List<SiteViewModel> GetSites()
        {
            return ApiClient.Get<List<SiteViewModel>>("Site", "GetSites");
        }

        /// <summary>
        /// 取得車站資訊(設施、出入口、置物櫃、首末班車與班距)
        /// </summary>
        public SiteViewModel GetSiteInformation(Guid siteGuid)
        {
            // The station is chosen by its Guid, not by its SiteCode.
            return ApiClient.Get<SiteViewModel>("Site", "GetSiteInformation", new { siteGuid });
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
