/*
 * One stop in a train's run, with times kept as text; the colours are set per stop so stops the
 * train has already left can look different.
 */
using TorveNex.App.Models.Common;
using Xamarin.Forms;

namespace TorveNex.App.Models
{
    /// <summary>
    /// 台鐵列車的一個停靠站；IsLeft：列車已駛離該站
    /// </summary>
    public class PtxTRAStopTime
    {
        public int StopSequence { get; set; }
        public string StationID { get; set; }
        public StopName StationName { get; set; }
        public string ArrivalTime { get; set; }
        public string DepartureTime { get; set; }
        public bool IsLeft { get; set; }
        public Color BoxColor { get; set; }
        /// <summary>
        /// BoxColor and LabelColor go with IsLeft and are assigned per stop, not computed here.
        /// </summary>
        public Color LabelColor { get; set; }
    }
}
