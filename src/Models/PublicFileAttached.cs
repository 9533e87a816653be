/*
 * Describes a file attached to a parent record: its own ID, the parent ID and table type it
 * belongs to, name, extension, path, size and description.
 */
using System;

namespace TorveNex.App.Models
{
    public class PublicFileAttached
    {
        public int SequenceNo { get; set; }
        public Guid ID { get; set; }
        public Guid ParentID { get; set; }
        public string TableType { get; set; }
        public string FileName { get; set; }
        public string FileExtension { get; set; }
        public string FilePath { get; set; }
        public int FileSize { get; set; }
        public string Description { get; set; }
    }
}
