/*
 * One ticket card registered to a member, linked by phone number, with a display name, two card
 * numbers and an icon file name.
 */
namespace TorveNex.App.Models.Member
{
    /// <summary>
    /// 會員登錄的票卡
    /// </summary>
    public class MemberCard
    {
        /// <summary>
        /// Id is the integer key of the card record.
        /// </summary>
        public int Id { get; set; }
        public string PhoneNum { get; set; }
        public string CardName { get; set; }
        /// <summary>
        /// 票卡外碼(卡面印的號碼)
        /// </summary>
        public string CardNvm { get; set; }
        /// <summary>
        /// 票卡內碼(NFC感應)
        /// </summary>
        public string CardDes { get; set; }
        public string IconFileName { get; set; }
    }
}
