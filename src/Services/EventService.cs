/*
 * Fetches event data through four GETs to the Event API area; a null result means the call failed.
 */
using System;
using System.Collections.Generic;
using TorveNex.App.Models;

namespace TorveNex.App.Services
{
    /// <summary>
    /// 活動訊息服務
    /// </summary>
    public class EventService
    {
        /// <summary>
        /// 取得單一活動(ID 或 Guid)
        /// </summary>
        public Event GetEvent(string eventId)
        {
            // The query key is id, not eventId, because the anonymous property is named id.
            return ApiClient.Get<Event>("Event", "GetEvent", new { id = eventId });
        }

        /// <summary>
        /// 取得進行中活動
        /// </summary>
        public List<Event> GetEvents()
        {
            // No query is sent; a failed call gives null rather than an empty list.
            return ApiClient.Get<List<Event>>("Event", "GetEvents");
        }

        /// <summary>
        /// 取得首頁廣告活動
        /// </summary>
        public List<Event> GetEventsIndexAdvertise()
        {
            return ApiClient.Get<List<Event>>("Event", "GetEventsIndexAdvertise");
        }

        /// <summary>
        /// 取得進行中活動的Guid
        /// </summary>
        public List<Guid> GetEventsGuidList()
        {
            // Guid values are read from JSON strings into System.Guid.
            return ApiClient.Get<List<Guid>>("Event", "GetEventsGuidList");
        }
    }
}
