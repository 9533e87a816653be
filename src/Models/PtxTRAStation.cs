/*
 * Describes one railway station: identifiers, names in two languages, position and geohash,
 * address, phone, operator, station class and update time, plus an integer Dis and its text form
 * DisView for listing stations.
 */
using System;

namespace TorveNex.App.Models
{
    public class PtxTRAStation
    {
        public int ID { get; set; }
        public string StationUID { get; set; }
        public string StationID { get; set; }
        public string StationNameTW { get; set; }
        public string StationNameEN { get; set; }
        public string PositionLat { get; set; }
        public string PositionLon { get; set; }
        public string GeoHash { get; set; }
        public string StationAddress { get; set; }
        public string StationPhone { get; set; }
        public string OperatorID { get; set; }
        public string StationClass { get; set; }
        public DateTime UpdateTime { get; set; }
        public string DisView { get; set; }
        public int Dis { get; set; }
    }
}
