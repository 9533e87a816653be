/*
 * A flat row for one stop on a train's detail list: fares and arrival time stay as strings as
 * received, and two colours mark the current station.
 */
using Xamarin.Forms;

namespace TorveNex.App.Models
{
    /// <summary>
    /// 列車停靠站：自本站起的票價與抵達時間，本站以顏色標示
    /// </summary>
    public class ArrivalTimeTrainDetail
    {
        public string StopSiteCode { get; set; }
        public string StopSiteName { get; set; }
        public string Platform { get; set; }
        public string GeneralFare { get; set; }
        public string ElectronicFare { get; set; }
        public string RespectFare { get; set; }
        public string ArrivalTime { get; set; }
        /// <summary>
        /// CircleColor and TextColor are set per row, so the current station can differ from the
        /// other stops.
        /// </summary>
        public Color CircleColor { get; set; }
        public Color TextColor { get; set; }
    }
}
