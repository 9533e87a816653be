/*
 * Holds, for one site in sequence, weekday and holiday values for peak, off-peak and late-night
 * periods as decimal minutes, with optional byte seconds for peak and off-peak only, plus first
 * and last train times toward each end and two remarks.
 */
namespace TorveNex.App.Models
{
    public class ShiftDistance
    {
        public int SequenceNo { get; set; }
        public string SiteName { get; set; }
        public decimal PeakMinuteWeekday { get; set; }
        public byte? PeakSecondWeekday { get; set; }
        public decimal OffPeakMinuteWeekday { get; set; }
        public byte? OffPeakSecondWeekday { get; set; }
        public decimal LateNightMinuteWeekday { get; set; }
        public decimal PeakMinuteHoliday { get; set; }
        public byte? PeakSecondHoliday { get; set; }
        public decimal OffPeakMinuteHoliday { get; set; }
        public byte? OffPeakSecondHoliday { get; set; }
        public decimal LateNightMinuteHoliday { get; set; }
        public string FirstTrainToStartStop { get; set; }
        public string FirstTrainToEndStop { get; set; }
        public string LastTrainToStartStop { get; set; }
        public string LastTrainToEndStop { get; set; }
        public string ServiceRemark { get; set; }
        public string TimeRemark { get; set; }
    }
}
