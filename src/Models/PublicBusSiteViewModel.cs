/*
 * Groups bus arrival details for one route ID for display: an undivided detail list, separate
 * inbound and outbound lists each with its own end-stop text, and one shared estimate text.
 */
using System.Collections.Generic;

namespace TorveNex.App.Models
{
    public class PublicBusSiteViewModel
    {
        public string RouteID { get; set; }
        public List<PtxBusEstimatedTimeOfArrivalDetail> Detail { get; set; }
        public string DisplayEndStopText { get; set; }
        public string DisplayEstimateText { get; set; }
        public List<PtxBusEstimatedTimeOfArrivalDetail> Inbound { get; set; }
        public string InboundDisplayEndStopText { get; set; }
        public List<PtxBusEstimatedTimeOfArrivalDetail> Outbound { get; set; }
        public string OutboundDisplayEndStopText { get; set; }
    }
}
