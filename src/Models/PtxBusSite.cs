/*
 * Describes one bus stop: identifiers, names in two languages, position and geohash, city and city
 * codes, update time and an integer version, plus an integer Dis and its text form DisView.
 */
using System;

namespace TorveNex.App.Models
{
    public class PtxBusSite
    {
        public int ID { get; set; }
        public string StopUID { get; set; }
        public string StopID { get; set; }
        public string AuthorityID { get; set; }
        public string StopNameTW { get; set; }
        public string StopNameEN { get; set; }
        public string PositionLat { get; set; }
        public string PositionLon { get; set; }
        public string GeoHash { get; set; }
        public string City { get; set; }
        public string CityCode { get; set; }
        public string LocationCityCode { get; set; }
        public DateTime UpdateTime { get; set; }
        public int VersionID { get; set; }

        public string DisView { get; set; }
        public int Dis { get; set; }
    }
}
