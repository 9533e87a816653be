/*
 * Describes one parking lot: identity, region, name, address, coordinates, car and motorcycle
 * space counts kept as strings, several update-time fields and a deleted flag kept as text, plus
 * an integer Dis and a text DisView.
 */
namespace TorveNex.App.Models
{
    public class ParkingModel
    {
        public int No { get; set; }
        public string ParkID { get; set; }
        public string Region { get; set; }
        public string Name { get; set; }
        public string Address { get; set; }
        public string Lat { get; set; }
        public string Lon { get; set; }
        public string CarGrid { get; set; }
        public string MotorGrid { get; set; }
        public string AvailableCarRGB { get; set; }
        public string emptyCarGrid { get; set; }
        public string emptyMotorGrid { get; set; }
        public string IsDeleted { get; set; }
        public string UpdateTimeNo { get; set; }
        public string UpdateTimeParkID { get; set; }
        public string UpdateTimeGrid { get; set; }
        public string DisView { get; set; }
        /// <summary>
        /// Dis is one of only two integer fields, with No, so it can be compared or sorted
        /// directly, while DisView carries text.
        /// </summary>
        public int Dis { get; set; }
    }
}
