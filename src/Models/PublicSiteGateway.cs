/*
 * One gateway at a site, linked by site code and ID and ordered by a byte Sequence, with its
 * number, position and a list of attached files.
 */
using System;
using System.Collections.Generic;

namespace TorveNex.App.Models
{
    public class PublicSiteGateway
    {
        public string SiteCode { get; set; }
        public Guid SiteID { get; set; }
        public byte Sequence { get; set; }
        public string GatewayNo { get; set; }
        public string Position { get; set; }
        public List<PublicFileAttached> Attached { get; set; }
    }
}
