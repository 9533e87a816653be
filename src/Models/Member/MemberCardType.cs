namespace TorveNex.App.Models.Member
{
    /// <summary>
    /// 票卡種類："2" 悠遊卡、"9" 一卡通、"11" 愛金卡
    /// </summary>
    public class MemberCardType
    {
        public string CardTypeId { get; set; }
        public string CardTypeName { get; set; }
    }
}
