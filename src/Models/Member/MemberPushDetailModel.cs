/*
 * One push message for a member, with both plain Body text and ContentHtml, an optional link and a
 * read flag.
 */
using System;

namespace TorveNex.App.Models.Member
{
    /// <summary>
    /// 捷粉消息
    /// </summary>
    public class MemberPushDetailModel
    {
        public string ID { get; set; }
        public string Title { get; set; }
        public string Body { get; set; }
        /// <summary>
        /// PushTime is a DateTime, so ordering messages by time needs no parsing.
        /// </summary>
        public DateTime PushTime { get; set; }
        public string ContentHtml { get; set; }
        public string UrlLink { get; set; }
        public bool IsRead { get; set; }
    }
}
