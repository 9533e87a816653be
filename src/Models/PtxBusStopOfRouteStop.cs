/*
 * Describes one stop as it appears on a route: the route ID, stop identifiers and names, a
 * boarding code, its sequence along the route, position, station group and city code, plus Dis and
 * DisView.
 */
namespace TorveNex.App.Models
{
    public class PtxBusStopOfRouteStop
    {
        public int ID { get; set; }
        public string RouteID { get; set; }
        public string StopUID { get; set; }
        public string StopID { get; set; }
        public string StopNameEN { get; set; }
        public string StopNameTW { get; set; }
        public int StopBoarding { get; set; }
        public int StopSequence { get; set; }
        public string StopPositionLat { get; set; }
        public string StopPositionLon { get; set; }
        public string StationGroupID { get; set; }
        public string LocationCityCode { get; set; }
        public string DisView { get; set; }
        public int Dis { get; set; }

    }
}
