/*
 * A month option for the ride record picker: Text is the label shown, and Year and Month are the
 * values used.
 */
namespace TorveNex.App.Models.Member
{
    /// <summary>
    /// 搭乘紀錄的月份選項
    /// </summary>
    public class RidePathMonth
    {
        public string Text { get; set; }
        public int Year { get; set; }
        public int Month { get; set; }
    }
}
