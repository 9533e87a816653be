/*
 * One arrival and departure pair at a platform of a site, with both times kept as strings.
 */
namespace TorveNex.App.Models
{
    public class StationSchedule
    {
        public string SiteCode { get; set; }
        public string PlatForm { get; set; }
        public string ArrivalTime { get; set; }
        public string LeaveTime { get; set; }
    }
}
