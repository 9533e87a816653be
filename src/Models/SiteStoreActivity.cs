/*
 * Describes one activity of a store, linked by StoreID, with optional start and end dates, content
 * and link, an optional active flag, creator and modifier audit fields, and the store name.
 */
using System;

namespace TorveNex.App.Models
{
    public class SiteStoreActivity
    {
        public int ID { get; set; }
        public Guid Guid { get; set; }
        public Guid StoreID { get; set; }
        public DateTime? ActivityStartDate { get; set; }
        public DateTime? ActivityEndDate { get; set; }
        public string ActivityContent { get; set; }
        public string Activityurl { get; set; }
        public bool? Active { get; set; }
        public DateTime CreateTime { get; set; }
        public string Creator { get; set; }
        public DateTime? ModifyTime { get; set; }
        public string Modifier { get; set; }
        public string StoreName { get; set; }
    }
}
