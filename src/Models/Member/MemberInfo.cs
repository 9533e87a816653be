/*
 * Groups a member's phone number with their password details and the list of cards they
 * registered.
 */
using System.Collections.Generic;

namespace TorveNex.App.Models.Member
{
    /// <summary>
    /// 捷粉會員資料
    /// </summary>
    public class MemberInfo
    {
        public string PhoneNum { get; set; }
        public MemberPassword MemberPassword { get; set; }
        public List<MemberCard> MemberCards { get; set; }
    }
}
