/*
 * Links a device to a site through their GUIDs, with an optional SiteDeviceSn, description,
 * optional active flag, device name, and its icon as a file name, Base64 text and actual path.
 */
using System;

namespace TorveNex.App.Models
{
    public class SiteDevice
    {
        public int ID { get; set; }
        public Guid Guid { get; set; }
        public Guid SitesID { get; set; }
        public Guid DeviceID { get; set; }
        public int? SiteDeviceSn { get; set; }
        public string SiteDeviceDesc { get; set; }
        public bool? Active { get; set; }
        public string DeviceName { get; set; }
        public string Deviceicon { get; set; }
        public string DeviceiconBase64 { get; set; }
        public string DeviceiconActualPath { get; set; }
    }
}
