/*
 * Gets the latest pushes with a single GET, with no parameters; null means failure.
 */
using System.Collections.Generic;
using TorveNex.App.Models;

namespace TorveNex.App.Services
{
    /// <summary>
    /// 推播紀錄服務
    /// </summary>
    public class FcmPushService
    {
        /// <summary>
        /// 取得最近10筆推播
        /// </summary>
        public List<FcmPush> GetTop10()
        {
            return ApiClient.Get<List<FcmPush>>("FcmPush", "GetTop10");
        }
    }
}
