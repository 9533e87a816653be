/*
 * One month of a card's rides: the count, the total cost, the expected refund and the date it is
 * received, all money in whole ints.
 */
namespace TorveNex.App.Models.Member
{
    /// <summary>
    /// 票卡一個月的回饋紀錄
    /// </summary>
    public class MemberRefun
    {
        public int Year { get; set; }
        public int Month { get; set; }
        public int AccumRide { get; set; }
        public int AccumRideCost { get; set; }
        public int ExpectedRefun { get; set; }
        public string ReceiveDate { get; set; }
    }
}
