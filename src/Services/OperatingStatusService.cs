/*
 * Fetches the whole line's operating status in one GET and returns the OperatingStatus object
 * directly, not inside an ApiResult.
 */
using TorveNex.App.Models;

namespace TorveNex.App.Services
{
    /// <summary>
    /// 營運狀態服務
    /// </summary>
    public class OperatingStatusService
    {
        /// <summary>
        /// 取得全線營運狀態
        /// </summary>
        public OperatingStatus GetOperatingStatusBySite()
        {
            return ApiClient.Get<OperatingStatus>("OperatingStatus", "GetOperatingStatusBySite");
        }
    }
}
