/*
 * Wraps the backend's Member actions for accounts, ticket cards, member news and ride history.
 * Each method sends one GET or POST to the "Member" controller and either returns the whole
 * ApiResult or unwraps its Data. Write calls post an anonymous object whose property names
 * (PhoneNum, Password, Token and so on) become the request fields. Reads pass lowercase query
 * names such as phone and id. No state is kept between calls; only GetPushNew reads anything
 * locally, taking the logged-in phone from the member database service.
 */
using System.Collections.Generic;
using TorveNex.App.Models.Member;

namespace TorveNex.App.Services.Member
{
    /// <summary>
    /// 捷粉會員服務
    /// </summary>
    public class MemberService
    {
        /// <summary>
        /// 登入
        /// </summary>
        public ApiResult<MemberInfo> Login(string phoneNbr, string password, string token)
        {
            // The anonymous object's property names are the field names sent to the server, so
            // renaming PhoneNum, Password or Token here changes the request itself.
            return ApiClient.Post<ApiResult<MemberInfo>>("Member", "Login", new { PhoneNum = phoneNbr, Password = password, Token = token });
        }

        /// <summary>
        /// 取得註冊簡訊驗證碼
        /// </summary>
        public ApiResult<MemberInfo> GetVerifyCode(string phoneNbr)
        {
            return ApiClient.Post<ApiResult<MemberInfo>>("Member", "GetVerifyCode", new { PhoneNum = phoneNbr });
        }

        /// <summary>
        /// 註冊
        /// </summary>
        public ApiResult<MemberInfo> Register(string phoneNbr, string password, string verifyCode, string token)
        {
            // The verifyCode is the SMS code requested by GetVerifyCode; it travels alongside the
            // same phone, password and token fields Login sends.
            return ApiClient.Post<ApiResult<MemberInfo>>("Member", "Register", new { PhoneNum = phoneNbr, Password = password, VerifyCode = verifyCode, Token = token });
        }

        /// <summary>
        /// 取得忘記密碼簡訊驗證碼
        /// </summary>
        public ApiResult<MemberInfo> GetForgetPasswordVerifyCode(string phoneNbr)
        {
            return ApiClient.Post<ApiResult<MemberInfo>>("Member", "GetForgetPasswordVerifyCode", new { PhoneNum = phoneNbr });
        }

        /// <summary>
        /// 忘記密碼(以驗證碼重設密碼)
        /// </summary>
        public ApiResult<MemberInfo> ForgotPassword(string phoneNbr, string newPassword, string verifyCode, string token)
        {
            // The new password goes out under the field name Password, the same name Register
            // uses, and is told apart only by the action name.
            return ApiClient.Post<ApiResult<MemberInfo>>("Member", "ForgotPassword", new { PhoneNum = phoneNbr, Password = newPassword, VerifyCode = verifyCode, Token = token });
        }

        /// <summary>
        /// 修改密碼：舊密碼錯誤時Code為"OldPassword Error"
        /// </summary>
        public ApiResult<MemberInfo> ChangePassword(string loginPhoneNumber, string oldPassword, string newPassword, string token)
        {
            // The old password goes as OldPassword and the new one reuses the Password field,
            // matching Register and ForgotPassword.
            return ApiClient.Post<ApiResult<MemberInfo>>("Member", "ChangePassword", new { PhoneNum = loginPhoneNumber, OldPassword = oldPassword, Password = newPassword, Token = token });
        }

        /// <summary>
        /// 登出
        /// </summary>
        public ApiResult<MemberInfo> Logout(string phoneNbr, string token)
        {
            return ApiClient.Post<ApiResult<MemberInfo>>("Member", "Logout", new { PhoneNum = phoneNbr, Token = token });
        }

        /// <summary>
        /// 取得未讀捷粉消息數
        /// </summary>
        public int GetMemberNewsNotReadCount(string phoneNbr)
        {
            // A null response falls back to 0, so a failed call shows the same count as having no
            // unread news.
            return ApiClient.Get<ApiResult<int>>("Member", "GetMemberNewsNotReadCount", new { phone = phoneNbr })?.Data ?? 0;
        }

