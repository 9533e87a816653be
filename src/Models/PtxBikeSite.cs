/*
 * Describes one bike station: identifiers, names and addresses in two languages, position,
 * capacity, update times, rent and return counts, and general and electric bike counts.
 * StationVersion stores the raw version but always reads back an image file name, so no caller
 * ever reads the stored value.
 */
using System;

namespace TorveNex.App.Models
{
    public class PtxBikeSite
    {
        private string _StationVersion;
        public int ID { get; set; }
        public string StationUID { get; set; }
        public string StationID { get; set; }
        public string AuthorityID { get; set; }
        public string StationNameTW { get; set; }
        public string StationNameEN { get; set; }
        public string PositionLat { get; set; }
        public string PositionLon { get; set; }
        public string GeoHash { get; set; }
        public string StationAddressTW { get; set; }
        public string StationAddressEN { get; set; }
        public string BikesCapacity { get; set; }
        public DateTime SrcUpdateTime { get; set; }
        public DateTime UpdateTime { get; set; }
        public string DisView { get; set; }
        public int Dis { get; set; }
        public int AvailableRentBikes { get; set; }
        public int AvailableReturnBikes { get; set; }

        public string StationVersion
        {
            get
            {
                // Only the exact string "1.0" picks the first image; null, empty, "2.0" or any
                // other value falls through to the second.
                if (_StationVersion == "1.0")
                    return "UBike1.jpg";
                else
                    return "UBike2.jpg";
            }
            set
            {
                _StationVersion = value;
            }
        }

        public int GeneralBikes { get; set; }

        public int ElectricBikes { get; set; }


    }
}
