/*
 * One transfer entry for a site: managing unit, display text, sub-route name, plate number and a
 * display flag IsShowMetorBus.
 */
namespace TorveNex.App.Models
{
    public class PublicSiteTransfer
    {
        public string SiteCode { get; set; }
        public string ManageUnit { get; set; }
        public string DosplayFromText { get; set; }
        public string SubRouteNameTW { get; set; }
        public string PlateNumb { get; set; }
        public bool IsShowMetorBus { get; set; }
    }
}
