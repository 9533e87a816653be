/*
 * Describes one store at a site: business number, name, link, description and opening text, phone,
 * address, GPS coordinates as strings, operator, optional start and end dates, StoreVip, active
 * flag, and its logo as file name, Base64 text and actual path.
 */
using System;

namespace TorveNex.App.Models
{
    public class SiteStore
    {
        public int ID { get; set; }
        public Guid Guid { get; set; }
        public Guid SiteID { get; set; }
        public string StoreBno { get; set; }
        public string StoreName { get; set; }
        public string StoreUrl { get; set; }
        public string StoreLogoFile { get; set; }
        public string StoreDesc { get; set; }
        public string StoreOpenDesc { get; set; }
        public string StorePhone { get; set; }
        public string StoreAddress { get; set; }
        public string GpsLongitude { get; set; }
        public string GpsLatitude { get; set; }
        public string OperatorName { get; set; }
        public DateTime? StartDate { get; set; }
        public DateTime? EndDate { get; set; }
        public string StoreVip { get; set; }
        public bool Active { get; set; }
        public string StoreLogoFileBase64 { get; set; }
        public string StoreLogoFileActualPath { get; set; }
     }
}
