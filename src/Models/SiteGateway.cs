/*
 * One gateway of a site, linked by the site GUID, with its number, note, optional active flag,
 * SiteGatewaySn and an integer Sort value.
 */
using System;

namespace TorveNex.App.Models
{
    public class SiteGateway
    {
        public int ID { get; set; }
        public Guid Guid { get; set; }
        public Guid SitesID { get; set; }
        public string SiteGatewayNo { get; set; }
        public string SiteGatewayNote { get; set; }
        public bool? Active { get; set; }
        public int SiteGatewaySn { get; set; }
        public int Sort { get; set; }
    }
}
