using TorveNex.App.Models.Member;

namespace TorveNex.App.Services.Member
{
    /// <summary>
    /// 捷粉會員服務
    /// </summary>
    public class MemberService
    {
        /// <summary>
        /// 取得未讀捷粉消息數
        /// </summary>
        public int GetMemberNewsNotReadCount(string phoneNbr)
        {
            return ApiClient.Get<ApiResult<int>>("Member", "GetMemberNewsNotReadCount", new { phone = phoneNbr })?.Data ?? 0;
        }

        /// <summary>
        /// 取得捷粉消息內容(登入中的會員讀取後標為已讀)
        /// </summary>
        public MemberPushDetailModel GetPushNew(string id)
        {
            var phone = new MemberDataBaseService().GetMemberLoginInfo()?.LoginPhoneNumber ?? "";
            return ApiClient.Get<ApiResult<MemberPushDetailModel>>("Member", "GetPushNew", new { id, phone })?.Data ?? new MemberPushDetailModel();
        }
    }
}
