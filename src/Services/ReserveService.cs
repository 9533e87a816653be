/*
 * Sends, lists and cancels accessibility-assistance bookings. A booking is tied to a device id
 * rather than a member account, so listing uses deviceId and cancelling sends DeviceId.
 */
using System.Collections.Generic;
using TorveNex.App.Models;
using TorveNex.App.Models.Member;

namespace TorveNex.App.Services
{
    /// <summary>
    /// 無障礙預約協助服務
    /// </summary>
    public class ReserveService
    {
        /// <summary>
        /// 送出預約(失敗時為null)
        /// </summary>
        public ApiResult<Reserve> AddReserve(Reserve reserve)
        {
            // The whole Reserve object is posted as the request body.
            return ApiClient.Post<ApiResult<Reserve>>("Reserve", "AddReserve", reserve);
        }

        /// <summary>
        /// 取得本裝置的預約清單(失敗時為null)
        /// </summary>
        public List<Reserve> GetReserveList(string deviceId)
        {
            return ApiClient.Get<List<Reserve>>("Reserve", "GetReserveList", new { deviceId });
        }

        /// <summary>
        /// 取消預約(失敗時為null)
        /// </summary>
        public ApiResult<Reserve> CancelReserve(Reserve reserve)
        {
            // Only the booking's Guid and DeviceId are sent; any other fields on the reserve are
            // ignored.
            return ApiClient.Post<ApiResult<Reserve>>("Reserve", "CancelReserve", new { reserve.Guid, reserve.DeviceId });
        }
    }
}