        /// <summary>
        /// 取得會員的捷粉消息清單(含是否已讀)，失敗時回傳null
        /// </summary>
        public List<MemberPushDetailModel> GetPushNewList(string phoneNbr)
        {
            return ApiClient.Get<ApiResult<List<MemberPushDetailModel>>>("Member", "GetPushNewList", new { phone = phoneNbr })?.Data;
        }

        /// <summary>
        /// 取得捷粉消息內容(登入中的會員讀取後標為已讀)
        /// </summary>
        public MemberPushDetailModel GetPushNew(string id)
        {
            // With no one logged in the phone becomes an empty string, so the content is still
            // requested without a member phone.
            var phone = new MemberDataBaseService().GetMemberLoginInfo()?.LoginPhoneNumber ?? "";
            // Unlike the list methods here, a null response or null Data gives an empty
            // MemberPushDetailModel rather than null, so callers need no null check.
            return ApiClient.Get<ApiResult<MemberPushDetailModel>>("Member", "GetPushNew", new { id, phone })?.Data ?? new MemberPushDetailModel();
        }

        /// <summary>
        /// 取得票卡種類，失敗時回傳null
        /// </summary>
        public List<MemberCardType> GetMemberCardType()
        {
            return ApiClient.Get<ApiResult<List<MemberCardType>>>("Member", "GetMemberCardType")?.Data;
        }

        /// <summary>
        /// 取得會員的票卡，失敗時回傳null
        /// </summary>
        public List<MemberCard> GetMemberCards(string phoneNbr)
        {
            // Cards arrive nested inside a MemberInfo; a null response or null Data yields null
            // rather than an empty list.
            return ApiClient.Get<ApiResult<MemberInfo>>("Member", "GetMemberCards", new { phone = phoneNbr })?.Data?.MemberCards;
        }

        /// <summary>
        /// 登錄票卡(卡號或感應內碼)，成功時Data.MemberCards為會員的票卡
        /// </summary>
        public ApiResult<MemberInfo> SaveTicketCard(string phoneNbr, string cardTypeId, string cardName, string cardInsideNbr, string cardOutsideNbr)
        {
            // The inside number goes as CardDes and the outside number as CardNvm, so the wire
            // names differ from the parameter names.
            return ApiClient.Post<ApiResult<MemberInfo>>("Member", "SaveTicketCard", new { PhoneNum = phoneNbr, CardTypeId = cardTypeId, CardName = cardName, CardDes = cardInsideNbr, CardNvm = cardOutsideNbr });
        }

        /// <summary>
        /// 修改票卡名稱，成功時Data.MemberCards為會員的票卡
        /// </summary>
        public ApiResult<MemberInfo> EditCard(MemberCard card, string newCardName)
        {
            // Id and PhoneNum are read from the card, so the card must carry its owner's phone; a
            // null card throws before any request is made.
            return ApiClient.Post<ApiResult<MemberInfo>>("Member", "EditCard", new { card.Id, card.PhoneNum, CardName = newCardName });
        }

        /// <summary>
        /// 解除登錄票卡，成功時Data.MemberCards為會員其餘的票卡
        /// </summary>
        public ApiResult<MemberInfo> DeleteCard(MemberCard card)
        {
            return ApiClient.Post<ApiResult<MemberInfo>>("Member", "DeleteCard", new { card.Id, card.PhoneNum });
        }

        /// <summary>
        /// 取得票卡某月的搭乘紀錄，失敗時回傳null
        /// </summary>
        public MemberRideRecord GetRidePath(MemberCard card, int year, int month)
        {
            // year and month are sent as given, with no range check on this side.
            return ApiClient.Get<ApiResult<MemberRideRecord>>("Member", "GetRidePath", new { phone = card.PhoneNum, id = card.Id, year, month })?.Data;
        }

        /// <summary>
        /// 取得票卡的回饋紀錄，失敗時回傳null
        /// </summary>
        public List<MemberRefun> GetRefun(MemberCard card)
        {
            return ApiClient.Get<ApiResult<List<MemberRefun>>>("Member", "GetRefun", new { phone = card.PhoneNum, id = card.Id })?.Data;
        }
    }
}
