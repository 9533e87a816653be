using System;

namespace TorveNex.App.Models
{
    /// <summary>
    /// A news link entry. Unlike Event, the ID is a Guid and CreateTime is a string, so dates are
    /// shown as given and are not sorted or parsed as times.
    /// </summary>
    public class News
    {
        /// <summary>
        /// ID
        /// </summary>
        public Guid ID { get; set; }

        /// <summary>
        /// Sort
        /// </summary>
        public int Sort { get; set; }

        /// <summary>
        /// ArticleType
        /// </summary>
        public string ArticleType { get; set; }

        /// <summary>
        /// Title
        /// </summary>
        public string Title { get; set; }

        /// <summary>
        /// URL
        /// </summary>
        public string URL { get; set; }

        /// <summary>
        /// CreateTime
        /// </summary>
        public string CreateTime { get; set; }

    }
}
