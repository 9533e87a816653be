/*
 * Asks the Parking controller for car parks near a coordinate; latitude and longitude pass through
 * unchanged as string query values lat and lon.
 */
using System.Collections.Generic;
using TorveNex.App.Models;

namespace TorveNex.App.Services
{
    /// <summary>
    /// 停車場服務
    /// </summary>
    public class ParkingService
    {
        /// <summary>
        /// 取得座標附近的停車場(含剩餘車位，依距離排序)，失敗回傳 null
        /// </summary>
        public List<ParkingModel> GetParking(string lat, string lon)
        {
            return ApiClient.Get<List<ParkingModel>>("Parking", "GetParking", new { lat, lon });
        }
    }
}
