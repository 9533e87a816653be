/*
 * Describes one site: numeric ID and GUID, code and names, note, line and mail text, an optional
 * SiteSn, layout and play map images, an optional active flag, project site code and position as
 * strings.
 */
using System;

namespace TorveNex.App.Models
{
    public class Site
    {
        public int ID { get; set; }
        public Guid Guid { get; set; }
        public string SiteCode { get; set; }
        public string SiteName { get; set; }
        public string SiteNameEn { get; set; }
        public string SiteNote { get; set; }
        public string SiteLine { get; set; }
        public string SiteMail { get; set; }
        public int? SiteSn { get; set; }
        public string SiteLayoutMapimg { get; set; }
        public string SitePlayMapimg { get; set; }
        public bool? Active { get; set; }
        public string ProjSiteCode { get; set; }
        public string PositionLat { get; set; }
        public string PositionLon { get; set; }
    }
}
