/*
 * Carries the password, the reset flag and the verification code; MemberId is nullable, so it may
 * be absent.
 */
namespace TorveNex.App.Models.Member
{
    /// <summary>
    /// 捷粉會員密碼與驗證碼
    /// </summary>
    public class MemberPassword
    {
        public int? MemberId { get; set; }
        public string Password { get; set; }
        public bool IsPasswordReset { get; set; }
        public string VerifyCode { get; set; }
    }
}
