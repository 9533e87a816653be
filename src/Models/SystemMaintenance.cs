/*
 * Describes one maintenance window: start and end times, a message, a deleted flag, and creator
 * and modifier audit fields with an optional modify time.
 */
using System;

namespace TorveNex.App.Models
{
    public class SystemMaintenance
    {
        public Guid Guid { get; set; }
        public DateTime StartTime { get; set; }
        public DateTime EndTime { get; set; }
        public string MaintenanceMessage { get; set; }
        public bool IsDeleted { get; set; }
        public string Creator { get; set; }
        public DateTime CreateTime { get; set; }
        public string Modifier { get; set; }
        public DateTime? ModifyTime { get; set; }
    }
}
