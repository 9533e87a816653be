/*
 * Gathers what is shown for one site: identity and names, map images, functions, facilities,
 * gateways, ShiftDistance times, position, rail and bus display flags with file paths, a Locker
 * and the project site code.
 */
using System;
using System.Collections.Generic;

namespace TorveNex.App.Models
{
    public class SiteViewModel
    {
        /// <summary>
        /// Both line flags default to true, so a new instance shows both lines unless a caller
        /// turns one off.
        /// </summary>
        public bool IsShowUpLine { get; set; } = true;
        public bool IsShowDownLine { get; set; } = true;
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
        public string SiteLayoutMapimgBase64 { get; set; }
        public string SiteLayoutMapimgActualPath { get; set; }
        public string SitePlayMapimg { get; set; }
        public bool? Active { get; set; }
        public List<SiteFunctionType> SiteFunction { get; set; }
        /// <summary>
        /// SiteDevice holds PublicSiteFacility items, and it and SiteGateway stay null until
        /// assigned, unlike SiteFunction.
        /// </summary>
        public List<PublicSiteFacility> SiteDevice { get; set; }
        public List<PublicSiteGateway> SiteGateway { get; set; }
        public ShiftDistance ShiftDistance { get; set; }
        public string PositionLat { get; set; }
        public string PositionLon { get; set; }
        public bool IsShowTRA { get; set; }
        public string TRAFilePath { get; set; }
        public bool IsShowTHSR { get; set; }
        public string THSRFilePath { get; set; }
        public string PtxSiteID { get; set; }
        public bool IsShowMetroBus { get; set; }
        public string MetroBusFilePath { get; set; }
        public Locker Locker { get; set; }
        public string ProjSiteCode { get; set; }

        public SiteViewModel()
        {
            SiteFunction = new List<SiteFunctionType>();
            // SiteFunction and ShiftDistance are created empty here so reading them needs no null
            // check; SiteDevice, SiteGateway and Locker are left null.
            ShiftDistance = new ShiftDistance();
        }
    }
}
