using System;

namespace TorveNex.App.Models
{
    /// <summary>
    /// A key and value setting row that also carries the service status line. SequenceNo gives the
    /// order, and RunColor is the colour string used to show RunStatus. CreateTime and UpdateTime
    /// are nullable, so records may omit them.
    /// </summary>
    public class OperatingStatus
    {
        /// <summary>
        /// 排序
        /// </summary>
        public int SequenceNo { get; set; }

        /// <summary>
        /// ID
        /// </summary>
        public Guid ID { get; set; }

        /// <summary>
        /// 設定Key
        /// </summary>
        public string ConfigKey { get; set; }

        /// <summary>
        /// 設定Value
        /// </summary>
        public string ConfigValue { get; set; }

        /// <summary>
        /// CreateUser
        /// </summary>
        public string CreateUser { get; set; }

        /// <summary>
        /// CreateTime
        /// </summary>
        public DateTime? CreateTime { get; set; }

        /// <summary>
        /// UpdateUser
        /// </summary>
        public string UpdateUser { get; set; }

        /// <summary>
        /// UpdateTime
        /// </summary>
        public DateTime? UpdateTime { get; set; }

        /// <summary>
        /// 營運狀態
        /// </summary>
        public string RunStatus { get; set; }

        /// <summary>
        /// 營運狀態用顏色
        /// </summary>
        public string RunColor { get; set; }
    }
}
