/*
 * Describes one train's timetable for a date: train number, direction, start and end stations,
 * arrival and departure at the chosen station, and an ordered list of stop times that the
 * constructor starts empty. Six flat stop-and-time string pairs, First through Sixth, sit beside
 * that list.
 */
using System;
using System.Collections.Generic;
using TorveNex.App.Models.Common;

namespace TorveNex.App.Models
{
    public class PtxThsrDailyTimetableModel
    {
        public PtxThsrDailyTimetableModel()
        {
            this.StopTimes = new List<RailStopTime>();
        }
        public string TrainDate { get; set; }
        public string StationID { get; set; }
        public StopName StationName { get; set; }
        public string TrainNo { get; set; }
        public int Direction { get; set; }
        public string StartingStationID { get; set; }
        public StopName StartingStationName { get; set; }
        public string EndingStationID { get; set; }
        public StopName EndingStationName { get; set; }
        public string ArrivalTime { get; set; }
        public string DepartureTime { get; set; }
        public DateTime UpdateTime { get; set; }
        public int VersionID { get; set; }
        public List<RailStopTime> StopTimes { get; set; }
        /// <summary>
        /// Each RailStopTime is one call in the trip; StopSequence gives its place, and arrival and
        /// departure stay strings.
        /// </summary>
        public class RailStopTime
        {
            public int StopSequence { get; set; }
            public string StationID { get; set; }
            public StopName StationName { get; set; }
            public string ArrivalTime { get; set; }
            public string DepartureTime { get; set; }
        }
        /// <summary>
        /// These six pairs are separate from StopTimes; nothing in this class fills them from the
        /// list, so they stay null until assigned.
        /// </summary>
        public string FirstStop { get; set; }
        public string FirstTime { get; set; }
        public string SecondStop { get; set; }
        public string SecondTime { get; set; }
        public string ThirdStop { get; set; }
        public string ThirdTime { get; set; }
        public string FourthStop { get; set; }
        public string FourthTime { get; set; }
        public string FifthStop { get; set; }
        public string FifthTime { get; set; }
        public string SixthStop { get; set; }
        public string SixthTime { get; set; }
    }
}
