/*
 * Groups arrival estimates under one route ID and name; the constructor starts the detail list
 * empty so items can be added at once.
 */
using System.Collections.Generic;

namespace TorveNex.App.Models
{
    public class PtxBusEstimatedTimeOfArrivalMaster
    {
        public PtxBusEstimatedTimeOfArrivalMaster()
        {
            this.PtxBusEstimatedTimeOfArrivalDetails = new List<PtxBusEstimatedTimeOfArrivalDetail>();
        }
        public string RouteID { get; set; }
        public List<PtxBusEstimatedTimeOfArrivalDetail> PtxBusEstimatedTimeOfArrivalDetails { get; set; } 
        public string RouteName { get; set; }
    }
}
