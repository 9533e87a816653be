/*
 * Holds one availability snapshot for a bike station, matched by StationUID or StationID: a
 * ServiceAvailable code, bikes to rent, slots to return to, and source and local update times.
 */
using System;

namespace TorveNex.App.Models
{
    public class PtxBikeAvailability
    {
        public int ID { get; set; }
        public string StationUID { get; set; }
        public string StationID { get; set; }
        public int ServiceAvailable { get; set; }
        public int AvailableRentBikes { get; set; }
        public int AvailableReturnBikes { get; set; }
        public DateTime SrcUpdateTime { get; set; }
        public DateTime UpdateTime { get; set; }
    }
}
