/*
 * Splits daily timetable entries into two lists, for trains heading north and for trains heading
 * south.
 */
using System.Collections.Generic;

namespace TorveNex.App.Models
{
    public class PtxTRADirectionModel
    {
        public List<PtxTRADailyTimetable> TrainToNorth { get; set; }
        public List<PtxTRADailyTimetable> TrainToSouth { get; set; }
    }
}
