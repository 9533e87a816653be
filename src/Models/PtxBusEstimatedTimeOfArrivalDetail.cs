/*
 * Holds one bus arrival estimate for a stop on a route, sub-route and direction, with plate
 * number, status codes, nested estimates and several source and update times. The plate and
 * display-text setters turn the marker "-1" into a blank plate or into NextBusTime as local HH:mm,
 * and NextBusTime fills an unset display text, so the final values depend on the order in which
 * properties are assigned.
 */
using System;
using System.Collections.Generic;
using TorveNex.App.Models.Common;

namespace TorveNex.App.Models
{
    public class PtxBusEstimatedTimeOfArrivalDetail
    {
        /// <summary>
        /// These backing fields are public, so writing them directly skips the "-1" handling in the
        /// property setters.
        /// </summary>
        public string _PlateNumb;
        public string _DisplayEstimateText;
        public DateTime _NextBusTime;

        public string PlateNumb { get => _PlateNumb; set
            {
                // A "-1" plate is stored as an empty string; null and every other value are kept
                // as given.
                if(value == "-1")
                {
                    _PlateNumb = "";
                    return;
                }    
                _PlateNumb = value;
            }
        }
        public string StopUID { get; set; }
        public string StopID { get; set; }
        public StopName StopName { get; set; }
        public string RouteUID { get; set; }
        public string RouteID { get; set; }
        public StopName RouteName { get; set; }
        public string SubRouteUID { get; set; }
        public string SubRouteID { get; set; }
        public StopName SubRouteName { get; set; }
        public int Direction { get; set; }
        public int? EstimateTime { get; set; }
        public string DisplayEstimateText { get => _DisplayEstimateText;  set {
                // The text is built from whatever NextBusTime holds now; if it is still the
                // default DateTime, ToLocalTime treats that as UTC, so in a UTC+8 zone the text
                // becomes "08:00" and a later NextBusTime assignment no longer replaces it.
                if (value == "-1")
                {
                    this._DisplayEstimateText = NextBusTime.ToLocalTime().ToString("HH:mm");
                    return;
                }
                _DisplayEstimateText = value;
            }
        }
        public int StopSequence { get; set; }
        public int StopCountDown { get; set; }
        public int CurrentStop { get; set; }
        public int DestinationStop { get; set; }
        public int StopStatus { get; set; }
        public int MessageType { get; set; }
        /// <summary>
        /// The value is always stored; while DisplayEstimateText is null, empty or "-1", it also
        /// fills the text as local "HH:mm". Order of assignment during deserialization changes the
        /// text.
        /// </summary>
        public DateTime NextBusTime { get => _NextBusTime; 
            set {
                if (DisplayEstimateText == "-1" || string.IsNullOrEmpty(DisplayEstimateText))
                {
                    _NextBusTime = value;
                    DisplayEstimateText = value.ToLocalTime().ToString("HH:mm");
                    return;
                }
                _NextBusTime = value;
            }
        }
        public bool IsLastBus { get; set; }
        public List<Estimates> Estimates { get; set; }
        public DateTime DataTime { get; set; }
        public DateTime TransTime { get; set; }
        public DateTime SrcRecTime { get; set; }
        public DateTime SrcTransTime { get; set; }
        public DateTime SrcUpdateTime { get; set; }
        public DateTime UpdateTime { get; set; }
        public string DisplayEndStopText { get; set; }
        public bool IsShowPlateNumb { get; set; }
    }
}
