/*
 * For one site and date, holds the next and second times toward two destinations, HSR and BMS, as
 * strings, each paired with an integer trip number, plus a memo.
 */
namespace TorveNex.App.Models
{
    public class StationTime
    {
        public string SiteCode { get; set; }
        public string ToHSRNextTime { get; set; }
        public string ToHSRSecondTime { get; set; }
        public string ToBMSNextTime { get; set; }
        public string ToBMSSecondTime { get; set; }
        public string Memo { get; set; }
        public string ThatDate { get; set; }
        public int ToHSRNextTripNumber { get; set; }
        public int ToHSRSecondTripNumber { get; set; }
        public int ToBMSNextTripNumber { get; set; }
        public int ToBMSSecondTripNumber { get; set; }
    }
}
