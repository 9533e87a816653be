/*
 * Describes one taxi service: service and app names, icon as file name, Base64 text and actual
 * path, a deep link with separate iOS and Android links, active, enabled and deleted flags, and
 * audit fields with an optional modify time.
 */
using System;

namespace TorveNex.App.Models
{
    public class Taxi
    {
        public int ID { get; set; }
        public Guid Guid { get; set; }
        public string TAXIName { get; set; }
        public string TAXIAppName { get; set; }
        public string TAXIiconFileName { get; set; }
        public string TAXIiconFileBase64 { get; set; }
        public string TAXIiconFileActualPath { get; set; }
        public string TAXIDeepLink { get; set; }
        public string TAXIIosLink { get; set; }
        public string TAXIAndroidLink { get; set; }
        public bool Active { get; set; }
        public bool IsEnabled { get; set; }
        public bool IsDeleted { get; set; }
        public DateTime CreateTime { get; set; }
        public string Creator { get; set; }
        public DateTime? ModifyTime { get; set; }
        public string Modifier { get; set; }

    }
}
