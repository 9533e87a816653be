/*
 * Describes one train's call at a station on a given date: train number, direction, line, type
 * codes, start and end stations, and arrival and departure times kept as strings rather than
 * parsed.
 */
using System;

namespace TorveNex.App.Models
{
    public class PtxTRADailyTimetable
    {
        public string TrainDate { get; set; }
        public string StationID { get; set; }

        public Name StationName { get; set; }
        public string TrainNo { get; set; }
        public string Direction { get; set; }
        public string TripLine { get; set; }
        public string TrainTypeID { get; set; }
        public string TrainTypeCode { get; set; }

        public Name TrainTypeName { get; set; }
        public string StartingStationID { get; set; }

        public Name StartingStationName { get; set; }
        public string EndingStationID { get; set; }

        public Name EndingStationName { get; set; }
        public string ArrivalTime { get; set; }
        public string DepartureTime { get; set; }
        public DateTime UpdateTime { get; set; }


        /// <summary>
        /// Every localized name in this class, for station, train type, start and end, uses this
        /// pair of a Zh_tw text and an En text.
        /// </summary>
        public class Name
        {
            public string Zh_tw { get; set; }
            public string En { get; set; }
        }

        public int MyProperty { get; set; }

    }
}
