/*
 * Asks ApiClient for the taxi app list, naming "Taxi" and "GetTaxi", and returns its result
 * unchanged as a list.
 */
using System.Collections.Generic;
using TorveNex.App.Models;

namespace TorveNex.App.Services
{
    /// <summary>
    /// 計程車服務
    /// </summary>
    public class TaxiService
    {
        /// <summary>
        /// 取得計程車APP清單，失敗回傳 null
        /// </summary>
        public List<Taxi> GetTaxi()
        {
            return ApiClient.Get<List<Taxi>>("Taxi", "GetTaxi");
        }
    }
}
