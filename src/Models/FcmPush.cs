using System;

namespace TorveNex.App.Models
{
    /// <summary>
    /// A scheduled push notification. CreateTime and ModifyTime are set on save in SQL, so they
    /// need not be filled in when creating one. EventID is a string, unlike the int ID on Event.
    /// NowBatchNumber and MaxBatchNumber are for the app to show batch progress.
    /// </summary>
    public class FcmPush
    {
        /// <summary>
        /// ID
        /// </summary>
        public int ID { get; set; }

        /// <summary>
        /// GUID
        /// </summary>
        public Guid Guid { get; set; }

        /// <summary>
        /// 標題
        /// </summary>
        public string Title { get; set; }

        /// <summary>
        /// 內容
        /// </summary>
        public string Body { get; set; }

        /// <summary>
        /// 預計推播時間
        /// </summary>
        public DateTime PushTime { get; set; }

        /// <summary>
        /// 推播狀態
        /// </summary>
        public string PushStatus { get; set; }

        /// <summary>
        /// 建立時間(不需在建立時輸入，由SQL持久自動儲存)
        /// </summary>
        public DateTime CreateTime { get; set; }

        /// <summary>
        /// 修改時間(不需在建立時輸入，由SQL持久自動儲存)
        /// </summary>
        public DateTime ModifyTime { get; set; }

        /// <summary>
        /// 綁定消息的ID(給APP看用)
        /// </summary>
        public string EventID { get; set; }

        /// <summary>
        /// 目前批次數(給APP看用)
        /// </summary>
        public int NowBatchNumber { get; set; }

        /// <summary>
        /// 最大批次數(給APP看用)
        /// </summary>
        public int MaxBatchNumber { get; set; }
    }
}
