/*
 * One parking place with ID, name, position and address, plus an integer Dis and its text form
 * DisView.
 */
namespace TorveNex.App.Models
{
    public class SwaggerParking
    {
        public int ID { get; set; }
        public string Name { get; set; }
        public string PositionLat { get; set; }
        public string PositionLon { get; set; }
        public string Address { get; set; }
        public string DisView { get; set; }
        public int Dis { get; set; }
    }
}
