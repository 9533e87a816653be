/*
 * Wraps arrival data as a list of per-route groups, started empty by the constructor, and a
 * separate flat detail list that stays null until assigned.
 */
using System.Collections.Generic;

namespace TorveNex.App.Models
{
    public class PtxBusEstimatedTimeOfArrivalModel
    {
        public PtxBusEstimatedTimeOfArrivalModel()
        {
            this.PtxBusEstimatedTimeOfArrivalMaster = new List<PtxBusEstimatedTimeOfArrivalMaster>();
        }
        public List<PtxBusEstimatedTimeOfArrivalMaster> PtxBusEstimatedTimeOfArrivalMaster { get; set; } 
        public List<PtxBusEstimatedTimeOfArrivalDetail> PtxBusEstimatedTimeOfArrivalSingelDetail { get; set; } 

    }
}
