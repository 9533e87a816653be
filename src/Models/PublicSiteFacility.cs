/*
 * One facility at a site, linked by site code and ID, ordered by a byte Sequence from 0 to 255,
 * with position and image path.
 */
using System;

namespace TorveNex.App.Models
{
    public class PublicSiteFacility
    {
        public string SiteCode { get; set; }

        public Guid SiteID { get; set; }

        public byte Sequence { get; set; }

        public string FacilityName { get; set; }

        public string Position { get; set; }

        public string ImagePath { get; set; }
    }
}
