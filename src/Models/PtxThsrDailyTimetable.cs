/*
 * Extends the high-speed rail timetable row with colours so a station page can highlight a tapped
 * train and compare other trains to it. The North and South subclasses add a flag and a sort
 * index, so each direction's list can be ordered and marked on its own.
 */
using Xamarin.Forms;

namespace TorveNex.App.Models
{
    /// <summary>
    /// 高鐵車站頁的一班列車：點選列車時標示的顏色
    /// </summary>
    public class PtxThsrDailyTimetable : PtxThsrDailyTimetableModel
    {
        /// <summary>
        /// Separate colours are kept for same and different trains, to mark which rows match the
        /// tapped one.
        /// </summary>
        public Color ColorIsdelaytimeholidayarea { get; set; }
        public Color ColorSanme { get; set; }
        public Color ColorDifference { get; set; }
        /// <summary>
        /// The text and background colours for number, arrival and departure are set as three
        /// pairs, one pair per cell.
        /// </summary>
        public Color TrainNumberTextColor { get; set; }
        public Color ArrivalTimeTextColor { get; set; }
        public Color DepartureTimeTextColor { get; set; }
        public Color TrainNumberBackgroundColor { get; set; }
        public Color ArrivalTimeBackgroundColor { get; set; }
        public Color DepartureTimeBackgroundColor { get; set; }
    }

    /// <summary>
    /// 北上列車(NorthStopsSort：在清單中的順序)
    /// </summary>
    public class PtxThsrDailyTimetableGoNorthItem : PtxThsrDailyTimetable
    {
        public bool IsPtxThsrDailyTimetabletNth { get; set; }
        /// <summary>
        /// NorthStopsSort gives the row's position in the northbound list.
        /// </summary>
        public int NorthStopsSort { get; set; }
    }

    /// <summary>
    /// 南下列車(SouthStopsSort：在清單中的順序)
    /// </summary>
    public class PtxThsrDailyTimetableGoSouthItem : PtxThsrDailyTimetable
    {
        public bool IsPtxThsrDailyTimetableSth { get; set; }
        /// <summary>
        /// SouthStopsSort does the same for the southbound list.
        /// </summary>
        public int SouthStopsSort { get; set; }
    }
}
