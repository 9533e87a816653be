/*
 * Registers a device's push token together with its UUID, and later turns push on or off for that
 * token. Both calls return the backend's bool directly.
 */
namespace TorveNex.App.Services
{
    /// <summary>
    /// 推播Token服務
    /// </summary>
    public class UserTokenService
    {
        /// <summary>
        /// 註冊裝置Token
        /// </summary>
        public bool SaveUserToken(string token, string uuid)
        {
            // The token and the device UUID are sent together as Token and UUID.
            return ApiClient.Post<bool>("UserToken", "SaveUserToken", new { Token = token, UUID = uuid });
        }

        /// <summary>
        /// 更新推播開關
        /// </summary>
        public bool UpdateUserToken(string token, bool isPush)
        {
            return ApiClient.Post<bool>("UserToken", "UpdateUserToken", new { Token = token, IsPush = isPush });
        }
    }
}
